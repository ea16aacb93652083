using Cars.Utils;
using UnityEngine;


namespace Drive
{
    /// <summary>
    /// Calculates drive commands based on a users touch on the drive canvas.
    /// Converts to (-1.0, 1.0), (1.0, 1.0), (-1.0, -1.0), and (1.0, -1.0).
    /// Clamps area to edges of the canvas;
    /// </summary>
    public class AnywhereTouchPositionCalculator
    {
        /// <summary>
        /// Upper limit for each half extent, so an active area is at most 200 by 200 screen units.
        /// </summary>
        private const float MAX_ACTIVE_AREA_SIZE = 100f;

        public AnywhereTouchPositionCalculator()
        {
            // Default 960 by 640 screen; the default active area is left as whatever
            // RectangularArea() gives.
            this.ScreenSize = new Vector2(960.0f, 640.0f);
            this.ActiveArea = new RectangularArea();
        }

        /// <summary>
        /// Constructor that accepts given values for activeArea and ScreenSize
        /// </summary>
        public AnywhereTouchPositionCalculator(Vector2 screenSize, RectangularArea activeArea)
        {
            ScreenSize = screenSize;
            SetActiveArea(activeArea);
        }

        /// <summary>
        /// The size of the touch screen drive area
        /// </summary>
        public Vector2 ScreenSize { get; set; }

        /// <summary>
        /// The area to clamp touch input to.
        /// </summary>
        public RectangularArea ActiveArea { get; set; }

        /// <summary>
        /// Initializes the values for this joystick
        /// </summary>
        /// <param name="screenSize">Screen Size</param>
        /// <param name="activeArea">Active Area</param>
        public void Set(Vector2 screenSize, RectangularArea activeArea)
        {
            ScreenSize = screenSize;
            SetActiveArea(activeArea);
        }

        public void SetActiveArea(RectangularArea activeArea)
        {
            RectangularArea clampedInputArea = ClampActiveArea(activeArea);

            ActiveArea = new RectangularArea(clampedInputArea);
        }

        /// <summary>
        /// When the center is off screen, the result is a zero-size area at the origin, so touches
        /// cannot map to drive input.
        /// </summary>
        public RectangularArea ClampActiveArea(RectangularArea area)
        {
            Vector2 clampedCenter = new Vector2();
            //  Elminates our offscreen active areas, when we want to ignore touch outside display.
            float halfWidth = 0;
            float halfHeight = 0;
            if (IsOffScreen(area.Center) == false)
            {
                clampedCenter = area.Center;
                // Each half extent is clamped to 0..100, for example a half width of 150 becomes
                // 100.
                halfWidth = Mathf.Clamp(area.HalfWidth, 0, MAX_ACTIVE_AREA_SIZE);
                halfHeight = Mathf.Clamp(area.HalfHeight, 0, MAX_ACTIVE_AREA_SIZE);
            }
            RectangularArea clampedArea = new RectangularArea(clampedCenter, halfWidth, halfHeight);
            return clampedArea;
        }

        public bool IsOffScreen(Vector2 position)
        {
            // Edges count as on screen: x = 0 and x = ScreenSize.x both return false.
            if (position.x < 0 || position.x > ScreenSize.x ||
                position.y < 0 || position.y > ScreenSize.y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a touch position to a position between (-1.0, 1.0), (1.0, 1.0), (-1.0, -1.0), and (1.0, -1.0).
        /// </summary>
        /// <param name="touchPosition">Touch position on screen.</param>
        public Vector2 ConvertTouchToPosition(Vector2 touchPosition)
        {
            Vector2 convertedPosition = new Vector2();

            Vector2 clampedTouchPosition = ClampedToActiveArea(touchPosition);

            // Example: center (200,200) with half sizes 100 and 50, and a touch at (350,220),
            // clamps to (300,220) and converts to (1.0, 0.4).
            Vector2 touchDistanceFromCenter = clampedTouchPosition - ActiveArea.Center;

            // A zero half width or half height, as in an off-screen area, divides by zero and
            // gives NaN or infinity.
            convertedPosition.x = touchDistanceFromCenter.x / ActiveArea.HalfWidth;
            convertedPosition.y = touchDistanceFromCenter.y / ActiveArea.HalfHeight;

            return convertedPosition;
        }

        private bool WithinActiveArea(Vector2 touchPosition)
        {
            if (touchPosition.x >= ActiveArea.LeftEdge() &&
                touchPosition.x <= ActiveArea.RightEdge() &&
                touchPosition.y >= ActiveArea.BottomEdge() &&
                touchPosition.y <= ActiveArea.TopEdge())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes an input vector and sets a max and min magnitude constraint so when normalizing the vector canvas size is irrelevant.
        /// </summary>
        private Vector2 ClampedToActiveArea(Vector2 inputVec)
        {
            // Manually find the edges of each boundary
            float xMin = ActiveArea.Center.x - ActiveArea.HalfWidth;
            float xMax = ActiveArea.Center.x + ActiveArea.HalfWidth;

            float yMin = ActiveArea.Center.y - ActiveArea.HalfHeight;
            float yMax = ActiveArea.Center.y + ActiveArea.HalfHeight;

            float x = Mathf.Clamp(inputVec.x, xMin, xMax);
            float y = Mathf.Clamp(inputVec.y, yMin, yMax);

            Vector2 clampedVec = new Vector2(x, y);
            return clampedVec;
        }
    }
}
