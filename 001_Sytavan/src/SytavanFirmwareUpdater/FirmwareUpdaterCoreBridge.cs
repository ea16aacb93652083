namespace SytavanFirmwareUpdater
{
    using System;
    using System.Runtime.InteropServices;

    using Sytavan;

    /// <summary>
    /// The updater's own line to the native core. While the bridge is paused for an update, the
    /// core's replies reach the running updater through it, on the main thread.
    /// </summary>
    public static class FirmwareUpdaterCoreBridge
    {
        private const string DllName = "Core";

        private delegate void SistrReceivedHandler(IntPtr sistrObject, string sistr);

        // One delegate for the native side to hold: kept alive here, and the same one unregistered.
        private static readonly SistrReceivedHandler SistrReceivedCallback = SistrReceived;

        private static Action<SistrFactory.ParsedSistr> _receiver;

        internal static void InitFirmwareUpdaterCore(Action<SistrFactory.ParsedSistr> receiver)
        {
            _receiver = receiver;
            SCB_registerReceivedSistrCallback(SistrReceivedCallback);
        }

        /// <summary>
        /// Stops the core's replies from reaching the updater; the bridge takes them again when it
        /// resumes.
        /// </summary>
        public static void FinalFirmwareUpdaterCore()
        {
            SCB_unregisterReceivedSistrCallback(SistrReceivedCallback);
            _receiver = null;
        }

        [AOT.MonoPInvokeCallback(typeof(SistrReceivedHandler))]
        private static void SistrReceived(IntPtr sistrObject, string sistr)
        {
            var parsedSistr = SistrFactory.ParseSistr(sistr);
            if (parsedSistr == null)
            {
                return;
            }

            UnityEventQueue.Instance.Enqueue(new UnityEventQueue.UnityEvent(delegate()
            {
                if (_receiver != null)
                {
                    _receiver(parsedSistr);
                }
            }));
        }

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_registerReceivedSistrCallback(SistrReceivedHandler callback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_unregisterReceivedSistrCallback(SistrReceivedHandler callback);
    }
}
