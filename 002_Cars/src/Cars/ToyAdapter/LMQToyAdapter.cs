/*
 * Wraps a native LMQToy from the Sytavan library behind the app's control and provider interfaces,
 * so callers work with one adapter whose underlying toy can be attached, swapped or released.
 * SetNativeLMQToy stores the toy and subscribes private handlers to its events. Those handlers
 * re-raise each event on this adapter, in most cases with the adapter as sender and a rebuilt
 * argument object. Commands flow the other way: each command method checks that a toy is attached
 * and passes its arguments straight through, doing nothing when none is. CleanUp detaches the
 * handlers, and Disconnect also hands the toy back to the toy box adapter and forgets it.
 */
using Sytavan;
using System;
using Cars.APIinterfaces;
using Cars.Sensors;
using Cars.Utils;
using Cars.Connection;

namespace Cars.ToyAdapter
{
    /// <summary>
    /// A single object implements every listed interface, so a caller holding any one of them
    /// reaches the same attached toy. Whether a toy is attached is decided only by _nativeToy being
    /// non-null.
    /// </summary>
    public class LMQToyAdapter : ILMQToyAdapter, IRawMotorControl, IEyeAnimationControl, IAnimationBundleControl, 
                                    IAckermannSteeringControl, IMouthMotorControl, ISuspensionMotorControl, 
                                        IDriftControl, IFlipDriveControl, IAbsoluteSteeringControl, ILightControl, 
                                            ICapactiveTouchResponseProvider, IAudioControl, IYawControl, IBatteryStateProvider,
                                                IFirmwareVersionProvider, IPowerControl, ICollisionDetectedProvider, IManeuverDetectionController
    {
        /// <summary>
        /// Holds the last value written through Volume. It is recorded even while no toy is
        /// attached.
        /// </summary>
        private float _volume;

        /// <summary>
        /// A raw command string sent unchanged through SendSistr by ClearPendingUpdateFlags. It is
        /// kept as a static field, so every adapter instance sends the same text.
        /// </summary>
        private static string ClearUpdateFlagsSistr = "w:0x1D,0x0C,0x00,0x00,0x00,0x00";

        /// <summary>
        /// These events are raised only from the private handlers further down, and only while a
        /// toy is attached through SetNativeLMQToy. Once CleanUp has run, the native events no
        /// longer reach them.
        /// </summary>
        public event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;
        public event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;

        public event EventHandler<CapacitiveTouchEventArgs> CapacitiveTouchResponseReceived;

        public event EventHandler<EventArgs> ExecuteAnimationBundleComplete;
        /// <summary>
        /// Raised by DeepSleep itself rather than by the native toy, just before the sleep command
        /// is sent.
        /// </summary>
        public event EventHandler<EventArgs> DeepSleepInitiated;
        public event EventHandler<EventArgs> UploadAnimationBundleComplete;

        public event EventHandler<ToyVersionReceivedEventArgs> NordicVersionReceived;
        public event EventHandler<ToyVersionReceivedEventArgs> StVersionReceived;
        public event EventHandler<VolumeReceivedEventArgs> VolumeReceived;
        public event EventHandler<FloatEventArgs> BatteryPercentageReceived;
        public event EventHandler<AnimationVersionEventArgs> AnimationVersionReceived;
        public event EventHandler<BooleanEventArgs> BatteryPluggedInStateReceived;
        public event EventHandler<StringEventArgs> MacAddressReceived;
        public event EventHandler<PowerOptionEventArgs> PowerOptionsReceived;
        public event EventHandler<PendingUpdatesEventArgs> PendingUpdatesReceived;
        public event EventHandler<AudioCRCEventArgs> AudioCRCReceived;
        public event EventHandler<WifiMACEventArgs> WifiMACReceived;
        public event EventHandler<EventArgs> ConfigurationSaved;

        public event EventHandler<EventArgs> CollisionDetected;
        public event System.EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;
        public event EventHandler<LastAudioBlockReceived> LastAudioBlockWrittenReceived;

        /// <summary>
        /// Null means no toy is attached. Every property and command checks this field before
        /// touching the toy, so calls made while disconnected are silently ignored.
        /// </summary>
        private LMQToy _nativeToy = null;
        /// <summary>
        /// Used only by Disconnect to put the toy away. It may be null, and Disconnect then does
        /// nothing at all.
        /// </summary>
        private IToyBoxAdapter _toyBoxAdapter;

        public LMQToyAdapter(IToyBoxAdapter toyBoxAdapter)
        {
            _toyBoxAdapter = toyBoxAdapter;
        }

        public string Identifier
        {
            // With no toy attached, the all-zero address text is returned in place of null.
            // Callers can then always format or compare the identifier.
            get { return _nativeToy != null ? _nativeToy.Identifier : "00:00:00:00:00:00"; }
        }

        public string Name
        {
            get { return _nativeToy != null ? _nativeToy.Name : null; }
        }

        public SensorControl SensorControl
        {
            get { return _nativeToy != null ? _nativeToy.SensorControl : null; }
        }

        public ToyState State
        {
            // Reports NotConnected whenever no toy is attached, whatever state the last toy had.
            get { return _nativeToy != null ? _nativeToy.State : ToyState.NotConnected; }
        }

        public float HeadLightsValue
        {
            get { return _nativeToy != null ? _nativeToy.HeadLightsValue : 0; }
            // Writes made while no toy is attached are dropped and not remembered. The getter then
            // keeps returning 0 until a toy is set.
            set { if (_nativeToy != null) _nativeToy.HeadLightsValue = value; }
        }

        public float TailLightsValue
        {
            get { return _nativeToy != null ? _nativeToy.TailLightsValue : 0; }
            set { if (_nativeToy != null) _nativeToy.TailLightsValue = value; }
        }

        /// <summary>
        /// The property has a setter only, so the adapter exposes no way to read the volume back
        /// here. RequestVolume asks the toy, and the answer arrives through VolumeReceived.
        /// </summary>
        public float Volume
        {
            set 
            { 
                _volume = value;

                if (_nativeToy != null)
                    _nativeToy.Volume = _volume;
            }
        }

        /// <summary>
        /// The toy must be non-null, because the subscription lines dereference it right away. If a
        /// toy is already attached, CleanUp first detaches the handlers from it, so its events stop
        /// reaching this adapter. The old toy is not put away, and no handler is added twice. For
        /// example, passing the same toy twice leaves exactly one subscription per event.
        /// </summary>
        public void SetNativeLMQToy(LMQToy toy)
        {
            if (_nativeToy != null)
            {
                // Without this step, a swapped-out toy would keep raising events through this
                // adapter alongside the new one.
                CleanUp();
            }

            _nativeToy = toy;
            _nativeToy.ReceivedResponse += _nativeToy_ReceivedResponse;
            _nativeToy.ReceivedAsyncMessage += _nativeToy_ReceivedAsyncMessage;
            _nativeToy.CapacitiveTouchReceived += _nativeToy_CapacitiveTouchReceived;
            _nativeToy.ExecuteAnimationBundleComplete += _nativeToy_ExecuteAnimationBundleComplete;
            _nativeToy.UploadAnimationBundleComplete += _nativeToy_UploadAnimationBundleComplete;
            _nativeToy.NordicVersionReceived += _nativeToy_NordicVersionReceived;
            _nativeToy.StVersionReceived += _nativeToy_StVersionReceived;
            _nativeToy.VolumeReceived += _nativeToy_VolumeReceived;
            _nativeToy.BatteryPercentageReceived += _nativeToy_BatteryPercentageReceived;
            _nativeToy.AudioCRCReceived += _nativeToy_AudioCRCReceived;
            _nativeToy.WifiMACReceived += _nativeToy_WifiMACReceived;
            _nativeToy.CollisionDetected += _nativeToy_CollisionDetected;
            _nativeToy.PendingUpdatesReceived += _nativeToy_PendingUpdatesReceived;
            _nativeToy.MacAddressReceived += _nativeToy_MacAddressReceived;
            _nativeToy.PowerOptionsReceived += _nativeToy_PowerOptionsReceived;
            _nativeToy.PluggedInStateReceived += _nativeToy_PluggedInStateReceived;
            _nativeToy.AnimationVersionReceived += _nativeToy_AnimationVersionReceived;
            _nativeToy.FirmwareConfigWriteCompleteReceived += _nativeToy_FirmwareConfigWriteCompleteReceived;
            _nativeToy.ManeuverDetected += _nativeToy_NativeToyOnManeuverDetected;
            _nativeToy.LastAudioBlockWrittenReceived += _nativeToy_LastAudioBlockWrittenReceived;
        }


        /// <summary>
        /// Only unsubscribes. The _nativeToy field keeps its value, so command methods still reach
        /// the toy after CleanUp, but its events are no longer forwarded. Each removal here must
        /// mirror an addition in SetNativeLMQToy, or that event keeps flowing.
        /// </summary>
        public void CleanUp()
        {
            if (_nativeToy != null)
            {
                _nativeToy.ReceivedResponse -= _nativeToy_ReceivedResponse;
                _nativeToy.ReceivedAsyncMessage -= _nativeToy_ReceivedAsyncMessage;
                _nativeToy.CapacitiveTouchReceived -= _nativeToy_CapacitiveTouchReceived;
                _nativeToy.ExecuteAnimationBundleComplete -= _nativeToy_ExecuteAnimationBundleComplete;
                _nativeToy.UploadAnimationBundleComplete -= _nativeToy_UploadAnimationBundleComplete;
                _nativeToy.NordicVersionReceived -= _nativeToy_NordicVersionReceived;
                _nativeToy.StVersionReceived -= _nativeToy_StVersionReceived;
                _nativeToy.VolumeReceived -= _nativeToy_VolumeReceived;
                _nativeToy.BatteryPercentageReceived -= _nativeToy_BatteryPercentageReceived;
                _nativeToy.AudioCRCReceived -= _nativeToy_AudioCRCReceived;
                _nativeToy.WifiMACReceived -= _nativeToy_WifiMACReceived;
                _nativeToy.CollisionDetected -= _nativeToy_CollisionDetected;
                _nativeToy.PendingUpdatesReceived -= _nativeToy_PendingUpdatesReceived;
                _nativeToy.MacAddressReceived -= _nativeToy_MacAddressReceived;
                _nativeToy.PowerOptionsReceived -= _nativeToy_PowerOptionsReceived;
                _nativeToy.PluggedInStateReceived -= _nativeToy_PluggedInStateReceived;
                _nativeToy.AnimationVersionReceived -= _nativeToy_AnimationVersionReceived;
                _nativeToy.FirmwareConfigWriteCompleteReceived -= _nativeToy_FirmwareConfigWriteCompleteReceived;
                _nativeToy.ManeuverDetected -= _nativeToy_NativeToyOnManeuverDetected;
                _nativeToy.LastAudioBlockWrittenReceived -= _nativeToy_LastAudioBlockWrittenReceived;
            }
        }

        /// <summary>
        /// Hands the toy back to the toy box and clears the field after calling CleanUp. The
        /// handlers are therefore detached from the native toy. Nothing happens if either the
        /// adapter or the toy is missing.
        /// </summary>
        public void Disconnect()
        {
            if (_toyBoxAdapter != null && _nativeToy != null)
            {
                // The handlers are detached before the toy is handed back, so nothing the toy
                // raises during or after PutAway reaches this adapter.
                CleanUp();
                _toyBoxAdapter.PutAway(_nativeToy);
                _nativeToy = null;
            }
        }

        public void DeepSleep()
        {
            if (_nativeToy != null)
            {
                // Listeners hear about the sleep before the command goes out. The event is skipped
                // entirely when no toy is attached.
                if (DeepSleepInitiated != null)
                DeepSleepInitiated(this, EventArgs.Empty);
                _nativeToy.DeepSleep();
            }
        }

        public void SoftSleep()
        {
            if (_nativeToy != null)
            {
                _nativeToy.SoftSleep();
            }
        }

        /// <summary>
        /// The reply, if the toy sends one, arrives through the native BatteryPercentageReceived
        /// event. It is then re-raised below as a FloatEventArgs percentage.
        /// </summary>
        public void RequestBatteryPercentage()
        {
            if (_nativeToy != null)
            {
                _nativeToy.GetBatteryPercentage();
            }
        }

        /// <summary>
        /// Arguments pass through without range checks. Any limits on the steering angle and speed
        /// are left to the native toy.
        /// </summary>
        public void DriveAckermann(float steeringAngle, float speed)
        {
            if (_nativeToy != null)
            {
                _nativeToy.DriveAckermann(steeringAngle, speed);
            }
        }

	    public void SteerAbsolute(float heading, float speed)
        {
            if (_nativeToy != null)
            {
                _nativeToy.SteerAbsolute(heading, speed);
            }
        }

        public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
        {
            if (_nativeToy != null)
            {
                _nativeToy.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
            }
        }

        public void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, byte leftAngle, byte rightAngle, ushort duration)
        {
            if (_nativeToy != null)
            {
                _nativeToy.AnimateSuspension(leftMode, rightMode, leftAngle, rightAngle, duration);
            }
        }

