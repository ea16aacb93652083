using UnityEngine;

namespace Cars.Utils
{
	/// <summary>
	/// An area of the screen given by its centre and half its width and height.
	/// </summary>
	public class RectangularArea
	{
		public RectangularArea()
		{
		}

		public RectangularArea(Vector2 center, float halfWidth, float halfHeight)
		{
			Center = center;
			HalfWidth = halfWidth;
			HalfHeight = halfHeight;
		}

		public RectangularArea(RectangularArea other) : this(other.Center, other.HalfWidth, other.HalfHeight)
		{
		}

		public Vector2 Center { get; set; }

		public float HalfWidth { get; set; }

		public float HalfHeight { get; set; }

		public float LeftEdge()
		{
			return Center.x - HalfWidth;
		}

		public float RightEdge()
		{
			return Center.x + HalfWidth;
		}

		public float BottomEdge()
		{
			return Center.y - HalfHeight;
		}

		public float TopEdge()
		{
			return Center.y + HalfHeight;
		}
	}
}
