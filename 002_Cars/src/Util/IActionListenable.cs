using System;

namespace Util
{
	/// <summary>
	/// Something that runs the actions registered with it when its action happens.
	/// </summary>
	public interface IActionListenable
	{
		void AddActionListener(Action action);

		void RemoveActionListener(Action action);
	}
}
