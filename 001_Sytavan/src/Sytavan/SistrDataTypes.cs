/*
 * Holds the fixed spellings of a command vocabulary as compile-time constants: argument keys in
 * SistrArg, command and event names in SistrName, one-character message kinds in SistrType and
 * named argument values in SistrValue. The classes are static, hold no state and run no code, so
 * there is no call order to keep. Because every member is const, C# copies its value into each
 * referencing assembly at compile time, so an edited spelling reaches callers only when they are
 * rebuilt. Some spellings appear under more than one name, such as "name", "boost", "drift",
 * "setheading" and "complete", so a string alone does not show which constant produced it.
 */
using System;

namespace Sytavan
{
	/// <summary>
	/// All keys but LeftX, LeftY, RightX and RightY are lowercase; those four keep a capital
	/// ("leftX"), so a case-sensitive comparison must use them exactly as written.
	/// </summary>
	public static class SistrArg
	{
		/// <summary>
		/// The "ds" spelling recurs as the suffix of the SistrName lookups getnameds, getrssids,
		/// getidds and gettypeds, and of connecttoyds.
		/// </summary>
		public const string DiscoveryString = "ds";

		public const string Mode = "mode";

		public const string Enable = "enable";

		public const string Disable = "disable";

		/// <summary>
		/// Speed is "speed", while RollSpeed further down is "vel"; they are separate keys.
		/// </summary>
		public const string Speed = "speed";

		public const string Boost = "boost";

		/// <summary>
		/// Filter, FilterName, FilterPrefixes and FilterThreshold sit together; SistrValue holds
		/// the spellings any, prefix and proximity under AnythingFilter, NamePrefixFilter and
		/// ProximityFilter.
		/// </summary>
		public const string Filter = "filter";

		/// <summary>
		/// FilterName and Name both equal "name", so the text cannot tell them apart; which one
		/// applies depends on the code that uses it.
		/// </summary>
		public const string FilterName = "name";

		public const string FilterPrefixes = "prefixes";

		public const string FilterThreshold = "threshold";

		public const string State = "state";

		/// <summary>
		/// Weapon is the short "weap"; SistrName spells its weapon commands setcurweap, getcurweap,
		/// setenabledweapm and getenabledweapm with the same shortening.
		/// </summary>
		public const string Weapon = "weap";

		public const string Mask = "mask";

		/// <summary>
		/// Volume ("vol") and Value ("val", further down) differ by one letter, so a typo in either
		/// yields the other, valid-looking key.
		/// </summary>
		public const string Volume = "vol";

		/// <summary>
		/// StartSector is "sec", Sector is "sector" and DestinationSector is "destsec": three
		/// distinct keys that only an exact comparison keeps apart, since "sec" is contained in
		/// both of the others.
		/// </summary>
		public const string StartSector = "sec";

		public const string Sector = "sector";

		public const string Pattern = "pat";

		public const string LoopTime = "loops";

		/// <summary>
		/// Color is the combined key "rgb", while Red, Green and Blue further down are the separate
		/// single-letter keys "r", "g" and "b".
		/// </summary>
		public const string Color = "rgb";

		public const string Priority = "priority";

		public const string Theta = "theta";

		public const string Phi = "phi";

		public const string XYZ = "xyz";

		public const string Category = "cat";

		public const string Event = "event";

		public const string NameVals = "namevals";

		/// <summary>
		/// AudioUploaderId is "auid", distinct from the plain Id ("id").
		/// </summary>
		public const string AudioUploaderId = "auid";

		public const string Id = "id";

		public const string Flag = "flg";

		public const string Progress = "progress";

		public const string Status = "status";

		public const string RobotName = "robotname";

		public const string Files = "files";

		public const string CurrentFile = "currentfile";

		public const string CurrentFileProgress = "currentfileprogress";

