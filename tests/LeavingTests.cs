/*
 * Each test opens mainLevel, runs one frame so the player's tank is set, changes the tank, moves
 * it onto GetControll.escape_pos and presses E. It then drives the level-up screen with G.Run
 * clicks and checks its texts, costs, inventory rows, armour panel and the tank that is saved and
 * read back. Values are read from on-screen Text components by object name, so renaming a UI
 * object breaks these tests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static tank_structure;

namespace Tests
{
  /// <summary>Leaving a level, the level-up screen, the inventory and the saves between them.</summary>
  public class LeavingTests
  {
    /// <summary>
    /// Takes the first Text below g, skipping inactive children, whose object is called child; it
    /// throws if there is none.
    /// </summary>
    static string Text(GameObject g, string child) { return g.GetComponentsInChildren<Text>().First(t => t.name == child).text; }

    /// <summary>A level at depth 1 left by the exit with the player's tank as the test sets it.</summary>
    static void LeaveLevel(System.Action<Tank> prepare = null)
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      // prepare runs after the first frame, when myTank is set, and before E, so whatever it
      // changes is what gets saved and shown on the level-up screen.
      prepare?.Invoke(ControllPlayer.myTank);
      ControllPlayer.myTank.me.position = GetControll.escape_pos;
      G.Run("key E", "frames 2");
    }

    [Fact]
    public void EAtTheExitGoesDeeperAndEAtTheOriginKeepsTheDepth()
    {
      G.Open("mainLevel");
      G.Run("frames 1");
      GetControll.level_now = 3;
      ControllPlayer.myTank.me.position = GetControll.escape_pos;
      G.Run("key E", "frames 1");
      Assert.Equal(4, GetControll.level_now);
      Assert.Equal(5, GetControll.free_level);
      Assert.True(File.Exists(G.File("levelControll.save")) && File.Exists(G.File("player.save")));
      Assert.True(Cursor.visible);
      Assert.Equal(CursorLockMode.None, Cursor.lockState);
      Assert.Single(G.Each<lvlUp_Controller>());

      // keepSaves keeps the folder with both saves. Depth is then set to 1, yet leaving without
      // being moved to the exit gives back the saved 4 and no free levels.
      G.Open("mainLevel", keepSaves: true);
      GetControll.level_now = 1;
      G.Run("frames 1", "key E", "frames 1");
      Assert.Equal(4, GetControll.level_now);
      Assert.Equal(0, GetControll.free_level);
      Assert.Single(G.Each<lvlUp_Controller>());
    }

    [Fact]
    public void LevelUpChangesStatsForSoulsPastTheFreeLevelsAndApplies()
    {
      LeaveLevel(t => t.pstats.Track = 98);
      var c = G.Each<lvlUp_Controller>()[0];
      var tank = lvlUp_Controller.myTank;
      Assert.Equal("Body Drive", Text(G.One("Body Drive"), "name"));
      Assert.Equal("10", Text(G.One("Body Drive"), "value"));
      Assert.Equal("FREE LEVEL\r\n3", G.One("freeLevel").GetComponent<Text>().text);

      // Track starts at 98, so of its three raises only one takes it to 99 and spends a free
      // level; the two Body Drive raises below spend the other two.
      G.Run("click down 0", "click up 2", "click up 2", "click up 2");
      Assert.Equal("10", Text(G.One("Body Drive"), "value"));
      Assert.Equal("99", Text(G.One("Track"), "value"));
      G.Run("click up 0", "click up 0", "frames 1");
      Assert.Equal("12", Text(G.One("Body Drive"), "value"));
      // Expected cost of one paid level: the stat values summed, 99 + 12 + 10 + 10 + 1 + 10 = 142,
      // times 50 = 7100 souls; nothing is owed yet, as all three raises were free.
      Assert.Equal((99 + 12 + 10 + 10 + 1 + 10) * 50, c.soul_cost);
      Assert.Equal(0, c.total_cost);
      Assert.Equal("FREE LEVEL\r\n0", G.One("freeLevel").GetComponent<Text>().text);

      var preview = G.All("lSel(Clone)").Select(g => (Text(g, "lSname"), g.GetComponentsInChildren<Text>().First(t => t.name == "Text"))).ToArray();
      Assert.Equal("Tank Rotate Speed", preview[1].Item1);
      Assert.Equal(c.Change, preview[1].Item2.color);
      Assert.Equal(c.noChange, preview[0].Item2.color);

      G.Run("click up 5", "frames 1");
      // A fourth raise, with button 5, goes past the three free levels, so (4 - 3) times soul_cost
      // is owed against the tank's 0 souls, and Apply then leaves the screen open.
      Assert.Equal((4 - 3) * c.soul_cost, c.total_cost);
      Assert.Equal($"{c.total_cost} / 0", G.One("totalCost").GetComponent<Text>().text);
      G.Run("click Apply", "frames 2");
      Assert.Single(G.Each<lvlUp_Controller>());

      // Ten souls more than owed, so the applied level leaves exactly 10.
      tank.souls = c.total_cost + 10;
      G.Run("click Roll", "frames 300");
      Assert.Equal(270, G.One("menuRoll").transform.eulerAngles.z, 0);
      G.Run("click Apply", "frames 2");
      Assert.NotNull(ControllPlayer.myTank.me);
      Assert.Equal(12, ControllPlayer.myTank.pstats.BodyDrive);
      Assert.Equal(11, ControllPlayer.myTank.pstats.CombatPack);
      Assert.Equal(10, ControllPlayer.myTank.souls);
      // The expected derived values are recomputed from the tank's own stats, to check that
      // applying also refreshed lProperty.
      var expected = new LocalProperty();
      expected.UpdateProperty(ControllPlayer.myTank.stats, ControllPlayer.myTank.pstats);
      Assert.Equal(expected.TankRotateSpeed, ControllPlayer.myTank.lProperty.TankRotateSpeed);
    }

    [Fact]
    public void InventoryEquipsOnClickAndShowsArmourAndBuffs()
    {
      var extra = new Clothes();
      LeaveLevel(t =>
      {
        extra.Randomize(0);
        extra.buffs = new Buff[] { new Poison { time = 90, strength = 0.5f, rarity = 2 }, new ChangeSize { infinity = true, strength = 1.1f, rarity = 5 } };
        t.inventory.Add(extra);
        t.inventory.Add(new UnUsable { name = "junk" });
      });
      var tank = lvlUp_Controller.myTank;
      var rare = tank_structure.load_rarearc.col_byRare;
      var items = G.All("invEl(Clone)");
      Assert.Equal(tank.inventory.items.Select(i => i.name), items.Select(g => g.GetComponent<Text>().text));
      Assert.Equal(tank.inventory.items.Select(i => rare[i.rarity]), items.Select(g => g.GetComponent<Text>().color));
      Assert.Equal(1, items[0].GetComponentsInChildren<Image>().First(i => i.name == "body_i").color.a);
      // An opaque body_i marks a row in use and 0.2 one that is not; row 3, the added Clothes,
      // turns opaque once clicked.
      Assert.Equal(0.2f, items[3].GetComponentsInChildren<Image>().First(i => i.name == "body_i").color.a);

      G.Run("click invEl(Clone) 3", "frames 1");
      Assert.Equal(3, tank.mustUse[0]);
      Assert.Same(extra.get_image, tank.body.current.sprite);
      Assert.Equal(extra.s.BodyArmor, tank.stats.BodyArmor);
      items = G.All("invEl(Clone)");
      Assert.Equal(5, items.Length);
      Assert.Equal(1, items[3].GetComponentsInChildren<Image>().First(i => i.name == "body_i").color.a);
      G.Run("click invEl(Clone) 4", "frames 1");
      // Row 4 holds the UnUsable junk, and clicking it must not replace the Clothes equipped in
      // the first slot.
      Assert.Equal(new[] { 3, 1, 2 }, tank.mustUse);

      G.Run("click aboutB 3", "frames 1");
      Assert.Single(G.All("armorPanel"));
      // The armour bar is 43.62 units wide at 100 armour, so 50 armour would give 21.81.
      Assert.Equal(43.62f * extra.s.BodyArmor / 100, ((RectTransform)G.One("bodyArmor").transform).sizeDelta.x, 3);
      var shows = G.All("BuffShow(Clone)");
      Assert.Equal(new[] { "Poison", "Make you bigger" }, shows.Select(s => Text(s, "NAME_TEXT")));
      Assert.Equal(new[] { "90.00sec.", "Infinity" }, shows.Select(s => Text(s, "TIME_TEXT")));
      Assert.Equal(extra.buffs[1].get_descr(tank), Text(shows[1], "DESCR_TEXT"));
      Assert.Equal(83, ((RectTransform)G.All("STR_BAR")[0].transform).sizeDelta.x, 3);
      Assert.Equal(rare[5], G.All("RARE_IMAGE")[1].GetComponent<Image>().color);
      G.Run("click Close", "frames 1");
      Assert.Empty(G.All("armorPanel"));
    }

    [Fact]
    public void TheTankSavedAtTheExitLoadsTheSameWithItsBuffs()
    {
      Tank left = null;
      LeaveLevel(t =>
      {
        left = t;
        t.souls = 1234;
        t.pstats.Crew = 7;
        ((Clothes)t.inventory[1]).buffs = new Buff[] { new IncreaseStat { k = 4, stat_num = 2, strength = 0.5f, infinity = true } };
      });
      // The level-up screen's tank is compared with the one left at the exit, so each field
      // checked here has to survive the save and load, including the buff set on inventory[1].
      var loaded = lvlUp_Controller.myTank;
      Assert.Equal(left.stats, loaded.stats);
      Assert.Equal(left.pstats, loaded.pstats);
      Assert.Equal(left.mustUse, loaded.mustUse);
      Assert.Equal(1234, loaded.souls);
      Assert.Equal(left.inventory.items.Select(i => i.name), loaded.inventory.items.Select(i => i.name));
      var buff = (IncreaseStat)((Clothes)loaded.inventory[1]).buffs.Single();
      Assert.Equal((4, 2, 0.5f, true), (buff.k, buff.stat_num, buff.strength, buff.infinity));
    }
  }
}
