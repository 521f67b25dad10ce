// Stand-in for the Unity engine, which does not run here: uGUI components and UnityEvents; graphics hold their values,
// buttons and toggles invoke their listeners, a scroll rect moves its content as Unity's does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }

		// A copy, so listeners added or removed while invoking take effect on the next call.
		public void Invoke()
		{
			foreach(UnityAction call in m_Calls.ToArray()) {
				call();
			}
		}
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach(UnityAction<T0> call in m_Calls.ToArray()) {
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	// Unity's default colours (ColorBlock.defaultColorBlock).
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color pressedColor { get; set; }

		public static ColorBlock defaultColorBlock {
			get {
				return new ColorBlock {
					normalColor = new Color(1f, 1f, 1f, 1f),
					pressedColor = new Color(200f / 255, 200f / 255, 200f / 255, 1f),
				};
			}
		}
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		// As in Unity, setting a new value calls the listeners, whoever sets it.
		public bool isOn {
			get { return m_IsOn; }
			set {
				if(m_IsOn == value) {
					return;
				}
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	// The content is anchored at the top left of the view: normalized 0 shows the left / bottom end, 1 the right / top.
	public class ScrollRect : Behaviour
	{
		public RectTransform content { get; set; }

		Vector2 ViewSize {
			get {
				var rect = transform as RectTransform;
				return rect == null ? new Vector2(0f, 0f) : rect.sizeDelta;
			}
		}
		float HiddenWidth { get { return Mathf.Max(0f, content.sizeDelta.x - ViewSize.x); } }
		float HiddenHeight { get { return Mathf.Max(0f, content.sizeDelta.y - ViewSize.y); } }

		public float horizontalNormalizedPosition {
			get {
				float hidden = HiddenWidth;
				return hidden <= 0f ? 0f : -content.anchoredPosition.x / hidden;
			}
			set {
				Vector2 pos = content.anchoredPosition;
				pos.x = -HiddenWidth * value;
				content.anchoredPosition = pos;
			}
		}

		public float verticalNormalizedPosition {
			get {
				float hidden = HiddenHeight;
				return hidden <= 0f ? 0f : 1f - content.anchoredPosition.y / hidden;
			}
			set {
				Vector2 pos = content.anchoredPosition;
				pos.y = HiddenHeight * (1f - value);
				content.anchoredPosition = pos;
			}
		}
	}

	public class GraphicRaycaster : Behaviour { }
}
