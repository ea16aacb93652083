/*
 * Carries the list of pending update kinds, built either from update names or from an already
 * typed list.
 */
using System.Collections.Generic;
using System;

namespace Sytavan {
    public class PendingUpdatesEventArgs : System.EventArgs 
	{
		#region public enum PendingUpdateFlags

		public enum PendingUpdateFlags 
		{
			None = 0,
			St = 1,
			Nordic = 2,
			ESP2886 = 3,
			Audio = 4,
			Animations = 5,
			St_Bootloader = 6
		}

		#endregion
		
		#region private fields

		private IDictionary<string, PendingUpdateFlags> _pendingUpdatesMap = null;

		#endregion
		
		#region constructors
		
		/// <summary>
		/// Each name is lower-cased and looked up in the map, so "ST" matches St; names not in the
		/// map are dropped and repeats are kept in order, so {"ST", "x", "audio"} gives [St,
		/// Audio]. The array and its entries must not be null.
		/// </summary>
		public PendingUpdatesEventArgs(string[] pendingUpdates)
		{
			_pendingUpdatesMap = new Dictionary<string, PendingUpdateFlags>
			{
				{ "none", PendingUpdateFlags.None },
				{ "st", PendingUpdateFlags.St },
				{ "nordic", PendingUpdateFlags.Nordic },
				{ "esp2886", PendingUpdateFlags.ESP2886 },
				{ "audio", PendingUpdateFlags.Audio },
				{ "animations", PendingUpdateFlags.Animations },
				{ "st_bootloader", PendingUpdateFlags.St_Bootloader }
			};

			List<PendingUpdateFlags> updatesList = new List<PendingUpdateFlags>();

			for (int i = 0; i < pendingUpdates.Length; i++)
			{
				PendingUpdateFlags updateFlag;
				if (_pendingUpdatesMap.TryGetValue (pendingUpdates [i].ToLower (), out updateFlag)) {
					updatesList.Add (updateFlag);
				}
			}

			PendingUpdates = updatesList;
		}
		
		public PendingUpdatesEventArgs(List<PendingUpdateFlags> pendingUpdates)
		{
			_pendingUpdatesMap = new Dictionary<string, PendingUpdateFlags>
			{
				{ "none", PendingUpdateFlags.None },
				{ "st", PendingUpdateFlags.St },
				{ "nordic", PendingUpdateFlags.Nordic },
				{ "esp2886", PendingUpdateFlags.ESP2886 },
				{ "audio", PendingUpdateFlags.Audio },
				{ "animations", PendingUpdateFlags.Animations },
				{ "st_bootloader", PendingUpdateFlags.St_Bootloader }
			};

			// The given list is stored by reference, not copied, so later changes by the caller
			// show through this property.
			PendingUpdates = pendingUpdates;
		}

		#endregion

		#region public properties

		public List<PendingUpdateFlags> PendingUpdates { get; private set; }
		
		#endregion
    }
}
