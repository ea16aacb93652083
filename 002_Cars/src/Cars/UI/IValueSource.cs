/*
 * A float source that can be polled or watched through ValueUpdated.
 */
using System;

namespace Cars.UI
{
	public interface IValueSource
	{
        event EventHandler<ValueChangedEventArgs> ValueUpdated;

		float GetCurrentValue();
	}
}
