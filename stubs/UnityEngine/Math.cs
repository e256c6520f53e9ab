// Stand-in for the Unity engine: Mathf, Random, vectors, quaternions, colours and rects.
using System;

namespace UnityEngine
{
  public static class Mathf
  {
    public const float Infinity = float.PositiveInfinity;
    public const float Rad2Deg = 57.29578f;
    public const float Deg2Rad = 0.017453292f;
    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int i) { return Math.Abs(i); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Log10(float f) { return (float)Math.Log10(f); }
    public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

    static int[] perm;
    /// <summary>Gradient noise on a lattice of integer points, scaled into 0..1.</summary>
    public static float PerlinNoise(float x, float y)
    {
      // The lattice comes from a fixed seed-0 shuffle, so the pattern is the same every run but is
      // not Unity's own; the result is clamped to 0..1, while Unity's can fall slightly outside
      // that range.
      if (perm == null)
      {
        var r = new System.Random(0);
        var p = new int[256];
        for (int i = 0; i < 256; i++) p[i] = i;
        for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
        perm = new int[512];
        for (int i = 0; i < 512; i++) perm[i] = p[i & 255];
      }
      int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
      float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
      float u = Fade(xf), v = Fade(yf);
      float n00 = Grad(perm[perm[xi] + yi], xf, yf), n10 = Grad(perm[perm[xi + 1] + yi], xf - 1, yf);
      float n01 = Grad(perm[perm[xi] + yi + 1], xf, yf - 1), n11 = Grad(perm[perm[xi + 1] + yi + 1], xf - 1, yf - 1);
      float n = Lerp(Lerp(n00, n10, u), Lerp(n01, n11, u), v);
      return Clamp01((n * 1.41421356f + 1) / 2);
    }
    static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
    static float Grad(int h, float x, float y)
    {
      switch (h & 7)
      {
        case 0: return x + y; case 1: return -x + y; case 2: return x - y; case 3: return -x - y;
        case 4: return x; case 5: return -x; case 6: return y; default: return -y;
      }
    }
  }

  public static class Random
  {
    static System.Random rng = new System.Random();
    /// <summary>
    /// A seed gives the sequence of System.Random, not the one Unity's generator gives for the same
    /// seed.
    /// </summary>
    public static void InitState(int seed) { rng = new System.Random(seed); }
    /// <summary>Upper bound excluded.</summary>
    public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    /// <summary>Both bounds included.</summary>
    public static float Range(float min, float max) { return min + (max - min) * value; }
    public static float value { get { return (float)(rng.Next(0, 1 << 24) / (double)((1 << 24) - 1)); } }
  }

  [Serializable]
  public struct Vector2
  {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; } }
    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
  }

  [Serializable]
  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
  }

  [Serializable]
  public struct Quaternion
  {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    static Quaternion Axis(float deg, float ax, float ay, float az)
    {
      double h = deg * Mathf.Deg2Rad / 2, s = Math.Sin(h);
      return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(h));
    }
    /// <summary>Unity's order: z, then x, then y, about the fixed axes.</summary>
    public static Quaternion Euler(float x, float y, float z)
    {
      return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
    }
    public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

    public Vector3 eulerAngles
    {
      get
      {
        float m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
        float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
        double ex = Math.Asin(Math.Clamp(-m12, -1f, 1f)), ey, ez;
        if (Math.Abs(m12) < 0.9999f) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
        else { ey = Math.Atan2(-m20, m00); ez = 0; }
        return new Vector3(Deg(ex), Deg(ey), Deg(ez));
      }
    }
    static float Deg(double r) { float d = (float)(r * Mathf.Rad2Deg) % 360f; if (d < 0) d += 360f; return d == 0 ? 0 : d; }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
    public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
    /// <summary>Normalised blend along the shorter way; t is clamped to 0..1.</summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
      t = Mathf.Clamp01(t);
      if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
      var r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
      float m = (float)Math.Sqrt(Dot(r, r));
      return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
    }
    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
      return new Vector3(p.x, p.y, p.z);
    }
  }

  [Serializable]
  public struct Color
  {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static Color white { get { return new Color(1, 1, 1, 1); } }
    public static Color Lerp(Color x, Color y, float t)
    {
      t = Mathf.Clamp01(t);
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
  }

  [Serializable]
  public struct Rect
  {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  }

  /// <summary>
  /// This Gradient has no members, unlike Unity's, which holds colour and alpha keys and evaluates
  /// them.
  /// </summary>
  [Serializable]
  public class Gradient { }
}