		/// <summary>
		/// ErrorCode is spelled "code"; Path and FilePath below are the separate keys "path" and
		/// "filepath".
		/// </summary>
		public const string ErrorCode = "code";

		public const string Path = "path";

		public const string FilePath = "filepath";

		public const string DestinationSector = "destsec";

		public const string Location = "loc";

		public const string All = "all";

		public const string Language = "lang";

		public const string Revision = "rev";

		public const string Locked = "locked";

		/// <summary>
		/// Complete has the same spelling as SistrValue.Complete, one listed among keys and the
		/// other among values.
		/// </summary>
		public const string Complete = "complete";

		public const string Timeout = "timeout";

		/// <summary>
		/// RollYaw is spelled "heading" and RollSpeed "vel", so here the string does not follow the
		/// constant name; trace such keys by value as well as by name.
		/// </summary>
		public const string RollYaw = "heading";

		public const string RollSpeed = "vel";

		public const string Bright = "bright";

		public const string Red = "r";

		public const string Green = "g";

		public const string Blue = "b";

		public const string Value = "val";

		public const string Base64 = "base64";

		/// <summary>
		/// Version is "vers", Revision above is "rev" and AppVersion below is "appver"; all three
		/// are separate keys.
		/// </summary>
		public const string Version = "vers";

		/// <summary>
		/// CollisionMethod through DeadTime are six short keys ("meth", "xth", "yth", "xsp", "ysp",
		/// "dt"); SistrName lists ConfigureCollisionDetection as "cfgcoldet" and CollisionDetected
		/// as "collision".
		/// </summary>
		public const string CollisionMethod = "meth";

		public const string XThreshold = "xth";

		public const string YThreshold = "yth";

		public const string XSpeed = "xsp";

		public const string YSpeed = "ysp";

		public const string DeadTime = "dt";

		public const string ModelNumber = "mdlnum";

		public const string CRC = "crc";

		public const string MAC = "mac";

		/// <summary>
		/// TemperatureCelcius and TemperatureFarenheit differ only in their last letter, "tempc"
		/// against "tempf".
		/// </summary>
		public const string TemperatureCelcius = "tempc";

		public const string TemperatureFarenheit = "tempf";

		public const string Address = "addr";

		/// <summary>
		/// LeftPower, RightPower, LeftMode and RightMode sit beside SistrName.RawMotor
		/// ("rawmotor"); the RawMotorMode enum in this namespace has Stop, Forward and Reverse.
		/// </summary>
		public const string LeftPower = "lpower";

		public const string RightPower = "rpower";

		public const string LeftMode = "lmode";

		public const string RightMode = "rmode";

		public const string Voltage = "volt";

		public const string Action = "action";

		public const string SKU = "sku";

		public const string AppVersion = "appver";

		public const string NumAnimations = "numanimations";

		/// <summary>
		/// The three percent keys follow one pattern, "percent" plus the axis name in lowercase.
		/// </summary>
		public const string PercentPitch = "percentpitch";

		public const string PercentRoll = "percentroll";

		public const string PercentYaw = "percentyaw";

		public const string MaxSleepSeconds = "maxsleepseconds";

		public const string MinSleepSeconds = "minsleepseconds";

		/// <summary>
		/// The door keys add an "l" or "r" to a plain word ("ldoor", "rdoor"), as LeftAngle and
		/// RightAngle do with "langle" and "rangle".
		/// </summary>
		public const string Hood = "hood";

		public const string LeftDoor = "ldoor";

		public const string RightDoor = "rdoor";

		public const string Roof = "roof";

		public const string Trunk = "trunk";

		public const string LeftX = "leftX";

		public const string LeftY = "leftY";

		public const string RightX = "rightX";

		public const string RightY = "rightY";

		public const string Duration = "duration";

		public const string LeftAngle = "langle";

		public const string RightAngle = "rangle";

		public const string Angle = "angle";

		public const string DeepSleep = "deepsleep";

