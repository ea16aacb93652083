/*
 * Extends AkEvent so that its event ID is replaced by a language-specific one before the base
 * Start runs. The first instance to start builds a static AkEventLocalizationUtil from a fixed
 * data file under persistent data, and later instances reuse it. The language is the device
 * language, with Chinese variants folded into ChineseSimplified. Any language outside the static
 * list falls back to English.
 */
using UnityEngine;
using ValneRen;
using System.IO;
using Cars.App;

namespace Cars.Audio
{
    [RequireComponent(typeof(AkGameObj))]
    public class LocalizedAkAmbient : AkEvent
    {
        [SerializeField]
        private SupportedLanguageScriptableObject _supportedLanguage;

        private static SystemLanguage[] SupportedLanguages = new SystemLanguage[]
        {
            SystemLanguage.English, SystemLanguage.French, SystemLanguage.ChineseSimplified, SystemLanguage.German, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Spanish, SystemLanguage.Italian
        };

        private static bool IsLanguageSupported(SystemLanguage language)
        {
            for (int i = 0; i < SupportedLanguages.Length; i++)
            {
                if (language == SupportedLanguages[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Because this is static, it is shared by all instances. A failed load still leaves it
        /// non-null, so the file is not read again.
        /// </summary>
        private static AkEventLocalizationUtil _localizationUtil;

        private new void Start()
        {
            if (_localizationUtil == null)
            {
                _localizationUtil = new AkEventLocalizationUtil();
                string path = Path.Combine(Application.persistentDataPath, "LMQ_App");
				path = Path.Combine(path, "AkEventLocalizationData.txt");
                SystemLanguage language = Application.systemLanguage;
                if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseTraditional)
                {
                    language = SystemLanguage.ChineseSimplified;
                }
                if (!IsLanguageSupported(language))
                {
                    language = SystemLanguage.English;
                }

                _localizationUtil.LoadLocalizedEventData(language, path);
            }

			// Every AkGameObj on this object is enabled before base.Start can post the event.
			foreach(var ambient in gameObject.GetComponents<AkGameObj>())
			{
				ambient.enabled = true;
			}

            // Localization runs before base.Start, which may post the event, and it is skipped
            // when the lookup returns 0.
            uint localizedEventId = _localizationUtil.GetLocalizedEventID((uint)eventID);
            if (localizedEventId != 0)
            {
                eventID = (int)localizedEventId;
            }            

            base.Start();
        }

        /// <summary>
        /// Forwards straight to the base handler, so this override adds no behaviour.
        /// </summary>
        public override void HandleEvent(GameObject in_gameObject)
        {
            base.HandleEvent(in_gameObject);
        }
    }
}
