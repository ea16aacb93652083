using System;

namespace Sytavan
{
    /// <summary>
    /// How a car or droid plays an audio file; sent lower-case as the "mode" key.
    /// </summary>
    public enum AudioPlaybackMode
    {
        OneShot
    }

    /// <summary>
    /// How an animatronic motor (mouth, suspension) reaches its angle; sent lower-case.
    /// </summary>
    public enum AnimationMotorMode
    {
        Absolute,
        Relative
    }

    /// <summary>
    /// A manoeuvre the car detects; sent to the car as its byte value.
    /// </summary>
    public enum ManeuverID : byte
    {
        Unknown,
        StraightAway,
        DonutLeft,
        DonutRight,
        TurnLeft,
        TurnRight,
        UpsideDown
    }

    /// <summary>
    /// State of the car's secondary MCU; the car's "status" number is cast to it.
    /// </summary>
    public enum MCUStatus
    {
        Unknown,
        RunningMainApp,
        BadMainApp,
        Busy
    }

    public enum CapacitiveTouchLocation
    {
        Unknown,
        Hood,
        LeftDoor,
        RightDoor,
        Roof,
        Trunk
    }

    /// <summary>
    /// Unknown is 0, so a state that is not recognised reads as Unknown.
    /// </summary>
    public enum BatteryState
    {
        Unknown,
        OK,
        Low,
        Critical,
        Charged,
        Charging,
        NotCharging
    }

    /// <summary>
    /// The car's power options, with the same names and values as PowerOptions.
    /// </summary>
    [Flags]
    public enum LMQPowerOptions
    {
        None = 0x00000000,
        SleepWhileCharging = 0x00000001,
        DoubleTapToWake = 0x00000002
    }

    /// <summary>
    /// Language of a toy's audio image; sent as its number.
    /// </summary>
    public enum AudioLanguage
    {
        English
    }

    /// <summary>
    /// One manoeuvre to detect, with the two configuration bytes the car takes for it.
    /// </summary>
    [Serializable]
    public struct ManeuverConfigData
    {
        public ManeuverID ManeuverID;
        public byte Config0;
        public byte Config1;
    }
}
