/*
 * Collects version and status data from a connected toy and holds it for other code to read
 * through properties. Toy box adapter events drive it: ToyReady restarts collection, ToyPutAway
 * and ToyCorrupt stop it, and Connecting marks the toy as connected. During collection, a
 * coroutine keeps sending one request for each bit still set in _requestFlags, and each response
 * handler stores its value and clears its bit. The loop ends when no bits remain, the toy
 * disconnects, a pending Nordic or ST update or corruption is seen, or answers stop arriving for
 * longer than _lastResponseTimeout. Then VersionsCollectionComplete is raised after a 3 second
 * wait if the toy is still connected or marked corrupt.
 */
using System.Collections;
using System.Collections.Generic;
using Cars.APIinterfaces;
using Cars.Connection;
using Cars.ToyAdapter;
using Cars.Utils;
using Sytavan;
using Sytavan.Platform;
using UnityEngine;

namespace Cars.ToyData
{
    public class ToyDataVersionProviderBehaviour :
        SingletonBehaviour<ToyDataVersionProviderBehaviour>
    {
        /// <summary>
        /// Each bit is one outstanding request, and a set bit means its answer has not arrived yet.
        /// All is the seven bits together, so testing against All asks whether any request is still
        /// open.
        /// </summary>
        [System.Flags]
        private enum RequestFlag
        {
            None             = 0,
            FirmwareNordic   = 1 << 0,
            FirmwareST       = 1 << 1,
            AnimationVersion = 1 << 2,
            AudioCRC         = 1 << 3,
            WifiMac          = 1 << 4,
            UpdateFlags      = 1 << 5,
            MacAddress       = 1 << 6,
            All              = FirmwareNordic | FirmwareST | AnimationVersion | AudioCRC | WifiMac | UpdateFlags | MacAddress
        }

        public event System.EventHandler<System.EventArgs> VersionsCollectionComplete;
        public event System.EventHandler<System.EventArgs> VersionCollectionStarted;
        
        /// <summary>
        /// Placeholder for the toy language, set by ResetToyData and kept until an audio CRC gives
        /// a first digit found in the table.
        /// </summary>
        public string UNKNOWN {
            get {
                return "Unknown";
            }
        }

        public string ToyName {
            get {
                return _toyName;
            }
        }

        public string MacAddress {
            get {
                return _macAddress;
            }
        }

        public bool MainAppCorrupt {
            get {
                return _mainAppCorrupt;
            }
        }

        public Semver NordicVersion
        {
            get
            {
                return _nordicVersion;
            }
        }

        public Semver StVersion
        {
            get
            {
                return _stVersion;
            }
        }

        public uint AnimationVersion
        {
            get
            {
                return _animationVersion;
            }
        }

        public uint AudioCRC
        {
            get
            {
                return _audioCRC;
            }
        }

        public string WifiMac
        {
            get
            {
                return _wifiMac;
            }
        }

        public string NetworkName
        {
            get
            {
                return _ssidName;
            }
        }

        public string Password
        {
            get
            {
                return _wifiPassword;
            }
        }

        public string ToyLanguage
        {
            get
            {
                return _toyLanguage;
            }
        }

        public bool AudioUpdateFlagSet
        {
            get
            {
                return _audioUpdateFlagSet;
            }
        }

        public bool AnimationUpdateFlagSet
        {
            get
            {
                return _animationUpdateFlagSet;
            }
        }

        public bool StUpdateFlagSet
        {
            get
            {
                return _stUpdateFlagSet;
            }
        }

        public bool NordicUpdateFlagSet
        {
            get
            {
                return _nordicUpdateFlagSet;
            }
        }

        /// <summary>
        /// The minor part only matters when the major is 2, so 3.10 gives true as it is above 2.145.
        /// With the zero version set by ResetToyData this is false until the Nordic answer arrives.
        /// </summary>
        public bool NordicAudioCRCSupport
        {
            get
            {
                return _nordicVersion.Major > 2 || (_nordicVersion.Major == 2 && _nordicVersion.Minor >= 145);
            }
        }

        /// <summary>
        /// Setting a name also sets the code by lookup, so "French" gives 3. Null or empty gives 0,
        /// and a name not in the table keeps the name but sets the code to 0.
        /// </summary>
        public string PendingLanguage {
            get {
                return _pendingLanguage;
            }
            set {
                _pendingLanguage = value;
                if (!string.IsNullOrEmpty(value))
                {
                    _pendingLanguageCode = GetLanguageCode(_pendingLanguage);
                } else {
                    _pendingLanguageCode = 0;
                }
            }
        }

        /// <summary>
        /// Setting a code above zero also sets the name from LanguageCodeLookup, so the code must
        /// be one of the keys 1 to 8 or the indexer throws KeyNotFoundException. Setting 0 clears
        /// only the code and leaves the name as it was.
        /// </summary>
        public uint PendingLanguageCode {
            get {
                return _pendingLanguageCode;
            }
            set {
                _pendingLanguageCode = value;
                if(_pendingLanguageCode > 0) {
                    _pendingLanguage = LanguageCodeLookup[value];
                }
            }
        }

        /// <summary>
        /// Maps language codes to names. It is used by both pending language setters and by the
        /// first digit of the audio CRC.
        /// </summary>
        private static readonly Dictionary<uint,string> LanguageCodeLookup = new Dictionary<uint, string> {
            { 1, "English" },
            { 2, "ChineseSimplified" },
            { 3, "French" },
            { 4, "German" },
            { 5, "Italian" },
            { 6, "Japanese" },
            { 7, "Korean" },
            { 8, "Spanish" }
        };

        private const string DEFAULT_LANGUAGE = "English";
        /// <summary>
        /// Seconds allowed to pass after the most recent response, checked in CollectToyData,
        /// before the remaining requests are dropped.
        /// </summary>
        [SerializeField] private float _lastResponseTimeout;
        private string _macAddress = string.Empty;
        private IToyBoxAdapter _toyBoxAdapter;
        private ILMQToyAdapter _toyAdapter;
        
        /// <summary>
        /// Holds the outstanding requests. It is set to All when collection starts and cleared bit
        /// by bit as responses arrive.
        /// </summary>
        private RequestFlag _requestFlags;
        private Semver _nordicVersion;
        private Semver _stVersion;
        private uint _animationVersion;
        private bool _mainAppCorrupt;
        private string _toyName;
        private uint _audioCRC;
        private string _wifiMac;
        private string _ssidName;
        private string _wifiPassword;
        private string _toyLanguage;
        private string _pendingLanguage;
        private uint _pendingLanguageCode;
        private bool _audioUpdateFlagSet;
        private bool _animationUpdateFlagSet;
        private bool _stUpdateFlagSet;
        private bool _nordicUpdateFlagSet;

        /// <summary>
        /// Time.time of the most recent response. A value of 0 means no response since collection
        /// started, and it keeps the timeout from firing before the first answer.
        /// </summary>
        private float _lastResponseTime;
        private bool _toyConnected;
        /// <summary>
        /// True while a CollectToyData coroutine is running, which stops StartVersionCollection
        /// from starting a second one.
        /// </summary>
        private bool _requesting;

        /// <summary>
        /// Fetches both adapters, clears the stored data and listens for toy box events. Request
        /// handlers are attached only when collection starts.
        /// </summary>
        private void Start()
        {
            if(_requesting) {
                return;
            }

            _toyBoxAdapter = ToyBoxAdapterSingleton.Instance;
            _toyAdapter = LMQToyAdapterBehaviour.Instance;

            ResetToyData();

            _toyLanguage = UNKNOWN;

            SubscribeToToyBoxAdapter();
        }

        private void _toyBoxAdapter_Connecting(object sender, StringEventArgs e)
        {
            _mainAppCorrupt = false;
            _toyConnected = true;
        }

        /// <summary>
        /// Passes restart as true, so data from an earlier toy is cleared even if a collection is
        /// already running.
        /// </summary>
        private void _toyBoxContainer_ToyReady(object sender, ToyAdapterEventArgs e)
        {
            _toyConnected = true;
            _toyName = e.Toy.Name;
            StartVersionCollection(true);
        }

        /// <summary>
        /// Clearing every bit and _toyConnected makes the running loop end at its next check
        /// without raising VersionsCollectionComplete. Response handlers are detached, so later
        /// answers are ignored.
        /// </summary>
        private void _toyBoxContainer_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
        {
            _requesting = false;
            
            _toyConnected = false;
            _audioUpdateFlagSet = false;
            _animationUpdateFlagSet = false;
            UnsetRequestFlag(RequestFlag.All);

            UnsubscribeRequestHandlers();
        }

        private void ResetRequestFlags()
        {
            _requestFlags = RequestFlag.All;
        }

        /// <summary>
        /// True when any bit of flag is still set, not only when all of them are.
        /// </summary>
        private bool RequestHasFlag(RequestFlag flag)
        {
            return (_requestFlags & flag) != 0;
        }

        private void UnsetRequestFlag(RequestFlag flag)
        {
            _requestFlags &= ~flag;
        }

        /// <summary>
        /// Each response both closes its request and moves the timeout window forward.
        /// </summary>
        private void UpdateReceivedResponse(RequestFlag flag) {
            UnsetRequestFlag(flag);

            _lastResponseTime = Time.time;
        }

        /// <summary>
        /// Corruption stops collection at once and reports it straight away. The toy name is still
        /// stored from the event.
        /// </summary>
        private void _toyBoxContainer_ToyCorrupt(object sender, ToyAdapterEventArgs e)
        {
            _mainAppCorrupt = true;
            _toyName = e.Toy.Name;
            UnsubscribeRequestHandlers();
            UnsetRequestFlag(RequestFlag.All);
            _requesting = false;
            VersionsCollectionComplete.Raise(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Each listed update sets its flag, and entries the switch does not match are ignored.
        /// Only ResetToyData clears these flags, so within one collection they add up over repeated
        /// answers.
        /// </summary>
        private void _lmqToyContainer_PendingUpdateFlagsReceived(object sender, PendingUpdatesEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.UpdateFlags);
            for (int i = 0; i < e.PendingUpdates.Count; i++)
            {
                switch (e.PendingUpdates[i])
                {
                    case PendingUpdatesEventArgs.PendingUpdateFlags.St:
                        _stUpdateFlagSet = true;
                        break;

                    case PendingUpdatesEventArgs.PendingUpdateFlags.Audio:
                        _audioUpdateFlagSet = true;
                        break;

                    case PendingUpdatesEventArgs.PendingUpdateFlags.Nordic:
                        _nordicUpdateFlagSet = true;
                        break;

                    case PendingUpdatesEventArgs.PendingUpdateFlags.Animations:
                        _animationUpdateFlagSet = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. "Korean" gives 7, while "korean" or an
        /// unknown name gives 0.
        /// </summary>
        public uint GetLanguageCode(string language)
        {
            foreach(var pairs in LanguageCodeLookup) {
                if(pairs.Value == language)
                    return pairs.Key;
            }

            return 0;
        }

        /// <summary>
        /// Only major and minor are received, so the patch is always 0. For example, major 2 and
        /// minor 145 become 2.145.0.
        /// </summary>
        private void _lmqToyContainer_NordicVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.FirmwareNordic);
            _nordicVersion = new Semver($"{e.Major}.{e.Minor}.0");
        }

        private void _lmqToyContainer_StVersionReceived(object sender, ToyVersionReceivedEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.FirmwareST);
            _stVersion = new Semver($"{e.Major}.{e.Minor}.0");
        }

        private void _lmqToyContainer_AnimationVersionReceived(object sender, AnimationVersionEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.AnimationVersion);
            _animationVersion = e.VersionCRC;
        }

        private void _lmqToyContainer_MacAddressReceived(object sender, StringEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.MacAddress);
            _macAddress = e.String;
        }

