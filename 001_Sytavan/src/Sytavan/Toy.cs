/*
 * Base for connected toys. It holds the native handle and the name and identifier taken from the
 * discovery string, and sends command strings through NativeBridge. Construction subscribes to the
 * bridge's ReceivedSistr event. Each instance keeps only strings matching its own handle, calls
 * HandleReceivedSistr, then turns r strings into Response objects and a strings into AsyncMessage
 * objects, raised through ReceivedResponse and ReceivedAsyncMessage. CleanUp undoes the
 * subscription and clears the handle.
 */
using System;
using Sytavan.Bridge;
using Sytavan.Debug;
using System.Collections.Generic;

namespace Sytavan
{
	public class ToyBatteryPluggedInStateReceivedEventArgs : EventArgs
	{
		public bool PluggedIn {get; private set;}
		
		public ToyBatteryPluggedInStateReceivedEventArgs (bool pluggedIn)
		{
			PluggedIn = pluggedIn;
		}
	}

	public abstract class Toy : IToy, ISistrSender
	{
		#region Private Static Properties
		
		/// <summary>
		/// Filled once by the static constructor; keys are three-character, upper-case name
		/// prefixes.
		/// </summary>
		private static readonly IDictionary<string, ToyType> PrefixToToyTypeMap;
		
		#endregion
		
		#region Private Const Variables
		
		private const sbyte InvalidRssiValue = -127;
		
		#endregion
		
		#region Properties

		/// <summary>
		/// True from construction until ToyReady, and true again after PutAway; only these three
		/// places write it.
		/// </summary>
		public bool IntentionalDisconnect { get; private set; }

		#endregion

		#region IToy
		
		public event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;
		public event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;

		private string name;
		public string Name { get { return name; } }

		private string identifier;
		public string Identifier { get { return identifier; } }

		public ToyState State { get; internal set; }
		
		#endregion

		#region Native Toy Ptr

		// Internal
		internal IntPtr NativeToy { get; private set; }

		#endregion

		#region Constructor
		
		protected Toy(IntPtr nativeToy, string discoveryString)
		{
			NativeToy = nativeToy;
			
			name = NativeBridge.NameFromDiscoveryString(discoveryString);
			identifier = NativeBridge.IdentifierFromDiscoveryString(discoveryString);
			
			NativeBridge.ReceivedSistr += NativeBridge_BridgeReceivedSistr;

			IntentionalDisconnect = true;
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Takes the first three characters of names longer than three and upper-cases them.
		/// Example: bb-8A1 gives BB- and so ToyType.BB8. A name of three characters or fewer gets
		/// an empty prefix and returns ToyType.None, as does any unknown prefix.
		/// </summary>
		public static ToyType TypeFromName(string toyName)
		{
			string toyPrefix = string.Empty;
			if (toyName.Length > 3)
			{
				toyPrefix = toyName.Substring(0, 3);
				toyPrefix = toyPrefix.ToUpper();
			}

			if (PrefixToToyTypeMap.ContainsKey(toyPrefix))
			{
				return PrefixToToyTypeMap[toyPrefix];
			}

			return ToyType.None;
		}

		#endregion
		
		#region Public/Protected Methods
		
		public virtual void DeepSleep()
		{
			string sistrStr = SistrFactory.MakeCommandSistr("enterdeepsleep", null);
			SendSistr(sistrStr);
		}

		public void SoftSleep()
		{
			string sistrStr = SistrFactory.MakeCommandSistr("entersoftsleep", null);
			SendSistr(sistrStr);
		}

		#endregion

		#region ISistrSender
		public int SendSistr(string str)
		{
			string outString;
			return SendSistr(str, out outString);
		}
		/// <summary>
		/// A negative return from the bridge is logged with the toy name, the command and the code,
		/// then returned unchanged. The one-argument overload discards the output string.
		/// </summary>
		public int SendSistr(string str, out string outString)
		{
			int ret = NativeBridge.SendSistr(NativeToy, str, out outString);
			if (ret < 0)
			{
				// Failed to send sistr
				DLog.Error("Toy {0} could not send sistr {1}, reason {2}", this.Name, str, ret);
			}
			return ret;
		}
		#endregion
		
		public void PutAway()
		{
			IntentionalDisconnect = true;
		}

		public void ToyReady()
		{
			IntentionalDisconnect = false;
		}

		#region Internal Cleanup

		/// <summary>
		/// After cleanup the handle is zero and the toy no longer listens for incoming text; later
		/// sends pass a zero handle.
		/// </summary>
		internal virtual void CleanUp()
		{
			// Unsubscribing from the bridge event stops this toy being called for later strings
			// and drops the event's reference to it.
			NativeBridge.ReceivedSistr -= NativeBridge_BridgeReceivedSistr;
			NativeToy = IntPtr.Zero;
		}
		
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Called for every string addressed to this toy, before the r or a dispatch and even when
		/// no event listeners exist; empty here.
		/// </summary>
		protected virtual void HandleReceivedSistr(SistrFactory.ParsedSistr sistr)
		{
		}
			
		/// <summary>
		/// Every subscribed instance receives every string from the bridge, so the handle
		/// comparison keeps only those from this toy's native object.
		/// </summary>
		private void NativeBridge_BridgeReceivedSistr(object sender, ReceivedSistrEventArgs e)
		{
			// We care only about sistrs from our toy
			if (e.SistrObject != NativeToy)
			{
				return;
			}
			
			SistrFactory.ParsedSistr s = e.Sistr;

			HandleReceivedSistr(s);

			switch (s.Type)
			{
			case 'r':
				// With no listener the string is logged and never parsed. A null from the factory
				// is dropped without an event.
				if (ReceivedResponse == null)
				{
					// No subscribers for Received Response event
					DLog.Warn("Toy {0} receieved response, but no listeners were registered", this.Name);
					return;
				}
				
				Response r = ResponseFactory.MakeResponse(s);
					
				if (r != null)
				{
					ReceivedResponse(this, new ToyReceivedResponseEventArgs(r));
					
				}
				break;
			case 'a':
				if (ReceivedAsyncMessage == null)
				{
					// No subcribers for the Received Async Message event
					DLog.Warn("Toy {0} received async message, but no listeners were registered", this.Name);
					return;
				}
					
				AsyncMessage a = AsyncMessageFactory.MakeAsyncMessage(s);
						
				if (a != null)
				{
					ReceivedAsyncMessage(this, new ToyReceivedAsyncMessageEventArgs(AsyncMessageFactory.MakeAsyncMessage(s)));
				}
				break;
			default:
				break;
			}
		}

		#endregion

		#region Static Constructor

		static Toy()
		{
			PrefixToToyTypeMap = new Dictionary<string, ToyType>()
			{
				{ "BB-", ToyType.BB8 },
				{ "FB-", ToyType.ForceBand },
				{ "LM-", ToyType.LMQ },
				{ "2B-", ToyType.Ollie },
				{ "SK-", ToyType.SPRK },
				{ "D2-", ToyType.R2D2 },
				{ "Q5-", ToyType.R2Q5 },
				{ "GB-", ToyType.BB9E },
				{ "SM-", ToyType.SytavanMini },
			};
		}

		#endregion
	}
}
