/*
 * Moves or deletes files relative to a folder selected by the DataPath enum. Move keeps the source
 * file name and puts the file in that folder.
 */
namespace IO
{
    using System.IO;
    using UnityEngine;
    public enum DataPath{
        StreamingAssetsPath,
        TemporaryCachePath,
        PersistentDataPath
    }

    public class PersistentDataFileManager : MonoBehaviour, IFileManager
    {
        [SerializeField]
        private DataPath _dataPath;

        public string CurrentDataPath
        {
            get { return this.GetDataPath(); }
        }

        public void Delete( string path )
        {
            File.Delete( path );
        }

        public void Move( string path )
        {
            var destinationPath = this.GetDestinationPath( path );
            // With an existing destination nothing happens and no error is raised: moving a/x.dat
            // when the folder already holds x.dat leaves both files as they were.
            if ( !File.Exists( destinationPath ) )
            {
                File.Move( path, destinationPath );
            }
        }

        private string GetDestinationPath( string sourcePath )
        {
            var destinationPath = GetDataPath();
            var fileName = Path.GetFileName( sourcePath );
            return Path.Combine( destinationPath, fileName );
        }

        private string GetDataPath()
        {
            switch ( this._dataPath )
            {
                case DataPath.StreamingAssetsPath:
                    return Application.streamingAssetsPath;
                case DataPath.TemporaryCachePath:
                    return Application.temporaryCachePath;
                case DataPath.PersistentDataPath:
                // In the editor, files go to a temp subfolder of the utility's path; builds use
                // the path itself.
                return Application.isEditor ? Utils.PersistentDataPathUtility.PersistentDataPath + "/temp" : Utils.PersistentDataPathUtility.PersistentDataPath;
                default:
                    return Application.streamingAssetsPath;
            }
        }
    }
}
