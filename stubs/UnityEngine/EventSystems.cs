// Stand-in for the engine's pointer events (UnityEngine.EventSystems): the host calls a component's
// handler with a PointerEventData, as the event system does for a touch on it.
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public class BaseEventData
	{
	}

	/// <summary>Passes pointer events on to what the scene wires to it; here only switched on and off.</summary>
	public class EventTrigger : MonoBehaviour
	{
	}

	public class PointerEventData : BaseEventData
	{
		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 pressPosition { get; set; }

		public Vector2 delta { get; set; }

		public Camera enterEventCamera { get; set; }

		public Camera pressEventCamera { get; set; }

		public GameObject pointerDrag { get; set; }
	}
}

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static Camera _main;

		/// <summary>Screen and world coincide, as on an overlay canvas.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// Unity projects the point through the camera's view and projection; this stub hands
			// it back unchanged.
			return position;
		}

		/// <summary>The camera rendering now: here, the main one.</summary>
		public static Camera current
		{
			get { return main; }
		}

		/// <summary>The enabled cameras.</summary>
		public static Camera[] allCameras
		{
			get { return System.Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
		}

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				if (_main == null)
					_main = FindObjectsOfType<Camera>().FirstOrDefaultTagged();
				return _main;
			}
		}
	}

	internal static class CameraExtensions
	{
		public static Camera FirstOrDefaultTagged(this Camera[] cameras)
		{
			foreach (var camera in cameras)
				if (camera.CompareTag("MainCamera"))
					return camera;
			return null;
		}
	}

	[System.Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 size
		{
			get { return new Vector2(width, height); }
		}

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	/// <summary>A UI element's box: sizeDelta wide and high, its pivot in the middle, at its position.
	/// The screen and the world coincide, as on an overlay canvas.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		public Rect rect
		{
			// Unity sizes the rect from the anchors as well, and sizeDelta equals the size only
			// when the anchors meet; this stub always takes sizeDelta as the size.
			get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// This stub ignores the camera and the rect's rotation and scale, and always returns
			// true; Unity casts through the camera onto the rect's plane and can return false.
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
			return rect.rect.Contains(local);
		}
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	[System.Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>A curve through its keys, straight between them.</summary>
	[System.Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (var i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					var a = keys[i - 1];
					var b = keys[i];
					// This stub draws a straight line between neighbouring keys, unlike Unity,
					// which bends the curve by each key's tangents.
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}
}
