using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sytavan
{
    /// <summary>
    /// Thread safe singleton object which Unity main thread uses to dispatch events back onto the main unity thread
    /// </summary>
    class UnityEventQueue : MonoBehaviour
    {
        /// <summary>
        /// There is one instance per process. It is created on first access to Instance and kept
        /// across scene loads by Awake.
        /// </summary>
        private static UnityEventQueue _instance;
        private static readonly object InstanceLock = new object();
        private readonly Queue<UnityEvent> _queue = new Queue<UnityEvent>();

        /// <summary>
        /// Retrieves the static singleton instance of UnityEventQueue  
        /// </summary>
        public static UnityEventQueue Instance
        {            
            get
            {
                // The null check must stay inside the lock so that two threads calling the getter
                // at the same time create only one GameObject.
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        var instanceGameObj = new GameObject {name = typeof(UnityEventQueue).ToString()};
                        _instance = instanceGameObj.AddComponent<UnityEventQueue>();
                    }

                    return _instance;
                }

                
            }
        }

        public delegate void UnityEvent();

        /// <summary>
        /// Ensures the UnityEventQueue game object 
        /// does not get destroyed between levels 
        /// </summary>
        private void Awake()
        {
            // Ensure the game object is not destroyed between loaded levels,
            // so we can keep dispatching events when the user presses the back button
            // or quits the app.
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            // Runs every pending event on the main thread. The lock is held while the events run,
            // so Enqueue calls from other threads wait until the queue is empty. An event queued
            // by a handler on this thread runs in the same pass, because the lock is re-entrant.
            lock (_queue)
            {
                while (_queue.Count > 0)
                {
                    var t = _queue.Dequeue();
                    t();
                }         
            }
        }
         
        /// <summary>
        /// Raised whenever this object is destroyed, including at app exit. NativeBridge handles it
        /// by unregistering its callback and shutting down the native SDK.
        /// </summary>
        private void OnDestroy()
        {
            if (AppExiting != null)
            {
                AppExiting(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> AppExiting;
         
        /// <summary>
        /// Can be called from any thread. The event runs on the next Update.
        /// </summary>
        public void Enqueue(UnityEvent e)
        {
            lock (_queue)
            {
                _queue.Enqueue(e);
            }
        }
    }
}
