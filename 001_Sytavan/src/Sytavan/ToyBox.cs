/*
 * Keeps a single registry of live toys keyed by their native handle, plus the discovery string
 * last seen for each toy name. Public calls send 'b' sistrs to the native bridge, and
 * NativeBridge.Init runs first in every public method except StopLookingForToys. Replies come back
 * through NativeBridge.ReceivedSistr: toyfound records the toy and may trigger a connect, and
 * toychangedstate updates a tracked toy. When a toy connects, fails, reports a corrupt main app or
 * disconnects, one of the four public events is raised.
 */
using System;
using System.Collections.Generic;
using Sytavan.Bridge;
using Sytavan.Debug;

namespace Sytavan
{
    public class ToyReadyEventArgs : EventArgs
    {
        public ToyReadyEventArgs(IToy toy)
        {
            Toy = toy;
        }

        public IToy Toy { get; private set; }
    }

    public class ToyCorruptEventArgs : EventArgs
    {
        public ToyCorruptEventArgs(IToy toy)
        {
            Toy = toy;
        }

        public IToy Toy { get; private set; }
    }

    public class ToyFailedToConnectEventArgs : EventArgs
    {
        public ToyFailedToConnectEventArgs(IToy toy)
        {
            Toy = toy;
        }

        public IToy Toy { get; private set; }
    }

    /// <summary>
    /// Finds toys, connects them and owns them while they are connected. Discovery and connection
    /// go through the native bridge: lookfortoys makes the bridge report each toy it sees with
    /// toyfound, connecttoyds connects one, and toychangedstate tells each step of a toy's
    /// connection until disconnecttoy or a lost link puts it away.
    /// </summary>
    public class ToyBox
    {
        /// <summary>
        /// Created on first access to Instance, and that constructor subscribes to the bridge, so
        /// the subscription happens once.
        /// </summary>
        private static ToyBox _instance;

        /// <summary>
        /// Entries are only added or replaced, so a name seen in any earlier search can still be
        /// connected by ConnectByName; a later sighting of the same name overwrites the string.
        /// </summary>
        private readonly IDictionary<string, string> _discoveryStringsByName = new Dictionary<string, string>();
        /// <summary>
        /// A toy is added before connecttoyds is sent, so the bridge's toychangedstate replies,
        /// looked up by e.SistrObject, can find it.
        /// </summary>
        private readonly IDictionary<IntPtr, Toy> _toys = new Dictionary<IntPtr, Toy>();
        /// <summary>
        /// While null, found toys are only recorded in _discoveryStringsByName and never connected
        /// automatically.
        /// </summary>
        private Func<string, sbyte, bool> _onFound;

        public event EventHandler<ToyReadyEventArgs> ToyReady;
        public event EventHandler<ToyPutAwayEventArgs> ToyPutAway;
        public event EventHandler<ToyCorruptEventArgs> ToyCorrupt;
        public event EventHandler<ToyFailedToConnectEventArgs> ToyFailedToConnect;

        private ToyBox()
        {
            NativeBridge.ReceivedSistr += NativeBridge_ReceivedSistr;
        }

        /// <summary>
        /// The one ToyBox. Searching and connecting bring up the native bridge first.
        /// </summary>
        public static ToyBox Instance
        {
            get { return _instance ?? (_instance = new ToyBox()); }
        }