        /// <summary>
        /// Values 1 to 8 are taken as a language code and also set the pending language. The
        /// language is read from the first decimal digit, so 3456 gives 3, French. A first digit of
        /// 0 or 9 is not in the table and leaves the language unknown.
        /// </summary>
        private void _lmqToyContainer_AudioCRCReceived(object sender, AudioCRCEventArgs e)
        {
            UpdateReceivedResponse(RequestFlag.AudioCRC);
            var strCRC = e.AudioCRC.ToString();
            if(e.AudioCRC == 0) {
                //used to be safe overwrite when toy is set back to en
                //with the older updating bytecode
                _audioCRC = 11;
                // With 11, the first digit read below is 1, so the language becomes English. The
                // pending language is not changed in this branch.
                strCRC = _audioCRC.ToString();
            } else {
                _audioCRC = e.AudioCRC;
                if(e.AudioCRC < 9 && e.AudioCRC > 0) {
                    PendingLanguageCode = e.AudioCRC;
                }
            }

            // Reads one character of the decimal text. ToString of any uint gives at least one
            // character, so Substring(0,1) always has a character to take.
            var langNumber = uint.Parse(strCRC.Substring(0,1));
            string lang;
            _toyLanguage = LanguageCodeLookup.TryGetValue(langNumber, out lang) ? lang : UNKNOWN;
        }

