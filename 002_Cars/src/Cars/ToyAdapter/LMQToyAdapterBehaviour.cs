/*
 * Exposes a Unity scene singleton that forwards every call on the ILMQToyAdapter interface to an
 * inner LMQToyAdapter and re-publishes the inner adapter's events as its own. Awake builds the
 * inner adapter from the serialized container and attaches one private handler per inner event.
 * Each handler re-raises the matching outer event with this behaviour as sender, so listeners
 * never see the inner object as sender. Commands, requests and properties are plain pass-throughs.
 * CleanUp, which OnDestroy also runs, detaches those same handlers and then cleans up the inner
 * adapter, so the subscribe and unsubscribe lists have to be kept in step.
 */
using System;
using Cars.APIinterfaces;
using Cars.Connection;
using Cars.Core;
using Cars.Sensors;
using Cars.Utils;
using Sytavan;
using UnityEngine;

namespace Cars.ToyAdapter
{
    /// <summary>
    /// Derives from the singleton base and also implements the interface it wraps. Callers can
    /// therefore use it anywhere an ILMQToyAdapter is expected, while all real work happens in the
    /// inner instance.
    /// </summary>
    public class LMQToyAdapterBehaviour : SingletonBehaviour<LMQToyAdapterBehaviour>, ILMQToyAdapter
    {
        /// <summary>
        /// Inner adapter that every member delegates to. It stays null until Awake runs, so any
        /// member other than State and CleanUp that is used before then throws
        /// NullReferenceException.
        /// </summary>
        private ILMQToyAdapter _lmqAdapter;

        /// <summary>
        /// Assigned in the Unity inspector and handed to the inner adapter's constructor in Awake;
        /// nothing else in this class reads it.
        /// </summary>
        [SerializeField]
        private ToyBoxAdapterContainerBehaviour _toyBoxAdapterContainer;

        /// <summary>
        /// Each public event below is fed only by the private handler of the same kind that Awake
        /// attaches to the inner adapter; this class never raises them on its own initiative.
        /// </summary>
        public event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;

        public event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;

        public event EventHandler<CapacitiveTouchEventArgs> CapacitiveTouchResponseReceived;

        public event EventHandler<EventArgs> ExecuteAnimationBundleComplete;

        public event EventHandler<EventArgs> DeepSleepInitiated;

        public event EventHandler<EventArgs> UploadAnimationBundleComplete;

        /// <summary>
        /// Event raised after receiving NordicVersion response from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<ToyVersionReceivedEventArgs> NordicVersionReceived;

        /// <summary>
        /// Event raised after receiving StVersion response from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<ToyVersionReceivedEventArgs> StVersionReceived;

        /// <summary>
        /// Event raised after receiving Volume response from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<VolumeReceivedEventArgs> VolumeReceived;

        /// <summary>
        /// Event raised after receiving the battery percentage from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<FloatEventArgs> BatteryPercentageReceived;

        /// <summary>
        /// Event raised after receiving animation version from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<AnimationVersionEventArgs> AnimationVersionReceived;

        /// <summary>
        /// Event raised after receiving the battery plugged-in state from the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<BooleanEventArgs> BatteryPluggedInStateReceived;

        /// <summary>
        /// Event raised after receiving the macaddress from the wifi module of the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<StringEventArgs> MacAddressReceived;

        /// <summary>
        /// Event raised after receiving the pending updates of the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<PendingUpdatesEventArgs> PendingUpdatesReceived;

        /// <summary>
        /// Event raised after receiving the power options of the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<PowerOptionEventArgs> PowerOptionsReceived;

        /// <summary>
        /// Event raised after receiving the audio CRC of the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<AudioCRCEventArgs> AudioCRCReceived;

        /// <summary>
        /// Event raised after receiving the WiFi MAC id of the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<WifiMACEventArgs> WifiMACReceived;

        /// <summary>
        /// Event raised when the configuration of the <see cref="Toy"/> has been saved
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationSaved;

        /// <summary>
        /// Event raised when the SDK has detected a collision
        /// </summary>
        public event EventHandler<EventArgs> CollisionDetected;

        /// <summary>
        /// Event raised when the SDK has detected a maneuver
        /// </summary>
        public event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        /// <summary>
        /// Event raised after receiving an Async Message of type
        /// LastAudioBlockWritten on the <see cref="LMQToy"/>
        /// </summary>
        public event EventHandler<LastAudioBlockReceived> LastAudioBlockWrittenReceived;

