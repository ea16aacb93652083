/*
 * Gives scene objects their own front to the ToyDataVersionProviderBehaviour singleton. Its
 * properties and StartVersionCollection forward to the provider, and its two events re-raise the
 * provider's events with this object as sender. The provider is fetched and subscribed in Awake,
 * so it must be reachable through Instance at that point. Both subscriptions are removed again in
 * OnDestroy. AppVersion alone comes from Unity's Application.version instead of from the toy.
 */
using System;
using Cars.Utils;
using Sytavan.Platform;
using UnityEngine;

namespace Cars.ToyData
{
    public class ToyDataVersionProviderBehaviourContainer : MonoBehaviour
    {
        public event EventHandler<EventArgs> VersionsCollected;
        public event EventHandler<EventArgs> VersionCollectionStarted;

        /// <summary>
        /// Set once in Awake. Every forwarding member reads through it, so none of them works
        /// before Awake has run.
        /// </summary>
        private ToyDataVersionProviderBehaviour _versionProvider;

        private void Awake()
        {
            _versionProvider = ToyDataVersionProviderBehaviour.Instance;
            _versionProvider.VersionsCollectionComplete += _versionProvider_VersionsCollected;
            _versionProvider.VersionCollectionStarted += _versionProvider_VersionCollectionStarted;
        }
        
        public string Unknown { 
            get {
                return _versionProvider.UNKNOWN;
            }
        }

        public string ToyName {
            get {
                return _versionProvider.ToyName;
            }
        }

        /// <summary>
        /// Writes go to the provider, whose setter also updates PendingLanguageCode from the name.
        /// </summary>
        public string PendingLanguage {
            get {
                return _versionProvider.PendingLanguage;
            }
            set {
                _versionProvider.PendingLanguage = value;
            }
        }

        /// <summary>
        /// Writes go to the provider, which also sets PendingLanguage for codes above zero, so the
        /// code must be one of the table keys.
        /// </summary>
        public uint PendingLanguageCode {
            get {
                return _versionProvider.PendingLanguageCode;
            }
            set {
                _versionProvider.PendingLanguageCode = value;
            }
        }

        public string AppVersion
        {
            get
            {
                return Application.version;
            }
        }

        public string MacAddress {
            get
            {
                return _versionProvider.MacAddress;
            }
        }

        public bool MainAppCorrupt {
            get
            {
                return _versionProvider.MainAppCorrupt;
            }
        }
        
        public Semver NordicVersion
        {
            get
            {
                return _versionProvider.NordicVersion;
            }
        }
        
        /// <summary>
        /// Depends on the Nordic version, so it reads false until the toy has answered that request
        /// in the current collection.
        /// </summary>
        public bool NordicAudioCRCSupport {
            get
            {
                return _versionProvider.NordicAudioCRCSupport;
            }
        }

        public Semver StVersion
        {
            get
            {
                return _versionProvider.StVersion;
            }
        }

        public uint AnimationVersion
        {
            get
            {
                return _versionProvider.AnimationVersion;
            }
        }

        public uint AudioCRC
        {
            get
            {
                return _versionProvider.AudioCRC;
            }
        }

        /// <summary>
        /// Relays completion with this container as sender, so listeners get the container and not
        /// the provider.
        /// </summary>
        private void _versionProvider_VersionsCollected(object sender, EventArgs e)
        {
            VersionsCollected.Raise(this, EventArgs.Empty);
        }

        private void _versionProvider_VersionCollectionStarted(object sender, EventArgs e)
        {
            VersionCollectionStarted.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pass restart as true to reset the provider's data even when a collection is already
        /// running. Otherwise the call does nothing while one runs.
        /// </summary>
        public void StartVersionCollection(bool restart = false)
        {
            _versionProvider.StartVersionCollection(restart);
        }

        public string WifiMac
        {
            get
            {
                return _versionProvider.WifiMac;
            }
        }

        public string NetworkName
        {
            get
            {
                return _versionProvider.NetworkName;
            }
        }

        public string Password
        {
            get
            {
                return _versionProvider.Password;
            }
        }

        public string ToyLanguage
        {
            get
            {
                return _versionProvider.ToyLanguage;
            }
        }

        public bool AudioUpdateFlagSet
        {
            get
            {
                return _versionProvider.AudioUpdateFlagSet;
            }
        }

        public bool AnimationUpdateFlagSet
        {
            get
            {
                return _versionProvider.AnimationUpdateFlagSet;
            }
        }

        public bool NordicUpdateFlagSet
        {
            get
            {
                return _versionProvider.NordicUpdateFlagSet;
            }
        }

        public bool StUpdateFlagSet
        {
            get
            {
                return _versionProvider.StUpdateFlagSet;
            }
        }

        /// <summary>
        /// Uses the provider's table, so an unknown or differently cased name gives 0.
        /// </summary>
        public uint GetLanguageCode(string language)
        {
            return _versionProvider.GetLanguageCode(language);
        }

        /// <summary>
        /// The null check skips unsubscribing when no provider was stored.
        /// </summary>
        private void OnDestroy()
        {
            if(_versionProvider != null) {
                _versionProvider.VersionsCollectionComplete -= _versionProvider_VersionsCollected;
                _versionProvider.VersionCollectionStarted -= _versionProvider_VersionCollectionStarted;
            }
        }
    }
}
