/*
 * UI component that reports whether a pointer is held down on it: pointer down sets IsPressed, and
 * pointer up clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Light2D.Examples
{
	public class ButtonHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool IsPressed { get; private set; }

		public void OnPointerDown(PointerEventData eventData)
		{
			IsPressed = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			IsPressed = false;
		}
	}
}