        /// <summary>
        /// Creates the inner adapter and subscribes 21 handlers. A second call would replace
        /// _lmqAdapter, and CleanUp would then detach only from the newer instance.
        /// </summary>
        public void Awake()
        {
            _lmqAdapter = new LMQToyAdapter(_toyBoxAdapterContainer);
            // The handlers added here must match the removals in CleanUp one for one. A handler
            // added here but not removed there leaves the inner adapter holding a reference to
            // this behaviour after it is destroyed.
            _lmqAdapter.ReceivedResponse += _lmqAdapter_ReceivedResponse;
            _lmqAdapter.ReceivedAsyncMessage += _lmqAdapter_ReceivedAsyncMessage;
            _lmqAdapter.CapacitiveTouchResponseReceived += _lmqAdapter_CapacitiveTouchResponseReceived;
            _lmqAdapter.ExecuteAnimationBundleComplete += _lmqAdapter_ExecuteAnimationBundleComplete;
            _lmqAdapter.DeepSleepInitiated += _lmqAdapter_DeepSleepInitiated;
            _lmqAdapter.UploadAnimationBundleComplete += _lmqAdapter_UploadAnimationBundleComplete;
            _lmqAdapter.NordicVersionReceived += _lmqAdapter_NordicVersionReceived;
            _lmqAdapter.StVersionReceived += _lmqAdapter_StVersionReceived;
            _lmqAdapter.VolumeReceived += _lmqAdapter_VolumeReceived;
            _lmqAdapter.BatteryPercentageReceived += _lmqAdapter_BatteryPercentageReceived;
            _lmqAdapter.AnimationVersionReceived += _lmqAdapter_AnimationVersionReceived;
            _lmqAdapter.BatteryPluggedInStateReceived += _lmqAdapter_BatteryPluggedInStateReceived;
            _lmqAdapter.MacAddressReceived += _lmqAdapter_MacAddressReceived;
            _lmqAdapter.PowerOptionsReceived += _lmqAdapter_PowerOptionsReceived;
            // The inner PendingUpdatesReceived is routed through the handler named
            // PendingUpdateFlagsReceived. CleanUp uses that same handler name to remove it.
            _lmqAdapter.PendingUpdatesReceived += _lmqAdapter_PendingUpdateFlagsReceived;
            _lmqAdapter.AudioCRCReceived += _lmqAdapter_AudioCRCReceived;
            _lmqAdapter.WifiMACReceived += _lmqAdapter_WifiMACReceived;
            _lmqAdapter.ConfigurationSaved += _lmqAdapter_ConfigurationSaved;
            _lmqAdapter.CollisionDetected += _lmqAdapter_CollisionDetected;
            _lmqAdapter.ManeuverDetected += _lmqAdapter_LmqAdapterOnManeuverDetected;
            _lmqAdapter.LastAudioBlockWrittenReceived += _lmqAdapter_LastAudioBlockWrittenReceived;
        }

        /// <summary>
        /// This handler, the collision handler and the pending-update handler forward through the
        /// Raise extension, passing this as sender along with the original args.
        /// </summary>
        private void _lmqAdapter_LastAudioBlockWrittenReceived(object sender, LastAudioBlockReceived e)
        {
            LastAudioBlockWrittenReceived.Raise(this, e);
        }

        private void _lmqAdapter_CollisionDetected(object sender, EventArgs e)
        {
            CollisionDetected.Raise(this, e);
        }

        private void _lmqAdapter_ConfigurationSaved(object sender, EventArgs e)
        {
            // Unlike the other forwarding handlers, this one calls Raise with no arguments, so
            // neither this behaviour nor the inner adapter's args are passed along.
            ConfigurationSaved.Raise();
        }

        private void _lmqAdapter_PendingUpdateFlagsReceived(object sender, PendingUpdatesEventArgs e)
        {
            PendingUpdatesReceived.Raise(this, e);
        }

