using System;
using System.Collections.Generic;
using System.Text;

namespace Sytavan {
	/// <summary>Represents a response to a command sent to the toy.</summary>
	public class Response {
		/// <summary>The list of possible response types, matching with SistrFactory.</summary>
		public enum ResponseType {
			/// <summary>
			/// The order of these members sets their numeric values; inserting one shifts every
			/// later value for code that stores or compares them as integers.
			/// </summary>
			SetPlayMode,
			Sensor,
			EnableSystemModeChangedNotification,
			EnableGestureEventNotification,
			EnablePeerConnectionEventNotification,
			Raw,
			FirmwareGetVersion,
			GetCurrentWeapon,
			GetPlayUnlockModes,
			GetHoloCounts,
			SetNextHoloLocationSpherical,
			SetNextHoloLocationXYZ,
			DecrementHolocronCount,
			ClearHolocronCount,
			FindHolocronNow,
			EnableForceAwarenessEvents,
			SetHolocronRarity,
			GetAngleToHolocron,
			GetMACAddress,
			GetAudioVolume,
			SetAudioVolume,
			GetBatteryVoltage,
			EnableBatteryStateNotification,
			GetBatteryInfo,
			GetBatteryState,
			GetBatteryPercentage,
			GetChargerState,
			SetPlayUnlockModes,
			EnableMenuItemChangedNotification,
			GetUSBState,
			EnableButtonEventNotification,
			FirmwareConfigWrite,
			GetPeerConnectionState,
			GetEnabledWeaponMask,
			SetEnabledWeaponMask,
			GetAnimationVersion,
			PlayAnimationProfile,
			GetPendingUpdates,
			GetSecondaryMCUVersion,
			GetPowerOptions,
			GetAudioCRC,
			SetAudioCRC,
			GetWifiMAC,
			GetTemperature,
			GetHeadPosition,
			SetHeadPosition,
			GetShoulderPosition,
			GetShoulderAction,
			DoShoulderAction,
			/// <summary>
			/// The member name stays as it is; ResponseFactory maps "enableshoulderasync" to it.
			/// </summary>
			EnableShouldAsync,
			PlayAudioFile,
			GetFCBCRC,
			GetChassisID,
			GetSKU,
			GetModelNumber,
			GetStatsId,
			GetBluetoothInfo,
			GetBluetoothName,
			SetBluetoothName,
			GetAutonomyOptionFlags,
			Sleep,
			EnterSoftSleep,
			EnterDeepSleep,
			EnableCollisionDetection,
			ConfigureCollisionDetection,
			ConfigureLocator,
			ResetLocator,
			SetLED,
			SetLEDs,
			SetHeadLED,
			SetBodyLED,
			SetBackLED,
			Ping,
			Echo,
			Aim,
			Roll,
			DriveHeadingSpeed,
			SetHeading,
			ResetYaw,
			SetStabilization,
			GetAutoReconnect,
			SetAutoReconnect,
			SetGyroMaxNotification,
			SetDeviceMode,
			GetDeviceMode,
			GetLevelOneDiagnostics,
			GetLevelOneDiagnosticsChunked,
			SetPersistentOptions,
			GetPersistentOptions,
			SetTemporaryOptions,
			GetTemporaryOptions,
			SelfLevel,
			SetInactivityTimeout,
			SetMotionTimeout,
			SetPowerNotifications,
			SetRotationRate,
			Boost,
			WritePersistentPage,
			GetPersistentPageCRC,
			ControlSystemPreset,
			ReadOdometer,
			/// <summary>
			/// No SISTR name maps to this or a few other members here, so MakeResponse can never
			/// produce them.
			/// </summary>
			GetSecondaryMCUStatus
		}

		/// <summary>Initializes a new instance of the <see cref="Sytavan.Response"/> class</summary>
		/// <param name="type">the response type.</param>
		/// <param name="data">the data contained in the response.</param>
		public Response(ResponseType type, IDictionary<string, string> data) {
			// Data is stored as given, not copied; changes the caller makes to the dictionary
			// afterwards appear in the response.
			Type = type;
			Data = data;
		}

		/// <summary>Gets the type of the response</summary>
		/// <value>The type.</value>
		public ResponseType Type {
			get;
			private set;
		}

		/// <summary>Gets the data containedin the response</summary>
		/// <value>The data.</value>
		public IDictionary<string, string> Data {
			get;
			private set;
		}

		/// <summary>Returns a <see cref="System.String"/>that represents the current <see cref="Sytavan.Response"/>.</summary>
		/// <returns>A <see cref="System.String"/>that represents the current <see cref="Sytavan.Response"/>.</returns>
		public override string ToString() {
			var dictString = new StringBuilder("<");
			// Throws NullReferenceException if the response was built with null data.
			foreach (var keyValuePair in Data) {
				// Pairs are written as key=value; inside angle brackets, e.g. <vol=5;>, in the
				// dictionary's enumeration order.
				dictString.AppendFormat("{0}={1};", keyValuePair.Key, keyValuePair.Value);
			}
			dictString.Append(">");
			return string.Format("[Response: Type={0}, Data={1}]", Type, dictString.ToString());
		}
	}
}
