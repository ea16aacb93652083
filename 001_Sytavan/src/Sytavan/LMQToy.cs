/*
 * Wraps a native toy handle as a car-like toy that is driven and queried through named text
 * commands. Outgoing operations build a string-to-string parameter dictionary and format float
 * values with the invariant culture. Each dictionary is turned into a command by
 * SistrFactory.MakeCommandSistr and passed to SendSistr. Replies and unsolicited notifications
 * come back through the HandleReceivedSistr override, which matches the message name, parses its
 * fields and raises the matching event. Request methods therefore return nothing, so a caller
 * subscribes to the event first and reads the result when it fires. Apart from SensorControl, only
 * the headlight and taillight values are kept locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Sytavan.Util;

namespace Sytavan
{
    public class LMQToy : Toy,
        ISensorControlProvider,

        IRawMotorDrivable,
        ILMQAnimatronicsController,
        IAckermannDrivable,
        IAbsoluteSteerable,
        IDriftable,
        IFlipDrivable,
        IHeadLightController,
        ITailLightController,
        ICapacitiveTouchController,
        IAudioCapable,
        ICollisionReportable,
        IManeuverDetectionController,
        IRollableWithFlags,
        IMCUStatus,
        IRollDrivable
        {

        /// <summary>
        /// Creates the SensorControl helper bound to this instance so it exists from construction
        /// on; the property has a public setter, so callers can replace it later.
        /// </summary>
        internal LMQToy(IntPtr nativeToy, string discoveryString) : base(nativeToy, discoveryString) {
            SensorControl = new SensorControl(this);
        }

        /// <summary>
        /// Maps the "loc" field of a "captouch" message to a location. Keys use the default ordinal
        /// comparer, so case matters, and any string not listed here is reported as
        /// CapacitiveTouchLocation.Unknown.
        /// </summary>
        private static readonly IDictionary<string, CapacitiveTouchLocation> TouchLocationsForStrings 
            = new Dictionary<string, CapacitiveTouchLocation> {
                {"hood", CapacitiveTouchLocation.Hood },
                {"ldoor", CapacitiveTouchLocation.LeftDoor},
                {"rdoor", CapacitiveTouchLocation.RightDoor},
                {"roof", CapacitiveTouchLocation.Roof},
                {"trunk", CapacitiveTouchLocation.Trunk}
            };

        /// <summary>
        /// Maps the "maneuver" field of a "maneuvernotification" message to an ID. Any string not
        /// listed here is reported as ManeuverID.Unknown.
        /// </summary>
        private static readonly IDictionary<string, ManeuverID> ManeuverIdsForStrings 
            = new Dictionary<string, ManeuverID> {
                { "maneuverstraightaway", ManeuverID.StraightAway },
                { "maneuverdonutleft", ManeuverID.DonutLeft },
                { "maneuverdonutright", ManeuverID.DonutRight },
                { "maneuverturnleft", ManeuverID.TurnLeft },
                { "maneuverturnright", ManeuverID.TurnRight},
                { "maneuverupsidedown", ManeuverID.UpsideDown }
            };

        private static readonly IDictionary<string, MCUStatus> MCUStatusesForStrings
            = new Dictionary<string, MCUStatus> {
                { "mcustatusbadmainapp", MCUStatus.BadMainApp},
                { "mcustatusrunningmainapp", MCUStatus.RunningMainApp},
                { "busy", MCUStatus.Busy}
            };

        public SensorControl SensorControl { get; set; }

        /// <summary>
        /// Each event below is raised only from HandleReceivedSistr, and only while it has at least
        /// one subscriber.
        /// </summary>
        public event EventHandler<CapacitiveTouchReceivedEventArgs> CapacitiveTouchReceived;

        public event EventHandler<EventArgs> ExecuteAnimationBundleComplete;
        public event EventHandler<EventArgs> UploadAnimationBundleComplete;

        public event EventHandler<VersionReceivedEventArgs> NordicVersionReceived;
        public event EventHandler<VersionReceivedEventArgs> StVersionReceived;
        public event EventHandler<BatteryPercentageReceivedEventArgs> BatteryPercentageReceived;
        public event EventHandler<VolumeReceivedEventArgs> VolumeReceived;
        public event EventHandler<ModelNumberReceivedEventArgs> ModelNumberReceived;
        public event EventHandler<StatsIdReceivedEventArgs> StatsIdReceived;
        public event EventHandler<AudioCRCReceivedEventArgs> AudioCRCReceived;
        public event EventHandler<WifiMACReceivedEventArgs> WifiMACReceived;
        public event EventHandler<EventArgs> CollisionDetected;

        public event EventHandler<PendingUpdatesEventArgs> PendingUpdatesReceived;
        public event EventHandler<MacAddressEventArgs> MacAddressReceived;
        public event EventHandler<ToyBatteryPluggedInStateReceivedEventArgs > PluggedInStateReceived;
        public event EventHandler<PowerOptionEventArgs > PowerOptionsReceived;
        public event EventHandler<AnimationVersionEventArgs> AnimationVersionReceived;
        public event EventHandler<EventArgs> FirmwareConfigWriteCompleteReceived;

        public event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        public event EventHandler<MCUStatusEventArgs> MCUStatusReceived;

        public event EventHandler<LastAudioBlockWrittenEventArgs> LastAudioBlockWrittenReceived;

        /// <summary>
        /// A reply named "wifigetmac" raises WifiMACReceived, passing its "mac" field through as a
        /// plain string.
        /// </summary>
        public void RequestWifiMAC()
        {
            var sistr = SistrFactory.MakeCommandSistr("wifigetmac");
            SendSistr(sistr);
        }

        private float _headLightsValue;
        /// <summary>
        /// The setter stores the value before sending, so the getter returns the last value written
        /// from this side, not one read back from the toy. It reads 0 until first set.
        /// </summary>
        public float HeadLightsValue {
            get { return _headLightsValue; }
            set {
                _headLightsValue = value;
                // The invariant culture keeps the decimal point fixed, so 0.5 goes out as "0.5"
                // even on a machine whose locale writes "0,5".
                var dictionary = new Dictionary<string, string> { { "val", _headLightsValue.ToString(CultureInfo.InvariantCulture)}};
                var sistr = SistrFactory.MakeCommandSistr("headlights", dictionary);
                SendSistr(sistr);
            }
        }

        private float _tailLightsValue;
        /// <summary>
        /// Cached locally the same way as HeadLightsValue, but the float goes out under the key
        /// "enable".
        /// </summary>
        public float TailLightsValue {
            get { return _tailLightsValue; }
            set {
                _tailLightsValue = value;
                var dictionary = new Dictionary<string, string> { { "enable", _tailLightsValue.ToString(CultureInfo.InvariantCulture) } };
                var sistr = SistrFactory.MakeCommandSistr("taillights", dictionary);
                SendSistr(sistr);
            }
        }

        /// <summary>
        /// Write-only and not stored: true sends "1" and false sends "0".
        /// </summary>
        public bool IdleAnimationsEnabled {
            set {
                var dictionary = new Dictionary<string, string> { { "enable", value ? "1" : "0"} };
                var sistr = SistrFactory.MakeCommandSistr("enableidle", dictionary);
                SendSistr(sistr);
            }
        }

        /// <summary>
        /// Write-only and not stored, with the same "1"/"0" encoding as IdleAnimationsEnabled.
        /// </summary>
        public bool UserDriveEnabled {
            set {
                var dictionary = new Dictionary<string, string> { { "enable", value ? "1" : "0"} };
                var sistr = SistrFactory.MakeCommandSistr("enableuserdrive", dictionary);
                SendSistr(sistr);
            }
        }

        public float Volume {
            set {
                // The cast truncates, so 0.5 gives 127 (127.5 rounded down) and 1 gives 255. There
                // is no clamp here, so only inputs from 0 to 1 land inside the byte range.
                var floatVol = (byte)(value*255f);
                var dictionary = new Dictionary<string, string> { { "vol", floatVol.ToString(CultureInfo.InvariantCulture) } };
                var sistr = SistrFactory.MakeCommandSistr("setaudiovol", dictionary);
                SendSistr(sistr);
            }
        }

        public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower) {
            // Both powers go through MathUtils.Clamp with bounds 0 and 1 before they are
            // formatted.
            leftPower = MathUtils.Clamp(leftPower, 0f, 1f);
            rightPower = MathUtils.Clamp(rightPower, 0f, 1f);

            // Modes go on the wire as their lowercase enum names; powers use the invariant
            // number format.
            var dictionary = new Dictionary<string, string> { {"lmode", leftMode.ToString().ToLowerInvariant() }, {"rmode", rightMode.ToString().ToLowerInvariant() }, {"lpower", leftPower.ToString(CultureInfo.InvariantCulture)}, {"rpower", rightPower.ToString(CultureInfo.InvariantCulture)}};
            var sistr = SistrFactory.MakeCommandSistr("rawmotor", dictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// X values are ushort and Y values byte, which bounds them to 0–65535 and 0–255; all five
        /// go out as plain decimal text.
        /// </summary>
        public void AnimateEyes(ushort leftX, byte leftY, ushort rightX, byte rightY, ushort duration) {
            var dictionary = new Dictionary<string, string> { {"leftX", leftX.ToString() }, { "leftY", leftY.ToString() }, { "rightX", rightX.ToString() }, { "rightY", rightY.ToString() }, { "duration", duration.ToString() }};
            var sistr = SistrFactory.MakeCommandSistr("animateeyes", dictionary);
            SendSistr(sistr);
        }

        public void ExecuteAnimationProfile(ushort profile) {
            var dictionary = new Dictionary<string, string> { {"id", profile.ToString()}};
            var sistr = SistrFactory.MakeCommandSistr("execanimationprofile", dictionary);
            SendSistr(sistr);
        }

        // Animates the suspension to the given left and right angles.
        public void AnimateSuspension(AnimationMotorMode leftMode, AnimationMotorMode rightMode, float leftAngle, float rightAngle, ushort duration) {
            // Modes use the same lowercase enum names as the raw motor command. The angles are
            // sent as invariant-culture floats without any range check.
            var dictionary = new Dictionary<string, string> { {"lmode", leftMode.ToString().ToLowerInvariant() }, { "rmode", rightMode.ToString().ToLowerInvariant() }, { "langle", leftAngle.ToString(CultureInfo.InvariantCulture) }, { "rangle", rightAngle.ToString(CultureInfo.InvariantCulture)}, { "duration", duration.ToString()}};
            var sistr = SistrFactory.MakeCommandSistr("animatesuspension", dictionary);
            SendSistr(sistr);
        }

        // Animates the mouth to the given angle.
        public void AnimateMouth(AnimationMotorMode motorMode, float angle, ushort duration) {
            var dictionary = new Dictionary<string, string> { {"mode", motorMode.ToString().ToLowerInvariant() }, { "angle", angle.ToString(CultureInfo.InvariantCulture) }, { "duration", duration.ToString()}};
            var sistr = SistrFactory.MakeCommandSistr("animatemouth", dictionary);
            SendSistr(sistr);
        }

        // Uploads an animation bundle to the toy at the given index.
        public void UploadAnimationBundle(string animationBundlePath, ushort destinationIndex) {
            // The path goes out as a parameter, exactly as given. The later "animuploadresult"
            // message raises UploadAnimationBundleComplete with EventArgs.Empty, so no result
            // fields reach the caller.
            var dictionary = new Dictionary<string, string>{{"id", destinationIndex.ToString()}, {"filepath", animationBundlePath}};
            var sistr = SistrFactory.MakeCommandSistr("animupload", dictionary);
            SendSistr(sistr);
        }

        public void DriveAckermann(float steeringAngle, float speed) {
            // The angle and speed are sent unchanged; nothing here clamps them.
            var dictionary = new Dictionary<string, string> { { "angle", steeringAngle.ToString(CultureInfo.InvariantCulture) }, { "speed", speed.ToString(CultureInfo.InvariantCulture) } };
            var sistr = SistrFactory.MakeCommandSistr("setackermannsteeringparameters", dictionary);
            SendSistr(sistr);
        }

        public void Drift(bool enableDrift)
        {
            var dictionary = new Dictionary<string, string> { { "enable", enableDrift ? "1" : "0"} };
            var sistr = SistrFactory.MakeCommandSistr("drift", dictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// The Obsolete attribute makes callers get a compiler warning; the command still sends the
        /// angle and speed unchanged.
        /// </summary>
        [Obsolete]
        public void SteerAbsolute(float angle, float speed)
        {
            var dictionary = new Dictionary<string, string> { { "angle", angle.ToString(CultureInfo.InvariantCulture) }, { "speed", speed.ToString(CultureInfo.InvariantCulture) }};
            var sistr = SistrFactory.MakeCommandSistr("absyawsteer", dictionary);
            SendSistr(sistr);
        }

        public void ResetYaw()
        {
            var sistr = SistrFactory.MakeCommandSistr("resetyaw");
            SendSistr(sistr);
        }

        public void EnableFlipDrive(bool enable)
        {
            var dictionary = new Dictionary<string, string> { {"enable", enable ? "1" : "0"} };
            var sistr = SistrFactory.MakeCommandSistr("flipdrive", dictionary);
            SendSistr(sistr);
        }

        public void PlayAudioFile(ushort startingSector, AudioPlaybackMode playbackMode)
        {
            // ToLower here uses the current culture, whereas the motor and animation commands use
            // ToLowerInvariant.
            var dictionary = new Dictionary<string, string> { { "sec", startingSector.ToString() }, { "mode", playbackMode.ToString().ToLower() } };
            var sistr = SistrFactory.MakeCommandSistr("playaudiofile", dictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// A reply named "getmodelnumber" has its "mdlnum" field parsed as an int and raises
        /// ModelNumberReceived.
        /// </summary>
        public void GetModelNumber()
        {
            var sistr = SistrFactory.MakeCommandSistr("getmodelnumber");
            SendSistr(sistr);
        }

        /// <summary>
        /// A reply named "getstatsid" has its "id" field parsed as an int and raises
        /// StatsIdReceived.
        /// </summary>
        public void GetStatsId() 
        {
            var sistr = SistrFactory.MakeCommandSistr("getstatsid");
            SendSistr(sistr);
        }

        /// <summary>
        /// Each flag is tested on its own and appended in a fixed order. With both flags set the
        /// parameter is "slpwhilechrg,dbltapwake". With neither set, the command is sent with no
        /// parameters at all. Other bits in the value are dropped.
        /// </summary>
        public void SetPowerOptions(PowerOptions powerOptions) {

            var options = new List<string>();
            if ((powerOptions & PowerOptions.SleepWhileCharging) != 0) {
                options.Add("slpwhilechrg");
            }
            if ((powerOptions & PowerOptions.DoubleTapToWake) != 0) {
                options.Add("dbltapwake");
            }

            if (options.Count > 0) {
                var dictionary = new Dictionary<string, string> { {"flg", string.Join(",", options.ToArray()) } };
                var sistr = SistrFactory.MakeCommandSistr("setpoweroptions", dictionary);
                SendSistr(sistr);
            }
            else {
                var sistr = SistrFactory.MakeCommandSistr("setpoweroptions");
                SendSistr(sistr);
            }

           
        }

        public void SetPowerOptions(LMQPowerOptions powerOptions) {
            // An enum cast keeps the underlying number, so this overload maps correctly only while
            // LMQPowerOptions uses the same bit values as PowerOptions.
            SetPowerOptions((PowerOptions)powerOptions);
        }

        public void GetPowerOptions()
        {
            // A reply named "getpoweroptions" is parsed with Enum.Parse and raises
            // PowerOptionsReceived.
            var sistr = SistrFactory.MakeCommandSistr("getpoweroptions");
            SendSistr(sistr);
        }

        public void GetNordicVersion()
        {
            // A reply with this same name raises NordicVersionReceived, built from the first two
            // dotted parts of its "vers" field.
            var sistr = SistrFactory.MakeCommandSistr("fwgetversmainapp");
            SendSistr(sistr);
        }

        public void GetStVersion()
        {
            // The reply is matched under the different name "getsecondarymcuversiondone" and
            // raises StVersionReceived.
            var sistr = SistrFactory.MakeCommandSistr("getsecondarymcuversion");
            SendSistr(sistr);
        }

        public void GetBatteryPercentage()
        {
            // A reply named "getbattpercent" has its "val" field parsed as an invariant-culture
            // float.
            var sistr = SistrFactory.MakeCommandSistr("getbattpercent");
            SendSistr(sistr);
        }

        public void RequestVolume()
        {
            // A reply named "getaudiovol" is scaled back by 255 before VolumeReceived fires.
            var sistr = SistrFactory.MakeCommandSistr("getaudiovol");
            SendSistr(sistr);
        }

        public void RequestAudioCRC()
        {
            var sistr = SistrFactory.MakeCommandSistr("getaudiocrc");
            SendSistr(sistr);
        }

        public void SetAudioCRC(uint crc)
        {
            // The CRC goes out as unsigned decimal text, for example 4294967295 for the largest
            // value.
            var dictionary = new Dictionary<string, string> { {"crc", crc.ToString() } };
            var sistr = SistrFactory.MakeCommandSistr("setaudiocrc", dictionary);
            SendSistr(sistr);
        }

        public void EnableCollisionDetection()
        {
            // Enabling and disabling share the "enablecoldet" command and differ only in "1"/"0".
            // Hits arrive as "collision" messages, which raise CollisionDetected.
            var dictionary = new Dictionary<string, string> { {"enable", "1"} };
            var sistr = SistrFactory.MakeCommandSistr("enablecoldet", dictionary);
            SendSistr(sistr);
        }

        public void DisableCollisionDetection()
        {
            var dictionary = new Dictionary<string, string> { { "enable", "0" } };
            var sistr = SistrFactory.MakeCommandSistr("enablecoldet", dictionary);
            SendSistr(sistr);
        }

        public void ConfigureCollisionDetection(int method = 2, int xThreshold = 180, int xSpeed = 130,
                                                int yThreshold = 180, int ySpeed = 130, int deadTime = 100)
        {
            // The defaults apply when arguments are omitted. Every value is sent as plain decimal
            // text under a short key, and none is range-checked here.
            var dictionary = new Dictionary<string, string> {{"meth", method.ToString()}, {"xth", xThreshold.ToString()},
                                                             {"xsp", xSpeed.ToString()}, {"yth", yThreshold.ToString()},
                                                             {"ysp", ySpeed.ToString()}, {"dt", deadTime.ToString()}};
            var sistr = SistrFactory.MakeCommandSistr("cfgcoldet", dictionary);
            SendSistr(sistr);
        }

        public void GetAnimationVersion()
        {
            // The reply is matched under "getanimationversionasync", and its "crc" field becomes
            // the version number.
            var sistr = SistrFactory.MakeCommandSistr("getanimationversion");
            SendSistr(sistr);
        }

        public void RequestBatteryInfo()
        {
			var sistr = SistrFactory.MakeCommandSistr("getbatt");
			SendSistr(sistr);
        }

        public void RequestBatteryState()
        {
			// A reply named "getbattstate" raises PluggedInStateReceived rather than a separate
			// battery-state event.
			var sistr = SistrFactory.MakeCommandSistr("getbattstate");
			SendSistr(sistr);
        }

        public void RequestPluggedInState()
        {
			var sistr = SistrFactory.MakeCommandSistr("getusbstate");
			SendSistr(sistr);
        }

        public void RequestMacAddress()
        {
			// A reply named "getmacaddr" raises MacAddressReceived with its "addr" field.
			var sistr = SistrFactory.MakeCommandSistr("getmacaddr");
			SendSistr(sistr);
        }

        public void RequestPendingUpdateFlags()
        {
			// A reply named "getpendingupdates" raises PendingUpdatesReceived with its comma-split
			// "flg" field.
			var sistr = SistrFactory.MakeCommandSistr("getpendingupdates");
			SendSistr(sistr);
        }

        public void SaveConfiguration()
        {
			// Completion is announced by a "fwconfigwritecomplete" message, which raises
			// FirmwareConfigWriteCompleteReceived.
			var sistr = SistrFactory.MakeCommandSistr("fwconfigwrite");
			SendSistr(sistr);
        }

        public void EnableCapacitiveTouch(bool enable)
        {
			// When enabled, touches arrive as "captouch" messages and are mapped through
			// TouchLocationsForStrings.
			var dictionary = new Dictionary<string, string> { {"enable", enable ? "1" : "0" } };
			var sistr = SistrFactory.MakeCommandSistr("enablecaptouch", dictionary);
			SendSistr(sistr);
        }

        public void SubscribeManeuverAsyncNotification(ManeuverConfigData[] maneuverConfigData)
        {		
            // Each entry packs into three consecutive bytes: the maneuver ID, then Config0, then
            // Config1. A null array throws on .Length, and an empty array sends an empty string.
            var maneuverConfigSize = 3;
			var maneuverDataInt = new byte[maneuverConfigData.Length * maneuverConfigSize];
			for (var i = 0; i < maneuverConfigData.Length; i++) {
				// Casting the enum to byte keeps only its low eight bits.
				maneuverDataInt[i * maneuverConfigSize] = (byte)maneuverConfigData[i].ManeuverID;
				maneuverDataInt[i * maneuverConfigSize + 1] = maneuverConfigData[i].Config0;
				maneuverDataInt[i * maneuverConfigSize + 2] = maneuverConfigData[i].Config1;
			}
			// For one entry whose ID casts to 1, with Config0 10 and Config1 20, the string is
			// "1,10,20". A second entry appends three more values.
			var maneuverDataString = string.Join (",", Array.ConvertAll (maneuverDataInt, x => x.ToString ()));
			var dictionary = new Dictionary<string, string>{ { "maneuverdata", maneuverDataString }};
			var sistr = SistrFactory.MakeCommandSistr("subscribemaneuvernotification", dictionary);
            SendSistr(sistr);
        }

        public void GetMcuStatus()
        {
            // The reply branches on its "msrp" field before reporting a status.
            var sistr = SistrFactory.MakeCommandSistr("getsecondarymcustatus");
            SendSistr(sistr);
        }

        public void SpotCheckCRC(ushort startingBlock, ushort endingBlock)
        {
            // Both bounds go out as decimal text; nothing checks that the start comes before the
            // end.
            var dictionary = new Dictionary<string, string> { {"startingblock", startingBlock.ToString()},
                                                              {"endingblock", endingBlock.ToString()}};
            var sistr = SistrFactory.MakeCommandSistr("spotcheckcrcregion", dictionary);
            SendSistr(sistr);
        }

        public void RequestLastAudioBlockWritten(uint numBlocks)
        {
            var dictionary = new Dictionary<string, string> {
                {"count", numBlocks.ToString()}
            };
            // The reply is matched under "reportlastintactfile" and raises
            // LastAudioBlockWrittenReceived.
            var sistr = SistrFactory.MakeCommandSistr("getlastintactfile", dictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// Names are compared exactly, and the branches form one else-if chain, so at most one
        /// event fires per message. A branch is skipped entirely when its event has no subscribers,
        /// so its fields are never parsed. Names that match no branch are ignored. Format
        /// exceptions from the Parse calls propagate to the caller.
        /// </summary>
        protected override void HandleReceivedSistr(SistrFactory.ParsedSistr sistr) {
            if (sistr.Name.Equals("captouch") && CapacitiveTouchReceived != null)
            {
                var touchLocationStr = sistr.DataDictionary["loc"];
                var touchLocation = CapacitiveTouchLocation.Unknown;
                if (TouchLocationsForStrings.ContainsKey(touchLocationStr))
                {
                    touchLocation = TouchLocationsForStrings[touchLocationStr];
                }
                CapacitiveTouchReceived(this, new CapacitiveTouchReceivedEventArgs(touchLocation));
            }
            else if (sistr.Name.Equals("reportlastintactfile") && LastAudioBlockWrittenReceived != null)
            {
                // The fields are decimal uint text; uint.Parse throws on a negative or non-numeric
                // value.
                var lastBlock = uint.Parse(sistr.DataDictionary["lastfile"]);
                var crc = uint.Parse(sistr.DataDictionary["crc"]);
                var header = uint.Parse(sistr.DataDictionary["lastfile"]);
                LastAudioBlockWrittenReceived(this, new LastAudioBlockWrittenEventArgs(lastBlock, header, crc));
            }
            else if (sistr.Name.Equals("execanimationbundledone") && ExecuteAnimationBundleComplete != null)
            {
                ExecuteAnimationBundleComplete(this, EventArgs.Empty);
            }
            else if (sistr.Name.Equals("animuploadresult") && UploadAnimationBundleComplete != null)
            {
                UploadAnimationBundleComplete(this, EventArgs.Empty);
            }
            else if (sistr.Name.Equals("fwgetversmainapp") && NordicVersionReceived != null)
            {
                // For example, "3.12" gives 3 and 12. Any extra parts are ignored, and fewer than
                // two parts throws IndexOutOfRangeException.
                var versionTuple = sistr.DataDictionary["vers"].Split('.');
                NordicVersionReceived(this, new VersionReceivedEventArgs(int.Parse(versionTuple[0]), int.Parse(versionTuple[1])));
            }
            else if (sistr.Name.Equals("getsecondarymcuversiondone") && StVersionReceived != null)
            {
                var versionTuple = sistr.DataDictionary["vers"].Split('.');
                // This branch skips the first part: "1.4.7" gives 4 and 7. Fewer than three parts
                // throws IndexOutOfRangeException.
                StVersionReceived(this, new VersionReceivedEventArgs(int.Parse(versionTuple[1]), int.Parse(versionTuple[2])));
            }
            else if (sistr.Name.Equals("getbattpercent") && BatteryPercentageReceived != null)
            {
                var batteryPercentage = float.Parse(sistr.DataDictionary["val"], CultureInfo.InvariantCulture);
                BatteryPercentageReceived(this, new BatteryPercentageReceivedEventArgs(batteryPercentage));
            }
            else if (sistr.Name.Equals("getaudiovol") && VolumeReceived != null)
            {
                // Undoes the setter's ×255 scaling: "255" gives 1.0 and "127" about 0.498, so
                // setting 0.5 reads back slightly lower.
                var volume = float.Parse(sistr.DataDictionary["vol"], CultureInfo.InvariantCulture) / 255f;
                VolumeReceived(this, new VolumeReceivedEventArgs(volume));
            }
            else if (sistr.Name.Equals("getmodelnumber") && ModelNumberReceived != null)
            {
                ModelNumberReceived(this, new ModelNumberReceivedEventArgs(int.Parse(sistr.DataDictionary["mdlnum"])));
            }
            else if (sistr.Name.Equals("getstatsid") && StatsIdReceived != null)
            {
                StatsIdReceived(this, new StatsIdReceivedEventArgs(int.Parse(sistr.DataDictionary["id"])));
            }
            else if (sistr.Name.Equals("getaudiocrc") && AudioCRCReceived != null)
            {
                // The event is raised only when the "crc" field is present; otherwise the message
                // is dropped.
                if(sistr.DataDictionary.ContainsKey("crc"))
                    AudioCRCReceived(this, new AudioCRCReceivedEventArgs(uint.Parse(sistr.DataDictionary["crc"])));
            }
            else if (sistr.Name.Equals("wifigetmac") && WifiMACReceived != null)
            {
                WifiMACReceived(this, new WifiMACReceivedEventArgs(sistr.DataDictionary["mac"]));
            }
            else if (sistr.Name.Equals("collision") && CollisionDetected != null)
            {
                CollisionDetected(this, EventArgs.Empty);
            } 
            else if (sistr.Name.Equals("getpendingupdates") && PendingUpdatesReceived != null)
            {
                var updateString = sistr.DataDictionary["flg"];
                // "a,b" yields two entries, and an empty field yields one empty entry.
                var updateFlags = updateString.Split(',');
                PendingUpdatesReceived(this, new PendingUpdatesEventArgs(updateFlags));
            }
			else if (sistr.Name.Equals("getmacaddr") && MacAddressReceived != null)
			{
				var macAdrr = sistr.DataDictionary ["addr"];
				MacAddressReceived (this, new MacAddressEventArgs (macAdrr));
			}
			else if (sistr.Name.Equals("getbattstate") && PluggedInStateReceived != null)
			{
				// True only for the exact strings "charging" or "charged"; any other state,
				// including other casing, gives false.
				var pluggedIn = (sistr.DataDictionary ["state"] == "charging" ||
					sistr.DataDictionary ["state"] == "charged");
				PluggedInStateReceived (this, new ToyBatteryPluggedInStateReceivedEventArgs (pluggedIn));
			}
			else if (sistr.Name.Equals("getpoweroptions") && PowerOptionsReceived != null)
			{
				var flagsString = sistr.DataDictionary ["flg"];
				// Enum.Parse accepts a numeric string or comma-separated member names,
				// case-sensitively, and throws ArgumentException on a name it cannot match. The
				// following cast keeps the numeric value.
				var flags  = (PowerOptions)Enum.Parse (typeof(PowerOptions), flagsString);
				PowerOptionsReceived (this, new PowerOptionEventArgs((LMQPowerOptions) flags));
			}
			else if (sistr.Name.Equals("getanimationversionasync") && AnimationVersionReceived != null)
			{
				var animVersion = uint.Parse(sistr.DataDictionary ["crc"]);
				AnimationVersionReceived (this, new AnimationVersionEventArgs(animVersion));
            }
			else if (sistr.Name.Equals("fwconfigwritecomplete") && FirmwareConfigWriteCompleteReceived != null)
			{
				FirmwareConfigWriteCompleteReceived (this, EventArgs.Empty);
            }
            else if (sistr.Name.Equals("maneuvernotification") && ManeuverDetected != null)
            {
                // parse out result of maneuver detection
                var maneuverString = sistr.DataDictionary["maneuver"];
                // Starts at Unknown, so strings missing from the table still raise the event.
                var maneuverId = ManeuverID.Unknown;
                if (ManeuverIdsForStrings.ContainsKey(maneuverString))
                {
                    maneuverId = ManeuverIdsForStrings[maneuverString];
                }
                ManeuverDetected(this, new ManeuverDetectedEventArgs(maneuverId));
            }
            else if (sistr.Name.Equals("getsecondarymcustatus") && MCUStatusReceived != null)
            {
                // parse out the MCU status
                var responsePort = int.Parse(sistr.DataDictionary["msrp"]);
                // if message response port is zero, report the status
                if (responsePort == 0)
                {
                    // The cast does not validate, so a status number with no named member is
                    // passed through unchanged.
                    var state = int.Parse(sistr.DataDictionary["status"]);
                    MCUStatusReceived(this, new MCUStatusEventArgs((MCUStatus)state));
                }
                // if message response port is 8, report busy
                else if (responsePort == 8)
                {
                    MCUStatusReceived(this, new MCUStatusEventArgs(MCUStatus.Busy));
                }
                // otherwise, just say we're unknown
                else
                {
                    MCUStatusReceived(this, new MCUStatusEventArgs(MCUStatus.Unknown));
                }
            }
            else if (sistr.Name.Equals("secondarymcustatusasync") && MCUStatusReceived != null)
            {
                // Unsolicited status updates carry no "msrp" check and are cast straight to
                // MCUStatus.
                var state = int.Parse(sistr.DataDictionary["status"]);
                MCUStatusReceived(this, new MCUStatusEventArgs((MCUStatus)state));
            }

        }

        public void Roll(float heading, float speed)
        {
            // Shorthand that sends neither boost nor drift.
            Roll(heading, speed, false, false);
        }

        public void StopRoll(float heading)
        {
            // Sends speed 0 and keeps the given heading in the command, with boost and drift off.
            Roll(heading, 0.0f, false, false);
        }

        public void Roll(float heading, float speed, bool shouldBoost, bool shouldDrift)
        {
            // Heading and speed are sent unchecked as invariant floats, and each boolean becomes
            // "1" or "0".
            var dictionary = new Dictionary<string, string>{
                {"angle", heading.ToString(CultureInfo.InvariantCulture)},
                {"speed", speed.ToString(CultureInfo.InvariantCulture)},
                {"boost", shouldBoost ? "1" : "0"},
                {"drift", shouldDrift ? "1" : "0"}
            };
            var sistr = SistrFactory.MakeCommandSistr("driveheadingspeed", dictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// Like the other nested argument classes, its value is fixed at construction behind a
        /// private setter.
        /// </summary>
        public class ModelNumberReceivedEventArgs : EventArgs {
            public ModelNumberReceivedEventArgs(int modelNumber) {
                ModelNumber = modelNumber;
            }

            public int ModelNumber { get; private set; }
        }

        public class StatsIdReceivedEventArgs : EventArgs {
            public StatsIdReceivedEventArgs(int statsId) {
                StatsId = statsId;
            }

            public int StatsId { get; private set; }
        }

        public class AudioCRCReceivedEventArgs : EventArgs {
            public AudioCRCReceivedEventArgs(uint audioCRC) {
                AudioCRC = audioCRC;
            }

            public uint AudioCRC { get; private set; }
        }

        /// <summary>
        /// Carries the parsed reply to a last-intact-file request; all three values are fixed at
        /// construction.
        /// </summary>
        public class LastAudioBlockWrittenEventArgs : EventArgs {
            public LastAudioBlockWrittenEventArgs(uint block, uint header, uint crc) {
                Block = block;
                Header = header;
                CRC = crc;
            }

            public uint Block { get; private set; }
            public uint Header { get; private set; }
            public uint CRC { get; private set; }
        }
    }
}
