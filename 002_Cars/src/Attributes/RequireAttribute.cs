using UnityEngine;

namespace Attributes
{
	/// <summary>
	/// Marks a serialized field that must be set in the inspector.
	/// </summary>
	public class RequireAttribute : PropertyAttribute
	{
	}
}
