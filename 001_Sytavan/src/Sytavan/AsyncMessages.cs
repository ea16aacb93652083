using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Sytavan
{
	/// <summary>
	/// This class contains the response details from an async response
	/// where we need to get more than one piece of data back from the Toy.
	/// </summary>
	public class AsyncMessage {
#pragma warning restore 1591

		/// <summary>
		/// This enum contains the different types of response possibilities
		/// that an async message may return.
		/// </summary>
		public enum AsyncMessageType
		{
			/// <summary>
			/// Values are numbered by position, so inserting or reordering entries changes the
			/// integer of every type after them.
			/// </summary>
			Sensor,
			SystemModeUpdate,
			Gesture,
			PeerConnectionEvent,
			Raw,
			FirmwareUpdate,
			MenuItemChanged,
			Button,
			FirmwareConfigWriteComplete,
			GetHoloCounts,
			ForceAwarenessEvent,
			CapacitiveTouchEvent,
			BatteryStateChanged,
			OvalDevice,
			AnimationVersion,
			ExecuteAnimationBundleComplete,
			CollisionDetected,
			AsyncPower,
			ShoulderActionComplete,
			GetSecondaryMcuVersionDone,
			SecondaryMcuStatusAsync,
			RawAsync,
			ReportLastIntactFile,
			SpotCheckRegionCRCComplete
		}
#pragma warning restore 1591


		public AsyncMessage (AsyncMessageType type, IDictionary<string, string> data)
		{
			Type = type;
			Data = data;
		}

		/// <summary>
		/// Gets the type of the async message.
		/// </summary>
		/// <value>The async message type.</value>
		public AsyncMessageType Type {
			get;
			private set;
		}

		/// <summary>
		/// A Dictionary of the key=value pairs sent with the response.
		/// </summary>
		/// <value>The data.</value>
		public IDictionary<string, string> Data {
			get;
			private set;
		}

		/// <summary>
		/// Example: type Sensor with data x=1 and y=2 gives "[AsyncMessage: Type=Sensor,
		/// Data=&lt;x=1;y=2;&gt;]". Data must not be null.
		/// </summary>
		public override string ToString ()
		{
			var sb = new StringBuilder("<");

			foreach(var entry in Data)
			{
				sb.AppendFormat("{0}={1};", entry.Key, entry.Value);
			}
			sb.Append(">");

			return string.Format ("[AsyncMessage: Type={0}, Data={1}]", Type, sb);
		}
	}


	/// <summary>
	/// Generates AsyncMessage objects from parsed sistrs.
	/// </summary>
	internal static class AsyncMessageFactory
	{
		/// <summary>
		/// Only the types listed here can come out of MakeAsyncMessage. Enum values with no name
		/// here are never produced by it.
		/// </summary>
		private static readonly IDictionary<string, AsyncMessage.AsyncMessageType> AsyncMessageTypesForSistrNames;

		static AsyncMessageFactory()
		{
			// Names match regardless of case. Add throws on a duplicate name, which would fail the
			// type initializer and make every later use of this class throw.
			var sistrDic = new Dictionary<string, AsyncMessage.AsyncMessageType>(StringComparer.InvariantCultureIgnoreCase);
			sistrDic.Add("sensor", AsyncMessage.AsyncMessageType.Sensor);
			sistrDic.Add("systemmodechanged", AsyncMessage.AsyncMessageType.SystemModeUpdate);
			sistrDic.Add("userinputgestureevent", AsyncMessage.AsyncMessageType.Gesture);
			sistrDic.Add("peerconnectionevent", AsyncMessage.AsyncMessageType.PeerConnectionEvent);
			sistrDic.Add("raw", AsyncMessage.AsyncMessageType.Raw);
			sistrDic.Add("menuitemchg", AsyncMessage.AsyncMessageType.MenuItemChanged);
			sistrDic.Add("buttonevent", AsyncMessage.AsyncMessageType.Button);
			sistrDic.Add("fwconfigwritecomplete", AsyncMessage.AsyncMessageType.FirmwareConfigWriteComplete);
			sistrDic.Add("forceawareevent", AsyncMessage.AsyncMessageType.ForceAwarenessEvent);
			sistrDic.Add("captouch", AsyncMessage.AsyncMessageType.CapacitiveTouchEvent);
			sistrDic.Add("battstatechange", AsyncMessage.AsyncMessageType.BatteryStateChanged);
			sistrDic.Add("ovaldev", AsyncMessage.AsyncMessageType.OvalDevice);
			sistrDic.Add("execanimationbundledone", AsyncMessage.AsyncMessageType.ExecuteAnimationBundleComplete);
			sistrDic.Add("getanimationversionasync", AsyncMessage.AsyncMessageType.AnimationVersion);
			sistrDic.Add("collision", AsyncMessage.AsyncMessageType.CollisionDetected);
			sistrDic.Add("asyncpower", AsyncMessage.AsyncMessageType.AsyncPower);
			sistrDic.Add("shoulderactioncomplete", AsyncMessage.AsyncMessageType.ShoulderActionComplete);
			sistrDic.Add("getsecondarymcuversiondone", AsyncMessage.AsyncMessageType.GetSecondaryMcuVersionDone);
			sistrDic.Add("rawasync", AsyncMessage.AsyncMessageType.RawAsync);
			sistrDic.Add("reportlastintactfile", AsyncMessage.AsyncMessageType.ReportLastIntactFile);
			sistrDic.Add("spotcheckcrcregioncomplete", AsyncMessage.AsyncMessageType.SpotCheckRegionCRCComplete);

			AsyncMessageTypesForSistrNames = sistrDic;




		}
		/// <summary>
		/// Takes a parsed sistr and if possible outputs a message
		/// </summary>
		public static AsyncMessage MakeAsyncMessage(SistrFactory.ParsedSistr parsedSistr) {
			// Only sistrs of type 'a' become messages. Any other type, and any name missing from
			// the map, logs an error and returns null, so callers must check for null. parsedSistr
			// itself must not be null.
			if (parsedSistr.Type == 'a') {
				if (!AsyncMessageTypesForSistrNames.ContainsKey(parsedSistr.Name))
				{
					Debug.DLog.Error("Could not make an async message, the name is not recognized: " + parsedSistr.Name);
					return null;
				}
				var type = AsyncMessageTypesForSistrNames[parsedSistr.Name];
				return new AsyncMessage(type, parsedSistr.DataDictionary);
			}
			else
			{
				Debug.DLog.Error("Could not make a async message, the type is not recognized: " + parsedSistr.Type);
				return null;
			}
		}
	}
} // Sytavan namespace
