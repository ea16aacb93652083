using UnityEngine;              // Needed for MonoBehaviour
using UnityEngine.UI;           // Needed for Image

namespace Drive
{
	/// <summary>
	/// This class handles the joystick UI and internal states
	/// </summary>
	public abstract class AbstractJoystickBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Returns the joystick UI and its internal state to the starting state.
		/// </summary>
		public abstract void Reset();
	}
}