        public void AnimateMouth(AnimationMotorMode motorMode, byte relativePosition, ushort duration)
        {
            if (_nativeToy != null)
            {
                _nativeToy.AnimateMouth(motorMode, relativePosition, duration);
            }
        }

        public void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort animationDuration)
        {
            if (_nativeToy != null)
            {
                _nativeToy.AnimateEyes(leftX, leftY, rightX, rightY, animationDuration);
            }
        }

        /// <summary>
        /// The answer comes back through LastAudioBlockWrittenReceived, with the block, header and
        /// CRC copied into the adapter's own argument type.
        /// </summary>
        public void RequestLastAudioBlockWritten(uint block)
        {
            if(_nativeToy != null)
            {
                _nativeToy.RequestLastAudioBlockWritten(block);
            }
        }

        /// <summary>
        /// The path and destination index are passed through unchanged. Completion is reported
        /// through UploadAnimationBundleComplete, which is forwarded from the native event of the
        /// same name.
        /// </summary>
        public void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex)
        {
            if (_nativeToy != null)
            {
                _nativeToy.UploadAnimationBundle(animationBundlePath, destinationIndex);
            }
        }

        public void EnableFlipDrive(bool flip)
        {
            if (_nativeToy != null)
            {
                _nativeToy.EnableFlipDrive(flip);
            }
        }

        public void Drift(bool enable)
        {
            if (_nativeToy != null)
            {
                _nativeToy.Drift(enable);
            }
        }

        public void RequestNordicVersion()
        {
            if (_nativeToy != null)
            {
                _nativeToy.GetNordicVersion();
            }
        }

        public void RequestStVersion()
        {
            if (_nativeToy != null)
            {
                _nativeToy.GetStVersion();
            }
        }

        /// <summary>
        /// Pairs with VolumeReceived. The native argument object from that reply is passed on
        /// without being copied.
        /// </summary>
        public void RequestVolume()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestVolume();
            }
        }

        public void GetAnimationVersion()
        {
            if (_nativeToy != null)
            {
                _nativeToy.GetAnimationVersion();
            }
        }
        
        public void RequestBatteryInfo()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestBatteryInfo();
            }
        }

        public void RequestBatteryState()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestBatteryState();
            }
        }

        public void RequestPluggedInState()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestPluggedInState();
            }
        }

        public void RequestMacAddress()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestMacAddress();
            }
        }

        public void RequestPowerOptions()
        {
            if (_nativeToy != null)
            {
                _nativeToy.GetPowerOptions();
            }
        }

        /// <summary>
        /// Any answer from the toy comes back as native power options. The PowerOptionsReceived
        /// handler then converts it by name into the adapter's enum.
        /// </summary>
        public void SetPowerOptions(LMQPowerOptions powerOption)
        {
            if (_nativeToy != null)
            {
                _nativeToy.SetPowerOptions(powerOption);
            }
        }
        public void RequestWifiMac()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestWifiMAC();
            }
        }

        public void RequestPendingUpdateFlags()
        {
            if (_nativeToy != null)
            {
                _nativeToy.RequestPendingUpdateFlags();
            }
        }

        /// <summary>
        /// A native firmware configuration write completion is surfaced on this adapter as
        /// ConfigurationSaved.
        /// </summary>
        public void SaveConfiguration()
        {
            if (_nativeToy != null)
            {
                _nativeToy.SaveConfiguration();
            }
        }

        private void _nativeToy_LastAudioBlockWrittenReceived(object sender, LMQToy.LastAudioBlockWrittenEventArgs e)
        {
            // The native argument fields are copied into a new LastAudioBlockReceived object, so
            // subscribers never see the native argument type.
            LastAudioBlockWrittenReceived.Raise(this, new LastAudioBlockReceived(e.Block, e.Header, e.CRC));
        }

        /// <summary>
        /// Unlike most commands, this one has no named native method. It sends the fixed command
        /// string held in ClearUpdateFlagsSistr.
        /// </summary>
        public void ClearPendingUpdateFlags()
        {
            if (_nativeToy != null)
            {
                _nativeToy.SendSistr(ClearUpdateFlagsSistr);
            }
        }

        /// <summary>
        /// The defaults are forwarded as they are, with no validation. A caller who omits every
        /// argument sends method 2 with thresholds of 180, speeds of 130 and a dead time of 100.
        /// </summary>
        public void ConfigureCollisionDetection(int method = 2, int xThreshold = 180, int xSpeed = 130,
                                                                int yThreshold = 180, int ySpeed = 130, int deadTime = 100)
        {
            if (_nativeToy != null)
            {
                _nativeToy.ConfigureCollisionDetection(method, xThreshold, xSpeed, yThreshold, ySpeed, deadTime);
            }
        }

        public void EnableCollisionDetection()
        {
            if (_nativeToy != null)
            {
                _nativeToy.EnableCollisionDetection();
            }
        }

        public void DisableCollisionDetection()
        {
            if (_nativeToy != null)
            {
                _nativeToy.DisableCollisionDetection();
            }
        }

        public void EnableCapacitiveTouch(bool enable)
        {
            if (_nativeToy != null)
            {
                _nativeToy.EnableCapacitiveTouch(enable);
            }
        }

        /// <summary>
        /// The array is passed through unchecked, including null or empty. Detected maneuvers
        /// arrive through ManeuverDetected.
        /// </summary>
        public void SubscribeManeuverAsyncNotification(ManeuverConfigData[] data)
        {
            if (_nativeToy != null)
            {
                _nativeToy.SubscribeManeuverAsyncNotification(data);
            }
        }



        private void _nativeToy_CollisionDetected(object sender, EventArgs e)
        {
            CollisionDetected.Raise(this, e);
        }

        private void _nativeToy_WifiMACReceived(object sender, WifiMACReceivedEventArgs e)
        {
            if (WifiMACReceived != null)
            {
                // A new adapter-side argument object is built from the native WifiMAC value, and
                // this adapter replaces the native toy as sender.
                WifiMACReceived(this, new WifiMACEventArgs(e.WifiMAC));
            }
        }

        private void _nativeToy_AudioCRCReceived(object sender, LMQToy.AudioCRCReceivedEventArgs e)
        {
            if (AudioCRCReceived != null)
            {
                AudioCRCReceived(this, new AudioCRCEventArgs(e.AudioCRC));
            }
        }

        private void _nativeToy_NordicVersionReceived(object sender, VersionReceivedEventArgs e)
        {
            if (NordicVersionReceived != null)
            {
                // Both version handlers copy only Major and Minor into
                // ToyVersionReceivedEventArgs. For example, a native 3.7 reply reaches listeners
                // as Major 3 and Minor 7.
                NordicVersionReceived(this, new ToyVersionReceivedEventArgs(e.Major, e.Minor));
            }
        }

        private void _nativeToy_StVersionReceived(object sender, VersionReceivedEventArgs e)
        {
            if (StVersionReceived != null)
            {
                StVersionReceived(this, new ToyVersionReceivedEventArgs(e.Major, e.Minor));
            }
        }

        private void _nativeToy_VolumeReceived(object sender, VolumeReceivedEventArgs e)
        {
            if (VolumeReceived != null)
            {
                VolumeReceived(this, e);
            }
        }

        private void _nativeToy_BatteryPercentageReceived(object sender, BatteryPercentageReceivedEventArgs e)
        {
            if(BatteryPercentageReceived != null)
            {
                // The native Percent value is wrapped unchanged in a FloatEventArgs, with no
                // scaling or clamping applied.
                BatteryPercentageReceived(this, new FloatEventArgs(e.Percent));
            }
        }

        private void _nativeToy_CapacitiveTouchReceived(object sender, CapacitiveTouchReceivedEventArgs e)
        {
            if (CapacitiveTouchResponseReceived != null)
                CapacitiveTouchResponseReceived(this, new CapacitiveTouchEventArgs { TouchLocation = e.Location });
        }

        private void _nativeToy_PendingUpdatesReceived(object sender, PendingUpdatesEventArgs e)
        {
            PendingUpdatesReceived.Raise(this, new PendingUpdatesEventArgs(e.PendingUpdates));
        }

        private void _nativeToy_MacAddressReceived(object sender, MacAddressEventArgs e)
        {
            MacAddressReceived.Raise(this, new StringEventArgs(e.MacAddress));
        }

        private void _nativeToy_PowerOptionsReceived(object sender, PowerOptionEventArgs e)
        {
            // The native value is converted to PowerOptions by name: its ToString text is parsed
            // back into the target enum. For example, a native member whose text is "Foo" maps to
            // PowerOptions.Foo. Enum.Parse throws ArgumentException if PowerOptions has no member
            // with that name, and that exception then escapes from this event handler.
            PowerOptions powerSetting = (PowerOptions)Enum.Parse(typeof(PowerOptions), e.PowerOption.ToString());
            PowerOptionsReceived.Raise(this, new PowerOptionEventArgs(powerSetting));
        }

        private void _nativeToy_PluggedInStateReceived(object sender, ToyBatteryPluggedInStateReceivedEventArgs e)
        {
            bool onCharger = e.PluggedIn;
            BatteryPluggedInStateReceived.Raise(this, new BooleanEventArgs(onCharger));
        }

        private void _nativeToy_FirmwareConfigWriteCompleteReceived(object sender, EventArgs e)
        {
            // The native completion carries no data, so the adapter event is raised without
            // arguments.
            ConfigurationSaved.Raise();
        }

        private void _nativeToy_AnimationVersionReceived(object sender, AnimationVersionEventArgs e)
        {
            // The value is converted to uint through its decimal text. For example, 305419896
            // becomes "305419896" and parses back to the same number. Text that is not an integer
            // in the uint range, such as a negative value, makes uint.Parse throw.
            AnimationVersionReceived.Raise(this,new AnimationVersionEventArgs(uint.Parse(e.VersionCRC.ToString())));
        }

        private void _nativeToy_ExecuteAnimationBundleComplete(object sender, EventArgs e)
        {
            if (ExecuteAnimationBundleComplete != null)
                ExecuteAnimationBundleComplete(this, e);
        }

        private void _nativeToy_UploadAnimationBundleComplete(object sender, EventArgs e)
        {
            if (UploadAnimationBundleComplete != null)
                UploadAnimationBundleComplete(this, e);
        }

        /// <summary>
        /// The argument type comes from the native Sytavan library and is forwarded unchanged.
        /// Only the sender is replaced by this adapter.
        /// </summary>
        private void _nativeToy_NativeToyOnManeuverDetected(object sender, Sytavan.ManeuverDetectedEventArgs e)
        {
            if (ManeuverDetected != null)
                ManeuverDetected(this, e);
        }

        /// <summary>
        /// Runs an animation bundle on the toy by its id. Completion comes back through
        /// ExecuteAnimationBundleComplete.
        /// </summary>
        public void ExecuteAnimationProfile(ushort animationBundleId)
        {
            if (_nativeToy != null)
            {
                _nativeToy.ExecuteAnimationProfile(animationBundleId);
            }
        }

        /// <summary>
        /// The starting sector and playback mode are passed through unchanged, and nothing here
        /// checks that audio was uploaded first.
        /// </summary>
        public void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode)
        {
            if(_nativeToy != null)
            {
                _nativeToy.PlayAudioFile(startingSector, playbackMode);
            }
        }

        public void ResetYaw()
        {
            if(_nativeToy != null)
            {
                _nativeToy.ResetYaw();
            }
        }

        public void RequestAudioCRC()
        {
            if(_nativeToy != null)
            {
                _nativeToy.RequestAudioCRC();
            }
        }

        /// <summary>
        /// Sends the CRC value to the toy unchanged. RequestAudioCRC reads a value back through
        /// AudioCRCReceived.
        /// </summary>
        public void SetAudioCRC(uint crc)
        {
            if(_nativeToy != null)
            {
                _nativeToy.SetAudioCRC(crc);
            }
        }

        void _nativeToy_ReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
        {
            // The native argument object is forwarded as it is. Only the sender is replaced by
            // this adapter, as in the async message handler below.
            if (ReceivedResponse != null)
                ReceivedResponse(this, e);
        }

        void _nativeToy_ReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
        {
            if (ReceivedAsyncMessage != null)
                ReceivedAsyncMessage(this, e);
        }

    }
}
