/*
 * Builds the scenes and Resources entries that the game scripts look up, inside a plain .NET
 * process. The first Open call runs Setup, which registers one builder per scene name with Engine
 * and creates the prefabs and data assets. Every Open then asks Engine to load the named scene.
 * Each scene builder makes its camera, canvas and behaviours through the Obj and Ui helpers, and
 * wires their fields and button listeners by hand. Some templates go through Engine.Prefab, which
 * takes them out of the live scene. Data assets are filled from JSON files found next to the
 * running program.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using static UI_structure;

namespace Play
{
  /// <summary>What the Unity editor would hold: the scenes and the prefabs and data assets that src/
  /// loads from Resources. Sprites and clips are blank placeholders.</summary>
  public static class Game
  {
    /// <summary>
    /// Set after the first Setup, so later Open calls go straight to loading; if Setup throws, it
    /// stays false and the next Open runs Setup again.
    /// </summary>
    static bool ready;

    /// <summary>Registers the resources and scenes once, then loads the scene.</summary>
    public static void Open(string scene)
    {
      if (!ready) Setup();
      ready = true;
      Engine.Load(scene);
    }

    static void Setup()
    {
      // Each name becomes a key in Engine.Scenes; loading a name not registered here fails with
      // KeyNotFoundException from the dictionary lookup in Engine.Load.
      Scene("mainMenu", MainMenu);
      Scene("mainLevel", MainLevel);
      Scene("lvlUp", LvlUp);
      Scene("deathScreen", DeathScreen);
      Scene("mapGenerator", MapGenerator);
      Scene("bolt", Bolt);
      Scene("buttons", Buttons);

      // The room's four wall blocks sit at the corners (±1.5, ±1.5) around its origin, each with a
      // BoxCollider2D left at its default size.
      var room = Obj("ROOM");
      foreach (var (x, y) in new[] { (-1.5f, -1.5f), (1.5f, -1.5f), (-1.5f, 1.5f), (1.5f, 1.5f) })
        Obj("wall", room.transform, x, y).AddComponent<BoxCollider2D>();
      Resources.Add("Structure/ROOM", room);
      var door = Obj("door");
      // Turned by the generator so that local -x faces the open side.
      Obj("wall", door.transform, -1.75f, 0).AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 2);
      Resources.Add("Structure/door", door);
      // The escape marker carries only a SpriteRenderer and the enemy only enemy_AI, both at the
      // origin.
      Resources.Add("Structure/escape", Obj("escape", null, 0, 0, typeof(SpriteRenderer)));
      Resources.Add("Structure/enemy", Obj("enemy", null, 0, 0, typeof(enemy_AI)));
      // The player is a full tank plus ControllPlayer and Rigidbody2D, tagged Player; the plain
      // "tank" entry below gets only Rigidbody2D on top of what Tank adds.
      var player = Tank("player", typeof(ControllPlayer), typeof(Rigidbody2D));
      player.tag = "Player";
      Resources.Add("Structure/player", player);
      Resources.Add("tank", Tank("tank", typeof(Rigidbody2D)));

      // AIBAR gets four BarElements and PLAYERBAR three; the player bar also gets two texts below
      // its stripes, at y -60 and -90.
      Resources.Add("AIBAR", Bar("AIBAR", 4));
      var playerBar = Bar("PLAYERBAR", 3);
      Ui("soulShow_text", playerBar.transform, 0, -60, 200, 30, typeof(Text));
      Ui("addSoul_text", playerBar.transform, 0, -90, 200, 30, typeof(Text));
      Resources.Add("PLAYERBAR", playerBar);
      // GetFileName drops the folder from the object's name only, so the key stays "ATTACK/bullet"
      // while the object is called "bullet".
      foreach (var name in new[] { "ATTACK/bullet", "fireShot", "explode", "parry" })
        Resources.Add(name, Obj(System.IO.Path.GetFileName(name), null, 0, 0, typeof(SpriteRenderer)));

      var images = ScriptableObject.CreateInstance<IMAGE_ARCHIVE>();
      images.All_Modules = new IMAGE_ARCHIVE.ModuleTank[3];
      // Each module filled here gets three blank sprites named by kind and index, such as body0,
      // tower0 and barrel0 for module 0.
      for (int i = 0; i < images.Length; i++)
        images.All_Modules[i] = new IMAGE_ARCHIVE.ModuleTank { Body = Blank("body" + i), Tower = Blank("tower" + i), Barrel = Blank("barrel" + i) };
      images.clips = new[] { new AudioClip { name = "fire" } };
      // The audio template gets an AudioSource on a child named source; it is then taken out of
      // the live scene before the archive keeps a reference to it.
      var audio = Obj("AudioObject");
      Obj("source", audio.transform, 0, 0, typeof(AudioSource));
      Engine.Prefab(audio);
      images.AudioObject = audio;
      Resources.Add("Archive/MainArchive", images);
      Resources.Add("Archive/Name_EN", Data<NAME_ARCHIVE>("Name_EN"));
      Resources.Add("Archive/MainRare", Data<RARE_ARCHIVE>("MainRare"));

      // Screen_Info is read from JSON first and its three prefab fields are assigned afterwards,
      // so whatever the file gives for those fields is replaced.
      var info = Data<ScreenInfo>("Screen_Info");
      var damageBG = Obj("DamageBG");
      // DamageBG is a plain object with a 1 by 0.5 Image child, and DamageText below is a lone 1
      // by 0.25 Text; both leave the scene as templates.
      Ui("bg", damageBG.transform, 0, 0, 1, 0.5f, typeof(Image));
      info.DamageBG = Prefab(damageBG);
      info.DamageText = Prefab(Ui("DamageText", null, 0, 0, 1, 0.25f, typeof(Text)).gameObject);
      // The buff window is a 200 by 40 Image, with a title text 10 above its centre and an info
      // text 10 below.
      var window = Ui("BuffWindow", null, 0, 0, 200, 40, typeof(Image)).gameObject;
      Ui("BIE_text", window.transform, 0, 10, 200, 20, typeof(Text));
      Ui("BIE_info", window.transform, 0, -10, 200, 20, typeof(Text));
      info.BuffWindow = Prefab(window);
      Resources.Add("Archive/Screen_Info", info);

      // The inventory entry has a Button and a Text on its root, an about button 130 right of
      // centre, and three part icons stacked on one spot 130 left of it.
      var invEl = Ui("invEl", null, 0, 0, 300, 40, typeof(Button), typeof(Text)).gameObject;
      Ui("aboutB", invEl.transform, 130, 0, 40, 40, typeof(Button));
      foreach (var name in new[] { "body_i", "tower_i", "barrel_i" })
        Ui(name, invEl.transform, -130, 0, 40, 40, typeof(Image));
      Resources.Add("UI/invEl", invEl);
      var buffShow = Ui("BuffShow", null, 0, 0, 400, 80, typeof(Image)).gameObject;
      // The three BuffShow texts all share the centre, and the strength bar and rarity image share
      // one 166 by 28.125 spot 30 below it.
      foreach (var name in new[] { "NAME_TEXT", "TIME_TEXT", "DESCR_TEXT" })
        Ui(name, buffShow.transform, 0, 0, 400, 20, typeof(Text));
      foreach (var name in new[] { "STR_BAR", "RARE_IMAGE" })
        Ui(name, buffShow.transform, 0, -30, 166, 28.125f, typeof(Image));
      Resources.Add("UI/BuffShow", buffShow);
    }

    static void Scene(string name, Action build)
    {
      // The wrapper prints "scene" and the name to standard output before building, so each load
      // shows up in the command output.
      Engine.Scenes[name] = () => { Console.WriteLine("scene " + name); build(); };
    }

    static void MainMenu()
    {
      Camera();
      var menu = Obj("menu", null, 0, 0, typeof(mainmenulogic)).GetComponent<mainmenulogic>();
      // The Play button sits at the centre of the 1920 by 1080 canvas and calls the menu object's
      // play when clicked.
      Ui("Play", Canvas().transform, 960, 540, 200, 60, typeof(Button)).GetComponent<Button>().onClick.AddListener(menu.play);
    }

    static void MainLevel()
    {
      var cam = Camera();
      // GetControll is added to the camera object and pointed at that same camera.
      cam.gameObject.AddComponent<GetControll>().cam = cam;
      var canvas = Canvas();
      canvas.tag = "MainCanvas";
      var ui = canvas.AddComponent<UI_controll>();
      // Both aim marks start at the canvas centre; the reload circle sits near the bottom-right
      // corner and the level text near the top edge.
      ui.aim = new[] { Ui("crosshair", canvas.transform, 960, 540, 32, 32, typeof(Image)), Ui("barrelMarker", canvas.transform, 960, 540, 16, 16, typeof(Image)) };
      ui.reloadCircle = Ui("reloadCircle", canvas.transform, 1800, 100, 64, 64, typeof(Image)).GetComponent<Image>();
      ui.levelText = Ui("levelText", canvas.transform, 960, 1040, 400, 60, typeof(Text)).GetComponent<Text>();
      ui.E_text = Ui("E_text", canvas.transform, 960, 200, 200, 30, typeof(Text)).gameObject;
      ui.E_text.GetComponent<Text>().text = "Press E";
      var level = Obj("level", null, 0, 0, typeof(ObstacleGenerate)).GetComponent<ObstacleGenerate>();
      // Scene builders run inside Load, ahead of the next Engine.Frame, so these values are in
      // place before the generator's Start can run.
      level.map_size = 10;
      level.cave_scale = 7;
    }

    static void LvlUp()
    {
      var canvas = Canvas().transform;
      var c = Obj("lvlUp", canvas, 0, 0, typeof(lvlUp_Controller)).GetComponent<lvlUp_Controller>();
      string[] stats = { "Body Drive", "Tower Drive", "Track", "Firing Mechanism", "Crew", "Combat Pack" };
      c.level_b = new lvlUp_Controller.levelButton[stats.Length];
      // Six stat rows go down from y 900 in steps of 60 (900, 840, ... 600); each holds a name
      // text, a value text and up and down buttons at x -100, 60, 120 and 170 within the row.
      for (int i = 0; i < stats.Length; i++)
      {
        var row = Ui(stats[i], canvas, 300, 900 - 60 * i, 400, 50);
        c.level_b[i] = new lvlUp_Controller.levelButton
        {
          Name = stats[i],
          nameT = Ui("name", row, -100, 0, 200, 50, typeof(Text)).GetComponent<Text>(),
          t = Ui("value", row, 60, 0, 60, 50, typeof(Text)).GetComponent<Text>(),
          up = Ui("up", row, 120, 0, 40, 40, typeof(Button)).GetComponent<Button>(),
          down = Ui("down", row, 170, 0, 40, 40, typeof(Button)).GetComponent<Button>(),
        };
      }
      // The three soul texts go down from y 450 in steps of 40: soulCost at 450, totalCost at 410
      // and freeLevel at 370.
      c.soulText = new[] { "soulCost", "totalCost", "freeLevel" }.Select((n, i) => Ui(n, canvas, 300, 450 - 40 * i, 300, 40, typeof(Text)).GetComponent<Text>()).ToArray();
      // This tank has only the parts Tank adds, with no controller and no Rigidbody2D.
      c.TANK = Tank("TANK");
      var lSel = Ui("lSel", null, 0, 0, 400, 30).gameObject;
      Ui("lSname", lSel.transform, -100, 0, 200, 30, typeof(Text));
      Ui("Text", lSel.transform, 100, 0, 200, 30, typeof(Text));
      // The lSel row, a name text on the left and a value text on the right, leaves the scene as a
      // template.
      c.lSel = Prefab(lSel);
      c.lSelparent = Ui("lSelParent", canvas, 1000, 800, 400, 300);
      c.invParent = Ui("inventory", canvas, 1500, 800, 300, 600);
      c.menuRoll = Ui("menuRoll", canvas, 960, 100, 100, 100);
      // noChange is white, and Change is a light green (0.3, 1, 0.3) at full alpha.
      c.noChange = Color.white;
      c.Change = new Color(0.3f, 1, 0.3f, 1);
      Ui("Apply", canvas, 300, 300, 200, 50, typeof(Button)).GetComponent<Button>().onClick.AddListener(c.Apply);
      Ui("Roll", canvas, 300, 240, 200, 50, typeof(Button)).GetComponent<Button>().onClick.AddListener(c.menu_roll);

      // The armour panel is built in full first: three bars at y 250, 220 and 190, and a Close
      // button wired to OFF. Only then is it deactivated, so it starts hidden with all its
      // children in place.
      var about = Obj("armorAbout", canvas, 0, 0, typeof(lvlUp_ArmorAbout)).GetComponent<lvlUp_ArmorAbout>();
      var panel = Ui("armorPanel", about.transform, 960, 540, 600, 600);
      about.objOff = panel.gameObject;
      about.armor_bars = new[] { "bodyArmor", "towerArmor", "barrelArmor" }.Select((n, i) => Ui(n, panel, 0, 250 - 30 * i, 43.62f, 28.125f, typeof(Image))).ToArray();
      about.buff_parent = Ui("buffList", panel, 0, 0, 500, 400);
      Ui("Close", panel, 250, 280, 40, 40, typeof(Button)).GetComponent<Button>().onClick.AddListener(about.OFF);
      panel.gameObject.SetActive(false);
    }

    static void DeathScreen()
    {
      var canvas = Canvas().transform;
      var d = Obj("deathScreen", canvas, 0, 0, typeof(deathScreen)).GetComponent<deathScreen>();
      d.img = Ui("img", canvas, 960, 540, 1920, 1080, typeof(Image)).GetComponent<Image>();
      // The full-screen image and the YOU DIED text both start with alpha 0, so nothing shows
      // until their colours are raised.
      d.img.color = new Color(0, 0, 0, 0);
      d.t = Ui("t", canvas, 960, 540, 600, 100, typeof(Text)).GetComponent<Text>();
      d.t.text = "YOU DIED";
      d.t.color = new Color(1, 0, 0, 0);
    }

    static void MapGenerator()
    {
      var map = Obj("map", null, 0, 0, typeof(SpriteRenderer), typeof(LevelGenerate)).GetComponent<LevelGenerate>();
      map.max_scale = 64;
      map.perilScale = 4;
      map.k_Pow = 0.1f;
      map.maxColor = new Color(0.2f, 0.8f, 0.4f, 1);
    }

    static void Bolt()
    {
      Camera();
      var u = Obj("U", null, 0, 0, typeof(U)).GetComponent<U>();
      u.bolt = Obj("bolt").transform;
      var nut = Obj("nut");
      nut.tag = "gaika";
      // The nut is tagged gaika and gets a 3D BoxCollider of 1 by 0.5 by 1, while the bolt is a
      // bare transform.
      nut.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
      u.gaika = nut.transform;
    }

    static void Buttons()
    {
      Ui("ButtonHelper", Canvas().transform, 960, 540, 200, 60, typeof(Light2D.Examples.ButtonHelper));
    }

    static Camera Camera()
    {
      var cam = Obj("Main Camera", null, 0, 0, typeof(Camera));
      cam.tag = "MainCamera";
      // The camera stands 10 units back on z, in front of the plane z = 0 where Obj places
      // everything.
      cam.transform.position = new Vector3(0, 0, -10);
      return cam.GetComponent<Camera>();
    }

    /// <summary>A screen-space canvas: its origin is the screen's bottom-left corner, one unit a pixel.</summary>
    static GameObject Canvas() { return Ui("Canvas", null, 0, 0, 1920, 1080).gameObject; }

    /// <summary>A tank: the root with AudioSource and TankSaver, and the hull, turret and barrel, each
    /// a child of the one before, with colliders that a shot leaving 0.8 units along the barrel clears.</summary>
    static GameObject Tank(string name, params Type[] types)
    {
      // The types passed in go on the root, ahead of AudioSource and TankSaver.
      var root = Obj(name, null, 0, 0, types);
      root.AddComponent<AudioSource>();
      root.AddComponent<TankSaver>();
      var hull = Obj("tank", root.transform, 0, 0, typeof(SpriteRenderer));
      // The hull collider is 1 by 0.7 and the turret's is 0.5 square; both are centred on one
      // point, since every part sits at local (0, 0).
      hull.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.7f);
      var tower = Obj("tower", hull.transform, 0, 0, typeof(SpriteRenderer));
      tower.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
      var barrel = Obj("barrel", tower.transform, 0, 0, typeof(SpriteRenderer)).AddComponent<BoxCollider2D>();
      // Offset 0.3 with width 0.6 puts the barrel collider from 0 to 0.6 along local x, ending 0.2
      // short of where a shot appears at 0.8.
      barrel.offset = new Vector2(0.3f, 0);
      barrel.size = new Vector2(0.6f, 0.15f);
      return root;
    }

    /// <summary>A status bar: each BarElement holds a main, back and info stripe with an Image.</summary>
    static GameObject Bar(string name, int count)
    {
      var root = Ui(name, null, 0, 0, 120, 60);
      var bar = root.gameObject.AddComponent<AI_TankBar>();
      bar.bars = new BarElement[count];
      for (int i = 0; i < count; i++)
      {
        // GetUninitializedObject makes the element without running any constructor or field
        // initialiser, so every field other than Bar stays zero or null.
        bar.bars[i] = (BarElement)RuntimeHelpers.GetUninitializedObject(typeof(BarElement));
        // Element i puts its main, back and info stripes on one line at y = 20 - 12i, which gives
        // 20, 8, -4 and -16 for the four AIBAR elements.
        bar.bars[i].Bar = new[] { "main", "back", "info" }.Select(n => Ui(n, root, 0, 20 - 12 * i, 100, 10, typeof(Image))).ToArray();
      }
      bar.buffParent = Ui("buffParent", root, 0, 40, 120, 40);
      return root.gameObject;
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] types)
    {
      var g = new GameObject(name, types);
      // Passing false keeps local values, so x and y are relative to the parent, or to the world
      // when parent is null.
      g.transform.SetParent(parent, false);
      g.transform.localPosition = new Vector3(x, y, 0);
      return g;
    }

    static RectTransform Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
    {
      // RectTransform is appended to the requested types so that the object's transform is a
      // RectTransform, which the cast below relies on.
      var g = new GameObject(name, types.Append(typeof(RectTransform)).ToArray());
      var r = (RectTransform)g.transform;
      r.SetParent(parent, false);
      // With the canvas origin at the bottom-left, (960, 540) is the centre of a 1920 by 1080
      // canvas; w and h become the size delta.
      r.anchoredPosition = new Vector2(x, y);
      r.sizeDelta = new Vector2(w, h);
      return r;
    }

    /// <summary>
    /// Returns the same object, so a template can be detached and assigned in one expression.
    /// </summary>
    static GameObject Prefab(GameObject g) { Engine.Prefab(g); return g; }
    static Sprite Blank(string name) { return new Sprite { name = name }; }

    /// <summary>A data asset whose fields are read from src/Resources/Archive/NAME.json.</summary>
    static T Data<T>(string file) where T : ScriptableObject
    {
      var asset = ScriptableObject.CreateInstance<T>();
      // The file is read from Resources/Archive under the program's base directory. A missing file
      // throws from File.ReadAllText, and fields the JSON lacks keep the values CreateInstance
      // gave them.
      JsonUtility.FromJsonOverwrite(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Archive", file + ".json")), asset);
      asset.name = file;
      return asset;
    }
  }
}
