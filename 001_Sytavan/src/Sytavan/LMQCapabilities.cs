/*
 * Declares one small interface for each capability of an animatronic car: eyes, mouth and
 * suspension animation, Ackermann and absolute steering, drift, flip drive, head and tail lights,
 * capacitive touch and a microcontroller status query.
 */
using System;

namespace Sytavan
{
    public interface ILMQAnimatronicsController
    {
        void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort duration);
        void ExecuteAnimationProfile(ushort profile);
        void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, float leftAngle, float rightAngle, ushort duration);
        void AnimateMouth(AnimationMotorMode motorMode, float angle, ushort duration);
        /// <summary>
        /// The bundle is given as a path and written to a numbered slot on the toy.
        /// </summary>
        void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex);
    }

    public interface IAckermannDrivable
    {
        void DriveAckermann(float steeringAngle, float speed);
    }

    public interface IAbsoluteSteerable
    {
        void SteerAbsolute(float angle, float speed);
        void ResetYaw();
    }

    public interface IDriftable
    {
        void Drift(bool enableDrift);
    }

    public interface IFlipDrivable
    {
        void EnableFlipDrive(bool enable);
    }

    public interface IHeadLightController
    {
        float HeadLightsValue { get; set; }
    }

    public interface ITailLightController
    {
        float TailLightsValue { get; set; }
    }

    public interface ICapacitiveTouchController
    {
        event EventHandler<CapacitiveTouchReceivedEventArgs> CapacitiveTouchReceived;
        /// <summary>
        /// Touches are reported through CapacitiveTouchReceived, once reporting has been enabled.
        /// </summary>
        void EnableCapacitiveTouch(bool enable);
    }

    public interface IMCUStatus
    {
        event EventHandler<MCUStatusEventArgs> MCUStatusReceived;
        /// <summary>
        /// This method returns nothing, so the status can only come back through MCUStatusReceived.
        /// </summary>
        void GetMcuStatus();
    }
}
