/*
 * Splits control of the car into small single-ability interfaces (motors, eyes, animation bundles,
 * steering, mouth, suspension, lights, audio, battery, firmware and power), so a caller can depend
 * on only the abilities it uses. Several of them pair a Request or Get method with a Received
 * event. Those methods return void, so any answer can reach the caller only through the matching
 * event.
 */
namespace Cars.APIinterfaces
{
    using System;
    using Cars.Utils;
    using Sytavan;

    public interface IRawMotorControl
    {
        /// <summary>
        /// Each side takes its own mode and power, so the two motors can be driven independently of
        /// each other.
        /// </summary>
        void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower);
    }

    public interface IEyeAnimationControl
    {
        /// <summary>
        /// X positions are ushort (0 to 65535) and Y positions are byte (0 to 255), and the
        /// duration is a ushort.
        /// </summary>
        void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort animationDuration);
    }

    public interface IAnimationBundleControl
    {
        event EventHandler<AnimationVersionEventArgs> AnimationVersionReceived;

        void ExecuteAnimationProfile(ushort animationBundleId);

        void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex);

        void GetAnimationVersion();
    }

    public interface IAckermannSteeringControl
    {
        void DriveAckermann(float steeringAngle, float speed);
    }

    public interface IMouthMotorControl
    {
        /// <summary>
        /// relativePosition is a byte, so it is limited to 0 to 255.
        /// </summary>
        void AnimateMouth(AnimationMotorMode motorMode, byte relativePosition, ushort duration);
    }

    public interface ISuspensionMotorControl
    {
        /// <summary>
        /// Each angle is a byte (0 to 255), and the duration is a ushort that tops out at 65535.
        /// </summary>
        void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, byte leftAngle, byte rightAngle, ushort duration);
    }

    public interface IDriftControl
    {
        void Drift(bool enable);
    }

    public interface IFlipDriveControl
    {
        void EnableFlipDrive(bool flip);
    }

    public interface IAbsoluteSteeringControl
    {
        void SteerAbsolute(float heading, float speed);
    }

    public interface IYawControl
    {
        void ResetYaw();
    }

    public interface ILightControl
    {
        float HeadLightsValue { get; set; }

        float TailLightsValue { get; set; }
    }

    public interface IAudioControl
    {
        /// <summary>
        /// Volume has no getter, so the level cannot be read back through this property.
        /// </summary>
        float Volume { set; }

        event EventHandler<VolumeReceivedEventArgs> VolumeReceived;

        void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode);

        void RequestVolume();
    }

    public interface IBatteryStateProvider
    {
        event EventHandler<FloatEventArgs> BatteryPercentageReceived;

        event EventHandler<BooleanEventArgs> BatteryPluggedInStateReceived;

        void RequestBatteryPercentage();

        void RequestBatteryInfo();

        void RequestBatteryState();

        void RequestPluggedInState();
    }

    public interface IFirmwareVersionProvider
    {
        event EventHandler<ToyVersionReceivedEventArgs> NordicVersionReceived;

        event EventHandler<ToyVersionReceivedEventArgs> StVersionReceived;

        void RequestNordicVersion();

        void RequestStVersion();
    }

    public interface IPowerControl
    {
        event EventHandler<PowerOptionEventArgs> PowerOptionsReceived;

        void RequestPowerOptions();

        void SetPowerOptions(LMQPowerOptions powerOption);
    }
}