		/// <summary>
		/// Connected is shortened to "con", not spelled "connected".
		/// </summary>
		public const string Connected = "con";

		public const string Maneuver = "maneuver";

		/// <summary>
		/// Every maneuver key begins with "maneuver", as do the SistrValue maneuver detection
		/// values, so "maneuver" is a prefix of all of them and only exact comparison separates key
		/// text from value text.
		/// </summary>
		public const string ManeuverConfig0 = "maneuverconfig0";

		public const string ManeuverConfig1 = "maneuverconfig1";

		public const string ManeuverData = "maneuverdata";

		/// <summary>
		/// Drift here equals SistrName.Drift ("drift"): a key and a command name with one spelling.
		/// </summary>
		public const string Drift = "drift";

		/// <summary>
		/// "msrp" is a prefix of "msrpinfo", so a prefix match on Msrp would also catch MsrpInfo.
		/// </summary>
		public const string Msrp = "msrp";

		public const string MsrpInfo = "msrpinfo";

		public const string Name = "name";

		/// <summary>
		/// LastFile, NumberFiles, StartingBlock, Count and EndingBlock close the list and sit by
		/// name with SistrName's getlastintactfile and reportlastintactfile.
		/// </summary>
		public const string LastFile = "lastfile";

		public const string NumberFiles = "numberfiles";

		public const string StartingBlock = "startingblock";

		public const string Count = "count";

		public const string EndingBlock = "endingblock";
	}
	/// <summary>
	/// The Enable...Notification entries pair by name with events such as SystemModeChanged,
	/// BatteryStateChanged or ButtonEvent, but their spellings do not always follow the constant
	/// names.
	/// </summary>
	public static class SistrName
	{
		public const string SetPlayMode = "setplaymode";

		public const string Sensor = "sensor";

		public const string SystemModeChanged = "systemmodechanged";

		public const string PeerConnectionEvent = "peerconnectionevent";

		public const string UserInputGestureEvent = "userinputgestureevent";

		/// <summary>
		/// The value is "enableplaymodeupdatenotification", naming play mode rather than system
		/// mode, in line with SetPlayMode's "setplaymode" rather than the constant name.
		/// </summary>
		public const string EnableSystemModeChangedNotification = "enableplaymodeupdatenotification";

		public const string EnableGestureEventNotification = "enablegestureeventnotification";

		public const string EnablePeerConnectionEventNotification = "enablepeerconnectioneventnotification";

		public const string SetMaxSpeed = "setmaxspeed";

		public const string GetMaxSpeed = "getmaxspeed";

		public const string RawMotor = "rawmotor";

		public const string AnimateEyes = "animateeyes";

		/// <summary>
		/// ExecuteAnimationProfile is "execanimationprofile"; the upload pair is "animupload" and
		/// "animuploadresult", and ExecuteAnimationBundleComplete further down is
		/// "execanimationbundledone".
		/// </summary>
		public const string ExecuteAnimationProfile = "execanimationprofile";

		public const string UploadAnimationBundle = "animupload";

		public const string UploadAnimationBundleComplete = "animuploadresult";

		public const string AnimateSuspension = "animatesuspension";

		public const string AnimateMouth = "animatemouth";

		public const string SetAckermannSteeringParameters = "setackermannsteeringparameters";

		public const string Raw = "raw";

		/// <summary>
		/// FirmwareGetVersion is spelled "fwgetversmainapp"; the string does not follow the
		/// constant name.
		/// </summary>
		public const string FirmwareGetVersion = "fwgetversmainapp";

		public const string Drift = "drift";

		/// <summary>
		/// FlipDriveEnable is "flipdrive" and AbsoluteSteer is "absyawsteer"; neither string
		/// mirrors its name.
		/// </summary>
		public const string FlipDriveEnable = "flipdrive";

		public const string AbsoluteSteer = "absyawsteer";

		public const string ResetYaw = "resetyaw";

		public const string SetCurrentWeapon = "setcurweap";

