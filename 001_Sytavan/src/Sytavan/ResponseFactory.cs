/*
 * Turns a parsed SISTR record into a Response. Only records whose type character is 'r' are
 * accepted. Their name is looked up, ignoring case, in a static table from SISTR names to
 * Response.ResponseType values, and the parsed data dictionary is handed on as the Response's
 * data. Any other type character, or a name missing from the table, is logged through DLog.Error
 * and yields null, so a caller must check for null before reading Type or Data. The table is not
 * one-to-one: both "setbthname" and "setbluetoothname" map to SetBluetoothName. Some enum values,
 * such as SetNextHoloLocationXYZ and GetSecondaryMCUStatus, have no entry, so this factory never
 * produces them.
 */
using System;
using System.Collections.Generic;
using Sytavan.Debug;

namespace Sytavan {
	/// <summary>Provides methods for creating Response objects from a parsed SISTR object.</summary>
	internal static class ResponseFactory {

		/// <summary>Static constructor.</summary>
		static ResponseFactory() { }

		/// <summary>The list of response types for a given SISTR name.</summary>
		private static readonly IDictionary<string, Response.ResponseType> ResponseTypesForSistrNames = new Dictionary<string, Response.ResponseType>(StringComparer.InvariantCultureIgnoreCase) {
			{ "setplaymode", Response.ResponseType.SetPlayMode },
			{ "sensor", Response.ResponseType.Sensor },
			{ "enableplaymodeupdatenotification", Response.ResponseType.EnableSystemModeChangedNotification },
			{ "enablegestureeventnotification", Response.ResponseType.EnableGestureEventNotification },
			{ "enablepeerconnectioneventnotification", Response.ResponseType.EnablePeerConnectionEventNotification },
			{ "raw", Response.ResponseType.Raw },
			{ "fwgetversmainapp", Response.ResponseType.FirmwareGetVersion },
			{ "getcurweap", Response.ResponseType.GetCurrentWeapon },
			{ "getplayunlockm", Response.ResponseType.GetPlayUnlockModes },
			{ "getholocounts", Response.ResponseType.GetHoloCounts },
			{ "decholocount", Response.ResponseType.DecrementHolocronCount },
			{ "clrholocount", Response.ResponseType.ClearHolocronCount },
			{ "findholonow", Response.ResponseType.FindHolocronNow },
			{ "enableforceaware", Response.ResponseType.EnableForceAwarenessEvents },
			{ "setholocatrarity", Response.ResponseType.SetHolocronRarity },
			{ "getangletoholo", Response.ResponseType.GetAngleToHolocron },
			{ "getmacaddr", Response.ResponseType.GetMACAddress },
			{ "getaudiovol", Response.ResponseType.GetAudioVolume },
			{ "setaudiovol", Response.ResponseType.SetAudioVolume },
			{ "getbattstate", Response.ResponseType.GetBatteryState },
			{ "getbattvolt", Response.ResponseType.GetBatteryVoltage },
			{ "getbatt", Response.ResponseType.GetBatteryInfo },
			{ "getbattpercent", Response.ResponseType.GetBatteryPercentage },
			{ "getchargerstate", Response.ResponseType.GetChargerState },
			{ "enablebattstatenotify", Response.ResponseType.EnableBatteryStateNotification },
			{ "setplayunlockm", Response.ResponseType.SetPlayUnlockModes },
			{ "enablemenuchangenotify", Response.ResponseType.EnableMenuItemChangedNotification },
			{ "getusbstate", Response.ResponseType.GetUSBState },
			{ "enablebtnevtnotify", Response.ResponseType.EnableButtonEventNotification },
			{ "fwconfigwrite", Response.ResponseType.FirmwareConfigWrite },
			{ "getpeerconnectionstate", Response.ResponseType.GetPeerConnectionState },
			{ "getenabledweapm", Response.ResponseType.GetEnabledWeaponMask },
			{ "setenabledweapm", Response.ResponseType.SetEnabledWeaponMask },
			{ "getanimationversion", Response.ResponseType.GetAnimationVersion },
			{ "execanimationprofile", Response.ResponseType.PlayAnimationProfile },
			{ "getpendingupdates", Response.ResponseType.GetPendingUpdates },
			{ "getsecondarymcuversion", Response.ResponseType.GetSecondaryMCUVersion },
			{ "getpoweroptions", Response.ResponseType.GetPowerOptions },
			{ "getaudiocrc", Response.ResponseType.GetAudioCRC },
			{ "setaudiocrc", Response.ResponseType.SetAudioCRC },
			{ "wifigetmac", Response.ResponseType.GetWifiMAC },
			{ "gettemp", Response.ResponseType.GetTemperature },
			{ "getheadposition", Response.ResponseType.GetHeadPosition },
			{ "setheadposition", Response.ResponseType.SetHeadPosition },
			{ "getshouldercamposition", Response.ResponseType.GetShoulderPosition },
			{ "getshoulder", Response.ResponseType.GetShoulderAction },
			{ "doshoulder", Response.ResponseType.DoShoulderAction },
			{ "enableshoulderasync", Response.ResponseType.EnableShouldAsync },
			{ "playaudiofile", Response.ResponseType.PlayAudioFile },
			{ "getcfgblkcrc", Response.ResponseType.GetFCBCRC },
			{ "getchassisid", Response.ResponseType.GetChassisID },
			{ "getsku", Response.ResponseType.GetSKU },
			{ "getmodelnumber", Response.ResponseType.GetModelNumber },
			{ "getstatsid", Response.ResponseType.GetStatsId },
			{ "getbthinfo", Response.ResponseType.GetBluetoothInfo },
			{ "getbluetoothname", Response.ResponseType.GetBluetoothName },
			{ "setbthname", Response.ResponseType.SetBluetoothName },
			{ "setbluetoothname", Response.ResponseType.SetBluetoothName },
			{ "getautonomyoptionflags",  Response.ResponseType.GetAutonomyOptionFlags },
			{ "sleep", Response.ResponseType.Sleep },
			{ "entersoftsleep", Response.ResponseType.EnterSoftSleep },
			{ "enterdeepsleep", Response.ResponseType.EnterDeepSleep },
			{ "enablecoldet", Response.ResponseType.EnableCollisionDetection },
			{ "cfgcoldet", Response.ResponseType.ConfigureCollisionDetection },
			{ "cfglocator", Response.ResponseType.ConfigureLocator },
			{ "resetlocator", Response.ResponseType.ResetLocator },
			{ "setled", Response.ResponseType.SetLED },
			{ "setleds", Response.ResponseType.SetLEDs },
			{ "setheadled", Response.ResponseType.SetHeadLED },
			{ "setbodyled", Response.ResponseType.SetBodyLED },
			{ "setbackled", Response.ResponseType.SetBackLED },
			{ "ping", Response.ResponseType.Ping },
			{ "echo", Response.ResponseType.Echo },
			{ "aim", Response.ResponseType.Aim },
			{ "roll", Response.ResponseType.Roll },
			{ "driveheadingspeed", Response.ResponseType.DriveHeadingSpeed },
			{ "setheading", Response.ResponseType.SetHeading },
			{ "resetyaw", Response.ResponseType.ResetYaw },
			{ "setstabil", Response.ResponseType.SetStabilization },
			{ "getautoreconnect", Response.ResponseType.GetAutoReconnect },
			{ "setautoreconnect", Response.ResponseType.SetAutoReconnect },
			{ "setgyromaxnotification", Response.ResponseType.SetGyroMaxNotification },
			{ "getdevmode", Response.ResponseType.GetDeviceMode },
			{ "setdevmode", Response.ResponseType.SetDeviceMode },
			{ "lev1diag", Response.ResponseType.GetLevelOneDiagnostics },
			{ "lev1diagck", Response.ResponseType.GetLevelOneDiagnosticsChunked },
			{ "setpersoptflags", Response.ResponseType.SetPersistentOptions },
			{ "getoptflags", Response.ResponseType.GetPersistentOptions },
			{ "settmpoptflags", Response.ResponseType.SetTemporaryOptions },
			{ "gettmpoptflags", Response.ResponseType.GetTemporaryOptions },
			{ "selflevel", Response.ResponseType.SelfLevel },
			{ "setinacttimeout", Response.ResponseType.SetInactivityTimeout },
			{ "setmotimeout", Response.ResponseType.SetMotionTimeout },
			{ "setpowernotify", Response.ResponseType.SetPowerNotifications },
			{ "setrotrate", Response.ResponseType.SetRotationRate },
			{ "boost", Response.ResponseType.Boost },
			{ "writeperspage", Response.ResponseType.WritePersistentPage },
			{ "getperspgcrc", Response.ResponseType.GetPersistentPageCRC },
			{ "ctlsyspreset", Response.ResponseType.ControlSystemPreset },
			{ "readodo", Response.ResponseType.ReadOdometer }
		};

