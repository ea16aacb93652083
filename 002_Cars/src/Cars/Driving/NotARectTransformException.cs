/*
 * Exception with a fixed message saying the component needs a RectTransform.
 */
using System;

namespace Cars.Driving
{
  [Serializable]
  internal class NotARectTransformException : Exception
  {
    public NotARectTransformException()
      : base("Can only be placed on a game object with a RectTransform, such as a UI component.")
    {
    }
  }
}
