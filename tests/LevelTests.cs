/*
 * Scene checks for the tank game. Each test opens a scene and passes it a script of command
 * strings. It then inspects live objects such as rooms, doors, squads, bullets and HUD texts, and
 * static state read through ControllPlayer.myTank, GetControll and UI_controll. The helpers round
 * positions to grid cells, measure how far a transform's facing is from a target point, find
 * bullets near a point, and fetch the first enemy tank with its buffs cleared.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static tank_structure;

namespace Tests
{
  /// <summary>The main menu, the level and the fight, through play's scenes as the start runs them.</summary>
  public class LevelTests
  {
    /// <summary>
    /// The player's tank is read from the static ControllPlayer.myTank on every access, so it
    /// always refers to whatever tank the currently opened scene holds.
    /// </summary>
    static Tank Player { get { return ControllPlayer.myTank; } }
    /// <summary>
    /// Rounds a world position to integer (x, y) and drops z. For example, (3.98, -4.01, 0) becomes
    /// (4, -4), which matches the 4-unit room grid checked below.
    /// </summary>
    static (int, int) Cell(Vector3 v) { return (Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }
    /// <summary>
    /// Absolute angle in degrees, from 0 to 180, between where a transform points and the direction
    /// from it to a target. The facing is its z rotation, taken as pointing along local +x.
    /// </summary>
    static float Off(Transform part, Vector3 to)
    {
      var d = to - part.position;
      // Adding 540 before the second modulo keeps the value positive even when C#'s % returns a
      // negative remainder. Subtracting 180 then centres it on zero. A raw difference of 350 gives
      // (350 + 540) % 360 - 180 = -10, so 10 degrees; a raw difference of -350 gives 10 as well.
      return Math.Abs(((Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - part.eulerAngles.z) % 360 + 540) % 360 - 180);
    }
    /// <summary>
    /// Bullet clones within r units of p, used to count shots near the spot they were fired from.
    /// </summary>
    static GameObject[] BulletsNear(Vector3 p, float r) { return G.All("bullet(Clone)").Where(b => Vector3.Distance(b.transform.position, p) < r).ToArray(); }
    static Tank FirstEnemy()
    {
      // First unit of the first enemy squad. Its buffs are cleared so buff effects do not change
      // the damage, status and scale numbers the tests work out.
      var e = G.Each<enemy_AI>()[0].myAI._tanks[0]._tank;
      e.buffs.Clear();
      return e;
    }

    [Fact]
    public void PlayButtonLoadsTheLevelWithTheCursorLocked()
    {
      G.Open("mainMenu");
      G.Run("click Play", "frames 2");
      // A tagged Player object shows the level scene came up. Aiming then needs the cursor hidden
      // and locked.
      Assert.NotNull(GameObject.FindWithTag("Player"));
      Assert.False(Cursor.visible);
      Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void LevelIsBuiltAlongTheWalkWithDoorsSquadsPlayerAndExit()
    {
      // Two seeds must give two different room layouts, which are compared as joined strings after
      // the loop.
      var layouts = new string[2];
      for (int seed = 1; seed <= 2; seed++)
      {
        G.Open("mainLevel", seed);
        G.Run("frames 1");
        var rooms = G.All("ROOM(Clone)").Select(r => Cell(r.transform.position)).ToList();
        // The layout includes the origin room, where the player is expected to stand as well.
        Assert.Contains((0, 0), rooms);
        // No two rooms may share a cell, and every room lies on a 4-unit grid.
        Assert.Equal(rooms.Count, rooms.Distinct().Count());
        Assert.All(rooms, r => Assert.True(r.Item1 % 4 == 0 && r.Item2 % 4 == 0));
        var sides = new[] { (4, 0), (-4, 0), (0, 4), (0, -4) };
        // Every neighbour cell of a room that holds no room is an open side. A lone room at (0,0)
        // would give four: (4,0), (-4,0), (0,4) and (0,-4).
        var open = rooms.SelectMany(r => sides.Select(s => (r.Item1 + s.Item1, r.Item2 + s.Item2))).Where(n => !rooms.Contains(n)).ToList();
        // Each door is mapped to the empty cell it closes by stepping 4 units along its rotated
        // local -x. Comparing the sorted lists then demands exactly one door per open side,
        // ignoring spawn order but still catching a duplicate or a missing door.
        var doors = G.All("door(Clone)").Select(d => Cell(d.transform.position + d.transform.rotation * new Vector3(-4, 0, 0))).ToList();
        Assert.Equal(open.OrderBy(c => c), doors.OrderBy(c => c));

        var squads = G.Each<enemy_AI>();
        Assert.NotEmpty(squads);
        Assert.All(squads, s =>
        {
          // A squad has 1 to 4 tanks, stands inside a room, and every tank has a health bar.
          Assert.InRange(s.myAI._tanks.Count, 1, 4);
          Assert.Contains(Cell(s.transform.position), rooms);
          Assert.All(s.myAI._tanks, u => Assert.NotNull(u._tank.myBar));
        });
        Assert.Equal((0, 0), Cell(GameObject.FindWithTag("Player").transform.position));
        var exit = G.One("escape(Clone)").transform.position;
        // The exit object and the static escape_pos must agree, because the HUD test places the
        // player beside escape_pos to bring up the exit prompt.
        Assert.Equal(exit, GetControll.escape_pos);
        Assert.Contains(Cell(exit), rooms);
        layouts[seed - 1] = string.Join(";", rooms);
      }
      Assert.NotEqual(layouts[0], layouts[1]);
    }

    [Fact]
    public void AxesDriveTheTankTurretFollowsTheCrosshairAndTheCameraFollows()
    {
      G.Open("mainLevel");
      // Vertical input alone must move the hull along +x with no y drift.
      G.Run("frames 1", "axis Vertical 1", "frames 25", "axis Vertical 0");
      var p = Player.me.position;
      Assert.True(p.x > 0.1f && Math.Abs(p.y) < 1e-3f);
      G.Run("axis Horizontal 1", "frames 10", "axis Horizontal 0", "frames 200");
      // After the Horizontal pulse the hull's z angle lies between 300 and 359, that is, it has
      // turned between 1 and 60 degrees in the negative direction.
      Assert.InRange(Player.me.eulerAngles.z, 300, 359);
      var cam = Camera.main.transform;
      // The camera sits 10 units behind the hull on z and is rolled to the hull angle minus 90. A
      // hull heading θ therefore appears at θ - (θ - 90) = 90 degrees in camera space.
      Assert.True(Vector3.Distance(cam.position, Player.me.position - new Vector3(0, 0, 10)) < 0.01f);
      Assert.Equal(Player.me.eulerAngles.z - 90, cam.eulerAngles.z, 0);

      G.Run("mouse 1500 900", "frames 2");
      // aim_pos is read as the world point under the mouse. The turret's error against it must at
      // least halve over the next frames.
      var aim = (Vector3)UI_controll.aim_pos;
      float before = Off(Player.tower.currentT, aim);
      G.Run("frames 100");
      Assert.True(Off(Player.tower.currentT, aim) < before / 2);

      before = Off(Player.me, aim);
      var start = Player.me.position;
      // Holding mouse button 2 must both turn the hull toward the aim point and move it away from
      // where it stood.
      G.Run("button 2 down", "frames 50", "button 2 up");
      Assert.True(Off(Player.me, aim) < before);
      Assert.True(Vector3.Distance(start, Player.me.position) > 0.1f);
    }

    [Fact]
    public void MouseButtonsFireAfterTheReloadAndQParriesBulletsWithinThreeUnits()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      // Buffs are cleared so no buff adds shots or changes the reload numbers below.
      Player.buffs.Clear();
      G.Run("frames 30");
      var at = Player.me.position;
      G.Run("button 0 down", "frames 1", "button 0 up");
      Assert.Single(BulletsNear(at, 1.5f));
      // Right after the shot, reload reads the full ReloadTime less 0.02, the same per-frame step
      // the wait below uses.
      Assert.Equal(Player.lProperty.ReloadTime - 0.02f, Player.reloadTime, 3);
      G.Run("button 1 down", "frames 1", "button 1 up");
      // Button 1 pressed during reload adds no bullet, so the count near the start stays at one.
      Assert.Single(BulletsNear(at, 1.5f));
      // The wait covers the rest of the reload: reloadTime / 0.02 frames plus one, so 0.98 s left
      // gives 49 + 1 = 50. The single bullet counted afterwards is the new shot, because the first
      // one is no longer within 1.5 units.
      G.Run($"frames {(int)(Player.reloadTime / 0.02f) + 1}", "button 1 down", "frames 1", "button 1 up");
      Assert.Single(BulletsNear(at, 1.5f));

      var near = new BulletData { damage = 10, fromWho = Player };
      var far = new BulletData { damage = 10, fromWho = Player };
      // Both bullets fly straight up (z 90). The near one starts sqrt(0.25 + 6.25) ≈ 2.55 units
      // from the player, inside the 3-unit parry range. The far one starts sqrt(0.25 + 9.61) ≈
      // 3.14 units away, outside it.
      Shoot(at + new Vector3(0.5f, 2.5f), new Vector2(0, 1), Player.mParent, near, 0);
      Shoot(at + new Vector3(-0.5f, 3.1f), new Vector2(0, 1), Player.mParent, far, 0);
      G.Run("key Q", "frames 1");
      // A parried bullet is turned to face 270 and its damage rises by ParryMultiple; with
      // ParryMultiple 0.5, 10 becomes 15. The far bullet keeps its heading and its damage of 10.
      Assert.Equal(270, near.t.eulerAngles.z, 1);
      Assert.Equal(10 * (1 + Player.lProperty.ParryMultiple), near.damage, 3);
      Assert.Equal(90, far.t.eulerAngles.z, 1);
      Assert.Equal(10, far.damage);
      Assert.Single(G.All("parry(Clone)"), g => Vector3.Distance(g.transform.position, Player.me.position) < 1e-3f);
    }

    [Fact]
    public void ABrokenBarrelReloadsFiveTimesSlower()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      // Reload is zeroed so Fire is not held back. Barrel status 0 then makes the new reload five
      // times ReloadTime.
      Player.reloadTime = 0;
      Player.barrel.status = 0;
      Player.Fire(true);
      Assert.Equal(Player.lProperty.ReloadTime * 5, Player.reloadTime, 3);
    }

    [Fact]
    public void ShotsHitTanksThroughArmourAndDeadTanksAndSquadsPay()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      Player.buffs.Clear();
      var squad = G.Each<enemy_AI>()[0];
      var e = FirstEnemy();
      var barrel = Player.barrel.currentT;
      // The enemy is placed 1.8 units straight out along the barrel, in the line of the shot.
      e.me.position = barrel.position + barrel.right * 1.8f;
      float status = e.body.status;
      // Hull damage is reduced by BodyArmor * ArmorMultiple / 120. With Damage 40, armour 60 and
      // multiple 1, that is 40 * (1 - 0.5) = 20.
      float expected = Player.lProperty.Damage * (1 - e.stats.BodyArmor * e.lProperty.ArmorMultiple / 120);
      G.Run("button 0 down", "frames 10", "button 0 up");
      Assert.Equal(status - expected, e.body.status, 2);
      Assert.True(squad.myAI.alarm);
      // The damage popup shows the loss with one decimal, for example -20.0. The first fill bar's
      // width equals the body status.
      Assert.Contains($"-{expected:F1}", G.All("DamageText(Clone)").Select(t => t.GetComponent<UnityEngine.UI.Text>().text));
      Assert.Equal(100 * e.body.status / 100, e.myBar.bars[0].Bar[2].sizeDelta.x, 2);

      // With every enemy collider on the topTank layer, a button 1 shot must leave the tower
      // status unchanged.
      foreach (var c in e.me.GetComponentsInChildren<BoxCollider2D>()) c.gameObject.layer = LayerMask.NameToLayer("topTank");
      e.me.position = barrel.position + barrel.right * 1.8f;
      float tower = e.tower.status;
      Player.reloadTime = 0;
      G.Run("button 1 down", "frames 10", "button 1 up");
      Assert.Equal(tower, e.tower.status);

      int items = 0, popups = 0;
      // ToArray takes a snapshot, so the loop keeps its own list even if a death changes _tanks.
      foreach (var u in squad.myAI._tanks.ToArray())
      {
        // Each kill pays the tank's souls times the player's AllMultiple, rounded; 50 souls at 1.1
        // pays 55.
        float souls = Player.souls, reward = Mathf.Round(u._tank.souls * Player.lProperty.AllMultiple);
        int had = Player.inventory.Length;
        u._tank.GotDie(u._tank);
        Assert.Equal(souls + reward, Player.souls);
        // An item gained on a kill must come from the dead tank's own inventory.
        if (Player.inventory.Length > had) Assert.Contains(Player.inventory[had], u._tank.inventory.items);
        items += Player.inventory.Length - had;
        // Recounted after each kill, so after the loop popups holds every GOT ITEM text on screen,
        // to match the total of items gained.
        popups = G.All("BIE_text").Count(t => t.GetComponent<UnityEngine.UI.Text>().text == "GOT ITEM");
      }
      Assert.Equal(items, popups);
      float before = Player.souls;
      G.Run("frames 3");
      // A few frames after the last death, a squad bonus of 2000 scaled by AllMultiple is paid
      // (2200 at 1.1). The destroyed squad object then tests false through Unity's overloaded
      // bool.
      Assert.Equal(before + Mathf.Round(2000 * Player.lProperty.AllMultiple), Player.souls);
      Assert.False(squad);
    }

    [Fact]
    public void BuffsKeepToTheirModulesScaleByStrengthAndSpareADeadAttacker()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      var e = FirstEnemy();
      // A second enemy is killed first so it can serve as an attacker that is already dead.
      var attacker = G.Each<enemy_AI>().SelectMany(s => s.myAI._tanks).Select(u => u._tank).First(t => t != e);
      attacker.GotDie(attacker);
      G.Run("frames 1");
      // Armed with ReturnDamage, e is hit by the dead attacker, and the player's souls must not
      // change.
      new ReturnDamage { k = 1, strength = 1, healPoints = 1e6f }.DO(e);
      float souls = Player.souls;
      e.GotDamage(new BulletData { damage = 1, fromWho = attacker }, false);
      Assert.Equal(souls, Player.souls);

      e.body.status = 150; e.tower.status = e.barrel.status = 50;
      // Poison with negative damage heals. With up false, a hull at 150 stays at 150 while the
      // tower at 50 is not targeted; with up true, the tower at 50 rises. With the values
      // reversed, up false raises a hull at 50.
      new Poison { damage = -10, strength = 1, interval = 5, up = false }.DO(e);
      Assert.Equal(150, e.body.status);
      new Poison { damage = -10, strength = 1, interval = 5, up = true }.DO(e);
      Assert.True(e.tower.status > 50);
      e.body.status = 50; e.tower.status = e.barrel.status = 150;
      new Poison { damage = -10, strength = 1, interval = 5, up = false }.DO(e);
      Assert.True(e.body.status > 50);

      e.body.status = e.tower.status = e.barrel.status = 100;
      // With k 1.5 and strength 0.4, every module goes from 100 to 120, a factor of 1.2.
      // IncreaseStatus2 with module_type 1 applies the same factor to the tower alone, giving 120
      // * 1.2 = 144.
      new IncreaseStatus { k = 1.5f, strength = 0.4f }.DO(e);
      Assert.All(new[] { e.body.status, e.tower.status, e.barrel.status }, v => Assert.Equal(120, v, 3));
      new IncreaseStatus2 { k = 1.5f, strength = 0.4f, module_type = 1 }.DO(e);
      Assert.Equal(144, e.tower.status, 3);
      var other = new ChangeSize { strength = 0.5f, infinity = true };
      var increase = new IncreaseBuffs { k = 1.1f, strength = 0.5f };
      e.buffs.Add(other);
      e.buffs.Add(increase);
      // IncreaseBuffs raises the other buff from 0.5 to 0.525, a factor of 1.05, and leaves its
      // own strength untouched.
      increase.DO(e);
      Assert.Equal(0.525f, other.strength, 4);
      Assert.Equal(0.5f, increase.strength);
    }

    [Fact]
    public void ArmourReducesHullAndTurretDamage()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      var e = FirstEnemy();
      e.stats.BodyArmor = 60; e.stats.TowerArmor = 65;
      // With ArmorMultiple 1, hull armour 60 halves the hit: 10 * (1 - 60/120) = 5, so 100 becomes
      // 95. The popup lists -5.0 and then 50.0% off.
      e.lProperty.ArmorMultiple = 1;
      e.body.status = e.tower.status = 100;
      e.GotDamage(new BulletData { damage = 10, fromWho = Player }, false);
      Assert.Equal(95, e.body.status, 3);
      var popup = G.All("DamageBG(Clone)").Last().GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text);
      Assert.Equal(new[] { "-5.0", "50.0% off" }, popup);
      e.GotDamage(new BulletData { damage = 10, fromWho = Player }, true);
      Assert.Equal(95, e.tower.status, 3);
      Assert.Equal(95, e.body.status, 3);
    }

    [Fact]
    public void SoulsAreScaledByAllMultipleAndAPlayerDeathPaysNothing()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      var e = FirstEnemy();
      float got = 0;
      e.make_GotSouls += s => got = s;
      // GiveSoul scales by AllMultiple and rounds: 10 * 1.26 = 12.6 becomes 13. That amount is
      // both passed to make_GotSouls and added to souls.
      e.lProperty.AllMultiple = 1.26f;
      float souls = e.souls;
      e.GiveSoul(10);
      Assert.Equal(13, got);
      Assert.Equal(souls + 13, e.souls);

      souls = Player.souls;
      // A lethal hit on the player must not pay souls to the player.
      Player.GotDamage(new BulletData { damage = 1e6f, fromWho = e }, false);
      Assert.Equal(souls, Player.souls);
    }

    [Fact]
    public void SquadsHoldFormationUntilAlarmedThenChaseAndFire()
    {
      G.Open("mainLevel");
      G.Run("frames 200");
      // After 200 frames at least one squad must still be calm. Its tanks stay within 6 units of
      // the squad and are not reloading.
      var squad = G.Each<enemy_AI>().First(s => !s.myAI.alarm);
      var tanks = squad.myAI._tanks.Select(u => u._tank).ToArray();
      Assert.False(squad.myAI.alarm);
      Assert.All(tanks, t => Assert.True(Vector3.Distance(t.me.position, squad.transform.position) < 6));
      Assert.All(tanks, t => Assert.True(t.reloadTime <= 0));

      // The player is placed 2.5 units from the squad, inside the alarm range. The rule test puts
      // that range between 2.9 and 3.1.
      Player.me.position = squad.transform.position + new Vector3(2.5f, 0);
      G.Run("frames 2");
      Assert.True(squad.myAI.alarm);
      // The player is then moved 8 units off. Afterwards every surviving tank must be closer than
      // the farthest tank was, and at least one tank must have fired.
      Player.me.position = squad.transform.position + new Vector3(0, 8);
      float far = tanks.Max(t => Vector3.Distance(t.me.position, Player.me.position));
      G.Run("frames 300");
      // Destroyed tanks are skipped because t.me tests false once its object is gone.
      Assert.True(tanks.Where(t => t.me).All(t => Vector3.Distance(t.me.position, Player.me.position) < far));
      Assert.Contains(tanks, t => t.reloadTime > 0);
    }

    [Fact]
    public void TanksGetThreeNamedItemsAndTheirBuffsActEachFrame()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      var names = tank_structure.load_namearc;
      // The player and every enemy carry exactly three Clothes. Slot m holds module type m, whose
      // sprite is taken from the hull, tower and barrel in that order.
      foreach (var t in G.Each<enemy_AI>().SelectMany(s => s.myAI._tanks).Select(u => u._tank).Append(Player))
      {
        Assert.Equal(3, t.inventory.Length);
        for (byte m = 0; m < 3; m++)
        {
          var c = (Clothes)t.inventory[m];
          Assert.Equal(m, c.module_type);
          Assert.InRange(c.rarity, 0, 3);
          var pool = new[] { names.rare_0, names.rare_1, names.rare_2, names.rare_3 }[c.rarity];
          // A name is either no prefix or one of the two weight words, then an entry from the
          // rarity's pool, then the module word.
          Assert.Contains(pool, n => new[] { "", names.weight[0], names.weight[1] }.Any(w => c.name == w + n + names.module[m]));
          Assert.Same(c.get_image, new[] { t.body, t.tower, t.barrel }[m].current.sprite);
        }
      }
      var e = FirstEnemy();
      e.buffs.Add(new ChangeSize { strength = 1.1f, infinity = true });
      // The AutoShoot time of 0.05 is short next to the infinite ChangeSize. Three frames later
      // only one buff may remain.
      e.buffs.Add(new AutoShoot { time = 0.05f, interval = 100 });
      G.Run("frames 1");
      // ChangeSize strength 1.1 sets the scale to 1.1, and each buff's text is listed under the
      // tank's bar.
      Assert.Equal(1.1f, e.me.localScale.x);
      var popups = e.myBar.buffParent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
      Assert.Contains("Make you bigger", popups);
      Assert.Contains("Constant Shots", popups);
      G.Run("frames 3");
      Assert.Single(e.buffs);
    }

    [Fact]
    public void HudShowsCrosshairBarrelReloadDepthExitPromptAndSouls()
    {
      G.Open("mainLevel");
      G.Run("frames 1", "mouse 1500 300", "frames 300");
      // The crosshair sits exactly at the mouse's screen position.
      Assert.Equal(new Vector3(1500, 300), G.One("crosshair").transform.position);
      var marker = Camera.main.WorldToScreenPoint(ControllPlayer.barrel_look);
      // barrelMarker follows the screen point of ControllPlayer.barrel_look, compared on x only.
      Assert.Equal(marker.x, ((RectTransform)G.One("barrelMarker").transform).anchoredPosition.x, 0);
      // The level text uses CRLF and shows depth 1 for this level.
      Assert.Equal("Find a way out!\r\nDEPTH : 1", G.One("levelText").GetComponent<UnityEngine.UI.Text>().text);
      // There is one exit prompt here. It disappears when the player is far away and comes back
      // 1.5 units beside escape_pos.
      Assert.Single(G.All("E_text"));

      var circle = G.One("reloadCircle").GetComponent<UnityEngine.UI.Image>();
      // The reload circle's fill drops below half while firing and rises again over time.
      G.Run("button 0 down", "frames 20", "button 0 up");
      float low = circle.fillAmount;
      Assert.True(low < 0.5f);
      G.Run("frames 100");
      Assert.True(circle.fillAmount > low);

      Player.me.position = new Vector3(100, 100);
      G.Run("frames 1");
      Assert.Empty(G.All("E_text"));
      Player.me.position = GetControll.escape_pos + new Vector3(1.5f, 0);
      G.Run("frames 1");
      Assert.Single(G.All("E_text"));

      // The soul counter counts up gradually. After 30 frames the shown value lies between 1 and
      // souls - 5, and addSoul_text shows the remainder as +N. After 500 more frames the shown
      // value equals souls.
      Player.GiveSoul(1000);
      G.Run("frames 30");
      var shown = float.Parse(G.One("soulShow_text").GetComponent<UnityEngine.UI.Text>().text);
      Assert.InRange(shown, 1, Player.souls - 5);
      Assert.Equal($"+{Player.souls - shown:F0}", G.One("addSoul_text").GetComponent<UnityEngine.UI.Text>().text);
      G.Run("frames 500");
      Assert.Equal($"{Player.souls:F0}", G.One("soulShow_text").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void PlayerDeathShowsTheDeathScreenThenANewLevel()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      // A self-inflicted lethal hit brings up the death screen, which fades in with text alpha
      // rising and image green above 0.5. It is still there 250 frames after the death and gone by
      // 253, when a new Player exists.
      Player.GotDamage(new BulletData { damage = 1e6f, fromWho = Player }, false);
      G.Run("frames 1");
      var d = G.One("deathScreen").GetComponent<deathScreen>();
      float alpha = d.t.color.a;
      G.Run("frames 100");
      Assert.True(d.t.color.a > alpha && d.img.color.g > 0.5f);
      G.Run("frames 149");
      Assert.NotEmpty(G.All("deathScreen"));
      G.Run("frames 3");
      Assert.Empty(G.All("deathScreen"));
      Assert.NotNull(GameObject.FindWithTag("Player"));
    }
  }
}
