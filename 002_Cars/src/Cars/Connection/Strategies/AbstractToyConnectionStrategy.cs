using UnityEngine;

namespace Cars.Connection.Strategies
{
	/// <summary>
	/// Decides which of the toys a search finds is connected. Only toys whose name starts with
	/// NameFilter are offered.
	/// </summary>
	public abstract class AbstractToyConnectionStrategy : MonoBehaviour
	{
		[SerializeField]
		private string _nameFilter = "LM-";

		public string NameFilter
		{
			get { return _nameFilter; }
		}

		public abstract void OnStartedLookingForToys(IToyBoxAdapter toyBoxAdapter);

		public abstract bool IsToyConnectionAllowed(string toyName, sbyte rssi);
	}
}