		/// <summary>Makes the response.</summary>
		public static Response MakeResponse(SistrFactory.ParsedSistr parsedSistr) {
			// Only the 'r' type character is decoded here; every other character skips this branch
			// and reaches the error block below. For example, a record with Type 'r' and Name
			// "GetHeadPosition" matches the "getheadposition" entry, because the table's comparer
			// is StringComparer.InvariantCultureIgnoreCase, and yields
			// ResponseType.GetHeadPosition.
			if (parsedSistr.Type == 'r') {
				// The ContainsKey check comes before the indexer because the dictionary indexer
				// throws KeyNotFoundException for an absent key. An unrecognised name is logged
				// and ignored instead of ending the read with an exception. The check uses the
				// same case-insensitive comparer as the later lookup, so both agree on every name.
				if (!ResponseTypesForSistrNames.ContainsKey(parsedSistr.Name)) {
					// The rejected name is included in the log message so that the missing table
					// entry can be identified. Adding that name to ResponseTypesForSistrNames,
					// with an existing or new ResponseType value, is what makes it decodable.
					DLog.Error("Could not make a response, the name is not recognized: " + parsedSistr.Name);
					// Null, not an exception, signals an unknown name. This value is
					// indistinguishable from the wrong-type result further down, so only the log
					// tells the two cases apart.
					return null;
				}
				// The name is certain to be present here, so this indexer cannot throw. Names that
				// differ only in case resolve to the same ResponseType.
				var responseType = ResponseTypesForSistrNames[parsedSistr.Name];
				// The parsed dictionary becomes the Response's Data as it is, with no keys added,
				// removed or converted. Each consumer therefore parses its own fields, such as the
				// "heading" or "action" values.
				return new Response(responseType, parsedSistr.DataDictionary);
			}
			{
				// This block is not an else branch; it runs only because the 'r' branch above
				// returns on every path. Any statement added after that branch without a return
				// would fall through into this error path. The logged value is the single type
				// character that was rejected.
				DLog.Error("Could not make a response, the type is not recognized: " + parsedSistr.Type);
				// As with an unknown name, the caller receives null and must treat it as "no
				// response".
				return null;
			}
		}
	}
}
