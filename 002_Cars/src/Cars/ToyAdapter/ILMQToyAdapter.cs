/*
 * Declares the full contract for a connected toy. It merges many control and provider interfaces
 * (motor, steering, animation, light, audio, yaw, battery, firmware, power, touch and collision)
 * with its own request methods and events. Several request methods have an event with a matching
 * name, such as RequestMacAddress and MacAddressReceived, RequestAudioCRC and AudioCRCReceived,
 * and RequestWifiMac and WifiMACReceived. SetNativeLMQToy supplies the LMQToy object the adapter
 * works on. LMQToyAdapterArgs holds short string keys shared by callers.
 */
using Cars.ToyUpdate.Utils;
using Cars.Utils;
using Cars.WatchWithMe;
using Sytavan;
using System;
using UnityEngine;

namespace Cars.ToyAdapter
{
    public interface ILMQToyAdapter : Cars.APIinterfaces.IRawMotorControl,
                                    Cars.APIinterfaces.IEyeAnimationControl,
                                    Cars.APIinterfaces.IAnimationBundleControl,
                                    Cars.APIinterfaces.IAckermannSteeringControl,
                                    Cars.APIinterfaces.IMouthMotorControl,
                                    Cars.APIinterfaces.ISuspensionMotorControl,
                                    Cars.APIinterfaces.IDriftControl,
                                    Cars.APIinterfaces.IFlipDriveControl,
                                    Cars.APIinterfaces.IAbsoluteSteeringControl,
                                    Cars.APIinterfaces.ILightControl,
                                    Cars.Sensors.ICapactiveTouchResponseProvider,
                                    Cars.APIinterfaces.IAudioControl,
                                    Cars.APIinterfaces.IYawControl,
                                    Cars.APIinterfaces.IBatteryStateProvider,
                                    Cars.APIinterfaces.IFirmwareVersionProvider,
                                    Cars.APIinterfaces.IPowerControl,
                                    Cars.Sensors.ICollisionDetectedProvider,
                                    IManeuverDetectionController
    {
        /// <summary>
        /// Raised with a toy response; ReceivedAsyncMessage below is a separate event for
        /// asynchronous messages.
        /// </summary>
        event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;

        event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;

        event EventHandler<EventArgs> ExecuteAnimationBundleComplete;

        event EventHandler<EventArgs> DeepSleepInitiated;

        event EventHandler<EventArgs> UploadAnimationBundleComplete;

        event EventHandler<StringEventArgs> MacAddressReceived;

        event EventHandler<PendingUpdatesEventArgs> PendingUpdatesReceived;

        event EventHandler<AudioCRCEventArgs> AudioCRCReceived;

        event EventHandler<WifiMACEventArgs> WifiMACReceived;

        event EventHandler<EventArgs> ConfigurationSaved;

        event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        event EventHandler<LastAudioBlockReceived> LastAudioBlockWrittenReceived;

        string Name { get; }

        string Identifier { get; }

        ToyState State { get; }

        /// <summary>
        /// Hands the adapter the native LMQToy it drives; the other members act through that
        /// object.
        /// </summary>
        void SetNativeLMQToy(LMQToy toy);

        void CleanUp();

        void Disconnect();

        void DeepSleep();

        void SoftSleep();

        void RequestMacAddress();

        void RequestPendingUpdateFlags();

        void ClearPendingUpdateFlags();

        void RequestAudioCRC();

        void SetAudioCRC(uint crc);

        void RequestWifiMac();

        void SaveConfiguration();

        void EnableCapacitiveTouch(bool enable);

        /// <summary>
        /// Takes an array of maneuver settings; ManeuverDetected is the event declared here for
        /// reported maneuvers.
        /// </summary>
        void SubscribeManeuverAsyncNotification(ManeuverConfigData[] data);

        /// <summary>
        /// Takes the block number as an unsigned value; LastAudioBlockWrittenReceived is the event
        /// with the matching name.
        /// </summary>
        void RequestLastAudioBlockWritten(uint block);

        SensorControl SensorControl { get; }
    }

    /// <summary>
    /// Short string keys kept as constants, so all code using them shares one spelling of each key,
    /// for example "crc" or "addr".
    /// </summary>
    public static class LMQToyAdapterArgs
    {
        public const string CRC = "crc";
        public const string State = "state";
        public const string Connected = "con";
        public const string Address = "addr";
        public const string Flag = "flg";
    }
}
