/*
 * Carries a parsed sistr from NativeBridge to ReceivedSistr subscribers, together with the native
 * pointer it arrived with.
 */
using System;

namespace Sytavan.Bridge {
	[Serializable]
	public sealed class ReceivedSistrEventArgs : EventArgs
	{
        public ReceivedSistrEventArgs(IntPtr sistrObject, SistrFactory.ParsedSistr sistr)
		{
            SistrObject = sistrObject;
            Sistr = sistr;
		}
        public IntPtr SistrObject {get; private set;}
        public SistrFactory.ParsedSistr Sistr { get; private set; }
	} // ReceivedSistrEventArgs	
} // Sytavan.Bridge
