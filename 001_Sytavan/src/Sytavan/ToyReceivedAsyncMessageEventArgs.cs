/*
 * Sealed event data that wraps one AsyncMessage for event handlers; the reference is stored as
 * given and exposed read-only.
 */
using System;

namespace Sytavan {

    [Serializable]
    public sealed class ToyReceivedAsyncMessageEventArgs : EventArgs {

		#region public properties

		public AsyncMessage AsyncMessage { get; private set; }

		#endregion

		#region constructors

        public ToyReceivedAsyncMessageEventArgs(AsyncMessage asyncMessage) {
            AsyncMessage = asyncMessage;
        }

		#endregion
    }
}
