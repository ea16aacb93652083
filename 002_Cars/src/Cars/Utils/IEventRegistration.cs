/*
 * A registration that raises ReceivedEvent and can be detached through Unregister.
 */
using System;

namespace Cars.Utils
{
    public interface IEventRegistration
    {
        event EventHandler<EventArgs> ReceivedEvent;
        void Unregister();
    }
}
