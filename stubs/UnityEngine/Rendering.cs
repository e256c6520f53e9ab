// Stand-in for the Unity engine: sprites, textures with PNG output, and plain holders for
// renderers, bodies and audio. Nothing is drawn or played.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
  public enum FilterMode { Point, Bilinear, Trilinear }

  public class Texture2D : Object
  {
    public readonly int width, height;
    public FilterMode filterMode = FilterMode.Bilinear;
    readonly byte[] rgba;

    public Texture2D(int width, int height)
    {
      this.width = width; this.height = height;
      rgba = new byte[width * height * 4];
    }

    /// <summary>A pixel outside the texture is ignored.</summary>
    public void SetPixel(int x, int y, Color c)
    {
      if (x < 0 || y < 0 || x >= width || y >= height) return;
      int i = (y * width + x) * 4;
      rgba[i] = B(c.r); rgba[i + 1] = B(c.g); rgba[i + 2] = B(c.b); rgba[i + 3] = B(c.a);
    }
    static byte B(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255); }
    /// <summary>
    /// Does nothing here, while Unity uploads the changed pixels; SetPixel already writes the bytes
    /// that EncodeToPNG reads.
    /// </summary>
    public void Apply() { }

    /// <summary>An 8-bit RGBA PNG, rows from the top as PNG stores them (Unity's row 0 is the bottom).</summary>
    public byte[] EncodeToPNG()
    {
      var raw = new MemoryStream();
      using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
        for (int y = height - 1; y >= 0; y--)
        {
          z.WriteByte(0);
          z.Write(rgba, y * width * 4, width * 4);
        }
      var png = new MemoryStream();
      png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
      var ihdr = new byte[13];
      BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
      ihdr[8] = 8; ihdr[9] = 6;
      Chunk(png, "IHDR", ihdr);
      Chunk(png, "IDAT", raw.ToArray());
      Chunk(png, "IEND", new byte[0]);
      return png.ToArray();
    }
    static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
    static void Chunk(Stream s, string type, byte[] data)
    {
      var head = new byte[8];
      BE(head, 0, (uint)data.Length);
      for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
      s.Write(head); s.Write(data);
      uint crc = 0xFFFFFFFF;
      foreach (var b in head[4..]) crc = Crc(crc, b);
      foreach (var b in data) crc = Crc(crc, b);
      var tail = new byte[4];
      BE(tail, 0, ~crc);
      s.Write(tail);
    }
    static uint Crc(uint crc, byte b)
    {
      crc ^= b;
      for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
      return crc;
    }
  }

  /// <summary>A blank placeholder: nothing is drawn.</summary>
  public class Sprite : Object
  {
    /// <summary>
    /// Ignores the texture, rect and pivot, unlike Unity, whose sprite shows that part of the
    /// texture.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
  }

  public class SpriteRenderer : Component
  {
    public Sprite sprite;
    public Color color = Color.white;
  }

  public class Rigidbody2D : Component
  {
    public float mass = 1;
  }

  /// <summary>A blank placeholder clip.</summary>
  public class AudioClip : Object { }

  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public void Play() { }
  }
}
