using System;

namespace Cars.Connection
{
	/// <summary>
	/// Unknown is 0: the phone's Bluetooth state before its first report.
	/// </summary>
	public enum BluetoothState
	{
		Unknown,
		Enabled,
		Disabled
	}

	public interface IBluetoothStateMonitor
	{
		event EventHandler<EventArgs> BluetoothEnabled;
		event EventHandler<EventArgs> BluetoothDisabled;

		void RequestBluetoothState();
	}
}
