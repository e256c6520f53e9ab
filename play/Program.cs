/*
 * Runs the game headless from typed commands. It sets invariant culture so numbers parse and print
 * with '.', optionally seeds Random, opens the first scene, then hands each standard-input line to
 * Run until input ends. Run dispatches on the first word: it sets Input state, simulates pointer
 * clicks, advances frames or prints every active object.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
  /// <summary>dotnet run --project play -- [SCENE] [SEED], then one command a line on standard input.</summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
      CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
      // The seed is the second argument, so it applies only when a scene is named first.
      if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
      Game.Open(args.Length > 0 ? args[0] : "mainMenu");
      string line;
      while ((line = Console.ReadLine()) != null) Run(line, Console.Out);
    }

    public static void Run(string line, TextWriter output)
    {
      line = line.Trim();
      // Blank lines and lines starting with # are ignored.
      if (line.Length == 0 || line.StartsWith("#")) return;
      var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      switch (w[0])
      {
        case "frames":
          // "frames 3" runs Engine.Frame three times; zero or a negative count runs none.
          for (int i = int.Parse(w[1]); i > 0; i--) Engine.Frame();
          break;
        case "key":
          Input.keysDown.Add(Enum.Parse<KeyCode>(w[1]));
          break;
        case "axis":
          // Every word between the command and the last word forms the axis name, so "axis Mouse X
          // 0.5" sets "Mouse X" to 0.5.
          Input.axes[string.Join(" ", w[1..^1])] = F(w[^1]);
          break;
        case "mouse":
          Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
          break;
        case "button":
          int b = int.Parse(w[1]);
          // "down" marks the button held and pressed this frame; any other word clears both.
          Input.buttons[b] = w[2] == "down";
          Input.buttonsDown[b] = w[2] == "down";
          break;
        case "click":
          // The optional third word picks among active objects of that name, counting from 0. The
          // chosen object gets pointer down, pointer up, then its Button click if it has one.
          var g = Active(w[1]).ElementAtOrDefault(w.Length > 2 ? int.Parse(w[2]) : 0);
          if (g == null) { output.WriteLine("no " + w[1]); break; }
          Pointer(g, true);
          Pointer(g, false);
          g.GetComponent<Button>()?.onClick.Invoke();
          break;
        case "pointer":
          var p = Active(w[1]).FirstOrDefault();
          if (p == null) { output.WriteLine("no " + w[1]); break; }
          Pointer(p, w[2] == "down");
          break;
        case "dump":
          foreach (var o in Engine.objects.Where(o => o.activeInHierarchy)) output.WriteLine(Dump(o));
          break;
        default:
          output.WriteLine("unknown command: " + line);
          break;
      }
    }

    static void Pointer(GameObject g, bool down)
    {
      if (down) foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
      else foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData());
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static System.Collections.Generic.IEnumerable<GameObject> Active(string name)
    {
      return Engine.objects.Where(o => o.name == name && o.activeInHierarchy);
    }

    public static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

    public static string Dump(GameObject o)
    {
      var t = o.transform;
      Vector3 p = t.position, e = t.eulerAngles;
      var s = Path(t) + (o.tag == "Untagged" ? "" : " tag=" + o.tag) +
        $" pos={p.x:F2} {p.y:F2} {p.z:F2} rot={e.x:F1} {e.y:F1} {e.z:F1}";
      var text = o.GetComponent<Text>();
      // Line breaks are escaped so each object stays on one output line.
      if (text != null) s += " text=\"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"";
      var img = o.GetComponent<Image>();
      if (img != null) s += $" fill={img.fillAmount:F2}";
      if (t is RectTransform r) s += $" size={r.sizeDelta.x:F2}x{r.sizeDelta.y:F2}";
      var bh = o.GetComponent<Light2D.Examples.ButtonHelper>();
      if (bh != null) s += " pressed=" + bh.IsPressed;
      return s;
    }
  }
}
