/*
 * Exposes the toy adapter interface as a scene component by forwarding each call to the shared
 * LMQToyAdapterBehaviour singleton and re-raising that singleton's events as its own. Awake
 * fetches the singleton, stores it in _toyAdapter and attaches one private handler per singleton
 * event. Each handler passes the event arguments on to the matching public event of this
 * component, and OnDestroy detaches the same handlers. Commands go out through the forwarding
 * methods and properties, while replies come back through the singleton's events and are repeated
 * here, so listeners can subscribe to this component instead of to the singleton. Awake must have
 * run before any forwarding member is used.
 */
using System;

using Cars.APIinterfaces;
using Cars.Sensors;
using Sytavan;
using Cars.Utils;
using UnityEngine;

namespace Cars.ToyAdapter
{
    public class LMQToyAdapterContainerBehaviour : MonoBehaviour, ILMQToyAdapter
    {
        /// <summary>
        /// Handler if a response is received outside of a request. <see cref="ToyReceivedResponseEventArgs"/> for parameter details.
        /// </summary>
        public event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;

        /// <summary>
        /// Handler if a (asynchronous) message is received.<see cref="ToyReceivedAsyncMessageEventArgs"/> for parameter details.
        /// </summary>
        public event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;

        /// <summary>
        /// Unlike the two documented events above, these have no summaries. Each is fed by a
        /// handler that Awake attaches to the singleton event of the same name, and when nothing is
        /// subscribed here, the forwarded notification is dropped.
        /// </summary>
        public event EventHandler<CapacitiveTouchEventArgs> CapacitiveTouchResponseReceived;
        public event EventHandler<EventArgs> ExecuteAnimationBundleComplete;
        public event EventHandler<EventArgs> DeepSleepInitiated;
        public event EventHandler<EventArgs> UploadAnimationBundleComplete;
        public event EventHandler<ToyVersionReceivedEventArgs> NordicVersionReceived;
        public event EventHandler<ToyVersionReceivedEventArgs> StVersionReceived;
        public event EventHandler<VolumeReceivedEventArgs> VolumeReceived;
        public event EventHandler<FloatEventArgs> BatteryPercentageReceived;
        public event EventHandler<AnimationVersionEventArgs> AnimationVersionReceived;
        public event EventHandler<BooleanEventArgs> BatteryPluggedInStateReceived;
        public event EventHandler<StringEventArgs> MacAddressReceived;
        public event EventHandler<PendingUpdatesEventArgs> PendingUpdatesReceived;
        public event EventHandler<PowerOptionEventArgs> PowerOptionsReceived;
        public event EventHandler<AudioCRCEventArgs> AudioCRCReceived;
        public event EventHandler<WifiMACEventArgs> WifiMACReceived;
        public event EventHandler<EventArgs> ConfigurationSaved;
        public event EventHandler<EventArgs> CollisionDetected;
        public event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        /// <summary>
        /// Raised from the singleton's event of the same name; handlers receive the singleton as
        /// sender, not this component.
        /// </summary>
        public event EventHandler<LastAudioBlockReceived> LastAudioBlockWrittenReceived;

        /// <summary>
        /// Returns nothing, so any answer about the block has to arrive through an event rather
        /// than as a result.
        /// </summary>
        public void RequestLastAudioBlockWritten(uint block)
        {
            _toyAdapter.RequestLastAudioBlockWritten(block);
        }

        /// <summary>
        /// Assigned once in Awake to the singleton and never reassigned. It is null until Awake has
        /// run, and every forwarding member below reads it.
        /// </summary>
        private ILMQToyAdapter _toyAdapter;

        /// <summary>
        /// Read-only pass-throughs: each read asks the singleton at that moment, so nothing is
        /// cached on this component.
        /// </summary>
        public string Name { get { return _toyAdapter.Name; } }
        public string Identifier { get { return _toyAdapter.Identifier; } }
        public ToyState State { get { return _toyAdapter.State; } }
        public SensorControl SensorControl { get { return _toyAdapter.SensorControl; } }
        /// <summary>
        /// Hands the native toy to the singleton rather than keeping it here, so later reads of
        /// Name, Identifier and State come from the singleton.
        /// </summary>
        public void SetNativeLMQToy(LMQToy toy)
        {
            _toyAdapter.SetNativeLMQToy(toy);
        }
        /// <summary>
        /// Forwards only; this component's event subscriptions stay attached until OnDestroy
        /// removes them.
        /// </summary>
        public void CleanUp()
        {
            _toyAdapter.CleanUp();
        }
        public void Disconnect()
        {
            _toyAdapter.Disconnect();
        }

