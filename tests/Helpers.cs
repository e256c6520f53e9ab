/*
 * Open gives each scene a fixed random seed and, unless keepSaves is set, a new empty data folder
 * and reset depth counters; Run passes text commands to Program.Run and returns the text they
 * wrote; the other helpers look up active objects by name or component type in Engine.objects.
 * Tests run one at a time because they share this static engine and game state.
 */
using System;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>Opens a scene as the start does, in a fresh Application.dataPath, and runs its commands.</summary>
  static class G
  {
    public static void Open(string scene, int seed = 2, bool keepSaves = false)
    {
      if (!keepSaves)
      {
        // Each open gets its own unique folder, so no save from another test is found; keepSaves
        // reuses the last one.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "tanktests", Guid.NewGuid().ToString("N"), "Assets");
        Directory.CreateDirectory(Application.dataPath);
        GetControll.level_now = 1;
        GetControll.free_level = 0;
      }
      UnityEngine.Random.InitState(seed);
      Game.Open(scene);
    }

    public static string Run(params string[] lines)
    {
      var w = new StringWriter();
      foreach (var l in lines) Program.Run(l, w);
      return w.ToString();
    }

    public static GameObject[] All(string name) { return Engine.objects.Where(o => o.name == name && o.activeInHierarchy).ToArray(); }
    public static GameObject One(string name) { return All(name).First(); }
    public static T[] Each<T>() { return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray(); }
    public static string File(string name) { return Application.dataPath + "\\" + name; }
  }
}