        /// <summary>
        /// Only toys that pass the filter are reported by the next searches.
        /// </summary>
        public void SetFilter(IToyFilter filter)
        {
            NativeBridge.Init();
            NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "settoyfilter", filter.GetDataDictionary()));
        }

        /// <summary>
        /// Starts a search. Each toy found is handed to onFound with its name and signal strength;
        /// when onFound returns true the toy is connected. A timeout of 0 searches until
        /// StopLookingForToys.
        /// </summary>
        public void LookForToys(Func<string, sbyte, bool> onFound, float timeout)
        {
            NativeBridge.Init();
            _onFound = onFound;
            // The invariant culture keeps the decimal point fixed, so 2.5 is always sent as "2.5"
            // and never "2,5".
            var args = new Dictionary<string, string> { { "timeout", timeout.ToString(System.Globalization.CultureInfo.InvariantCulture) } };
            NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "lookfortoys", args));
        }

        public void StopLookingForToys()
        {
            // Cleared first, so a toyfound that arrives after stopping is recorded but not
            // connected.
            _onFound = null;
            NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "stoplookfortoys"));
        }

        /// <summary>
        /// Connects a toy found by an earlier search; false if no toy of that name was found or
        /// the bridge refused.
        /// </summary>
        public bool ConnectByName(string toyName)
        {
            string discoveryString;
            NativeBridge.Init();
            // A null name returns false before the lookup, and Connect only runs for a name that
            // was recorded.
            return toyName != null && _discoveryStringsByName.TryGetValue(toyName, out discoveryString) && Connect(discoveryString);
        }

        /// <summary>
        /// Disconnects a toy on purpose, so its ToyPutAway is not accidental. With sleep the toy is
        /// first sent to soft sleep.
        /// </summary>
        public void PutAway(IToy toy, bool sleep)
        {
            var nativeToy = toy as Toy;
            // Ignores other IToy implementations and toys this box no longer tracks.
            if (nativeToy == null || !_toys.ContainsKey(nativeToy.NativeToy))
            {
                return;
            }
            nativeToy.PutAway();
            if (sleep)
            {
                nativeToy.SoftSleep();
            }
            // The toy stays in _toys until the bridge reports Disconnected, which removes it and
            // raises ToyPutAway.
            nativeToy.State = ToyState.Disconnecting;
            nativeToy.SendSistr(SistrFactory.MakeSistr('b', "disconnecttoy"));
        }

        private bool Connect(string discoveryString)
        {
            IntPtr nativeToy;
            // A negative result means no native handle was created, so there is nothing to
            // destroy.
            if (NativeBridge.CreateNativeToy(out nativeToy) < 0)
            {
                return false;
            }
            var toy = MakeToy(NativeBridge.TypeFromDiscoveryString(discoveryString), nativeToy, discoveryString);
            if (toy == null)
            {
                // The handle is destroyed here because the toy was never registered, so Remove
                // would not find it.
                NativeBridge.DestroyNativeToy(nativeToy);
                return false;
            }
            toy.State = ToyState.Connecting;
            _toys[nativeToy] = toy;
            var args = new Dictionary<string, string> { { "ds", discoveryString } };
            if (toy.SendSistr(SistrFactory.MakeSistr('b', "connecttoyds", args)) < 0)
            {
                // Undoes the registration from above and destroys the native handle.
                Remove(toy);
                return false;
            }
            return true;
        }

        /// <summary>
        /// None, Ollie and Classic have no case here, so they fall to the default and the connect
        /// is abandoned.
        /// </summary>
        private static Toy MakeToy(ToyType type, IntPtr nativeToy, string discoveryString)
        {
            switch (type)
            {
                case ToyType.LMQ: return new LMQToy(nativeToy, discoveryString);
                case ToyType.BB8: return new BB8Toy(nativeToy, discoveryString);
                case ToyType.SPRK: return new SPRKToy(nativeToy, discoveryString);
                case ToyType.BB9E: return new BB9EToy(nativeToy, discoveryString);
                case ToyType.R2D2: return new R2D2Toy(nativeToy, discoveryString);
                case ToyType.R2Q5: return new R2Q5Toy(nativeToy, discoveryString);
                case ToyType.SytavanMini: return new SytavanMiniToy(nativeToy, discoveryString);
                case ToyType.ForceBand: return new ForceBandToy(nativeToy, discoveryString);
                default:
                    DLog.Warn("No toy class for toy type {0}", type);
                    return null;
            }
        }

        private void Remove(Toy toy)
        {
            // The handle is read before the toy is cleaned up, and it is destroyed only after the
            // toy leaves the dictionary.
            var nativeToy = toy.NativeToy;
            _toys.Remove(nativeToy);
            toy.CleanUp();
            NativeBridge.DestroyNativeToy(nativeToy);
        }

        private void NativeBridge_ReceivedSistr(object sender, ReceivedSistrEventArgs e)
        {
            // Only 'b' sistrs concern discovery and connection; every other type is ignored here.
            if (e.Sistr.Type != 'b')
            {
                return;
            }
            if (e.Sistr.Name == "toyfound")
            {
                HandleToyFound(e.Sistr.DataDictionary["ds"]);
            }
            else if (e.Sistr.Name == "toychangedstate")
            {
                Toy toy;
                ToyState state;
                // A report for an untracked handle, or a state name that does not parse, is
                // dropped. Parsing ignores case, so "connected" becomes ToyState.Connected.
                if (_toys.TryGetValue(e.SistrObject, out toy) && Enum.TryParse(e.Sistr.DataDictionary["state"], true, out state))
                {
                    HandleToyChangedState(toy, state);
                }
            }
        }

        private void HandleToyFound(string discoveryString)
        {
            var name = NativeBridge.NameFromDiscoveryString(discoveryString);
            // A discovery string the bridge cannot name is ignored entirely.
            if (name == null)
            {
                return;
            }
            _discoveryStringsByName[name] = discoveryString;
            // A local copy, so the delegate that was checked is the one invoked even if the field
            // changes.
            var onFound = _onFound;
            if (onFound != null && onFound(name, NativeBridge.RssiFromDiscoveryString(discoveryString)))
            {
                Connect(discoveryString);
            }
        }

        private void HandleToyChangedState(Toy toy, ToyState state)
        {
            toy.State = state;
            // States without a case here, such as Connecting or Ready, only update toy.State.
            switch (state)
            {
                case ToyState.Connected:
                    toy.ToyReady();
                    if (ToyReady != null)
                    {
                        ToyReady(this, new ToyReadyEventArgs(toy));
                    }
                    break;
                case ToyState.FailedConnect:
                    // The toy is removed before the event, so handlers receive a toy already
                    // cleaned up and no longer tracked.
                    Remove(toy);
                    if (ToyFailedToConnect != null)
                    {
                        ToyFailedToConnect(this, new ToyFailedToConnectEventArgs(toy));
                    }
                    break;
                // The toy stays registered, unlike FailedConnect, so it can still be put away.
                case ToyState.MainAppCorrupt:
                    if (ToyCorrupt != null)
                    {
                        ToyCorrupt(this, new ToyCorruptEventArgs(toy));
                    }
                    break;
                case ToyState.Disconnected:
                    // Read before Remove, which cleans the toy up.
                    var accidental = !toy.IntentionalDisconnect;
                    Remove(toy);
                    if (ToyPutAway != null)
                    {
                        ToyPutAway(this, new ToyPutAwayEventArgs(toy, accidental));
                    }
                    break;
            }
        }
    }
}