        private void _lmqToyContainer_WifiMACReceived(object sender, WifiMACEventArgs e)
        {
            // An empty answer leaves the WifiMac bit set, so the request is sent again in the next
            // round.
            if (string.IsNullOrEmpty(e.WifiMAC))
            {
                return;
            }
            
            UpdateReceivedResponse(RequestFlag.WifiMac);

            // Values are comma-separated decimals. The loop rewrites _wifiMac on each pass, so it
            // ends as the last two values in hex. For example, "10,200,27" gives "C8 - 1B".
            string[] vals = e.WifiMAC.Split(',');
            _wifiMac = string.Empty;
            for (var i = 1; i < vals.Length; i++)
                _wifiMac = string.Format("{0} - {1}", uint.Parse(vals[i - 1]).ToString("X"), uint.Parse(vals[i]).ToString("X"));

            // These indexes need at least two values. X2 gives upper-case hex with at least two
            // digits, which matches the keys in ToyWifiLogin. For example, 27 becomes "1B" and 5
            // becomes "05".
            var network = uint.Parse(vals[vals.Length - 2]).ToString("X2");
            var password = uint.Parse(vals[vals.Length - 1]).ToString("X2");

            // With "1B" the network name ends in "B", and with "05" the password is the table
            // entry for "0" followed by "5".
            _ssidName = ToyWifiLogin.GetNetworkName(network);
            _wifiPassword = ToyWifiLogin.GetNetworkPassword(password);
        }

