using System;

namespace Cars.Driving
{
  /// <summary>
  /// A touch control that tells where the finger is, and when a touch starts and ends.
  /// </summary>
  public interface IPositionChangedReporter
  {
    event EventHandler<PositionEventArgs> PositionChanged;

    event EventHandler<PositionEventArgs> TouchStarted;

    event EventHandler<PositionEventArgs> TouchEnded;
  }
}