		public const string GetCurrentWeapon = "getcurweap";

		public const string SetWeaponMask = "setenabledweapm";

		public const string GetWeaponMask = "getenabledweapm";

		public const string SetAimMode = "setaimmode";

		/// <summary>
		/// The play unlock pair ends in a bare "m": "getplayunlockm" and "setplayunlockm".
		/// </summary>
		public const string GetPlayUnlockModes = "getplayunlockm";

		public const string SetPlayUnlockModes = "setplayunlockm";

		public const string EnableMenuItemChangedNotification = "enablemenuchangenotify";

		public const string MenuItemChanged = "menuitemchg";

		public const string EnableButtonEventNotification = "enablebtnevtnotify";

		public const string ButtonEvent = "buttonevent";

		/// <summary>
		/// SetLED and SetLEDs differ only by a trailing "s" ("setled", "setleds").
		/// </summary>
		public const string SetLED = "setled";

		public const string SetLEDs = "setleds";

		public const string SetHeadLED = "setheadled";

		public const string SetBodyLED = "setbodyled";

		public const string ReleaseLEDRequest = "releaseled";

		public const string PlayHapticPattern = "playhapticpat";

		public const string PlayAudioFile = "playaudiofile";

		public const string SetAudioVolume = "setaudiovol";

		public const string GetAudioVolume = "getaudiovol";

		public const string GetBatteryState = "getbattstate";

		public const string EnableBatteryStateNotification = "enablebattstatenotify";

		public const string BatteryStateChanged = "battstatechange";

		/// <summary>
		/// GetBatteryInfo is "getbatt", a prefix of "getbattstate", "getbattvolt" and
		/// "getbattpercent"; only exact comparison tells them apart.
		/// </summary>
		public const string GetBatteryInfo = "getbatt";

		public const string GetBatteryVoltage = "getbattvolt";

		public const string GetUSBState = "getusbstate";

		public const string GetPeerConnectionState = "getpeerconnectionstate";

		public const string EnterDeepSleep = "enterdeepsleep";

		public const string EnterSoftSleep = "entersoftsleep";

		public const string Wake = "wake";

		/// <summary>
		/// The holocron entries shorten the word to "holo": getholocounts, decholocount,
		/// clrholocount, findholonow, setholocatrarity and getangletoholo.
		/// </summary>
		public const string GetHoloCounts = "getholocounts";

		public const string DecrementHolocronCount = "decholocount";

		public const string ClearHolocronCount = "clrholocount";

		public const string FindHolocronNow = "findholonow";

		public const string EnableForceAwarenessEvents = "enableforceaware";

		public const string ForceAwarenessEvent = "forceawareevent";

		public const string SetHolocronRarity = "setholocatrarity";

		public const string GetAngleToHolocron = "getangletoholo";

		public const string GetNameFromDiscoveryString = "getnameds";

		public const string GetRssiFromDiscoveryString = "getrssids";

		public const string GetIdentifierFromDiscoveryString = "getidds";

		public const string GetTypeFromDiscoveryString = "gettypeds";

		public const string LookForToys = "lookfortoys";

		public const string StopLookForToys = "stoplookfortoys";

		public const string Disconnect = "disconnecttoy";

		public const string ToyFound = "toyfound";

		public const string ToyChangedState = "toychangedstate";

		public const string Connect = "connecttoyds";

		public const string SetFilter = "settoyfilter";

		public const string GetBuildId = "getbuildid";

		public const string SetLogs = "setlogs";

		public const string GetBluetoothState = "getbthstate";

		/// <summary>
		/// This string shares its name with SistrType.FirmwareUpdate, but that one is the char 'f',
		/// not "firmwareupdate".
		/// </summary>
		public const string FirmwareUpdate = "firmwareupdate";

		public const string FirmwareProgress = "firmwareprogress";

		public const string FirmwareStatus = "firmwarestatus";