        /// <summary>
        /// This is the only forwarding member that checks for a missing adapter: before Awake has
        /// assigned _toyAdapter the request is skipped without error, while the other members
        /// assume the field is already set.
        /// </summary>
        public void RequestVolume()
        {
            if( _toyAdapter != null )
            {
                _toyAdapter.RequestVolume();
            }
            
        }
        public void GetAnimationVersion()
        {
            _toyAdapter.GetAnimationVersion();
        }
        public void RequestNordicVersion()
        {
            _toyAdapter.RequestNordicVersion();
        }
        public void RequestStVersion()
        {
            _toyAdapter.RequestStVersion();
        }
        public void DeepSleep()
        {
            _toyAdapter.DeepSleep();
        }
        public void SoftSleep()
        {
            _toyAdapter.SoftSleep();
        }
        public void RequestBatteryPercentage()
        {
            _toyAdapter.RequestBatteryPercentage();
        }
        /// <summary>
        /// Modes and powers reach the singleton unchanged; no clamping or range check happens at
        /// this layer.
        /// </summary>
        public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
        {
            _toyAdapter.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
        }
        /// <summary>
        /// X positions are ushort and Y positions byte, and all values, including the duration, are
        /// passed on without validation.
        /// </summary>
        public void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort animationDuration)
        {
            _toyAdapter.AnimateEyes(leftX, leftY, rightX, rightY, animationDuration);
        }
        public void ExecuteAnimationProfile(ushort animationBundleId)
        {
            _toyAdapter.ExecuteAnimationProfile(animationBundleId);
        }
        public void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode)
        {
            _toyAdapter.PlayAudioFile(startingSector, playbackMode);
        }
        public void DriveAckermann(float steeringAngle, float speed)
        {
            _toyAdapter.DriveAckermann(steeringAngle, speed);
        }
        public void AnimateMouth(AnimationMotorMode motorMode, byte relativePosition, ushort duration)
        {
            _toyAdapter.AnimateMouth(motorMode, relativePosition, duration);
        }
        public void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, byte leftAngle, byte rightAngle, ushort duration)
        {
            _toyAdapter.AnimateSuspension(leftMode, rightMode, leftAngle, rightAngle, duration);
        }
        public void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex)
        {
            _toyAdapter.UploadAnimationBundle(animationBundlePath, destinationIndex);
        }
        public void Drift(bool enable)
        {
            _toyAdapter.Drift(enable);
        }
        public void SteerAbsolute(float heading, float speed)
        {
            _toyAdapter.SteerAbsolute(heading, speed);
        }
        /// <summary>
        /// Request and clear are separate calls; the flags read here are reported through
        /// PendingUpdatesReceived, which this component repeats from the singleton.
        /// </summary>
        public void RequestPendingUpdateFlags()
        {
            _toyAdapter.RequestPendingUpdateFlags();
        }
        public void ClearPendingUpdateFlags()
        {
            _toyAdapter.ClearPendingUpdateFlags();
        }
        public void RequestBatteryInfo()
        {
            _toyAdapter.RequestBatteryInfo();
        }
        public void EnableCapacitiveTouch(bool enable)
        {
            _toyAdapter.EnableCapacitiveTouch(enable);
        }
        public void RequestBatteryState()
        {
            _toyAdapter.RequestBatteryState();
        }
        public void RequestPluggedInState() 
        {
            _toyAdapter.RequestPluggedInState();
        }
        public void RequestMacAddress()
        {
            _toyAdapter.RequestMacAddress();
        }

        public void RequestPowerOptions()
        {
            _toyAdapter.RequestPowerOptions();
        }
        public void SetPowerOptions(LMQPowerOptions options)
        {
            _toyAdapter.SetPowerOptions(options);
        }
        public void RequestWifiMac()
        {
            _toyAdapter.RequestWifiMac();
        }

        public void SaveConfiguration()
        {
            _toyAdapter.SaveConfiguration();
        }

        public void SubscribeManeuverAsyncNotification(ManeuverConfigData[] data)
        {
            _toyAdapter.SubscribeManeuverAsyncNotification(data);
        }

        /// <summary>
        /// Optional parameter defaults are bound at the call site in C#, so these values (method 2,
        /// thresholds 200 and 125, dead time 100) apply only when a caller uses this class
        /// directly; a call made through the ILMQToyAdapter interface uses the interface's own
        /// defaults. Every argument is passed on unchanged.
        /// </summary>
        public void ConfigureCollisionDetection(int method = 2, int xThreshold = 200, int xSpeed = 0, int yThreshold = 125, int ySpeed = 0, int deadTime = 100)
        {
            _toyAdapter.ConfigureCollisionDetection(method, xThreshold, xSpeed, yThreshold, ySpeed, deadTime);
        }

        public void EnableCollisionDetection()
        {
            _toyAdapter.EnableCollisionDetection();
        }

        public void DisableCollisionDetection()
        {
            _toyAdapter.DisableCollisionDetection();
        }

        public void EnableFlipDrive(bool flip)
        {
            _toyAdapter.EnableFlipDrive(flip);
        }

        public void ResetYaw()
        {
            _toyAdapter.ResetYaw();
        }

        /// <summary>
        /// Both accessors go straight to the singleton, so a value set through one container is
        /// what any reader of the singleton sees next.
        /// </summary>
        public float TailLightsValue { get { return _toyAdapter.TailLightsValue; } set { _toyAdapter.TailLightsValue = value; } }
        public float HeadLightsValue { get { return _toyAdapter.HeadLightsValue; } set { _toyAdapter.HeadLightsValue = value; } }
        /// <summary>
        /// Write-only: this property cannot read the volume back; RequestVolume and the
        /// VolumeReceived event are the reading path in this interface.
        /// </summary>
        public float Volume { set { _toyAdapter.Volume = value; } }
        public void RequestAudioCRC()
        {
            _toyAdapter.RequestAudioCRC();
        }
        /// <summary>
        /// The CRC value is forwarded as given; this layer does not compute or check it.
        /// </summary>
        public void SetAudioCRC(uint crc)
        {
            _toyAdapter.SetAudioCRC(crc);
        }

        /// <summary>
        /// Unity calls Awake once when the component is created, before any Start runs, so the
        /// subscriptions exist before other components begin using this one. Every += here must be
        /// matched by a -= in OnDestroy; an event added to only one list would leave a handler
        /// attached to the singleton.
        /// </summary>
        private void Awake()
        {
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
            _toyAdapter.ReceivedResponse += _toyAdapter_ReceivedResponse;
            _toyAdapter.ReceivedAsyncMessage += _toyAdapter_ReceivedAsyncMessage;
            _toyAdapter.CapacitiveTouchResponseReceived += _toyAdapter_CapacitiveTouchResponseReceived;
            _toyAdapter.ExecuteAnimationBundleComplete += _toyAdapter_ExecuteAnimationBundleComplete;
            _toyAdapter.DeepSleepInitiated += _toyAdapter_DeepSleepInitiated;
            _toyAdapter.UploadAnimationBundleComplete += _toyAdapter_UploadAnimationBundleComplete;
            _toyAdapter.NordicVersionReceived += _toyAdapter_NordicVersionReceived;
            _toyAdapter.StVersionReceived += _toyAdapter_StVersionReceived;
            _toyAdapter.VolumeReceived += _toyAdapter_VolumeReceived;
            _toyAdapter.BatteryPercentageReceived += _toyAdapter_BatteryPercentageReceived;
            _toyAdapter.AnimationVersionReceived += _toyAdapter_AnimationVersionReceived;
            _toyAdapter.BatteryPluggedInStateReceived += _toyAdapter_BatteryPluggedInStateReceived;
            _toyAdapter.MacAddressReceived += _toyAdapter_MacAddressReceived;
            _toyAdapter.PowerOptionsReceived += _toyAdapter_PowerOptionsReceived;
            // The handler name differs from the event name here; OnDestroy removes the same
            // method.
            _toyAdapter.PendingUpdatesReceived += _toyAdapter_PendingUpdateFlagsReceived;
            _toyAdapter.AudioCRCReceived += _toyAdapter_AudioCRCReceived;
            _toyAdapter.WifiMACReceived += _toyAdapter_WifiMACReceived;
            _toyAdapter.ConfigurationSaved += _toyAdapter_ConfigurationSaved;
            _toyAdapter.CollisionDetected += _toyAdapter_CollisionDetected;
            _toyAdapter.ManeuverDetected += _toyAdapter_OnManeuverDetected;
            _toyAdapter.LastAudioBlockWrittenReceived += _toyAdapter_LastAudioBlockWrittenReceived;
        }

        /// <summary>
        /// Passes the singleton's sender through unchanged, as most handlers below do;
        /// CollisionDetected and AudioCRCReceived instead report this component as sender.
        /// </summary>
        void _toyAdapter_LastAudioBlockWrittenReceived(object sender, LastAudioBlockReceived e)
        {
            LastAudioBlockWrittenReceived.Raise(sender, e);
        }

        /// <summary>
        /// Sends this as sender, so listeners see the container rather than the singleton. Raise is
        /// an extension helper, and calling an extension method on a null event field is legal, so
        /// no null check appears here.
        /// </summary>
        void _toyAdapter_CollisionDetected(object sender, EventArgs e)
        {
            CollisionDetected.Raise(this, e);
        }

        /// <summary>
        /// Raise is called with no arguments, so neither the incoming sender nor the event args are
        /// passed on to listeners.
        /// </summary>
        void _toyAdapter_ConfigurationSaved(object sender, EventArgs e)
        {
            ConfigurationSaved.Raise();
        }

        /// <summary>
        /// Replaces the singleton's sender with this, unlike most of the neighbouring handlers.
        /// </summary>
        void _toyAdapter_AudioCRCReceived(object sender, AudioCRCEventArgs e)
        {
            // An event field with no subscribers is null and invoking it directly would throw,
            // hence the check; the same check-then-invoke pattern repeats in the handlers below.
            if( AudioCRCReceived != null )
            {
                AudioCRCReceived(this, e);
            }
        }

        /// <summary>
        /// Raises PendingUpdatesReceived even though the handler name says flags; the singleton's
        /// sender and args are passed on unchanged.
        /// </summary>
        void _toyAdapter_PendingUpdateFlagsReceived(object sender, PendingUpdatesEventArgs e)
        {
            if (PendingUpdatesReceived != null)
            {
                PendingUpdatesReceived(sender, e);
            }
        }

        void _toyAdapter_PowerOptionsReceived(object sender, PowerOptionEventArgs e)
        {
            PowerOptionsReceived.Raise(sender, e);
        }

        void _toyAdapter_AnimationVersionReceived(object sender, AnimationVersionEventArgs e)
        {
            if (AnimationVersionReceived != null)
            {
                AnimationVersionReceived(sender, e);
            }
        }

        void _toyAdapter_BatteryPercentageReceived(object sender, FloatEventArgs e)
        {
            if (BatteryPercentageReceived != null)
            {
                BatteryPercentageReceived(sender, e);
            }
        }

        void _toyAdapter_CapacitiveTouchResponseReceived(object sender, CapacitiveTouchEventArgs e)
        {
            if (CapacitiveTouchResponseReceived != null)
            {
                CapacitiveTouchResponseReceived(sender, e);
            }
        }

        /// <summary>
        /// Responses the singleton reports outside a request reach listeners of this component
        /// through this path.
        /// </summary>
        void _toyAdapter_ReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
        {
            if (ReceivedResponse != null)
            {
                ReceivedResponse(sender, e);
            }
        }

        /// <summary>
        /// Asynchronous messages are repeated with the singleton as sender, so listeners that
        /// compare the sender with this component will not match.
        /// </summary>
        void _toyAdapter_ReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
        {
            if (ReceivedAsyncMessage != null)
            {
                ReceivedAsyncMessage(sender, e);
            }
        }

        void _toyAdapter_MacAddressReceived(object sender, StringEventArgs e)
        {
            if (MacAddressReceived != null)
            {
                MacAddressReceived(sender, e);
            }
        }
        void _toyAdapter_ExecuteAnimationBundleComplete(object sender, EventArgs e)
        {
            if (ExecuteAnimationBundleComplete != null)
            {
                ExecuteAnimationBundleComplete(sender, e);
            }
        }

        void _toyAdapter_UploadAnimationBundleComplete(object sender, EventArgs e)
        {
            if (UploadAnimationBundleComplete != null)
            {
                UploadAnimationBundleComplete(sender, e);
            }
        }

        void _toyAdapter_DeepSleepInitiated(object sender, EventArgs e)
        {
            if (DeepSleepInitiated != null)
            {
                DeepSleepInitiated(sender, e);
            }
        }

        void _toyAdapter_NordicVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            if (NordicVersionReceived != null)
            {
                NordicVersionReceived(sender, e);
            }
        }

        void _toyAdapter_StVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            if (StVersionReceived != null)
            {
                StVersionReceived(sender, e);
            }
        }

        void _toyAdapter_VolumeReceived(object sender, VolumeReceivedEventArgs e)
        {
            if (VolumeReceived != null)
            {
                VolumeReceived(sender, e);
            }
        }

        void _toyAdapter_BatteryPluggedInStateReceived(object sender, BooleanEventArgs e)
        {
            if (BatteryPluggedInStateReceived != null)
            {
                BatteryPluggedInStateReceived(sender, e);
            }
        }

        void _toyAdapter_WifiMACReceived(object sender, WifiMACEventArgs e)
        {
            if (WifiMACReceived != null)
            {
                WifiMACReceived(sender, e);
            }
        }

        /// <summary>
        /// Named with an On prefix unlike its siblings; Awake and OnDestroy both refer to it by
        /// this name.
        /// </summary>
        void _toyAdapter_OnManeuverDetected(object sender, ManeuverDetectedEventArgs e)
        {
            if (ManeuverDetected != null)
            {
                ManeuverDetected(sender, e);
            }
        }

        /// <summary>
        /// Detaches every handler attached in Awake. Without this, the singleton's event lists
        /// would keep references to this destroyed component and go on calling its handlers.
        /// </summary>
        void OnDestroy()
        {
            // When _toyAdapter is null, no handler was attached, so there is nothing to remove.
            if( _toyAdapter != null )
            {
                _toyAdapter.CapacitiveTouchResponseReceived -= _toyAdapter_CapacitiveTouchResponseReceived;
                _toyAdapter.ReceivedResponse -= _toyAdapter_ReceivedResponse;
                _toyAdapter.ReceivedAsyncMessage -= _toyAdapter_ReceivedAsyncMessage;
                _toyAdapter.ExecuteAnimationBundleComplete -= _toyAdapter_ExecuteAnimationBundleComplete;
                _toyAdapter.DeepSleepInitiated -= _toyAdapter_DeepSleepInitiated;
                _toyAdapter.UploadAnimationBundleComplete -= _toyAdapter_UploadAnimationBundleComplete;
                _toyAdapter.NordicVersionReceived -= _toyAdapter_NordicVersionReceived;
                _toyAdapter.StVersionReceived -= _toyAdapter_StVersionReceived;
                _toyAdapter.VolumeReceived -= _toyAdapter_VolumeReceived;
                _toyAdapter.BatteryPercentageReceived -= _toyAdapter_BatteryPercentageReceived;
                _toyAdapter.AnimationVersionReceived -= _toyAdapter_AnimationVersionReceived;
                _toyAdapter.BatteryPluggedInStateReceived -= _toyAdapter_BatteryPluggedInStateReceived;
                _toyAdapter.MacAddressReceived -= _toyAdapter_MacAddressReceived;
                _toyAdapter.PowerOptionsReceived -= _toyAdapter_PowerOptionsReceived;
                _toyAdapter.PendingUpdatesReceived -= _toyAdapter_PendingUpdateFlagsReceived;
                _toyAdapter.AudioCRCReceived -= _toyAdapter_AudioCRCReceived;
                _toyAdapter.WifiMACReceived -= _toyAdapter_WifiMACReceived;
                _toyAdapter.ConfigurationSaved -= _toyAdapter_ConfigurationSaved;
                _toyAdapter.CollisionDetected -= _toyAdapter_CollisionDetected;
                _toyAdapter.ManeuverDetected -= _toyAdapter_OnManeuverDetected;
                // The order differs from Awake, but only the set matters: each of the handlers
                // attached there is removed here.
                _toyAdapter.LastAudioBlockWrittenReceived -= _toyAdapter_LastAudioBlockWrittenReceived;
            }
        }
    }
}
