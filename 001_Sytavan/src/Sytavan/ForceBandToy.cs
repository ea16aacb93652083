/*
 * Wraps one Force Band toy and turns each setting or query into a command sistr built by
 * SistrFactory.MakeCommandSistr and sent with SendSistr. Enum arguments go out as their lowercased
 * names, lists as comma-joined strings and numbers as decimal text. Each notification property
 * stores its value in a local field and sends an enable or disable command on every set. Its
 * getter therefore reports the last value written from this side, not anything read back from the
 * toy. The Read and Get methods only send a request and return nothing themselves. CleanUp resets
 * part of the cached state after the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sytavan.Util;

namespace Sytavan
{
    public class ForceBandToy : Toy, ISensorControlProvider
    {
		#region [ToyDefinitions

		#region Toy enums
		/// <summary>
		/// Where these enums are passed to commands, members are sent as their lowercased names.
		/// Renaming a member therefore changes the text the toy receives; for example,
		/// Weapon.RaysStaff goes out as "raysstaff".
		/// </summary>
		public enum AimMode { Normal, Expert }
		public enum AudioPlaybackMode { Immediately, OnlyIfNotPlayingAnother, AfterCurrent }
		public enum ButtonEventType { Cleared, HeldThroughClickTime, Click, HeldThroughShortHoldTime, ShortHold, HeldThroughLongHoldTime, LongHold}
		public enum HapticPatternType { ShortBuzz, LongBuzz, Swelll }
		public enum HolocronEventTypes {LockedItem, GrabbedItem }
		public enum HolocronType { Epic, Legendary, Rare, Uncommon, Common }
		public enum PlayMode { DroidControl, CombatTraining, ForceAwareness, UnlockModes, Sleep }
        /// <summary>
        /// The Mode setter sends these values as lowercased names. Unknown has the fixed value 255
        /// and is both the starting and the reset value of _mode.
        /// </summary>
        public enum SystemMode
        {
            Initializing, Idle, Aiming, ForceDriving, Puppeteering, YawFollowing, FactoryTest, LifeTest, CombatTraining,
            ForceAwareness, MockSleep, OutOfBox, FactoryIdle, AppControl, Menu, Connecting, Disconnecting, Sleep,
            EasyAim, UnlockRequestMode, Unknown = 255
        }
        /// <summary>
        /// Gameplay is the priority sent by both SetLED and ReleaseLEDRequest, so the two act at
        /// the same level.
        /// </summary>
        public enum UIPriority { TestingOverride, UIAcknowledge, Connection, Power, Gameplay, DefaultPRI }
		public enum Weapon { Blaster, Bowcaster, Saber, Rensaber, Baton, RaysStaff, Xwing, TieFighter, Falcon}

		#endregion
	#endregion
		/// <summary>
		/// These flags start false and are changed by their own properties and, for some of them,
		/// by CleanUp. The toy's own setting is never read back into them.
		/// </summary>
		private bool _gestureEventsEnabled = false;
        private bool _peerConnectionEventsEnabled = false;
        private bool _systemModeChangedEventsEnabled = false;
        private bool _menuItemsChangedEventsEnabled = false;
        private bool _buttonEventsEnabled = false;
        private bool _forceAwarenessEventsEnabled = false;
        private bool _batteryStateChangedEventsEnabled = false;

        /// <summary>
        /// Created once in the constructor with this toy; the private setter means nothing outside
        /// this class can replace it.
        /// </summary>
        public SensorControl SensorControl { get; private set; }
        private SystemMode _mode = SystemMode.Unknown;

        // Only toy manager should construct this type
        internal ForceBandToy(IntPtr nativeToy, string discoveryString)
            : base(nativeToy, discoveryString)
        {
            SensorControl = new SensorControl(this);
        }

		#region [Properties
    	/// <summary>
    	/// The setter stores the value first, then sends "setplaymode"; ForceDriving, for example,
    	/// goes out as mode "forcedriving". The getter returns the stored value, not one reported
    	/// by the toy.
    	/// </summary>
    	public SystemMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;

                var param = new Dictionary<string,string>();
                // ToLowerInvariant makes the mode text independent of the current culture.
                param.Add("mode", value.ToString().ToLowerInvariant());
                this.SendSistr(SistrFactory.MakeCommandSistr("setplaymode", param));
            }
        }

		public bool ForceAwarenessEventsEnabled {
			get
			{
				return _forceAwarenessEventsEnabled;
			}
			set
			{
				_forceAwarenessEventsEnabled = value;
				var param = new Dictionary<string,string>();
	        	// Every toggle in this region sends its flag under the key "enable" as "1" or "0";
	        	// only the command name differs between them.
	        	param.Add("enable", value ? "1" : "0");
	            this.SendSistr(SistrFactory.MakeCommandSistr("enableforceaware", param));
			}
		}

        public bool GestureEventsEnabled 
        {
            get
            {
                return _gestureEventsEnabled;
            }
            set
            {
                _gestureEventsEnabled = value;
                var param = new Dictionary<string, string>();
                param.Add("enable", value ? "1" : "0");
                this.SendSistr(SistrFactory.MakeCommandSistr("enablegestureeventnotification", param));
            }
        }

        public bool ButtonEventsEnabled
        {
            get
            {
                return _buttonEventsEnabled;
            }
            set
            {
                _buttonEventsEnabled = value;
                var param = new Dictionary<string, string>();
                param.Add("enable", value ? "1" : "0");
                this.SendSistr(SistrFactory.MakeCommandSistr("enablebtnevtnotify", param));
            }
        }

        public bool PeerConnectionEventsEnabled
        {
            get
            {
                return _peerConnectionEventsEnabled;
            }
            set
            {
                _peerConnectionEventsEnabled = value;
                var param = new Dictionary<string, string>();
                param.Add("enable", value ? "1" : "0");
                this.SendSistr(SistrFactory.MakeCommandSistr("enablepeerconnectioneventnotification", param));
            }
        }

        public bool SystemModeChangedEventsEnabled
        {
            get
            {
                return _systemModeChangedEventsEnabled;
            }
            set
            {
                _systemModeChangedEventsEnabled = value;
                var param = new Dictionary<string, string>();
                param.Add("enable", value ? "1" : "0");
                this.SendSistr(SistrFactory.MakeCommandSistr("enableplaymodeupdatenotification", param));
            }
        }

        public bool MenuItemChangedEventsEnabled
        {
            get
            {
                return _menuItemsChangedEventsEnabled;
            }
            set
            {
                _menuItemsChangedEventsEnabled = value;
                var param = new Dictionary<string, string>();
                param.Add("enable", value ? "1" : "0");
                this.SendSistr(SistrFactory.MakeCommandSistr("enablemenuchangenotify", param));
            }
        }

        public bool BatteryStateChangedEventsEnabled
        {
            get { return _batteryStateChangedEventsEnabled; }
            set
            {
                _batteryStateChangedEventsEnabled = value;
                var parameters = new Dictionary<string, string>();
                parameters.Add("enable", value ? "1" : "0");
                SendSistr(SistrFactory.MakeCommandSistr("enablebattstatenotify", parameters));
            }
        }
		#endregion

		#region [SistrCommands

        public void SetMaxSpeed(float speed)
        {
            // The speed is clamped to 0..1, scaled by 255, and cast to byte, which drops the
            // fraction. So 0.5 gives 127.5 and sends "127", 1 sends "255", and -3 is clamped to 0
            // and sends "0".
            speed = MathUtils.Clamp(speed, 0, 1);
            var parameters = new Dictionary<string, string>();
            parameters.Add("speed", ((byte)(speed * 0xFF)).ToString());

            SendSistr(SistrFactory.MakeCommandSistr("setmaxspeed", parameters));
        }

        /// <summary>
        /// Only asks the toy for its maximum speed; no value is returned here.
        /// </summary>
        public void ReadMaxSpeed()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getmaxspeed", null));
        }

        public void SetCurrentWeapon(ForceBandToy.Weapon newWeapon)
        {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("weap", newWeapon.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("setcurweap", argDictionary));
        }

        public void ReadCurrentWeapon()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getcurweap", null));
        }

        /// <summary>
        /// Sends both the enabled set and the current weapon. For example, [Blaster, Saber] with
        /// Saber gives mask "blaster,saber" and weap "saber"; an empty list sends an empty mask.
        /// </summary>
        public void SetEnabledWeaponMask(List<Weapon> activateWeapons, Weapon curWeapon)
        {
            var weaponNames = new List<string>();
            foreach (var curNewWeapon in activateWeapons)
            {
                weaponNames.Add(curNewWeapon.ToString().ToLower());
            }

            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("mask", String.Join(",", weaponNames.ToArray()));
            argDictionary.Add("weap", curWeapon.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("setenabledweapm", argDictionary));
        }

        public void GetEnabledWeaponMask()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getenabledweapm", null));
        }

        public void SetAimMode(ForceBandToy.AimMode newAimMode)
        {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("mode", newAimMode.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("setaimmode", argDictionary));
        }

        public void ReadPlayUnlockModeMask()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getplayunlockm", null));
        }

        /// <summary>
        /// Uses the same mask format as the weapons: [CombatTraining, Sleep] becomes
        /// "combattraining,sleep", and list order and duplicates are kept as given.
        /// </summary>
        public void SetPlayUnlockModes(List<PlayMode> newModes)
        {
            var newModeNames = new List<string>();
            foreach (var curMode in newModes)
            {
                newModeNames.Add(curMode.ToString().ToLower());
            }

            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("mask", String.Join(",", newModeNames.ToArray()));
            this.SendSistr(SistrFactory.MakeCommandSistr("setplayunlockm", argDictionary));
        }

        public void ReadAudioVolume()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getaudiovol", null));
        }

        /// <summary>
        /// The byte type limits the volume to 0..255, sent as decimal text.
        /// </summary>
        public void SetAudioVolume(byte newVolume)
        {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("vol", newVolume.ToString());
            this.SendSistr(SistrFactory.MakeCommandSistr("setaudiovol", argDictionary));
        }

        /// <summary>
        /// For example, sector 1024 with AfterCurrent sends sec "1024" and mode "aftercurrent".
        /// </summary>
        public void PlayAudioFile(UInt16 startingSector, AudioPlaybackMode playbackMode) {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("sec", startingSector.ToString());
            argDictionary.Add("mode", playbackMode.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("playaudiofile", argDictionary));
        }

        /// <summary>
        /// Releases the LED at the same gameplay priority that SetLED uses to request it.
        /// </summary>
        public void ReleaseLEDRequest()
        {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("priority", UIPriority.Gameplay.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("releaseled", argDictionary));
        }

        /// <summary>
        /// The pattern goes out as its lowercased name and the loop count as decimal text, for
        /// example "shortbuzz" with loops "3".
        /// </summary>
        public void PlayHapticPattern(ForceBandToy.HapticPatternType pattern, UInt16 loopTimes)
        {
            var argDictionary = new Dictionary<string, string>();
            argDictionary.Add("pat", pattern.ToString().ToLower());
            argDictionary.Add("loops", loopTimes.ToString());
            this.SendSistr(SistrFactory.MakeCommandSistr("playhapticpat", argDictionary));
        }

        public void ReadHoloCounts()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getholocounts", null));
        }

        public void FindHolocronNow(float x, float y, float z, HolocronType holocronType)
        {
            // Formatted with the invariant culture, so a value such as 1.5 is always "1.5" and
            // never blends into the comma-joined list.
            var xyzStrings = new string[3] { x.ToString(CultureInfo.InvariantCulture), y.ToString(CultureInfo.InvariantCulture), z.ToString(CultureInfo.InvariantCulture) };
            var argDictionary = new Dictionary<string, string>();
            // For example, x = 1.5, y = -2, z = 0 with Rare gives xyz "1.5,-2,0" and cat "rare".
            argDictionary.Add("xyz", String.Join(",", xyzStrings));
            argDictionary.Add("cat", holocronType.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("findholonow", argDictionary));
        }

        /// <summary>
        /// Affects only the single holocron category named by cat.
        /// </summary>
        public void DecrementHolocronCount(HolocronType holocronType)
        {
			var argDictionary = new Dictionary<string, string>();
        	argDictionary.Add("cat", holocronType.ToString().ToLower());
        	this.SendSistr(SistrFactory.MakeCommandSistr("decholocount", argDictionary));
        }

		public void ClearHolocronCount(HolocronType holocronType)
        {
			var argDictionary = new Dictionary<string, string>();
        	argDictionary.Add("cat", holocronType.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("clrholocount", argDictionary));
        }

        /// <summary>
        /// Names and values alternate in one flat list, in the dictionary's enumeration order. For
        /// example, {Epic: 5, Rare: 20} gives "epic,5,rare,20". An empty map sends an empty string.
        /// </summary>
        public void SetHolocronRarities(Dictionary<HolocronType, UInt16> rarityMap)
        {
			var namevalsArg = String.Empty;
            foreach (var curKey in rarityMap.Keys)
            {
                // The empty check works as a first-entry test because every appended pair is
                // non-empty.
                if (!String.IsNullOrEmpty(namevalsArg))
                {
                    // Add comma for each entry before the first
                    namevalsArg += ",";
                }
                namevalsArg += curKey.ToString().ToLower() + "," + rarityMap[curKey];
            }

            var param = new Dictionary<string, string>();
            param.Add("namevals", namevalsArg);
            this.SendSistr(SistrFactory.MakeCommandSistr("setholocatrarity", param));
        }

        public void ReadAngleToHolocron()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getangletoholo", null));
        }

        public void SaveFirmwareConfiguration()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("fwconfigwrite", null));
        }

        public void SetLED(byte r, byte g, byte b)
        {
            // For example, (255, 0, 128) sends rgb "255,0,128" with priority "gameplay".
            var rgbStrings = new string[3] { r.ToString(), g.ToString(), b.ToString() };
            var sistrDict = new Dictionary<string, string>();
            sistrDict.Add("rgb", String.Join(",", rgbStrings));
            sistrDict.Add("priority", UIPriority.Gameplay.ToString().ToLower());
            this.SendSistr(SistrFactory.MakeCommandSistr("setled", sistrDict));
        }

        /// <summary>
        /// Like the other Read methods, this only sends the request and returns nothing here.
        /// </summary>
        public void ReadMACAddress()
        {
			this.SendSistr(SistrFactory.MakeCommandSistr("getmacaddr", null));
        }

		public void ReadBatteryVoltage()
		{
			this.SendSistr(SistrFactory.MakeCommandSistr("getbattvolt", null));
		}

        public void ReadBatteryInfo()
        {
            this.SendSistr(SistrFactory.MakeCommandSistr("getbatt", null));
        }

        public void ReadBatteryState()
        {
            this.SendSistr(SistrFactory.MakeCommandSistr("getbattstate", null));
        }

        public void ReadUSBState()
        {
            this.SendSistr(SistrFactory.MakeCommandSistr("getusbstate", null));
        }

        public void ReadPeerConnectionState()
        {
            this.SendSistr(SistrFactory.MakeCommandSistr("getpeerconnectionstate", null));
        }
		#endregion

        /// <summary>
        /// Assigns the fields directly after the base cleanup, so no disable commands reach the
        /// toy. Mode reads Unknown again until it is next set.
        /// </summary>
        internal override void CleanUp()
        {
			base.CleanUp();
            _gestureEventsEnabled = false;
            _peerConnectionEventsEnabled = false;
            _systemModeChangedEventsEnabled = false;
            _mode = SystemMode.Unknown;
        }
    }
}