		public const string FirmwareState = "firmwarestate";

		public const string FirmwareConfigWrite = "fwconfigwrite";

		public const string FirmwareConfigWriteComplete = "fwconfigwritecomplete";

		public const string GetMACAddress = "getmacaddr";

		public const string HeadLights = "headlights";

		public const string TailLights = "taillights";

		public const string CreateUploadManager = "createupman";

		public const string DestroyUploadManager = "destroyupman";

		/// <summary>
		/// UploadAudio is just "au", a prefix of every audio upload name below it (audone, auprog,
		/// auinfo, austartupload and the rest), so a prefix match on it would catch them all.
		/// </summary>
		public const string UploadAudio = "au";

		public const string UploadAudioComplete = "audone";

		public const string UploadAudioProgress = "auprog";

		public const string UploadAudioAdvancedProgress = "auadvancedprog";

		public const string UploadAudioFail = "aufail";

		public const string GetAudioInfo = "auinfo";

		public const string GetAudioInfoComplete = "auinfodone";

		public const string StartAudioUpload = "austartupload";

		public const string StartAudioUploadComplete = "austartuploadcomplete";

		public const string StopAudioUpload = "austopupload";

		public const string StopAudioUploadComplete = "austopuploadcomplete";

		public const string AudioSetHeaderComplete = "ausetheadercomplete";

		public const string CapacitiveTouchReceived = "captouch";

		public const string IdleAnimationsEnabled = "enableidle";

		public const string UserDriveEnable = "enableuserdrive";

		public const string ExecuteAnimationBundleComplete = "execanimationbundledone";

		public const string Roll = "roll";

		public const string SetBackLED = "setbackled";

		/// <summary>
		/// SetRotation and SetHeading both equal "setheading": one name under two constants.
		/// </summary>
		public const string SetRotation = "setheading";

		public const string DriveHeadingSpeed = "driveheadingspeed";

		public const string Aim = "aim";

		/// <summary>
		/// SetOptFlags is "setpersoptflags" but GetPersistentOptions is "getoptflags", so the set
		/// and get spellings are not mirror images; the temporary pair is "gettmpoptflags" and
		/// "settmpoptflags".
		/// </summary>
		public const string SetOptFlags = "setpersoptflags";

		public const string GetPendingUpdates = "getpendingupdates";

		public const string SetPendingUpdates = "setpendingupdates";

		public const string OvalDevice = "ovaldev";

		public const string AppendOVM = "appendovm";

		public const string ResetOVM = "resetovm";

		public const string GetSecondaryMcuVersion = "getsecondarymcuversion";

		public const string GetSecondaryMcuVersionDone = "getsecondarymcuversiondone";

		public const string GetBatteryPercentage = "getbattpercent";

		public const string GetChargerState = "getchargerstate";

		public const string GetAnimationVersion = "getanimationversion";

		public const string GetAnimationVersionAsync = "getanimationversionasync";

		/// <summary>
		/// ConfigureCollisionDetection is "cfgcoldet"; EnableColDetect further down is
		/// "enablecoldet".
		/// </summary>
		public const string ConfigureCollisionDetection = "cfgcoldet";

		public const string GetModelNumber = "getmodelnumber";

		public const string CollisionDetected = "collision";

		public const string GetStatsId = "getstatsid";

		public const string SetPowerOptions = "setpoweroptions";

		public const string GetPowerOptions = "getpoweroptions";

		public const string GetAudioCRC = "getaudiocrc";

		public const string SetAudioCRC = "setaudiocrc";

		public const string GetWifiMAC = "wifigetmac";

		public const string GetTemperature = "gettemp";

		public const string AsyncPower = "asyncpower";

		public const string SetPowerNotify = "setpowernotify";

		public const string Ping = "ping";

		public const string Echo = "echo";

		public const string SetStabilization = "setstabil";

		public const string DoShoulderAction = "doshoulder";

