/*
 * Chooses a sound bank for the device language and loads it through AudioBankFromPathLoader during
 * Awake, then unloads it in OnDestroy. Awake folds the generic and Traditional Chinese settings
 * into ChineseSimplified. GetLanguageFilePath builds the platform folder under persistent data. It
 * returns the first inspector entry whose language matches, or else a fixed English bank name.
 */
using UnityEngine;
using System.IO;
using Cars.App;

namespace Cars.Audio
{
    public class LoadAudioBankBehaviour : MonoBehaviour
    {
        [SerializeField]
        private LanguageAudioBankName[] _languageAudioBankName;

        private SystemLanguage _languageToUse;

        [SerializeField]
        private string _parentDirectory = "LMQ_AppAudio";

        private AudioBankFromPathLoader _bankLoader = new AudioBankFromPathLoader();

        private void Awake()
        {
            _languageToUse = Application.systemLanguage;
            if(_languageToUse == SystemLanguage.ChineseTraditional || _languageToUse == SystemLanguage.Chinese)
            {
                _languageToUse = SystemLanguage.ChineseSimplified;
            }

            LoadBank();
        }

        private string GetLanguageFilePath()
        {
			string persistentPath = GetPlatformPath(Path.Combine(Application.persistentDataPath, _parentDirectory));

            if(!Directory.Exists(persistentPath))
            {
                // File.Exists is false for an empty path, so LoadBank loads nothing when the
                // folder is absent.
                return string.Empty;
            }

            for(int i=0; i < _languageAudioBankName.Length; i++)
            {
                if(_languageAudioBankName[i].Language == _languageToUse)
                {
                    return Path.Combine(persistentPath, _languageAudioBankName[i].BankName);
                }
            }

            return Path.Combine(persistentPath, "English_Soundbank.bnk");
        }

        private void LoadBank()
        {
            string path = GetLanguageFilePath();

            Debug.Log("FILEPATH: " + path);

            if (File.Exists(path))
            {
            	// All playing sounds are stopped only when a bank file is about to be loaded.
            	AkSoundEngine.StopAll();
                Debug.Log("Loading AudioBank: " + path);
                _bankLoader.LoadAudioBank(path);
            }
        }

        private string GetPlatformPath(string path)
        {
			// Only iPhone builds use the IOS folder; every other platform, including the editor,
			// uses Android.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return Path.Combine (path, "IOS");
			}
			return Path.Combine (path, "Android");
        }

        void OnDestroy()
        {
            _bankLoader.UnLoadAudioBank();
        }

        [System.Serializable]
        private class LanguageAudioBankName
        {
            public SystemLanguage Language;
            public string BankName;
        }
    }
}
