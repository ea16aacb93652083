/*
 * Event data carrying a single stats ID string; the value is set once in the constructor and
 * cannot be changed later.
 */
using System;

namespace Sytavan {
    [Serializable]
    public class StatsIDReceivedEventArgs : System.EventArgs
    {
		#region constructors
        
		public StatsIDReceivedEventArgs(string statsID)
        {
            StatsID = statsID;
        }

		#endregion

		#region public properties

        public string StatsID { get; private set; }

		#endregion
    }
}