		public const string SetHeadPosition = "setheadposition";

		public const string GetHeadPosition = "getheadposition";

		/// <summary>
		/// GetShoulderPosition is spelled "getshouldercamposition", and GetShoulderAction's
		/// "getshoulder" is a prefix of it.
		/// </summary>
		public const string GetShoulderPosition = "getshouldercamposition";

		public const string GetShoulderAction = "getshoulder";

		public const string ShoulderActionComplete = "shoulderactioncomplete";

		public const string SetHoloLensBrightness = "setholoprojled";

		public const string SetLogicDisplayBrightness = "setlogicdisplayled";

		/// <summary>
		/// GetFCBCRC is spelled "getcfgblkcrc"; match on the string, not the constant name.
		/// </summary>
		public const string GetFCBCRC = "getcfgblkcrc";

		public const string GetChassisId = "getchassisid";

		public const string GetSKU = "getsku";

		public const string EnableShoulderAsync = "enableshoulderasync";

		public const string GetBluetoothInfo = "getbthinfo";

		/// <summary>
		/// There are two setters, SetBluetoothName ("setbthname") and SetBluetoothNameV2
		/// ("setbluetoothname"); the getter's "getbluetoothname" follows the V2 form.
		/// </summary>
		public const string GetBluetoothName = "getbluetoothname";

		public const string SetBluetoothName = "setbthname";

		public const string SetBluetoothNameV2 = "setbluetoothname";

		public const string GetAutonomyOptionFlags = "getautonomyoptionflags";

		public const string SetAutonomyOptionFlags = "setautonomyoptionflags";

		public const string SetAutonomyConfiguration = "setautonomyconfig";

		public const string SetAutonomyTimeout = "setautonomytimeout";

		public const string Sleep = "sleep";

		public const string EnableColDetect = "enablecoldet";

		public const string ConfigureLocator = "cfglocator";

		public const string ResetLocator = "resetlocator";

		public const string SetHeading = "setheading";

		public const string SetAutoReconnect = "setautoreconnect";

		public const string GetAutoReconnect = "getautoreconnect";

		public const string SetGyroMaxNotification = "setgyromaxnotification";

		public const string SetDeviceMode = "setdevmode";

		public const string GetDeviceMode = "getdevmode";

		public const string GetLevelOneDiagnostics = "lev1diag";

		public const string GetLevelOneDiagnosticsChunked = "lev1diagck";

		public const string GetPersistentOptions = "getoptflags";

		public const string GetTemporaryOptions = "gettmpoptflags";

		public const string SetTemporaryOptions = "settmpoptflags";

		public const string SelfLevel = "selflevel";

		public const string SetInactivityTimeout = "setinacttimeout";

		public const string SetMotionTimeout = "setmotimeout";

		public const string SetRotationRate = "setrotrate";

		/// <summary>
		/// Boost has the same spelling as SistrArg.Boost.
		/// </summary>
		public const string Boost = "boost";

		public const string WritePersistentPage = "writeperspage";

		public const string GetPersistentPageCRC = "getperspgcrc";

		public const string ControlSystemPreset = "ctlsyspreset";

		public const string ReadOdometer = "readodo";

		public const string EnableCapacitiveTouch = "enablecaptouch";

		public const string SubscribeManeuverAsyncNotification = "subscribemaneuvernotification";

		public const string ManeuverAsyncNotification = "maneuvernotification";

		public const string GetSecondaryMcuStatus = "getsecondarymcustatus";

		public const string SecondaryMcuStatusAsync = "secondarymcustatusasync";

		public const string SetUserColor = "setusercolor";

		public const string StartIdleLed = "startidleled";

		public const string SleepAndDisconnect = "sleepanddisconnect";

		/// <summary>
		/// ForwardAllAsyncs is "forwardasyncs", without the "all" of its name.
		/// </summary>
		public const string ForwardAllAsyncs = "forwardasyncs";

