// Stand-in for the Unity engine: RectTransform, the UI components Image, Text and Button, pointer
// events and scene loading.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
  /// <summary>Its anchors and pivot sit at the parent's origin, so anchoredPosition is the local x y.</summary>
  public class RectTransform : Transform
  {
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 anchoredPosition
    {
      get { return localPosition; }
      set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
  }
}

namespace UnityEngine.Events
{
  public delegate void UnityAction();
  public class UnityEvent
  {
    readonly List<UnityAction> calls = new List<UnityAction>();
    public void AddListener(UnityAction call) { calls.Add(call); }
    public void Invoke() { foreach (var c in calls.ToArray()) c(); }
  }
}

namespace UnityEngine.UI
{
  public class Graphic : MonoBehaviour
  {
    public Color color = Color.white;
    public RectTransform rectTransform { get { return transform as RectTransform; } }
  }
  public class Image : Graphic
  {
    public float fillAmount = 1;
  }
  public class Text : Graphic
  {
    public string text = "";
    public int fontSize = 14;
  }
  public class Button : MonoBehaviour
  {
    public class ButtonClickedEvent : UnityEvent { }
    /// <summary>Listeners added at run time; a copy of the button starts with none.</summary>
    public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
  }
}

namespace UnityEngine.EventSystems
{
  public class PointerEventData { }
  public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
  public enum LoadSceneMode { Single, Additive }
  public class AsyncOperation : YieldInstruction { }

  /// <summary>A requested scene loads at the end of the frame, through the builder that the start
  /// registered in Engine.Scenes under its name.</summary>
  public static class SceneManager
  {
    public static void LoadScene(string sceneName)
    {
      if (!Engine.Scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
      Engine.sceneToLoad = sceneName;
    }
    public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
      LoadScene(sceneName);
      return new AsyncOperation();
    }
  }
}
