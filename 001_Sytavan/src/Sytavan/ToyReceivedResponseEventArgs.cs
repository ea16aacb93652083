/*
 * Sealed event data wrapping one Response object, set in the constructor and read-only to
 * handlers.
 */
using System;

namespace Sytavan {
    [Serializable]
    public sealed class ToyReceivedResponseEventArgs : EventArgs {

		#region public properties

		public Response Response { get; private set; }

		#endregion

		#region constructors

		public ToyReceivedResponseEventArgs(Response response) {
            Response = response;
        }

		#endregion
    }
}
