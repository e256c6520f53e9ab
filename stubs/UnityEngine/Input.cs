// Stand-in for the Unity engine: Input and Cursor, set by the start from typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode { None = 0, E = 101, Q = 113 }
  public enum CursorLockMode { None, Locked, Confined }

  public static class Cursor
  {
    public static bool visible = true;
    public static CursorLockMode lockState = CursorLockMode.None;
  }

  public static class Input
  {
    /// <summary>Stand-in host API: what the start sets.</summary>
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    public static readonly bool[] buttons = new bool[3];
    public static readonly bool[] buttonsDown = new bool[3];
    public static Vector3 mousePosition;

    public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0; }
    public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    public static bool GetMouseButton(int button) { return buttons[button]; }
    public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }

    /// <summary>Keys and button presses are down for one frame only.</summary>
    internal static void EndFrame()
    {
      keysDown.Clear();
      for (int i = 0; i < buttonsDown.Length; i++) buttonsDown[i] = false;
    }
  }
}
