// Stand-in for the Unity engine: 2D box colliders with box casts and ray casts, 3D box colliders
// with ray casts, layers and the orthographic camera. No physics simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public struct LayerMask
  {
    public int value;
    public static implicit operator int(LayerMask m) { return m.value; }
    public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    /// <summary>The project's layers: Unity's built-in ones and the user layers topTank and bottomTank.</summary>
    static readonly Dictionary<string, int> layers = new Dictionary<string, int>
      { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "topTank", 8 }, { "bottomTank", 10 } };
    public static int NameToLayer(string name) { return layers.TryGetValue(name, out var l) ? l : -1; }
  }

  public class Collider2D : Behaviour { }
  public class BoxCollider2D : Collider2D
  {
    public Vector2 size = new Vector2(1, 1);
    public Vector2 offset;
  }

  public struct RaycastHit2D
  {
    public Collider2D collider;
    public Vector2 point;
    public float distance;
  }

  public static class Physics2D
  {
    public const int DefaultRaycastLayers = ~4;

    /// <summary>Casts a box of that size from origin along direction; with a zero direction it finds
    /// what overlaps the box at origin. Only an angle of 0 is supported.</summary>
    public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
      return Cast(origin, direction, distance, layerMask, size * 0.5f);
    }

    /// <summary>A ray that starts inside a collider hits it at distance 0.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
      return Cast(origin, direction, distance, layerMask, Vector2.zero);
    }

    static RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, int mask, Vector2 half)
    {
      var best = new RaycastHit2D { distance = Mathf.Infinity };
      var dir = direction.normalized;
      foreach (var g in Engine.objects)
      {
        if ((mask & (1 << g.layer)) == 0 || !g.activeInHierarchy) continue;
        foreach (var c in g.GetComponents<BoxCollider2D>())
        {
          if (!c.enabled) continue;
          var t = g.transform;
          // Only the axis-aligned box around the collider's four transformed corners is tested, so
          // a rotated collider is hit over a larger area than in Unity, which tests the rotated
          // box itself.
          var corners = new[] { -1, 1 }.SelectMany(sx => new[] { -1, 1 }.Select(sy =>
            (Vector2)t.TransformPoint(new Vector2(c.offset.x + sx * c.size.x / 2, c.offset.y + sy * c.size.y / 2)))).ToArray();
          Vector2 min = new Vector2(corners.Min(p => p.x) - half.x, corners.Min(p => p.y) - half.y);
          Vector2 max = new Vector2(corners.Max(p => p.x) + half.x, corners.Max(p => p.y) + half.y);
          if (Slab(origin.x, dir.x, min.x, max.x, out var n0, out var f0) && Slab(origin.y, dir.y, min.y, max.y, out var n1, out var f1))
          {
            float near = Math.Max(Math.Max(n0, n1), 0), far = Math.Min(f0, f1);
            if (near <= far && near <= distance && near < best.distance)
              best = new RaycastHit2D { collider = c, distance = near, point = origin + dir * near };
          }
        }
      }
      if (best.collider == null) best.distance = 0;
      return best;
    }

    internal static bool Slab(float o, float d, float min, float max, out float near, out float far)
    {
      near = float.NegativeInfinity; far = float.PositiveInfinity;
      if (Math.Abs(d) < 1e-7f) return o > min && o < max;
      float a = (min - o) / d, b = (max - o) / d;
      near = Math.Min(a, b); far = Math.Max(a, b);
      return far >= 0;
    }
  }

  public class Collider : Component { }
  public class BoxCollider : Collider
  {
    public Vector3 center;
    public Vector3 size = Vector3.one;
  }

  public struct Ray
  {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    public Vector3 GetPoint(float d) { return origin + direction * d; }
  }

  public struct RaycastHit
  {
    public Collider collider;
    public Vector3 point;
    public float distance;
  }

  public static class Physics
  {
    /// <summary>The nearest box collider in front of the ray; one that holds the origin is not hit.</summary>
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
    {
      hit = new RaycastHit { distance = Mathf.Infinity };
      // Collider has no enabled flag in this stub, so every box collider on an active object is
      // tested; Unity skips disabled colliders.
      foreach (var g in Engine.objects.Where(g => g.activeInHierarchy && g.layer != 2))
        foreach (var c in g.GetComponents<BoxCollider>())
        {
          var t = g.transform;
          Vector3 o = t.InverseTransformPoint(ray.origin) - c.center, d = t.InverseTransformPoint(ray.origin + ray.direction) - c.center - o;
          float near = float.NegativeInfinity, far = float.PositiveInfinity;
          bool ok = true;
          foreach (var (oo, dd, h) in new[] { (o.x, d.x, c.size.x / 2), (o.y, d.y, c.size.y / 2), (o.z, d.z, c.size.z / 2) })
          {
            ok &= Physics2D.Slab(oo, dd, -h, h, out var n, out var f);
            near = Math.Max(near, n); far = Math.Min(far, f);
          }
          if (ok && near >= 0 && near <= far && near <= maxDistance && near < hit.distance)
            hit = new RaycastHit { collider = c, distance = near, point = ray.GetPoint(near) };
        }
      if (hit.collider != null) return true;
      hit.distance = 0;
      return false;
    }
  }

  /// <summary>An orthographic camera on a 1920x1080 screen that follows its transform.</summary>
  public class Camera : Behaviour
  {
    public float orthographicSize = 5;
    public float nearClipPlane = 0.3f;
    public int pixelWidth { get { return 1920; } }
    public int pixelHeight { get { return 1080; } }
    /// <summary>
    /// The camera found is not checked for being enabled, while Unity's Camera.main takes the first
    /// enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }

    float halfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }
    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
      var local = new Vector3((p.x / pixelWidth * 2 - 1) * halfWidth, (p.y / pixelHeight * 2 - 1) * orthographicSize, p.z);
      return transform.position + transform.rotation * local;
    }
    public Vector3 WorldToScreenPoint(Vector3 w)
    {
      var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
      return new Vector3((l.x / halfWidth + 1) / 2 * pixelWidth, (l.y / orthographicSize + 1) / 2 * pixelHeight, l.z);
    }
    public Ray ScreenPointToRay(Vector3 p)
    {
      return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }
  }
}
