/*
 * Checks three standalone tool scenes: a noise map generator that writes a PNG under Assets, a nut
 * turned on a bolt by mouse dragging, and ButtonHelper's pressed flag. The map test captures
 * console output to read progress lines. It decodes the PNG with StbImageSharp to compare pixels
 * against Unity's PerlinNoise.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
  /// <summary>The map generator, the nut on the bolt and ButtonHelper.</summary>
  public class ToolTests
  {
    [Fact]
    public void MapGeneratorWritesAPngOfScaledNoise()
    {
      G.Open("mapGenerator");
      var gen = G.One("map").GetComponent<LevelGenerate>();
      var file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Assets\\MAP_GENERATED.png");
      var console = new StringWriter();
      var stdout = System.Console.Out;
      // Console output is captured only for the first frames, so the first two progress lines can
      // be read. The previous writer is put back afterwards.
      System.Console.SetOut(console);
      G.Run("frames 5");
      System.Console.SetOut(stdout);
      // Progress is printed as 7.8125% and then 15.625%, and the PNG must not exist yet.
      Assert.Equal(new[] { "7.8125%", "15.625%" }, console.ToString().Split('\n').Take(2).Select(l => l.Trim()));
      Assert.False(File.Exists(file));
      G.Run("frames 20");
      var png = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(file), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
      Assert.Equal(4096, png.Width);
      int n = gen.max_scale;
      // The noise fills an n-by-n square at the image's bottom-left. PNG rows run from the top, so
      // pixel (x, y) lies in row 4095 - y. Each pixel has 4 bytes, and +1 picks the green byte.
      var greens = Enumerable.Range(0, n * n).Select(i => png.Data[((4095 - i / n) * 4096 + i % n) * 4 + 1]).ToArray();
      Assert.True(greens.Distinct().Count() > 20);
      Assert.All(greens, g => Assert.InRange(g, 1, Mathf.RoundToInt(gen.maxColor.g * 255)));
      var pixel = ((4095 - 10) * 4096 + 20) * 4;
      // Pixel (20, 10): its red byte should equal maxColor.r times PerlinNoise at (20/n, 10/n)
      // scaled by perilScale and raised to k_Pow, to within 0.6.
      float v = Mathf.Pow(Mathf.PerlinNoise(20f / n * gen.perilScale, 10f / n * gen.perilScale), gen.k_Pow);
      Assert.Equal(gen.maxColor.r * v * 255, png.Data[pixel], 0.6f);
    }

    [Fact]
    public void DraggingTheNutTurnsItWithinSeventyDegrees()
    {
      G.Open("bolt");
      // Moving the mouse without the button does not turn the nut. Holding button 0 turns it,
      // stopping at 70 degrees.
      G.Run("frames 1", "mouse 1000 560", "axis Mouse X -1", "frames 20");
      var nut = G.One("nut").transform;
      Assert.Equal(0, nut.localRotation.eulerAngles.y);
      G.Run("button 0 down", "frames 20");
      float turned = nut.localRotation.eulerAngles.y;
      Assert.InRange(turned, 1, 70);
      G.Run("frames 200");
      Assert.Equal(70, nut.localRotation.eulerAngles.y, 2);
      // Moving after release, clicking, or dragging from elsewhere leaves it at 70. Only holding
      // at 1000,560 for 300 frames brings it back to 0.
      G.Run("axis Mouse X 1", "button 0 up", "frames 30");
      Assert.Equal(70, nut.localRotation.eulerAngles.y, 2);
      G.Run("axis Mouse X 0", "button 0 down", "frames 1", "button 0 up", "axis Mouse X 1");
      Assert.Equal(70, nut.localRotation.eulerAngles.y, 2);
      G.Run("mouse 100 100", "button 0 down", "frames 30");
      Assert.Equal(70, nut.localRotation.eulerAngles.y, 2);
      G.Run("mouse 1000 560", "frames 300");
      Assert.Equal(0, nut.localRotation.eulerAngles.y, 2);
    }

    [Fact]
    public void ButtonHelperIsPressedBetweenPointerDownAndUp()
    {
      G.Open("buttons");
      // The dump reports pressed=True after a pointer down and pressed=False after a pointer up.
      Assert.Contains("pressed=True", G.Run("pointer ButtonHelper down", "dump"));
      Assert.Contains("pressed=False", G.Run("pointer ButtonHelper up", "dump"));
    }
  }
}
