/*
 * On Awake, builds an audio directory path from Unity's persistent data path, a platform folder
 * and a language folder, and stores it through PlayerPrefsAdapter under the key of the serialized
 * selector. Running in Awake stores it before any Start method in the loaded scene runs.
 */
using System.IO;
using ValneRen;
using UnityEngine;

public class SetAppAudioDirectory : MonoBehaviour
{
    [SerializeField]
    private SytavanPrefEnumSelector _audioPathKey;

    public void Awake()
    {
        string basePath = Application.persistentDataPath;
        // Android gets an Android folder; iPhone and every other platform, including the editor,
        // share the IOS folder.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                basePath = Path.Combine(basePath, "Android");
                break;
            case RuntimePlatform.IPhonePlayer:
                basePath = Path.Combine(basePath, "IOS");
                break;
            default:
                basePath = Path.Combine(basePath, "IOS");
                break;
        }

        // Folder names are the enum names, so French on Android gives
        // persistentDataPath/Android/French, with whatever separator Path.Combine uses on that
        // platform.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.English.ToString()));
                break;
            case SystemLanguage.French:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.French.ToString()));
                break;
            case SystemLanguage.German:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.German.ToString()));
                break;
            case SystemLanguage.Italian:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.Italian.ToString()));
                break;
            case SystemLanguage.Spanish:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.Spanish.ToString()));
                break;
            // All three Chinese variants share one Chinese folder.
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.Chinese.ToString()));
                break;
            case SystemLanguage.Japanese:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.Japanese.ToString()));
                break;
            case SystemLanguage.Korean:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.Korean.ToString()));
                break;
            // Any language not listed falls back to the English folder, so Dutch on iPhone gives
            // .../IOS/English.
            default:
                PlayerPrefsAdapter.SetString(_audioPathKey.Key, Path.Combine(basePath, SystemLanguage.English.ToString()));
                break;
        }
    }
}
