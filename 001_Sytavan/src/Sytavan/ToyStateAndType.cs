using UnityEngine;
using UnityEngine.UI;

namespace Sytavan
{
	/// <summary>
	/// Connection lifecycle. MainAppCorrupt is a separate terminal state, apart from FailedConnect.
	/// The states after it are those the car reports with toychangedstate once connected.
	/// </summary>
	public enum ToyState
	{
		Disconnected,
		Connecting,
		Connected,
		FailedConnect,
		Disconnecting,
		MainAppCorrupt,
		NotConnected,
		Initialized,
		Handshook,
		ProtocolRevalidated,
		Ready,
		FirmwareUpdate,
		Upgrading,
		LPMode,
		RawMotor,
		FForce,
		Pluggedin,
		ShuttingDown
	}

	/// <summary>
	/// None is 0, so a default ToyType means no toy. Add new kinds at the end, or the numbers of
	/// existing kinds will shift.
	/// </summary>
	public enum ToyType
	{
		None,
		BB8,
		ForceBand,
		LMQ,
		Ollie,
		SPRK,
		R2D2,
		Classic,
		BB9E,
		SytavanMini,
		R2Q5
	}
}
