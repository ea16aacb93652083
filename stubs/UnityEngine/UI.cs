// Stand-in for the engine's UI controls (UnityEngine.UI). Controls keep their values and raise
// onValueChanged only when the value changes; the host clicks buttons with onClick.Invoke().
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Texture2D : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	/// <summary>The surface UI is drawn on; an overlay canvas has no camera.</summary>
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		/// <summary>Fills the mesh the graphic draws; nothing is drawn here.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}

	public class Image : Graphic
	{
		private Sprite _overrideSprite;

		public Sprite sprite { get; set; }

		/// <summary>Shown instead of the sprite while set; reads the sprite shown.</summary>
		public Sprite overrideSprite
		{
			get { return _overrideSprite != null ? _overrideSprite : sprite; }
			set { _overrideSprite = value; }
		}
		public float fillAmount { get; set; } = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float _value;

		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public bool wholeNumbers { get; set; }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float normalizedValue
		{
			get { return maxValue == minValue ? 0f : (value - minValue) / (maxValue - minValue); }
			set { this.value = minValue + value * (maxValue - minValue); }
		}

		/// <summary>Clamped to minValue..maxValue (and rounded with wholeNumbers); raises onValueChanged when it changes.</summary>
		public float value
		{
			get { return _value; }
			set
			{
				var v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
				if (v == _value)
					return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff { get; set; }

		/// <summary>The toggles of this group that are on.</summary>
		public IEnumerable<Toggle> ActiveToggles()
		{
			return Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.isOn);
		}

		public void SetAllTogglesOff()
		{
			foreach (var toggle in ActiveToggles())
				toggle.isOn = false;
		}
	}

	/// <summary>A switch; turning one on turns the others of its group off.</summary>
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool _isOn;

		public ToggleGroup group { get; set; }

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				if (value && group != null)
					foreach (var other in FindObjectsOfType<Toggle>())
						if (other != this && other.group == group)
							other.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>A list to pick from; value is the row picked.</summary>
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData(string text)
			{
				this.text = text;
			}

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private int _value;

		public List<OptionData> options { get; set; } = new List<OptionData>();

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public Text captionText { get; set; }

		public int value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;
				_value = value;
				onValueChanged.Invoke(value);
			}
		}

		/// <summary>Shows the picked row's text in the caption.</summary>
		public void RefreshShownValue()
		{
			if (captionText != null && _value >= 0 && _value < options.Count)
				captionText.text = options[_value].text;
		}
	}

	/// <summary>A scrolling view; 1 is the top, 0 the left. A drag moves it by the pointer's
	/// movement in pixels over the content's size, and it stops when the drag ends.</summary>
	public class ScrollRect : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
	{
		public class ScrollRectEvent : UnityEngine.Events.UnityEvent<Vector2>
		{
		}

		public float verticalNormalizedPosition { get; set; } = 1f;

		public float horizontalNormalizedPosition { get; set; }

		public Vector2 contentSize { get; set; } = new Vector2(1000f, 1000f);

		public Vector2 velocity { get; set; }

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			velocity = Vector2.zero;
		}

		public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / contentSize.x);
			verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - eventData.delta.y / contentSize.y);
			velocity = Time.deltaTime > 0f ? eventData.delta / Time.deltaTime : eventData.delta;
			onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
		}

		public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			velocity = Vector2.zero;
		}
	}

	/// <summary>The vertices a graphic fills.</summary>
	public class VertexHelper
	{
		public int currentVertCount { get; private set; }

		public void Clear()
		{
			currentVertCount = 0;
		}
	}
}
