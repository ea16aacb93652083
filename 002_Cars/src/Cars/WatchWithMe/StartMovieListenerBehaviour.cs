/*
 * Chooses, at Start, which data folder and fingerprint mismatch offset a movie uses, based on the
 * current localization language, and writes them into the file parameters that LoadData passes to
 * the data provider. The language code is looked up in a fixed table that maps it to an index into
 * _dataPaths. A null or unknown code, or a folder missing from StreamingAssets, falls back to
 * entry 0, so entry 0 must always exist, and the list needs eight entries to serve every language
 * in the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class StartMovieListenerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private MovieDataProviderBehaviour _dataProvider;

        [SerializeField]
        private string _animationManifestKey;

        /// <summary>
        /// Start overwrites BasePath and FingerprintMismatchOffset on this object, and LoadData
        /// hands it to the provider.
        /// </summary>
        [SerializeField]
        private MovieDataFileParams _fileParamsList;

        /// <summary>
        /// Ordered to match the language table: entry 0 serves "en" and is the fallback, and entry
        /// 7 serves "ko".
        /// </summary>
        [SerializeField]
        private List<WatchWithMeDataPath> _dataPaths;

        /// <summary>
        /// Lookup is an exact, case-sensitive string match, so a regional code such as "fr-CA" is
        /// not found and goes to entry 0. Only "zh-CN" carries a region.
        /// </summary>
        static Dictionary<string, int> language_index = new Dictionary<string, int>(8) {
                {"en", 0},
                {"fr", 1},
                {"it", 2},
                {"de", 3},
                {"es", 4},
                {"ja", 5},
                {"zh-CN", 6},
                {"ko", 7},
                };

        public string AnimationManifestKey
        {
            get
            {
                return _animationManifestKey;
            }
        }

        /// <summary>
        /// MovieSelectionBehaviour subscribes to whichever provider this returns at the time a
        /// movie starts.
        /// </summary>
        public MovieDataProviderBehaviour DataProvider
        {
            get
            {
                return _dataProvider;
            }
            set
            {
                _dataProvider = value;
            }
        }

        void Start()
        {
            Debug.Log("I2 language: " + SystemLanguage.English);

            string language_code = LocalizationManager.CurrentLanguageCode;
            int index;
            // The null check is needed because TryGetValue throws on a null key.
            if (language_code != null
            && language_index.TryGetValue(language_code, out index))
            {
                // Each case reads the _dataPaths entry with the same number as the language index.
                // For example "de" gives index 3, so BasePath and the offset come from entry 3.
                // The default case only covers values outside 0 to 7, which the table never
                // produces.
                switch (index)
                {
                    case 0:
                        _fileParamsList.BasePath = _dataPaths[0].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[0].MismatchOffset;
                        break;

                    case 1:
                        _fileParamsList.BasePath = _dataPaths[1].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[1].MismatchOffset;
                        break;

                    case 2:
                        _fileParamsList.BasePath = _dataPaths[2].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[2].MismatchOffset;
                        break;
                    case 3:
                        _fileParamsList.BasePath = _dataPaths[3].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[3].MismatchOffset;
                        break;

                    case 4:
                        _fileParamsList.BasePath = _dataPaths[4].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[4].MismatchOffset;
                        break;

                    case 5:
                        _fileParamsList.BasePath = _dataPaths[5].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[5].MismatchOffset;
                        break;
                    case 6:
                        _fileParamsList.BasePath = _dataPaths[6].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[6].MismatchOffset;
                        break;

                    case 7:
                        _fileParamsList.BasePath = _dataPaths[7].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[7].MismatchOffset;
                        break;

                    default:
                        _fileParamsList.BasePath = _dataPaths[0].DataPath;
                        _fileParamsList.FingerprintMismatchOffset = _dataPaths[0].MismatchOffset;
                        break;
                }
            }
            else
            {
                _fileParamsList.BasePath = _dataPaths[0].DataPath;
                _fileParamsList.FingerprintMismatchOffset = _dataPaths[0].MismatchOffset;
            }

            // The folder is checked under StreamingAssets; if it is missing, both values reset to
            // entry 0 so the pair stays consistent.
            if (!Directory.Exists(Path.Combine(Application.streamingAssetsPath, _fileParamsList.BasePath))) // handles en-gb, fall back to global english tracks
            {
                _fileParamsList.BasePath = _dataPaths[0].DataPath;
                _fileParamsList.FingerprintMismatchOffset = _dataPaths[0].MismatchOffset;

            }

        }


        /// <summary>
        /// Relies on Start having set BasePath; if called before Start, it reads whatever values
        /// the inspector set.
        /// </summary>
        public void LoadData()
        {
            _dataProvider.ReadData(_fileParamsList);
        }

        /// <summary>
        /// A read-only pair set in the inspector: a folder under StreamingAssets and the mismatch
        /// offset that goes with it.
        /// </summary>
        [Serializable]
        class WatchWithMeDataPath
        {
            [SerializeField]
            private string _dataPath;

            [SerializeField]
            private int _mismatchOffset;

            public string DataPath
            {
                get { return _dataPath; }
            }

            public int MismatchOffset
            {
                get { return _mismatchOffset; }
            }
        }

    }
}