		public const string RawAsync = "rawasync";

		/// <summary>
		/// The last entries come in pairs by name: spotcheckcrcregion with
		/// spotcheckcrcregioncomplete, getlastintactfile with reportlastintactfile.
		/// </summary>
		public const string SpotCheckCRCRegion = "spotcheckcrcregion";

		public const string SpotCheckCRCRegionComplete = "spotcheckcrcregioncomplete";

		public const string GetLastIntactFile = "getlastintactfile";

		public const string ReportLastIntactFile = "reportlastintactfile";
	}
	/// <summary>
	/// Message kinds are single chars, 'c', 'r', 'a', 'b', 'f' and 'x', all distinct, so a new kind
	/// needs an unused letter; AudioUpload takes 'x', not its initial.
	/// </summary>
	public static class SistrType
	{
		public const char Command = 'c';

		public const char Response = 'r';

		public const char Async = 'a';

		public const char BridgeOperation = 'b';

		public const char FirmwareUpdate = 'f';

		public const char AudioUpload = 'x';
	}
	/// <summary>
	/// Some values are abbreviated ("vrb", "msg", "err", "crit", "slpwhilechrg"), while others
	/// spell the word out.
	/// </summary>
	public static class SistrValue
	{
		public const string AnythingFilter = "any";

		public const string NamePrefixFilter = "prefix";

		public const string ProximityFilter = "proximity";

		public const string Verbose = "vrb";

		public const string Message = "msg";

		public const string Error = "err";

		public const string On = "on";

		public const string EnableFullSpeed = "enfullspeed";

		public const string Complete = "complete";

		public const string Fail = "fail";

		/// <summary>
		/// SleepWhileCharging, DoubleTapToWake and None share their names with the PowerOptions
		/// members, but here they are strings, not bit values.
		/// </summary>
		public const string SleepWhileCharging = "slpwhilechrg";

		public const string DoubleTapToWake = "dbltapwake";

		public const string None = "none";

		public const string AutonomyInCradle = "autonomyincradle";

		public const string AutonomyOutCradle = "autonomyoutcradle";

		public const string LowBatteryFlash = "lowbattflash";

		/// <summary>
		/// Ok, Low and Critical ("crit") sit together, as do Charged, Charging and NotCharging
		/// below, where "charging" is contained in "notcharging".
		/// </summary>
		public const string Ok = "ok";

		public const string Low = "low";

		public const string Critical = "crit";

		public const string Charged = "charged";

		public const string Charging = "charging";

		public const string NotCharging = "notcharging";

		/// <summary>
		/// The six detection values each begin with "maneuver"; the turn and donut pairs end in
		/// "left" or "right".
		/// </summary>
		public const string ManeuverDetectionStraightaway = "maneuverstraightaway";

		public const string ManeuverDetectionDonutLeft = "maneuverdonutleft";

		public const string ManeuverDetectionDonutRight = "maneuverdonutright";

		public const string ManeuverDetectionLeftTurn = "maneuverturnleft";

		public const string ManeuverDetectionRightTurn = "maneuverturnright";

		public const string ManeuverDetectionUpsideDown = "maneuverupsidedown";

		/// <summary>
		/// The two main-app statuses share the "mcustatus" prefix, but McuStatusBusy is the bare
		/// "busy".
		/// </summary>
		public const string McuStatusRunningMainApp = "mcustatusrunningmainapp";

		public const string McuStatusBadMainApp = "mcustatusbadmainapp";

		public const string McuStatusBusy = "busy";

		/// <summary>
		/// "st" is a prefix of "st_bootloader", so only exact comparison keeps St and ST_Bootloader
		/// apart.
		/// </summary>
		public const string Nordic = "nordic";

		public const string St = "st";

		public const string ESP2886 = "esp2886";

		public const string Audio = "audio";

		public const string Animations = "animations";

		public const string ST_Bootloader = "st_bootloader";
	}
}