        /// <summary>
        /// An event with no subscribers is skipped rather than invoked. The same check-then-invoke
        /// shape repeats in each handler from here down to the maneuver handler, and each passes
        /// this as sender with the inner args untouched.
        /// </summary>
        private void _lmqAdapter_BatteryPluggedInStateReceived(object sender, BooleanEventArgs e)
        {
            if (BatteryPluggedInStateReceived != null)
            {
                BatteryPluggedInStateReceived(this, e);
            }
        }

        private void _lmqAdapter_PowerOptionsReceived(object sender, PowerOptionEventArgs e)
        {
            if (PowerOptionsReceived != null)
            {
                PowerOptionsReceived(this, e);
            }
        }

        private void _lmqAdapter_AnimationVersionReceived(object sender, AnimationVersionEventArgs e)
        {
            if (AnimationVersionReceived != null)
            {
                AnimationVersionReceived(this, e);
            }
        }

        private void _lmqAdapter_CapacitiveTouchResponseReceived(object sender, CapacitiveTouchEventArgs e)
        {
            if (CapacitiveTouchResponseReceived != null)
            {
                CapacitiveTouchResponseReceived(this, e);
            }
        }

        private void _lmqAdapter_MacAddressReceived(object sender, StringEventArgs e)
        {
            if (MacAddressReceived != null)
            {
                MacAddressReceived(this, e);
            }
        }

        private void _lmqAdapter_BatteryPercentageReceived(object sender, FloatEventArgs e)
        {
            if (BatteryPercentageReceived != null)
            {
                BatteryPercentageReceived(this, e);
            }
        }

        private void _lmqAdapter_NordicVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            if (NordicVersionReceived != null)
            {
                NordicVersionReceived(this, e);
            }
        }

