using UnityEngine;
using System.IO;

namespace Cars.App
{
	/// <summary>
	/// Holds the list of languages that are supported. The rest of the setting var that this scriptable object holds onto should not be changed unless the naming convention for the audio bank files changes. The bnk file name is
	/// built by concatenting &lt;language&gt; + &lt;audio bank extension. audio Bank extension could be "_Audio.bnk" or "_SoundBank.bnk". language should be the exact naming that is contained in the enum SystemLanguage.
	/// </summary>
	[CreateAssetMenu (fileName = "SupportedLanguageData", menuName="LMQ/SupportedLanguageData")]
	public class SupportedLanguageScriptableObject : ScriptableObject {

		/// <summary>
		/// The supported languages.
		/// </summary>
		[SerializeField]
		private SystemLanguage[] _supportedLanguages;
		public SystemLanguage[] SupportedLanguages {get { return _supportedLanguages; } }

		/// <summary>
		/// The relative audio bank directory (Ex: "LMQ_AppAudio"). This is appended to UnityEngine.Application.persistentDataPath
		/// </summary>
		[SerializeField]
		private string _audioBankDirectory;

		/// <summary>
		/// The extension to append after the supported language. (Ex: "_Audio.bnk" or "_SoundBank.bnk")
		/// </summary>
		[SerializeField]
		private string _audioBankExtension;

		/// <summary>
		/// Linear scan; a null array throws, and duplicates do nothing harmful.
		/// </summary>
		public bool IsLanguageSupported(SystemLanguage language)
		{
			for (int i = 0; i < _supportedLanguages.Length; i++)
			{
				if(language == _supportedLanguages[i])
				{
					return true;
				}
			}
			return false;
		}

		public string GetAudioBankParentDirectory()
		{
			return Path.Combine(Application.persistentDataPath, _audioBankDirectory);
		}

		/// <summary>
		/// Every platform other than iPhone, including the editor, is treated as Android.
		/// </summary>
		public string GetPlatform()
		{
			return Application.platform != RuntimePlatform.IPhonePlayer ? "Android" : "IOS";
		}

		/// <summary>
		/// Gets the audio bank path that should be loaded. This path is based off any of the supported languages. Any language that is not supported
		/// will be set as the English language file.  
		/// </summary>
		/// <returns>The audio bank path.</returns>
		public string GetAudioBankPath(SystemLanguage language)
		{			
			// Layout is persistentDataPath, then the bank directory, then the platform folder,
			// then the bank file.
			string platformAudiobankPath = Path.Combine(GetAudioBankParentDirectory(), GetPlatform());

			// English is the fallback for any language that is not in the supported list.
			string bankName = "English" + _audioBankExtension;
			if(IsLanguageSupported(language))
			{
                bankName = language.ToString();
                // ChineseSimplified is stored under the file name "Chinese", for example
                // "Chinese_Audio.bnk".
                if (language == SystemLanguage.ChineseSimplified)
                {
                    bankName = "Chinese";
                }
                // The extension is appended last, so a French bank becomes "French_Audio.bnk".
                bankName += _audioBankExtension;
            }			

			return Path.Combine(platformAudiobankPath, bankName);
		}
	}
}
