using UnityEngine;
using UnityEngine.UI;

namespace Sytavan
{
	/// <summary>
	/// Connection lifecycle. MainAppCorrupt is a separate terminal state, apart from FailedConnect.
	/// </summary>
	public enum ToyState
	{
		Disconnected,
		Connecting,
		Connected,
		FailedConnect,
		Disconnecting,
		MainAppCorrupt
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
