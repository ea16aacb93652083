/*
 * Base component declaring backgrounded, unbackgrounded and manually unbackgrounded events;
 * subclasses decide when to raise them through the protected virtual methods, which they may
 * override.
 */
using System;
using UnityEngine;

namespace ModulePresentationV2
{
    public abstract class AbstractBackgroundedMonitorBehaviour : MonoBehaviour, IBackgroundedMonitor
    {
        public event EventHandler<EventArgs> Backgrounded;
        public event EventHandler<EventArgs> UnBackgrounded;
        public event EventHandler<EventArgs> ManuallyUnBackgrounded;

        protected virtual void OnBackgrounded(EventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            EventHandler<EventArgs> handler = Backgrounded;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnUnBackgrounded(EventArgs e)
        {
            EventHandler<EventArgs> handler = UnBackgrounded;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnManuallyUnBackgrounded(EventArgs e)
        {
            EventHandler<EventArgs> handler = ManuallyUnBackgrounded;
            if (handler != null) handler(this, e);
        }
    }
}
