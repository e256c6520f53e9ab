// Stand-in for the Unity engine: MonoBehaviour, coroutines, Invoke and the frame loop that the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class MonoBehaviour : Behaviour
  {
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      var c = new Coroutine { owner = this, routine = routine };
      Engine.coroutines.Add(c);
      Engine.Step(c);
      return c;
    }
    public void StopCoroutine(IEnumerator routine) { Engine.coroutines.RemoveAll(c => c.routine == routine); }
    public void StopAllCoroutines() { Engine.coroutines.RemoveAll(c => c.owner == this); }
    public void Invoke(string methodName, float time)
    {
      Engine.invokes.Add((this, methodName, Time.time + time));
    }
  }

  public class YieldInstruction { }
  public sealed class Coroutine : YieldInstruction
  {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal int frame;
  }
  public sealed class WaitForEndOfFrame : YieldInstruction { }
  public sealed class WaitForFixedUpdate : YieldInstruction { }
  public sealed class WaitForSeconds : YieldInstruction
  {
    internal float until;
    /// <summary>
    /// The deadline is fixed when the instance is made, so an instance kept and yielded again is
    /// already due, unlike Unity, where the wait starts each time it is yielded.
    /// </summary>
    public WaitForSeconds(float seconds) { until = Time.time + seconds; }
  }

  /// <summary>Stand-in host API: the scene's objects and the frame loop. A frame runs Start for new
  /// behaviours, FixedUpdate, coroutines waiting for the fixed step, Update, coroutines after
  /// yield null or WaitForSeconds, due Invokes, coroutines waiting for the end of the frame, then the
  /// destroys that are due and a requested scene load. Time.deltaTime is a fixed 0.02 s.</summary>
  public static class Engine
  {
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
    internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
    internal static string sceneToLoad;
    static int frame;

    internal static void Register(GameObject g)
    {
      if (g.inScene) return;
      g.inScene = true;
      objects.Add(g);
      toStart.AddRange(g.components.OfType<MonoBehaviour>());
      foreach (var c in g.transform.children) Register(c.gameObject);
    }
    /// <summary>Takes an object and its children out of the scene, as an asset that Instantiate copies.</summary>
    public static void Prefab(GameObject g)
    {
      g.inScene = false;
      objects.Remove(g);
      toStart.RemoveAll(m => m.gameObject == g);
      foreach (var c in g.transform.children) Prefab(c.gameObject);
    }

    static bool Live(MonoBehaviour m) { return m && m.enabled && m.gameObject.activeInHierarchy; }

    static void Call(object target, string method)
    {
      var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (m == null) return;
      try { m.Invoke(target, null); }
      catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
    }

    static void RunStarts()
    {
      while (true)
      {
        var m = toStart.FirstOrDefault(Live);
        if (m == null) return;
        toStart.Remove(m);
        Call(m, "Start");
      }
    }

    static void Each(string method)
    {
      foreach (var m in objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
        if (Live(m) && !toStart.Contains(m)) Call(m, method);
    }

    internal static void Step(Coroutine c)
    {
      // A coroutine whose owner is merely disabled is dropped here, unlike Unity, where disabling
      // a behaviour leaves its coroutines running and only deactivating or destroying the object
      // stops them.
      if (!Live(c.owner)) { coroutines.Remove(c); return; }
      bool more;
      try { more = c.routine.MoveNext(); }
      catch (Exception e) { Console.Error.WriteLine(e); more = false; }
      if (!more) { coroutines.Remove(c); return; }
      c.frame = frame;
    }

    static void Resume(Func<object, Coroutine, bool> due)
    {
      foreach (var c in coroutines.ToArray())
        if (coroutines.Contains(c) && due(c.routine.Current, c)) Step(c);
    }

    public static void Frame()
    {
      frame++;
      RunStarts();
      // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or more
      // times per frame to keep a fixed time step.
      Each("FixedUpdate");
      Resume((w, c) => w is WaitForFixedUpdate);
      RunStarts();
      Each("Update");
      Resume((w, c) => w == null && c.frame < frame || w is WaitForSeconds s && s.until <= Time.time + 1e-4f);
      foreach (var i in invokes.Where(i => i.at <= Time.time + 1e-4f).ToArray())
      {
        invokes.Remove(i);
        if (i.owner) Call(i.owner, i.method);
      }
      Resume((w, c) => w is WaitForEndOfFrame);
      foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToArray())
      {
        destroyQueue.Remove(d);
        Kill(d.obj);
      }
      Time.time += Time.deltaTime;
      Input.EndFrame();
      if (sceneToLoad != null) Load(sceneToLoad);
    }

    static void Kill(Object o)
    {
      if (o.destroyed) return;
      if (o is GameObject g)
      {
        foreach (var c in g.transform.children.ToArray()) Kill(c.gameObject);
        g.transform.parent = null;
        foreach (var c in g.components) c.destroyed = true;
        objects.Remove(g);
      }
      else if (o is Component c && !(o is Transform))
        c.gameObject.components.Remove(c);
      o.destroyed = true;
      coroutines.RemoveAll(c => c.owner.destroyed);
      toStart.RemoveAll(m => m.destroyed);
    }

    /// <summary>The old scene's objects go and the builder registered under that name makes the new one.</summary>
    public static void Load(string scene)
    {
      sceneToLoad = null;
      foreach (var g in objects.ToArray()) if (g.transform.parent == null) Kill(g);
      coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); toStart.Clear();
      Scenes[scene]();
    }
  }
}
