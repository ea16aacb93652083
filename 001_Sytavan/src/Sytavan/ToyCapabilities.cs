/*
 * Declares the capabilities a toy may expose, one interface each: rolling, aiming, boosting,
 * reading identifiers and versions, battery and temperature reports, soft sleep, collisions,
 * animation, audio, raw motors, manoeuvre detection and charger animation. Each Request method
 * returns nothing and is paired with the event declared beside it, which is the only member that
 * can carry the reply. A toy can offer any mix of these, because no interface here requires
 * another except IAimable.
 */
using System;
using System.Collections.Generic;

namespace Sytavan
{
    public interface IRollDrivable
    {
        void Roll(float heading, float speed);
        /// <summary>
        /// Stopping still takes a heading but no speed.
        /// </summary>
        void StopRoll(float heading);
    }

    /// <summary>
    /// This does not derive from IRollDrivable, so a toy can offer flagged rolling without the
    /// plain Roll and StopRoll pair.
    /// </summary>
    public interface IRollableWithFlags
    {
        void Roll(float heading, float speed, bool shouldBoost, bool shouldDrift);
    }

    public interface IRotatable
    {
        void RotateAim(float heading);
    }

    /// <summary>
    /// Any aimable toy is also rotatable, so RotateAim is always available while aiming. Starting
    /// and stopping are each announced by their own event.
    /// </summary>
    public interface IAimable : IRotatable
    {
        event EventHandler<EventArgs> StartedAiming;
        event EventHandler<EventArgs> StoppedAiming;
        void StartAiming();
        void StopAiming();
        /// <summary>
        /// This overload lets the caller choose whether the heading is reset when aiming ends. The
        /// parameterless overload leaves that choice to the implementation.
        /// </summary>
        void StopAiming(bool resetHeading);
    }

    public interface IBoostable
    {
        void StartBoost();
        void StopBoost();
    }

    public interface ITemperatureReadable
    {
        event EventHandler<TemperatureReceivedEventArgs> TemperatureReceived;
        void RequestTemperatureReading();
    }

    public interface IBatteryStateChangeReporter
    {
        event EventHandler<BatteryStateChangedEventArgs> BatteryStateChanged;
        /// <summary>
        /// Asynchronous notifications and the one-off RequestBatteryState both report through the
        /// single BatteryStateChanged event.
        /// </summary>
        void EnableAsyncBatteryStateChangeNotification(bool enable);
        void RequestBatteryState();
    }

    public interface IPingable
    {
        void Ping();
    }

    public interface IMACAddressReadable
    {
        event EventHandler<MACAddressReceivedEventArgs> MACAddressReceived;
        void RequestMACAddress();
    }

    public interface IFCBCRCReadable
    {
        event EventHandler<FCBCRCReceivedEventArgs> FCBCRCReceived;
        void RequestFCBCRC();
    }

    public interface IChassisIDReadable
    {
        event EventHandler<ChassisIDReceivedEventArgs> ChassisIDReceived;
        void RequestChassisID();
    }

    public interface IModelReadable
    {
        event EventHandler<ModelReceivedEventArgs> ModelReceived;
        void RequestModel();
    }

    public interface ISKUReadable
    {
        event EventHandler<SKUReceivedEventArgs> SKUReceived;
        void RequestSKU();
    }

    public interface ISTVersionReadable
    {
        /// <summary>
        /// The ST and Nordic version events share FirmwareVersionEventArgs, so one handler can
        /// serve both.
        /// </summary>
        event EventHandler<FirmwareVersionEventArgs> STVersionReceived;
        void RequestSTVersion();
    }

    public interface INordicVersionReadable
    {
        event EventHandler<FirmwareVersionEventArgs> NordicVersionReceived;
        void RequestNordicVersion();
    }

    public interface ISoftSleepCapable
    {
        event EventHandler<EventArgs> EnteredSoftSleep;
        void EnterSoftSleep();
    }

    public interface IStatsIDReadable
    {
        event EventHandler<StatsIDReceivedEventArgs> StatsIDReceived;
        void RequestStatsID();
    }

    public interface ICollisionReportable
    {
        event EventHandler<EventArgs> CollisionDetected;
        void EnableCollisionDetection();
        void DisableCollisionDetection();
    }

    public interface IPendingUpdatesReadable
    {
        event EventHandler<PendingUpdatesEventArgs> PendingUpdateFlagsReceived;
        void RequestPendingUpdateFlags();
    }

    public interface IAnimationPlayable
    {
        event EventHandler<EventArgs> AnimationFinished;
        void PlayAnimation(int animationId);
    }

    public interface IAudioCapable
    {
        /// <summary>
        /// Volume can only be set. The current value is read by calling RequestVolume and waiting
        /// for VolumeReceived.
        /// </summary>
        float Volume { set; }
        event EventHandler<VolumeReceivedEventArgs> VolumeReceived;
        /// <summary>
        /// AudioPlaybackMode has one member, OneShot.
        /// </summary>
        void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode);
        void RequestVolume();
    }

    public interface IRawMotorDrivable
    {
        /// <summary>
        /// Each side gets its own mode and power, so the two motors can be driven independently.
        /// </summary>
        void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower);
    }

    public interface IWake
    {
        void Wake();
    }

    public interface IManeuverDetectionController
    {
        event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;
        /// <summary>
        /// Each ManeuverConfigData entry names one manoeuvre and its two configuration bytes.
        /// Detections then arrive through ManeuverDetected.
        /// </summary>
        void SubscribeManeuverAsyncNotification(ManeuverConfigData[] maneuverConfigData);
    }

    public interface IAnimateInChargerCapable
    {
        event EventHandler<AnimateInChargerOptionFlagsReceivedEventArgs> AnimateInChargerOptionsFlagsReceived;
        void SetAnimateInChargerOptionFlags(List<AnimateInChargerOptionFlagsReceivedEventArgs.AnimateInChargerOptionFlags> optionFlags);
        void RequestAnimateInChargerOptionFlags();
        /// <summary>
        /// The minimum and maximum timeouts are given separately as unsigned 16-bit values.
        /// </summary>
        void SetAnimateInChargerTimeoutRange(ushort minTimeout, ushort maxTimeout);
        void SetAnimateInChargerConfiguration(byte numAnimations, float percentPitch, float percentRoll, float percentYaw);
    }
}