        /// <summary>
        /// If restart is true while a coroutine is running, data and flags are reset and handlers
        /// are attached again. No new coroutine starts; the running one carries on with the fresh
        /// flags.
        /// </summary>
        public void StartVersionCollection(bool restart = false)
        {
            if(_requesting && !restart) {
                return;
            }

            ResetToyData();
            ResetRequestFlags();

            // Zero turns off the timeout until the first response of this run.
            _lastResponseTime = 0;

            // SubscribeRequestHandlers removes earlier handlers first, so restarting never
            // attaches them twice.
            SubscribeRequestHandlers();
            if(!_requesting) {
                _requesting = true;
                StartCoroutine(CollectToyData());
            }
        }

        /// <summary>
        /// Returns stored values to their empty state, and the zero versions make
        /// NordicAudioCRCSupport false. ToyName and the pending language are left untouched.
        /// </summary>
        private void ResetToyData()
        {
            _nordicUpdateFlagSet = false;
            _stUpdateFlagSet = false;
            _audioUpdateFlagSet = false;
            _animationUpdateFlagSet = false;
            _mainAppCorrupt = false;
            _stVersion = VersionUtils.ZeroSemver();
            _nordicVersion = VersionUtils.ZeroSemver();
            _macAddress = string.Empty;
            _ssidName = string.Empty;
            _wifiPassword = string.Empty;
            _wifiMac = string.Empty;
            _toyLanguage = UNKNOWN;
            _audioCRC = 0;
            _animationVersion = 0;
        }

