/*
 * Builds a full path for the configured file name inside one of several storage locations chosen
 * in the inspector.
 */
namespace IO
{

    using UnityEngine;

    public class PathProviderBehaviour : MonoBehaviour
    {

        [SerializeField]
        private string _fileName;

        [SerializeField]
        private DataLocation _dataLocale;

        public string GetPath()
        {
            switch ( _dataLocale )
            {
                case DataLocation.StreamingAssets:
                    return System.IO.Path.Combine( Application.streamingAssetsPath, _fileName );
                case DataLocation.TemporaryCache:
                    return System.IO.Path.Combine( Application.temporaryCachePath, _fileName );
                case DataLocation.DataPath:
                    // DataPath maps to PersistentDataPathUtility's path, not to
                    // Application.dataPath.
                    return System.IO.Path.Combine( Utils.PersistentDataPathUtility.PersistentDataPath, _fileName );
                // Any other location value falls back to the streaming assets folder.
                default:
                    return System.IO.Path.Combine( Application.streamingAssetsPath, _fileName );
            }
        }
    }
}
