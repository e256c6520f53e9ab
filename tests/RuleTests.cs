/*
 * Rule checks on game data types: PersonalStats and LocalProperty arithmetic, inventory bounds,
 * name and image archive lookups, the squad AI's turn taking and alarm range, and the level save
 * file. The squad AI and save tests start from the buttons scene, since they create GameObjects
 * and files.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static tank_structure;

namespace Tests
{
  /// <summary>src's own rules that need no scene.</summary>
  public class RuleTests
  {
    /// <summary>
    /// Fills PersonalStats in the order the indexer reads them, so index 3 is FiringMechanism and
    /// index 4 is Crew.
    /// </summary>
    static PersonalStats Ps(int a, int b, int c, int d, int e, int f)
    {
      return new PersonalStats { BodyDrive = a, TowerDrive = b, Track = c, FiringMechanism = d, Crew = e, CombatPack = f };
    }

    [Fact]
    public void PersonalStatsAddSpreadIndexAndLevel()
    {
      var p = Ps(1, 2, 3, 4, 5, 6);
      // Operator * adds the stats field by field: (1,2,3,4,5,6) with (2,-5,0,1,0,0) gives
      // (3,2,3,5,5,6). TowerDrive stays at 2 even though 2 - 5 would be -3. get_Level is the sum
      // of the six values, 21.
      var m = p * Ps(2, -5, 0, 1, 0, 0);
      Assert.Equal(new[] { 3, 2, 3, 5, 5, 6 }, Enumerable.Range(0, 6).Select(i => (int)((object[])m[i])[1]));
      Assert.Equal(21, p.get_Level);

      UnityEngine.Random.InitState(3);
      // Adding 12 spreads 12 points with the seeded random. The level becomes 33 and no stat goes
      // down.
      var spread = p + 12;
      Assert.Equal(33, spread.get_Level);
      Assert.True(Enumerable.Range(0, 6).All(i => (int)((object[])spread[i])[1] >= (int)((object[])p[i])[1]));

      // The indexer returns {display name, value}. Index 6 is past the end and yields {empty
      // string, 0}. Setting index 4 writes Crew.
      Assert.Equal(new object[] { "Firing Mechanism", 4 }, (object[])p[3]);
      Assert.Equal(new object[] { string.Empty, 0 }, (object[])p[6]);
      p[4] = 9;
      Assert.Equal(9, p.Crew);
    }

    [Fact]
    public void LocalPropertyFollowsStatsAndAdds()
    {
      var s = new Stats { BodyMass = 10, TowerMass = 1, BarrelMass = 2, BodyArmor = 30, TowerArmor = 30, BarrelArmor = 90 };
      var l = new LocalProperty();
      // With these inputs AllMultiple is 1.1, which scales every result. For example, Damage is
      // (10 * 2 * 0.5 + 40) * 1.1 = 55 and ArmorMultiple is (1 + 150/3000) * 1.1 = 1.155.
      l.UpdateProperty(s, Ps(10, 12, 10, 10, 30, 20));
      Assert.Equal(1.1f, l.AllMultiple, 4);
      Assert.Equal(Mathf.Sqrt(36) * 1.1f, l.TowerRotateSpeed, 3);
      Assert.Equal(Mathf.Sqrt(9) * 1.1f, l.BarrelRotateSpeed, 3);
      Assert.Equal((10 * 2f * 0.5f + 40) * 1.1f, l.Damage, 3);
      Assert.Equal((1 + 150 / 3000f) * 1.1f, l.ArmorMultiple, 4);

      // Operator * on two LocalProperty values adds them field by field, so l * l doubles each
      // value. get_values holds 10 of them.
      var sum = l * l;
      Assert.Equal(2 * l.Damage, sum.Damage, 3);
      Assert.Equal(2 * l.ReloadTime, sum.ReloadTime, 3);
      Assert.Equal(10, sum.get_values.Count);
    }

    [Fact]
    public void InventoryAddsAndGivesUnUsablePastTheEnd()
    {
      // Inventory(0) starts empty and grows with Add. An index past the end returns an UnUsable
      // rather than failing.
      var inv = new Inventory(0);
      var a = new Clothes { name = "a" };
      inv.Add(new Clothes());
      inv.Add(a);
      Assert.Equal(2, inv.Length);
      Assert.Same(a, inv[1]);
      Assert.IsType<UnUsable>(inv[2]);
    }

    [Fact]
    public void NamesComeFromThePoolOfTheRarity()
    {
      var n = ScriptableObject.CreateInstance<NAME_ARCHIVE>();
      n.rare_0 = new[] { "a", "b" }; n.rare_1 = new[] { "c" }; n.rare_2 = new[] { "d" }; n.rare_3 = new[] { "e" };
      // Forty draws at rarity 0 must show both names of its two-name pool. Rarities outside 0 to
      // 3, such as 4 or -1, return DEVELOPER.
      var drawn = Enumerable.Range(0, 40).Select(i => n.get_randomByRare(0)).Distinct().OrderBy(x => x);
      Assert.Equal(new[] { "a", "b" }, drawn);
      Assert.Equal("e", n.get_randomByRare(3));
      Assert.Equal("DEVELOPER", n.get_randomByRare(4));
      Assert.Equal("DEVELOPER", n.get_randomByRare(-1));
    }

    [Fact]
    public void ImageArchiveFallsBackToTheFirstSet()
    {
      var a = ScriptableObject.CreateInstance<IMAGE_ARCHIVE>();
      a.All_Modules = new[] { new IMAGE_ARCHIVE.ModuleTank(), new IMAGE_ARCHIVE.ModuleTank(), new IMAGE_ARCHIVE.ModuleTank() };
      // An index past the last set falls back to set 0, so with three sets both 3 and 5 return
      // All_Modules[0].
      Assert.Same(a.All_Modules[2], a[2]);
      Assert.Same(a.All_Modules[0], a[3]);
      Assert.Same(a.All_Modules[0], a[5]);
    }

    [Fact]
    public void SquadAiHandsOutLiveTanksInTurn()
    {
      G.Open("buttons");
      var ai = new ai_structure.TankAI(new GameObject("squad"));
      var units = Enumerable.Range(0, 3).Select(i => new ai_structure.Unit(new Tank { me = new GameObject("t" + i).transform })).ToList();
      ai._tanks.AddRange(units);
      int dead = 0;
      ai.call_dead += () => dead++;
      // GetNext hands out units in turn and wraps from the last unit back to the first.
      Assert.Equal(new[] { units[0], units[1], units[2], units[0] }, Enumerable.Range(0, 4).Select(i => ai.GetNext));

      // After the frame, a destroyed unit is skipped, and the turn continues over the live ones:
      // 2, 0, 2.
      Object.Destroy(units[1]._tank.me.gameObject);
      G.Run("frames 1");
      Assert.Equal(new[] { units[2], units[0], units[2] }, Enumerable.Range(0, 3).Select(i => ai.GetNext));
      Assert.Equal(0, dead);

      Object.Destroy(units[0]._tank.me.gameObject);
      Object.Destroy(units[2]._tank.me.gameObject);
      G.Run("frames 1");
      // Once every unit is destroyed, GetNext returns null and empties _tanks. call_dead fires on
      // the next call, not on the one that empties the list, so dead goes from 0 to 1.
      Assert.Null(ai.GetNext);
      Assert.Empty(ai._tanks);
      Assert.Equal(0, dead);
      Assert.Null(ai.GetNext);
      Assert.Equal(1, dead);

      var unit = new ai_structure.Unit(null);
      // make_ChangeOffset picks among nine distinct offsets, all of which should appear in 100000
      // draws.
      var offsets = Enumerable.Range(0, 100000).Select(i => { unit.make_ChangeOffset(); return unit.offset; }).Distinct();
      Assert.Equal(9, offsets.Count());

      // The squad sits at the origin, so the alarm range lies between 2.9 and 3.1 units.
      ai.enemy_check(new Vector3(3.1f, 0));
      Assert.False(ai.alarm);
      ai.enemy_check(new Vector3(2.9f, 0));
      Assert.True(ai.alarm);
    }

    [Fact]
    public void LevelFileReadsBackOnlyTheDepth()
    {
      G.Open("buttons");
      // Only level_now comes back from the file. free_level keeps the 0 set just before loading,
      // not the 7 that was saved.
      GetControll.level_now = 4;
      GetControll.free_level = 7;
      GetControll.SaveToFile(G.File("levelControll.save"));
      GetControll.level_now = 1;
      GetControll.free_level = 0;
      GetControll.LoadFromFile(G.File("levelControll.save"));
      Assert.Equal(4, GetControll.level_now);
      Assert.Equal(0, GetControll.free_level);
    }
  }
}