        /// <summary>
        /// Detaches from both adapters before the singleton base class runs its own cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeFromToyBoxAdapter();
            UnsubscribeRequestHandlers();
            base.OnDestroy();
        }

        private IEnumerator CollectToyData()
        {
            // Runs while any request is open and the toy is connected. Each pass sends the open
            // requests and waits for their answers.
            while (RequestHasFlag(RequestFlag.All) && _toyConnected)
            {
                yield return StartCoroutine(SendRequests());

                // Found what we were looking for
                if(_nordicUpdateFlagSet || _stUpdateFlagSet || _mainAppCorrupt) {
                    break;
                }

                // Interrupted because time expired for a response, mark
                // remaining request flags as done
                if (_lastResponseTime != 0 && Time.time > _lastResponseTime + _lastResponseTimeout)
                {
                    // For example, with a timeout of 5 and the last answer at 12.0, a check at
                    // 17.5 drops every open request. If no answer ever arrives, _lastResponseTime
                    // stays 0, so the loop goes on for as long as the toy stays connected.
                    UnsetRequestFlag(RequestFlag.All);
                    break;
                }
            }
            
            // Cleared before the wait below, so a new collection can start during those 3 seconds.
            _requesting = false;
            if(_toyConnected || _mainAppCorrupt) {
                // There's about a 2-3 second delay between when the notifications
                // start coming back before the versions are actually available
                yield return new WaitForSeconds(3f);
                VersionsCollectionComplete.Raise(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// While the pending update flags are unanswered, they are requested alone and followed by
        /// a 3 second wait. The other requests go out only once that answer has come in. After
        /// that, each open request is sent with one frame between them, and then 3 seconds are
        /// given for the answers.
        /// </summary>
        private IEnumerator SendRequests()
        {
            if (RequestHasFlag(RequestFlag.UpdateFlags))
            {
                _toyAdapter.RequestPendingUpdateFlags();
                yield return new WaitForSeconds(3);
                yield break;
            }

            if ( RequestHasFlag(RequestFlag.FirmwareNordic))
            {
                _toyAdapter.RequestNordicVersion();
                yield return new WaitForEndOfFrame();
            }

            if ( RequestHasFlag(RequestFlag.FirmwareST))
            {
                _toyAdapter.RequestStVersion();
                yield return new WaitForEndOfFrame();
            }

            if ( RequestHasFlag(RequestFlag.AnimationVersion))
            {
                _toyAdapter.GetAnimationVersion();
                yield return new WaitForEndOfFrame();
            }

            if ( RequestHasFlag(RequestFlag.MacAddress))
            {
                _toyAdapter.RequestMacAddress();
                yield return new WaitForEndOfFrame();
            }

            if (RequestHasFlag(RequestFlag.AudioCRC))
            {
                _toyAdapter.RequestAudioCRC();
                yield return new WaitForEndOfFrame();
            }

            if (RequestHasFlag(RequestFlag.WifiMac))
            {
                _toyAdapter.RequestWifiMac();
                yield return new WaitForEndOfFrame();
            }

            if (RequestHasFlag(RequestFlag.UpdateFlags))
            {
                _toyAdapter.RequestPendingUpdateFlags();
                yield return new WaitForEndOfFrame();
            }
            
            yield return new WaitForSeconds(3);
        }

        private Semver BuildSemver(int major, int minor)
        {
            return new Semver($"{major}.{minor}.0");
        }

        /// <summary>
        /// Removing the handlers first means repeated calls attach each handler only once.
        /// </summary>
        private void SubscribeToToyBoxAdapter()
        {
            UnsubscribeFromToyBoxAdapter();

            _toyBoxAdapter.Connecting += _toyBoxAdapter_Connecting;
            _toyBoxAdapter.ToyReady += _toyBoxContainer_ToyReady;
            _toyBoxAdapter.ToyCorrupt += _toyBoxContainer_ToyCorrupt;
            _toyBoxAdapter.ToyPutAway += _toyBoxContainer_ToyPutAway;
        }

        private void UnsubscribeFromToyBoxAdapter()
        {
            if (_toyBoxAdapter != null)
            {
                _toyBoxAdapter.Connecting -= _toyBoxAdapter_Connecting;
                _toyBoxAdapter.ToyReady -= _toyBoxContainer_ToyReady;
                _toyBoxAdapter.ToyCorrupt -= _toyBoxContainer_ToyCorrupt;
                _toyBoxAdapter.ToyPutAway -= _toyBoxContainer_ToyPutAway;
            }
        }

        private void SubscribeRequestHandlers()
        {
            UnsubscribeRequestHandlers();
            _toyAdapter.NordicVersionReceived += _lmqToyContainer_NordicVersionReceived;
            _toyAdapter.StVersionReceived += _lmqToyContainer_StVersionReceived;
            _toyAdapter.AnimationVersionReceived += _lmqToyContainer_AnimationVersionReceived;
            _toyAdapter.MacAddressReceived += _lmqToyContainer_MacAddressReceived;
            _toyAdapter.AudioCRCReceived += _lmqToyContainer_AudioCRCReceived;
            _toyAdapter.WifiMACReceived += _lmqToyContainer_WifiMACReceived;
            _toyAdapter.PendingUpdatesReceived += _lmqToyContainer_PendingUpdateFlagsReceived;
        }

        private void UnsubscribeRequestHandlers()
        {
            if (_toyAdapter != null)
            {
                _toyAdapter.NordicVersionReceived -= _lmqToyContainer_NordicVersionReceived;
                _toyAdapter.StVersionReceived -= _lmqToyContainer_StVersionReceived;
                _toyAdapter.AnimationVersionReceived -= _lmqToyContainer_AnimationVersionReceived;
                _toyAdapter.MacAddressReceived -= _lmqToyContainer_MacAddressReceived;
                _toyAdapter.AudioCRCReceived -= _lmqToyContainer_AudioCRCReceived;
                _toyAdapter.WifiMACReceived -= _lmqToyContainer_WifiMACReceived;
                _toyAdapter.PendingUpdatesReceived -= _lmqToyContainer_PendingUpdateFlagsReceived;
            }
        }
    }
}
