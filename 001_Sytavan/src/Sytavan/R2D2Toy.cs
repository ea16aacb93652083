using P31RestKit;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Sytavan {
    /// <summary>Represents an R2-D2 Robot</summary>
    public class R2D2Toy : SytavanV2AbstractToy, ISensorControlProvider, IAnimationPlayable, IAudioCapable, ISTVersionReadable {

        #region Internal State

        private float _volume;

        /// <summary>The current shoulder mode. Set to Unknown on construction so that the first
        /// drive command asks the robot for its actual mode.</summary>
        private ShoulderMode currentShoulderMode {
            get;
            set;
        }

        private float commandedHeading;

        private float commandedSpeed;

        private bool isDriveCommandQueued;

        /// <summary>Whether the queued drive command is an aim rather than a roll.
        /// Used to aim again after a shoulder mode transition.</summary>
        private bool isAiming;

        /// <summary>R2-D2's shoulder mode</summary>
        public enum ShoulderMode {
            Unknown,
            ThreeLegs,
            TwoLegs,
            Waddle,
            Stop
        }

        /// <summary>Shoulder mode mapper.</summary>
        private IDictionary<string, ShoulderMode> stringToShoulderModeMap;

        /// <summary>Initializes a new instance of the <see cref="Sytavan.R2D2Toy"/> class.</summary>
        public R2D2Toy(IntPtr nativeToy, string discoveryString)
            : base(nativeToy, discoveryString) {

            // Keys must match the lower-case "action" strings the robot sends back; an unlisted
            // string makes the indexer throw KeyNotFoundException in both handlers.
            stringToShoulderModeMap = new Dictionary<string, ShoulderMode>() {
                { "unknown", ShoulderMode.Unknown },
                { "threelegs", ShoulderMode.ThreeLegs },
                { "twolegs", ShoulderMode.TwoLegs } ,
                { "waddle", ShoulderMode.Waddle } ,
                { "stop", ShoulderMode.Stop }
            };

            this.ReceivedResponse += OnReceivedResponse;
            this.ReceivedAsyncMessage += OnReceivedAsyncMessage;

            // Locator is the only sensor type listed, with a minimum interval of 10 ms; other
            // sensor types are not offered to SensorControl.
            var supportedSensorDataTypesToMinIntervalsMs = new Dictionary<SensorControl.SensorDataType, float>() { { SensorControl.SensorDataType.Locator, 10 } };
            SensorControl = new SensorControl(this, supportedSensorDataTypesToMinIntervalsMs);
            // Starting at Unknown makes the first Roll or RotateAim ask the robot for its shoulder
            // action instead of commanding a stance blindly.
            currentShoulderMode = ShoulderMode.Unknown;
        }

        #endregion Internal State

        /// <summary>Sets/Gets the audio volume on the toy.</summary>
        public float Volume {
            get {
                return _volume;
            }

            set {
                _volume = value;
                var paramsDict = new Dictionary<string, string>() { { "vol", _volume.ToString(CultureInfo.InvariantCulture) } };
                SendSistr(SistrFactory.MakeCommandSistr("setaudiovol", paramsDict));
            }
        }

        /// <summary>Gets the sensor control of the toy.</summary>
        public SensorControl SensorControl {
            get;
            private set;
        }

        #region Events

        /// <summary>Fired when the head rotation has been received.</summary>
        public event EventHandler<HeadRotationReceivedEventArgs> HeadRotationReceived;

        /// <summary>Event raised when an animation has finished playing.</summary>
        public event EventHandler<EventArgs> AnimationFinished;

        /// <summary>Event raised when audio sound is triggered.</summary>
        public event EventHandler<SoundTriggeredEventArgs> SoundTriggered;

        /// <summary>Event fired when audio volume is received</summary>
        public event EventHandler<VolumeReceivedEventArgs> VolumeReceived;

        /// <summary>Event fired when an ST version request has completed.</summary>
        public event EventHandler<FirmwareVersionEventArgs> STVersionReceived;

        #endregion Events

        #region Robot Control
        /// <summary>Roll with the specified heading and speed.</summary>
        /// <param name="heading">the heading to roll with.</param>
        /// <param name="speed">the speed to roll with.</param>
        public override void Roll(float heading, float speed) {
            // NOTE: R2-D2 only rolls on three legs, so the roll is queued until the transition is complete.
            if (TransitionThreeLegs()) {
                // Clearing the flag here stops a later ShoulderActionComplete from replaying an
                // old queued command after this one has already been sent.
                isDriveCommandQueued = false;
                base.Roll(heading, speed);
            } else {
                // Queue the drive command for when we arrive to threeleg.
                isAiming = false;
                // Only the latest heading and speed are kept; repeated calls while transitioning
                // overwrite them rather than stacking commands.
                isDriveCommandQueued = true;
                commandedHeading = heading;
                commandedSpeed = speed;
            }
        }

        /// <summary>Aim the robot in a particular direction</summary>
        /// <param name="heading">the heading to aim towards.</param>
        public override void RotateAim(float heading) {
            // NOTE see comments in Roll above.
            if (TransitionThreeLegs()) {
                isDriveCommandQueued = false;
                base.RotateAim(heading);
            } else {
                // Switched to aim
                isAiming = true;
                // Queue the drive command for when we arrive to threeleg.
                isDriveCommandQueued = true;
                commandedHeading = heading;
                // Speed is zeroed so a queued aim never carries a speed left over from an earlier
                // queued roll.
                commandedSpeed = 0;
            }
        }

        /// <summary>Set R2-D2's shoulder mode.</summary>
        /// <param name="newMode">new R2 mode (Walk/Waddle/Stop)</param>
        public void SetShoulderMode(ShoulderMode newMode) {
            // Relies on the enum name lower-cased matching the strings in stringToShoulderModeMap,
            // e.g. ThreeLegs becomes "threelegs".
            var parametersDict = new Dictionary<string, string>() { { "action", newMode.ToString().ToLower() } };
            SendSistr(SistrFactory.MakeCommandSistr("doshoulder", parametersDict));
        }

        /// <summary>Set R2-D2's head rotation.</summary>
        /// <param name="newHeadRotation">head roation, from -60 (right) to 60 (left).</param>
        public void SetHeadRotation(float newHeadRotation) {
            var parametersDict = new Dictionary<string, string>() { { "heading", newHeadRotation.ToString(CultureInfo.InvariantCulture) } };
            SendSistr(SistrFactory.MakeCommandSistr("setheadposition", parametersDict));
        }

        /// <summary>Gets R2-D2's head position. Will fire <code>HeadRotationReceived</code>.</summary>
        public void GetHeadRotation() {
            SendSistr(SistrFactory.MakeCommandSistr("getheadposition", null));
        }

        /// <summary>Set R2-D2's Holoprojector color.</summary>
        /// <param name="red">LED value for red, from 0-1.</param>
        /// <param name="green">LED value for green, from 0-1.</param>
        /// <param name="blue">LED value for blue, from 0-1.</param>
        public void SetFrontRGB(float red, float green, float blue) {
            var parametersDict = new Dictionary<string, string>() {
                { "r", red.ToString(CultureInfo.InvariantCulture) },
                { "g", green.ToString(CultureInfo.InvariantCulture) },
                { "b", blue.ToString(CultureInfo.InvariantCulture) }
            };
            SendSistr(SistrFactory.MakeCommandSistr("setbodyled", parametersDict));
        }

        /// <summary>Set R2-D2's Backup Logics Display color.</summary>
        /// <param name="red">LED value for red, from 0-1.</param>
        /// <param name="green">LED value for green, from 0-1.</param>
        /// <param name="blue">LED value for blue, from 0-1.</param>
        public void SetBackRGB(float red, float green, float blue) {
            var parametersDict = new Dictionary<string, string>() {
                { "r", red.ToString(CultureInfo.InvariantCulture) },
                { "g", green.ToString(CultureInfo.InvariantCulture) },
                { "b", blue.ToString(CultureInfo.InvariantCulture) }
            };
            SendSistr(SistrFactory.MakeCommandSistr("setbackled", parametersDict));
        }

        /// <summary>Set R2-D2's Holoprojector brightness.</summary>
        /// <param name="brightness">brightness, from 0-1.</param>
        public void SetHoloLensBrightness(float brightness) {
            var parametersDict = new Dictionary<string, string>() { { "bright", brightness.ToString(CultureInfo.InvariantCulture) } };
            SendSistr(SistrFactory.MakeCommandSistr("setholoprojled", parametersDict));
        }

        /// <summary>Set R2-D2's head/logic interface brightness.</summary>
        /// <param name="brightness">brightness, from 0-1.</param>
        public void SetLogicDisplaysBrightness(float brightness) {
            var parametersDict = new Dictionary<string, string>() { { "bright", brightness.ToString(CultureInfo.InvariantCulture) } };
            SendSistr(SistrFactory.MakeCommandSistr("setlogicdisplayled", parametersDict));
        }

        /// <summary>Plays an animation with the specified index.</summary>
        /// <param name="index">the animation index.</param>
        public void PlayAnimation(int index) {
            // Mode is always sent as "0"; the caller cannot choose another animation mode.
            var parametersDict = new Dictionary<string, string>() { { "id", index.ToString() }, { "mode", "0" } };
            SendSistr(SistrFactory.MakeCommandSistr("execanimationprofile", parametersDict));
        }

        /// <summary>Plays an audio file from the start sector and plays until the eof.
        /// May also be the same address as the most recently stored address.</summary>
        /// <param name="startingSector">the uint16 starting sector.</param>
        /// <param name="playbackMode">How the audio will attempt to play.</param>
        public void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode) {
            var parametersDict = new Dictionary<string, string>() { { "sec", startingSector.ToString() }, { "mode", playbackMode.ToString().ToLower() } };
            SendSistr(SistrFactory.MakeCommandSistr("playaudiofile", parametersDict));
        }

        /// <summary>Requests the audio volume from R2 </summary>
        public void RequestVolume() {
            SendSistr(SistrFactory.MakeCommandSistr("getaudiovol", null));
        }

        /// <summary>Requests the version of the secondary MCU firmware that R2's running.</summary>
        public void RequestSTVersion() {
            SendSistr(SistrFactory.MakeCommandSistr("getsecondarymcuversion", null));
        }
        #endregion Robot Control

        #region Robot Control - Helpers

        /// <summary>If we are not three-legged, ensure shoulder async and transition.</summary>
        private bool TransitionThreeLegs() {
            // Returns true only when already three-legged, meaning the caller may send its drive
            // command now; false means the caller must queue it.
            if (currentShoulderMode != ShoulderMode.ThreeLegs) {
                // Shoulder async messages are enabled on every non-ThreeLegs call so the
                // ShoulderActionComplete notification arrives and can release the queued command.
                EnableShoulderAsync(true);
                // Checked before the caller sets the flag, so only the first queued call starts a
                // transition; later calls just update the queued heading and speed.
                if (!isDriveCommandQueued) {
                    // Note: Only call this code if we don't already have a moving command scheduled.
                    isDriveCommandQueued = true;
                    // Once we are three legged, the queued drive command is fired.
                    if (currentShoulderMode != ShoulderMode.Unknown) {
                        // With a known mode the robot is told directly to go three-legged; with
                        // Unknown the mode is read first and GetShoulderAction's response decides.
                        SetShoulderMode(ShoulderMode.ThreeLegs);
                    } else {
                        // The response to this request sets the shoulder mode afterwards.
                        GetShoulderAction();
                    }
                }
                // The caller's command is deferred, not dropped; the shoulder handlers replay it
                // once ThreeLegs is reported.
                return false;
            }

            return true;
        }

        #endregion Robot Control - Helpers

        #region Event Handling

        /// <summary>Decodes responses received from the toy.</summary>
        private void OnReceivedResponse(object sender, ToyReceivedResponseEventArgs toyReceivedResponseEventArgs) {
            // We received Sistr successfully decoded into response format, so decode the argument. 
            // NOTE: Called on a background thread, do not create new GameObjects.
            var dataDict = toyReceivedResponseEventArgs.Response.Data;
            switch (toyReceivedResponseEventArgs.Response.Type) {
                case Response.ResponseType.GetHeadPosition:
                    if (HeadRotationReceived != null) {
                        // float.Parse throws if "heading" is missing or not numeric.
                        HeadRotationReceived(this, new HeadRotationReceivedEventArgs(float.Parse(toyReceivedResponseEventArgs.Response.Data["heading"], CultureInfo.InvariantCulture)));
                    }
                    break;

                case Response.ResponseType.GetShoulderAction:
                    // GetShoulder bounces us into ThreeLegs if we are not already there.  It also
                    // fires the queued Drive event if necessary. 
                    if (dataDict.ContainsKey("action")) {
                        string returnedMode = dataDict["action"];
                        // The assignment stores the reported mode before the comparison, so
                        // currentShoulderMode is up to date on both branches.
                        if ((currentShoulderMode = stringToShoulderModeMap[returnedMode]) != ShoulderMode.ThreeLegs) {
                            SetShoulderMode(ShoulderMode.ThreeLegs);
                        } else {
                            if (isDriveCommandQueued) {
                                if (isAiming) {
                                    // Replaying through RotateAim or Roll now succeeds immediately
                                    // because the mode is ThreeLegs, and those calls clear
                                    // isDriveCommandQueued.
                                    RotateAim(commandedHeading);
                                } else {
                                    Roll(commandedHeading, commandedSpeed);
                                }
                            }
                        }
                    }
                    break;

                case Response.ResponseType.GetAudioVolume:
                    string volumeString;
                    ushort responseVolume;
                    // A missing or non-numeric "vol" is ignored silently, with no event raised.
                    if (dataDict.TryGetValue("vol", out volumeString) && ushort.TryParse(volumeString, out responseVolume)) {
                        // Going through the setter also sends setaudiovol back to the robot with
                        // the value just read.
                        Volume = responseVolume;
                        if (VolumeReceived != null) {
                            VolumeReceived(this, new VolumeReceivedEventArgs(responseVolume));
                        }
                    }
                    break;
            }
        }

        /// <summary>Decodes async messages being received by the toy.</summary>
        private void OnReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs toyReceivedAsyncMessageEventArgs) {
            var dataDict = toyReceivedAsyncMessageEventArgs.AsyncMessage.Data;
            switch (toyReceivedAsyncMessageEventArgs.AsyncMessage.Type) {
                case AsyncMessage.AsyncMessageType.ShoulderActionComplete:
                    if (dataDict.ContainsKey("action")) {
                        string returnedMode = dataDict["action"];
                        // Any reported mode is accepted here, not only ThreeLegs; the replayed
                        // Roll or aim re-checks the mode and queues again if needed.
                        ShoulderMode tMode = stringToShoulderModeMap[returnedMode];
                        currentShoulderMode = tMode;
                        // If we are ready for more shouldering, fire off the queued drive command.
                        if (isDriveCommandQueued) {
                            // Cleared before the replay so that its own TransitionThreeLegs can
                            // start a new transition if the robot is still not three-legged.
                            isDriveCommandQueued = false;
                            if (isAiming) {
                                RotateAim(commandedHeading);
                            } else {
                                Roll(commandedHeading, commandedSpeed);
                            }
                        }
                    }
                    break;

                case AsyncMessage.AsyncMessageType.GetSecondaryMcuVersionDone:
                    dataDict = toyReceivedAsyncMessageEventArgs.AsyncMessage.Data;
                    string versionString;
                    // If "vers" is absent, versionString is null and the event is still raised
                    // with null.
                    dataDict.TryGetValue("vers", out versionString);
                    if (STVersionReceived != null) {
                        STVersionReceived(this, new FirmwareVersionEventArgs(versionString));
                    }
                    break;
            }

            // Checked outside the switch, so animation completion is reported for every message of
            // that type regardless of the cases above.
            if (toyReceivedAsyncMessageEventArgs.AsyncMessage.Type == AsyncMessage.AsyncMessageType.ExecuteAnimationBundleComplete) {
                if (AnimationFinished != null) {
                    AnimationFinished(this, EventArgs.Empty);
                }
            }
        }

        #endregion Event Handling

        #region Low Level Communication

        /// <summary>Requests the shoulder mode. Will fire with the queued dirive command (from the point at which Roll was called).</summary>
        private void GetShoulderAction() {
            SendSistr(SistrFactory.MakeCommandSistr("getshoulder", null));
        }

        /// <summary>Turns on or off shoulder async messages.</summary>
        public void EnableShoulderAsync(bool enabled) {
            // The robot expects "1" or "0" rather than a boolean string.
            var parametersDict = new Dictionary<string, string>() { { "enable", enabled ? "1" : "0" } };
            SendSistr(SistrFactory.MakeCommandSistr("enableshoulderasync", parametersDict));
        }

        #endregion Low Level Communication

    }

    /// <summary>Sent when the head rotation has been received.</summary>
    public class HeadRotationReceivedEventArgs : EventArgs {
        /// <summary>The rotation received <c>from -60, right to 60, left</c>.</summary>
        /// <value>The rotation.</value>
        public float Rotation {
            // Set only by the constructor, so the value cannot change after the event is raised.
            get;
            private set;
        }

        /// <summary>Initializes a new instance of the
        /// <see cref="Sytavan.HeadRotationReceivedEventArgs"/> class.</summary>
        public HeadRotationReceivedEventArgs(float rotation) {
            Rotation = rotation;
        }
    }
}