        private void _lmqAdapter_StVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            if (StVersionReceived != null)
            {
                StVersionReceived(this, e);
            }
        }

        private void _lmqAdapter_VolumeReceived(object sender, VolumeReceivedEventArgs e)
        {
            if (VolumeReceived != null)
            {
                VolumeReceived(this, e);
            }
        }

        /// <summary>
        /// Forwards the inner adapter's generic ReceivedResponse with only the sender changed.
        /// Nothing about the response is inspected here.
        /// </summary>
        private void _lmqAdapter_ReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
        {
            if (ReceivedResponse != null)
            {
                ReceivedResponse(this, e);
            }
        }

        private void _lmqAdapter_DeepSleepInitiated(object sender, EventArgs e)
        {
            if (DeepSleepInitiated != null)
            {
                DeepSleepInitiated(this, e);
            }
        }

        private void _lmqAdapter_ReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
        {
            if (ReceivedAsyncMessage != null)
            {
                ReceivedAsyncMessage(this, e);
            }
        }

        private void _lmqAdapter_ExecuteAnimationBundleComplete(object sender, EventArgs e)
        {
            if (ExecuteAnimationBundleComplete != null)
            {
                ExecuteAnimationBundleComplete(this, e);
            }
        }

        private void _lmqAdapter_UploadAnimationBundleComplete(object sender, EventArgs e)
        {
            if (UploadAnimationBundleComplete != null)
            {
                UploadAnimationBundleComplete(this, e);
            }
        }

        private void _lmqAdapter_AudioCRCReceived(object sender, AudioCRCEventArgs e)
        {
            if (AudioCRCReceived != null)
            {
                AudioCRCReceived(this, e);
            }
        }

        private void _lmqAdapter_WifiMACReceived(object sender, WifiMACEventArgs e)
        {
            if (WifiMACReceived != null)
            {
                WifiMACReceived(this, e);
            }
        }

        /// <summary>
        /// The handler name differs from the event name, but this is the handler attached in Awake
        /// and detached in CleanUp for ManeuverDetected.
        /// </summary>
        private void _lmqAdapter_LmqAdapterOnManeuverDetected(object sender, ManeuverDetectedEventArgs e)
        {
            if (ManeuverDetected != null)
            {
                ManeuverDetected(this, e);
            }
        }

        /// <summary>
        /// Handlers are detached and the inner adapter is cleaned up before the base singleton
        /// teardown runs. As a result, no forwarded event reaches this behaviour while destruction
        /// proceeds.
        /// </summary>
        protected override void OnDestroy()
        {
            CleanUp();
            base.OnDestroy();
        }

        public string Identifier
        {
            // Identifier, Name and SensorControl read straight from the inner adapter with no null
            // check, unlike State below.
            get { return _lmqAdapter.Identifier; } //Read Only
        }

        public string Name
        {
            get { return _lmqAdapter.Name; }
        }

        public SensorControl SensorControl
        {
            get { return _lmqAdapter.SensorControl; } //Read Only
        }

        /// <summary>
        /// Returns Disconnected whenever the inner adapter does not exist, for example before Awake
        /// or after its constructor threw, so State can be polled at any time without throwing.
        /// </summary>
        public ToyState State
        {
            //Read Only
            get { return _lmqAdapter != null ? _lmqAdapter.State : ToyState.Disconnected; }
        }

        /// <summary>
        /// The defaults are passed through unchanged. For example, a call with no arguments sends
        /// method 2, thresholds 180 and 180, speeds 130 and 130 and a dead time of 100 to the inner
        /// adapter, which alone interprets them.
        /// </summary>
        public void ConfigureCollisionDetection(int method = 2, int xThreshold = 180, int xSpeed = 130,
            int yThreshold = 180, int ySpeed = 130, int deadTime = 100)
        {
            _lmqAdapter.ConfigureCollisionDetection(method, xThreshold, xSpeed, yThreshold, ySpeed, deadTime);
        }

        /// <summary>
        /// Enabling and disabling only toggle detection inside the inner adapter. Detections
        /// surface through CollisionDetected by way of the forwarding handler.
        /// </summary>
        public void EnableCollisionDetection()
        {
            _lmqAdapter.EnableCollisionDetection();
        }

        public void DisableCollisionDetection()
        {
            _lmqAdapter.DisableCollisionDetection();
        }


        /// <summary>
        /// Public, so callers can tear down early. A later call, as OnDestroy makes, repeats the
        /// removals, which are no-ops for handlers already removed, and calls the inner CleanUp a
        /// second time. _lmqAdapter is not set to null afterwards, so pass-through members still
        /// reach the cleaned-up inner adapter.
        /// </summary>
        public void CleanUp()
        {
            // Skips everything when Awake never ran, so destroying an uninitialised object does
            // not throw here.
            if (_lmqAdapter != null)
            {
                _lmqAdapter.CapacitiveTouchResponseReceived -= _lmqAdapter_CapacitiveTouchResponseReceived;
                _lmqAdapter.ReceivedResponse -= _lmqAdapter_ReceivedResponse;
                _lmqAdapter.ReceivedAsyncMessage -= _lmqAdapter_ReceivedAsyncMessage;
                _lmqAdapter.ExecuteAnimationBundleComplete -= _lmqAdapter_ExecuteAnimationBundleComplete;
                _lmqAdapter.DeepSleepInitiated -= _lmqAdapter_DeepSleepInitiated;
                _lmqAdapter.UploadAnimationBundleComplete -= _lmqAdapter_UploadAnimationBundleComplete;
                _lmqAdapter.NordicVersionReceived -= _lmqAdapter_NordicVersionReceived;
                _lmqAdapter.StVersionReceived -= _lmqAdapter_StVersionReceived;
                _lmqAdapter.VolumeReceived -= _lmqAdapter_VolumeReceived;
                _lmqAdapter.BatteryPercentageReceived -= _lmqAdapter_BatteryPercentageReceived;
                _lmqAdapter.AnimationVersionReceived -= _lmqAdapter_AnimationVersionReceived;
                _lmqAdapter.BatteryPluggedInStateReceived -= _lmqAdapter_BatteryPluggedInStateReceived;
                _lmqAdapter.MacAddressReceived -= _lmqAdapter_MacAddressReceived;
                _lmqAdapter.PowerOptionsReceived -= _lmqAdapter_PowerOptionsReceived;
                _lmqAdapter.PendingUpdatesReceived -= _lmqAdapter_PendingUpdateFlagsReceived;
                _lmqAdapter.AudioCRCReceived -= _lmqAdapter_AudioCRCReceived;
                _lmqAdapter.WifiMACReceived -= _lmqAdapter_WifiMACReceived;
                _lmqAdapter.ConfigurationSaved -= _lmqAdapter_ConfigurationSaved;
                _lmqAdapter.CollisionDetected -= _lmqAdapter_CollisionDetected;
                _lmqAdapter.ManeuverDetected -= _lmqAdapter_LmqAdapterOnManeuverDetected;
                _lmqAdapter.LastAudioBlockWrittenReceived -= _lmqAdapter_LastAudioBlockWrittenReceived;
                // The inner cleanup runs only after every handler is detached, so anything it
                // raises while shutting down is not forwarded to this behaviour's listeners.
                _lmqAdapter.CleanUp();
            }
        }

        /// <summary>
        /// This and the command methods that follow forward their arguments untouched. No range or
        /// null checks are made here, so any validation belongs to the inner adapter.
        /// </summary>
        public void EnableFlipDrive(bool flip)
        {
            _lmqAdapter.EnableFlipDrive(flip);
        }


        public void ResetYaw()
        {
            _lmqAdapter.ResetYaw();
        }

        /// <summary>
        /// Request methods only send the request. Per the event summaries above, each answer
        /// arrives later through the matching event, for example RequestNordicVersion through
        /// NordicVersionReceived.
        /// </summary>
        public void RequestNordicVersion()
        {
            _lmqAdapter.RequestNordicVersion();
        }

        public void RequestStVersion()
        {
            _lmqAdapter.RequestStVersion();
        }

        /// <summary>
        /// Pairs with VolumeReceived. This is the only way to read the volume here, because the
        /// Volume property below has no getter.
        /// </summary>
        public void RequestVolume()
        {
            _lmqAdapter.RequestVolume();
        }

        /// <summary>
        /// Forwarded as is; which event carries its answer is decided by the inner adapter, since
        /// no matching event name appears in this class.
        /// </summary>
        public void RequestBatteryInfo()
        {
            _lmqAdapter.RequestBatteryInfo();
        }

        public void SaveConfiguration()
        {
            _lmqAdapter.SaveConfiguration();
        }

        /// <summary>
        /// RequestBatteryState, RequestPluggedInState and RequestBatteryPercentage are separate
        /// calls, each forwarded on its own; calling one does not trigger the others here.
        /// </summary>
        public void RequestBatteryState()
        {
            _lmqAdapter.RequestBatteryState();
        }

        public void RequestPluggedInState()
        {
            _lmqAdapter.RequestPluggedInState();
        }

        public void RequestMacAddress()
        {
            _lmqAdapter.RequestMacAddress();
        }

        public void RequestAudioCRC()
        {
            _lmqAdapter.RequestAudioCRC();
        }

        public void RequestPowerOptions()
        {
            _lmqAdapter.RequestPowerOptions();
        }

        /// <summary>
        /// The options object is passed by reference to the inner adapter. Reading settings back is
        /// a separate RequestPowerOptions call answered through PowerOptionsReceived.
        /// </summary>
        public void SetPowerOptions(LMQPowerOptions options)
        {
            _lmqAdapter.SetPowerOptions(options);
        }

        public void RequestPendingUpdateFlags()
        {
            _lmqAdapter.RequestPendingUpdateFlags();
        }

        /// <summary>
        /// Clearing is forwarded without first reading the flags. Call RequestPendingUpdateFlags
        /// beforehand if the current flags are needed through PendingUpdatesReceived.
        /// </summary>
        public void ClearPendingUpdateFlags()
        {
            _lmqAdapter.ClearPendingUpdateFlags();
        }

        public void RequestWifiMac()
        {
            _lmqAdapter.RequestWifiMac();
        }

        public void GetAnimationVersion()
        {
            _lmqAdapter.GetAnimationVersion();
        }

        /// <summary>
        /// The crc value is passed on as given. Reading it back needs a separate RequestAudioCRC
        /// call answered through AudioCRCReceived.
        /// </summary>
        public void SetAudioCRC(uint crc)
        {
            _lmqAdapter.SetAudioCRC(crc);
        }

        /// <summary>
        /// Disconnect, DeepSleep and SoftSleep do not detach any handlers; only CleanUp does.
        /// Events the inner adapter raises afterwards are therefore still forwarded.
        /// </summary>
        public void Disconnect()
        {
            _lmqAdapter.Disconnect();
        }

        public void DeepSleep()
        {
            _lmqAdapter.DeepSleep();
        }

        public void SoftSleep()
        {
            _lmqAdapter.SoftSleep();
        }

        /// <summary>
        /// Motion commands pass floats and enums on unchecked. Any clamping of steering angle,
        /// heading, power or speed is left to the inner adapter.
        /// </summary>
        public void DriveAckermann(float steeringAngle, float speed)
        {
            _lmqAdapter.DriveAckermann(steeringAngle, speed);
        }

        public void RequestLastAudioBlockWritten(uint block)
        {
            _lmqAdapter.RequestLastAudioBlockWritten(block);
        }

        public void RequestBatteryPercentage()
        {
            _lmqAdapter.RequestBatteryPercentage();
        }

        public void SteerAbsolute(float heading, float speed)
        {
            _lmqAdapter.SteerAbsolute(heading, speed);
        }

        public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
        {
            _lmqAdapter.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
        }

        /// <summary>
        /// Angles are bytes and the duration is a ushort, so the caller must fit values to 0 to 255
        /// and 0 to 65535 before calling. For example, 300 will not compile as a byte argument
        /// without an explicit cast, and such a cast wraps it to 44.
        /// </summary>
        public void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, byte leftAngle,
            byte rightAngle, ushort duration)
        {
            _lmqAdapter.AnimateSuspension(leftMode, rightMode, leftAngle, rightAngle, duration);
        }

        public void AnimateMouth(AnimationMotorMode motorMode, byte relativePosition, ushort duration)
        {
            _lmqAdapter.AnimateMouth(motorMode, relativePosition, duration);
        }

        /// <summary>
        /// The X coordinates are ushorts and the Y coordinates are bytes. Any conversion to those
        /// types must happen before this call.
        /// </summary>
        public void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort animationDuration)
        {
            _lmqAdapter.AnimateEyes(leftX, leftY, rightX, rightY, animationDuration);
        }

        /// <summary>
        /// The bundle id is forwarded unchanged. Per its name, the ExecuteAnimationBundleComplete
        /// event is the outer event tied to animation bundles, and it reaches listeners through the
        /// forwarding handler.
        /// </summary>
        public void ExecuteAnimationProfile(ushort animationBundleId)
        {
            _lmqAdapter.ExecuteAnimationProfile(animationBundleId);
        }

        public void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode)
        {
            _lmqAdapter.PlayAudioFile(startingSector, playbackMode);
        }

        /// <summary>
        /// The path string and destination index are handed over unchanged; this method does not
        /// check that the file exists.
        /// </summary>
        public void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex)
        {
            _lmqAdapter.UploadAnimationBundle(animationBundlePath, destinationIndex);
        }

        public void Drift(bool enable)
        {
            _lmqAdapter.Drift(enable);
        }

        /// <summary>
        /// Light values are read from and written to the inner adapter with no caching here, so a
        /// get reflects whatever the inner adapter currently holds.
        /// </summary>
        public float TailLightsValue
        {
            get { return _lmqAdapter.TailLightsValue; }
            set { _lmqAdapter.TailLightsValue = value; }
        }

        public float HeadLightsValue
        {
            get { return _lmqAdapter.HeadLightsValue; }
            set { _lmqAdapter.HeadLightsValue = value; }
        }

        /// <summary>
        /// Hands the native toy to the inner adapter without keeping a reference to it here.
        /// </summary>
        public void SetNativeLMQToy(LMQToy toy)
        {
            _lmqAdapter.SetNativeLMQToy(toy);
        }

        /// <summary>
        /// Write-only, so the current level has to be obtained through RequestVolume and
        /// VolumeReceived.
        /// </summary>
        public float Volume
        {
            set { _lmqAdapter.Volume = value; }
        }

        /// <summary>
        /// Touch results arrive through CapacitiveTouchResponseReceived, which is forwarded by the
        /// handler attached in Awake.
        /// </summary>
        public void EnableCapacitiveTouch(bool enable)
        {
            _lmqAdapter.EnableCapacitiveTouch(enable);
        }

        /// <summary>
        /// Configures the manuever asynchronous notification for different
        /// maneuver types based upon the corresponding
        /// <see cref="ManeuverConfigData"/> objects passed.
        /// The messages can be handled through <see cref="ManeuverDetected"/>
        /// event.
        /// </summary>
        /// <param name="data"></param>
        public void SubscribeManeuverAsyncNotification(ManeuverConfigData[] data)
        {
            // The array is passed on as is, so handling of null or empty input is left to the
            // inner adapter.
            _lmqAdapter.SubscribeManeuverAsyncNotification(data);
        }
    }
}
