/*
 * Start queues the image paths that are set, registers Received with the core bridge and sends the
 * first firmwareupdate sistr. Each later step is driven by replies that Received gets from the
 * bridge. A "complete" status advances to the next image, and after the last one Succeeded is
 * raised. A "fail" status sets the failed flag and asks for the Bluetooth state, and that reply
 * ends the run. The index, the failed flag and the image list are shared between Start and
 * Received.
 */
namespace SytavanFirmwareUpdater
{
    using System;
    using System.Collections.Generic;

    using Sytavan;
    using Sytavan.Bridge;

    /// <summary>
    /// Writes the given images to a named toy that is no longer linked, one after another: the
    /// Nordic and ST firmware, the animation data and its map, then the audio image from
    /// StartingBlock. The audio image goes over the toy's own Wi-Fi network, so before it the
    /// updater waits until the app says the phone has joined it (InterruptWait).
    /// </summary>
    public class FirmwareUpdater : IDisposable
    {
        public class ProgressEventArgs : EventArgs
        {
            public ProgressEventArgs(float progress)
            {
                this.Progress = progress;
            }

            /// <summary>All the images together, from 0 to 1.</summary>
            public float Progress { get; private set; }
        }

        public class FailedEventArgs : EventArgs
        {
        }

        public class BluetoothStateChangedArgs : EventArgs
        {
            public BluetoothStateChangedArgs(bool enabled)
            {
                this.Enabled = enabled;
            }

            public bool Enabled { get; private set; }
        }

        public event EventHandler<EventArgs> Succeeded;

        public event EventHandler<FailedEventArgs> Failed;

        public event EventHandler<ProgressEventArgs> Progress;

        public event EventHandler<EventArgs> WaitingForInterrupt;

        public event EventHandler<BluetoothStateChangedArgs> BluetoothStateChanged;

        private readonly string toyName;
        /// <summary>
        /// Each entry pairs the image name sent as "image" with its file path, kept in write order.
        /// Only paths that are set are added.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> images = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// This is the index of the image being written. It equals images.Count once every image
        /// has completed.
        /// </summary>
        private int current;
        /// <summary>
        /// Once set, only the getbthstate reply is handled, and all firmware messages are dropped.
        /// </summary>
        private bool failed;
        /// <summary>
        /// Dispose only sets this flag. Received then returns at once for every message.
        /// </summary>
        private bool disposed;

        public FirmwareUpdater(string toyName)
        {
            this.toyName = toyName;
        }

        public string NordicUpdatePath { get; set; }

        public string StUpdatePath { get; set; }

        public string AnimationDataPath { get; set; }

        public string AnimationDataMapPath { get; set; }

        public string AudioUpdatePath { get; set; }

        /// <summary>
        /// This value goes out as "startblock" with every image, not only with the audio image.
        /// </summary>
        public int StartingBlock { get; set; }

        public void Start()
        {
            // Start resets the list, the index and the failed flag, so a second run does not see
            // stale state.
            this.images.Clear();
            this.AddImage("nordic", this.NordicUpdatePath);
            this.AddImage("st", this.StUpdatePath);
            this.AddImage("animationdata", this.AnimationDataPath);
            this.AddImage("animationmap", this.AnimationDataMapPath);
            this.AddImage("audio", this.AudioUpdatePath);
            this.current = 0;
            this.failed = false;

            // The receiver is registered before the first write, so the reply to that write has
            // somewhere to go.
            FirmwareUpdaterCoreBridge.InitFirmwareUpdaterCore(this.Received);
            // With no paths set, the list is empty and Succeeded is raised at once, inside Start.
            this.WriteNextImage();
        }

        /// <summary>
        /// The phone has joined the toy's network: the audio image is written now.
        /// </summary>
        public void InterruptWait()
        {
            // Only the toy's name is sent. The core already knows which image is waiting.
            var parameters = new Dictionary<string, string> { { "robotname", this.toyName } };
            NativeBridge.SendSistr(IntPtr.Zero, SistrFactory.MakeSistr('f', "firmwareinterrupt", parameters));
        }

        public void Dispose()
        {
            this.disposed = true;
        }

        private void AddImage(string image, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                this.images.Add(new KeyValuePair<string, string>(image, path));
            }
        }

        private void WriteNextImage()
        {
            // Reaching exactly the count means every queued image has completed.
            if (this.current == this.images.Count)
            {
                this.Raise(this.Succeeded, EventArgs.Empty);
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                { "filepath", this.images[this.current].Value },
                { "robotname", this.toyName },
                { "image", this.images[this.current].Key },
                { "startblock", this.StartingBlock.ToString() }
            };
            NativeBridge.SendSistr(IntPtr.Zero, SistrFactory.MakeSistr('f', "firmwareupdate", parameters));
        }

        private void Received(SistrFactory.ParsedSistr sistr)
        {
            if (this.disposed)
            {
                return;
            }

            // After a failure the updater asks for the Bluetooth state, and reports it before the
            // failure itself.
            if (sistr.Name == "getbthstate" && this.failed)
            {
                this.Raise(this.BluetoothStateChanged, new BluetoothStateChangedArgs(sistr.DataDictionary["state"] == "on"));
                this.Raise(this.Failed, new FailedEventArgs());
                return;
            }

            // Non-firmware sistrs are dropped here, and after a failure so are all firmware ones.
            if (sistr.Type != 'f' || this.failed)
            {
                return;
            }

            var message = FirmwareMessageFactory.MakeFirmwareMessage(sistr);
            if (message == null)
            {
                return;
            }

            switch (message.Type)
            {
                case FirmwareMessage.FirmwareMessageType.FirmwareProgress:
                    // Progress spans all the images. For example, with 5 images, current 1 and
                    // progress 40, the result is (1 + 0.4) / 5 = 0.28.
                    var progress = (this.current + int.Parse(message.Data["progress"]) / 100f) / this.images.Count;
                    this.Raise(this.Progress, new ProgressEventArgs(progress));
                    break;
                case FirmwareMessage.FirmwareMessageType.FirmwareState:
                    if (message.Data["state"] == "waitinginterrupt")
                    {
                        // The listener is expected to call InterruptWait once the phone has joined
                        // the toy's network.
                        this.Raise(this.WaitingForInterrupt, EventArgs.Empty);
                    }
                    break;
                case FirmwareMessage.FirmwareMessageType.FirmwareStatus:
                    if (message.Data["status"] == "complete")
                    {
                        this.current++;
                        // The next write is sent from inside this handler, so each image starts
                        // only after the previous one reports complete.
                        this.WriteNextImage();
                    }
                    else if (message.Data["status"] == "fail")
                    {
                        // The flag is set before the read, so the getbthstate reply passes the
                        // check above and becomes the failure report.
                        this.failed = true;
                        NativeBridge.ReadBluetoothState();
                    }
                    break;
            }
        }

        /// <summary>
        /// Events with no subscribers are skipped, and the updater is passed as the sender.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
