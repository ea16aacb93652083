/*
 * Carries one text message as event data, set only once in the constructor and read-only
 * afterward.
 */
using System;

namespace Cars.SytavanPlatform
{
    public class PublishHandlerMessageEventArgs : EventArgs
    {
        public PublishHandlerMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
