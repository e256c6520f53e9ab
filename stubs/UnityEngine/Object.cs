// Stand-in for the Unity engine: Object, GameObject, Component, Transform and the asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    string _name = "";
    internal bool destroyed;
    public virtual string name { get { return _name; } set { _name = value; } }

    static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
    public static bool operator ==(Object a, Object b) { return Dead(a) && Dead(b) || ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !Dead(o); }
    public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>Copies a GameObject with its children and components, named "X(Clone)"; references
    /// inside the copied hierarchy point at the copy.</summary>
    public static Object Instantiate(Object original)
    {
      var src = original as GameObject ?? (original as Component)?.gameObject;
      // Only GameObjects and components can be copied here and anything else throws, while Unity's
      // Instantiate also copies other objects such as ScriptableObjects.
      if (src == null) throw new NotSupportedException("Instantiate of " + original?.GetType());
      var map = new Dictionary<Object, Object>();
      var copy = Copier.CloneTree(src, map);
      copy.name = src.name + "(Clone)";
      foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
        Copier.CopyFields(pair.Key, pair.Value, map);
      Engine.Register(copy);
      return map[original];
    }

    public static void Destroy(Object o) { Destroy(o, 0); }
    /// <summary>The object goes at the end of the frame in which t seconds have passed.</summary>
    public static void Destroy(Object o, float t)
    {
      if (!Dead(o)) Engine.destroyQueue.Add((o, Time.time + t));
    }
  }

  static class Copier
  {
    internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
    {
      var g = new GameObject(src.name, src.transform is RectTransform, false);
      g.tag = src.tag; g.layer = src.layer; g.activeSelf = src.activeSelf;
      var t = g.transform; var s = src.transform;
      t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
      if (s is RectTransform rs) ((RectTransform)t).sizeDelta = rs.sizeDelta;
      map[src] = g; map[s] = t;
      foreach (var c in src.components.Skip(1))
        map[c] = g.AddComponent(c.GetType());
      foreach (var child in s.children)
        CloneTree(child.gameObject, map).transform.SetParent(t, false);
      return g;
    }

    static bool Serialized(FieldInfo f)
    {
      return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
    }

    internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
    {
      for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (Serialized(f) && Copy(f.GetValue(from), f.FieldType, map, out var v))
            f.SetValue(to, v);
    }

    /// <summary>Unity's serialisation copy: objects inside the copied hierarchy are mapped to their
    /// copies, arrays, lists and [Serializable] classes are copied deeply, other classes are left out.</summary>
    static bool Copy(object v, Type type, Dictionary<Object, Object> map, out object r)
    {
      r = v;
      if (v == null) return !type.IsValueType;
      if (v is Object o) { r = map.TryGetValue(o, out var m) ? m : o; return true; }
      var t = v.GetType();
      if (t.IsValueType || v is string) return true;
      if (v is Array a)
      {
        var n = Array.CreateInstance(t.GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++)
          if (Copy(a.GetValue(i), t.GetElementType(), map, out var e)) n.SetValue(e, i);
        r = n; return true;
      }
      if (v is IList l && t.IsGenericType)
      {
        var n = (IList)Activator.CreateInstance(t);
        foreach (var e in l) { Copy(e, t.GetGenericArguments()[0], map, out var c); n.Add(c); }
        r = n; return true;
      }
      if (!t.IsSerializable) return false;
      r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
        ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
      CopyFields(v, r, map);
      return true;
    }
  }

  public sealed class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool inScene;
    public string tag = "Untagged";
    public int layer;
    internal bool activeSelf = true;

    public GameObject(string name) : this(name, false, true) { }
    /// <summary>With RectTransform among the types, the object gets a RectTransform, as in Unity.</summary>
    public GameObject(string name, params Type[] types) : this(name, types.Contains(typeof(RectTransform)), true)
    {
      foreach (var t in types) if (t != typeof(RectTransform)) AddComponent(t);
    }
    internal GameObject(string name, bool rect, bool register)
    {
      this.name = name;
      var t = rect ? new RectTransform() : new Transform();
      t.gameObject = this;
      components.Add(t);
      if (register) Engine.Register(this);
    }

    public Transform transform { get { return (Transform)components[0]; } }
    public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
    /// <summary>
    /// Only sets the flag, unlike Unity, which also runs OnEnable or OnDisable on the object's
    /// scripts.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }

    public Component AddComponent(Type t)
    {
      var c = (Component)Activator.CreateInstance(t, true);
      c.gameObject = this;
      components.Add(c);
      if (inScene && c is MonoBehaviour m) Engine.toStart.Add(m);
      return c;
    }
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
    /// <summary>The object itself is always searched; children only while active, unless includeInactive.</summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
      var r = new List<T>();
      Collect(r, includeInactive);
      return r.ToArray();
    }
    void Collect<T>(List<T> r, bool includeInactive)
    {
      r.AddRange(components.OfType<T>());
      foreach (var c in transform.children)
        if (includeInactive || c.gameObject.activeSelf) c.gameObject.Collect(r, includeInactive);
    }
    public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
    public T GetComponentInParent<T>()
    {
      for (var t = transform; t != null; t = t.parent)
      {
        var c = t.gameObject.GetComponent<T>();
        if (c != null) return c;
      }
      return default(T);
    }

    public static GameObject FindWithTag(string tag)
    {
      // A tag that no active object uses gives null here even if it was never defined, while Unity
      // throws for a tag that is not defined; this stub keeps no list of tags.
      return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }
  }

  public class Component : Object
  {
    GameObject _gameObject;
    public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
    public Transform transform { get { return gameObject.transform; } }
    public string tag { get { return gameObject.tag; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
  }

  public enum Space { World, Self }

  public class Transform : Component
  {
    internal readonly List<Transform> children = new List<Transform>();
    Transform _parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get { return _parent; } set { SetParent(value); } }

    public Vector3 TransformPoint(Vector3 p)
    {
      var q = localPosition + localRotation * Vector3.Scale(localScale, p);
      return _parent == null ? q : _parent.TransformPoint(q);
    }
    public Vector3 InverseTransformPoint(Vector3 w)
    {
      var q = Quaternion.Inverse(localRotation) * ((_parent == null ? w : _parent.InverseTransformPoint(w)) - localPosition);
      return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
    }
    public Vector3 position
    {
      get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
      set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }
    public Quaternion rotation
    {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }
    public Vector3 lossyScale
    {
      get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
    }
    public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
    public Vector3 right { get { return rotation * Vector3.right; } }
    public Vector3 up { get { return rotation * Vector3.up; } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }

    public void SetParent(Transform p) { SetParent(p, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
      Vector3 pos = position, scale = lossyScale;
      Quaternion rot = rotation;
      _parent?.children.Remove(this);
      _parent = p;
      p?.children.Add(this);
      if (!worldPositionStays) return;
      position = pos; rotation = rot;
      var ps = p == null ? Vector3.one : p.lossyScale;
      localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
    }

    public void Translate(Vector3 v) { Translate(v, Space.Self); }
    public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
    public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
  }

  [AttributeUsage(AttributeTargets.Field)]
  public class SerializeField : Attribute { }
  public class PropertyAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field)]
  public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
  [AttributeUsage(AttributeTargets.Class)]
  public class CreateAssetMenuAttribute : Attribute
  {
    public string fileName { get; set; }
    public string menuName { get; set; }
  }

  public class ScriptableObject : Object
  {
    /// <summary>
    /// Only runs the constructor, while Unity's CreateInstance also runs Awake and OnEnable on the
    /// new object.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
  }

  public static class Resources
  {
    static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
    public static Object Load(string path) { return assets.TryGetValue(path, out var o) ? o : null; }
    /// <summary>Stand-in host API: the start registers an asset; a GameObject leaves the scene and
    /// becomes a prefab.</summary>
    public static void Add(string path, Object asset)
    {
      if (asset is GameObject g) Engine.Prefab(g);
      assets[path] = asset;
    }
  }

  public static class JsonUtility
  {
    /// <summary>Sets the object's fields named in the JSON text.</summary>
    public static void FromJsonOverwrite(string json, object target)
    {
      var o = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
      foreach (var p in System.Text.Json.JsonDocument.Parse(json).RootElement.EnumerateObject())
      {
        var f = target.GetType().GetField(p.Name);
        // Looks up public fields only, so a private field marked SerializeField is left unchanged,
        // unlike Unity's JsonUtility, which fills it.
        if (f != null) f.SetValue(target, System.Text.Json.JsonSerializer.Deserialize(p.Value, f.FieldType, o));
      }
    }
  }

  public static class Debug
  {
    public static void LogError(object message) { Console.WriteLine(message); }
  }

  public static class Application
  {
    /// <summary>
    /// A writable field here, which the tests point at their own folder; in Unity,
    /// Application.dataPath is read-only.
    /// </summary>
    public static string dataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets");
  }

  public static class Time
  {
    /// <summary>
    /// Every frame lasts a fixed 0.02 seconds here, while Unity's deltaTime is the measured length
    /// of the last frame.
    /// </summary>
    public static float deltaTime { get { return 0.02f; } }
    public static float time { get; internal set; }
  }
}
