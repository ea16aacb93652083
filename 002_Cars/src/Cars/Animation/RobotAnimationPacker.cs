/*
 * Collects animation binaries in an in-memory list and lets callers edit each entry's key,
 * categories and bundle id. It writes that list out as a serialized pack, a manifest without the
 * data, one concatenated data file with an offset map, or back to separate files. Every method
 * reads or changes the shared _animationList, and LoadAnimationPack replaces it with a
 * deserialized one, so entries added before a load are discarded. GenerateLocalizedAnimations
 * works apart from the list: it reads .bin files from disk and writes one patched copy per
 * language folder.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Cars.IO.Utils;

namespace Cars.Animation
{
    public class RobotAnimationPacker
    {
        /// <summary>
        /// Shared store for all entries. The indices the accessors below take are positions in its
        /// DataList, and they shift after RemoveAnimation or an unpack with cleanup.
        /// </summary>
        private RobotAnimationDataList _animationList = new RobotAnimationDataList ();
        private WelvaFen.BinarySerializer _serializer = new WelvaFen.BinarySerializer ();

        /// <summary>
        /// Both output names are fixed, so SaveAnimationPack writes them next to the pack file and
        /// overwrites earlier copies in that directory.
        /// </summary>
        const string _dataMapFileName = "AnimationDataMap.txt";
        const string _animDataFileName = "AnimationData.bin";

        public RobotAnimationPacker ()
        {
        }

        public int AnimationCount {
            get { 
                return _animationList.DataList.Count;
            }
        }

        /// <summary>
        /// Reads the whole file into a new entry whose Key and FileName are both the bare file name
        /// with its extension, with bundle 0 and no categories. Returns false without changes if
        /// the file is missing or an entry with the same file name exists, even one taken from
        /// another directory.
        /// </summary>
        public bool AddAnimationFile (string path)
        {
            string filename = Path.GetFileName (path);

            if (File.Exists (path) && !InAnimationPack (filename)) {
                RobotAnimationData robotAnimation = new RobotAnimationData ();
                robotAnimation.Key = filename;
                robotAnimation.FileName = filename;
                robotAnimation.Data = File.ReadAllBytes (path);
                robotAnimation.BundleId = 0;
                robotAnimation.Categories = new List<string> ();
                _animationList.DataList.Add (robotAnimation);
                return true;
            }

            return false;
        }

        public void Clear ()
        {
            if (_animationList.DataList != null) {
                _animationList.DataList.Clear ();
            }
        }

        /// <summary>
        /// Only the top level of path is scanned, and the suffix test is ordinal and so
        /// case-sensitive: a.bin is added but a.BIN is not. Names already packed are skipped
        /// silently, because the result of AddAnimationFile is ignored.
        /// </summary>
        public void AddAnimationsFromDirectory (string path)
        {
            string[] files = Directory.GetFiles (path);

            for (int i = 0; i < files.Length; i++) {
                if (files[i].EndsWith (".bin", StringComparison.Ordinal)) {
                    AddAnimationFile (files[i]);
                }
            }
        }

        /// <summary>
        /// Compares by file name only, so two different paths ending in the same name count as one
        /// entry.
        /// </summary>
        bool InAnimationPack (string filename)
        {
            for (int i = 0; i < _animationList.DataList.Count; i++) {
                if (_animationList.DataList [i].FileName == filename) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An out-of-range index gives false rather than throwing.
        /// </summary>
        bool ContainsCategory (int animationIndex, string category)
        {
            if (IsIndexInAnimationBounds (animationIndex)) {
                for (int j = 0; j < _animationList.DataList[animationIndex].Categories.Count; j++) {
                    if (_animationList.DataList [animationIndex].Categories [j] == category) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Concatenates every entry's bytes in list order into one array and writes it. The offsets
        /// that SaveAnimationDataMap records assume exactly this order.
        /// </summary>
        public void SaveRawAnimationData (string path)
        {          
            int totalCharacters = 0;
            int curCharacters = 0;

            int i;
            for (i = 0; i < _animationList.DataList.Count; i++) {
                totalCharacters += _animationList.DataList [i].Data.Length;          
            }

            byte[] totalAnimData = new byte[totalCharacters];

            for (i = 0; i < _animationList.DataList.Count; i++) {
                _animationList.DataList [i].Data.CopyTo (totalAnimData, curCharacters);
                curCharacters += _animationList.DataList [i].Data.Length;
            }

            File.WriteAllBytes (path, totalAnimData);
        }

        public void SaveAnimationDataMap (string path)
        {
            int curCharacters = 0;
            string output = string.Empty;

            for (int i = 0; i < _animationList.DataList.Count; i++) {
                int size = _animationList.DataList [i].Data.Length;

                output += string.Format ("{0},{1},{2}\n"
                    , _animationList.DataList [i].BundleId
                    , curCharacters
                    , size);

                curCharacters += size;
            }

            File.WriteAllText (path, output);
        }

        /// <summary>
        /// The data and map files go into the pack's directory under the fixed names. The pack
        /// itself is the serialized list, entry bytes included.
        /// </summary>
        public void SaveAnimationPack (string path)
        {
            string directory = Path.GetDirectoryName (path);

            string dataMapFile = Path.Combine (directory, _dataMapFileName);
            string animationDataFile = Path.Combine (directory, _animDataFileName);

            SaveRawAnimationData (animationDataFile);
            SaveAnimationDataMap (dataMapFile);

            byte[] serialized = this._serializer.Serialize (this._animationList);
            File.WriteAllBytes (path, serialized);
        }

        /// <summary>
        /// A missing or empty file leaves the current list untouched. Otherwise the old entries are
        /// cleared and the list is replaced by whatever the serializer returns.
        /// </summary>
        public void LoadAnimationPack (string path)
        {
            if (File.Exists (path)) {
                byte[] buffer = File.ReadAllBytes (path);

                if (buffer != null && buffer.Length > 0) {
                    this._animationList.DataList.Clear ();
                    this._animationList = this._serializer.Deserialize<RobotAnimationDataList> (buffer);
                }
            }
        }

        public void SetKey (int animationIndex, string key)
        {
            if (IsIndexInAnimationBounds (animationIndex)) {
                _animationList.DataList [animationIndex].Key = key;
            }
        }

        public string GetKey (int animationIndex)
        {
            if (IsIndexInAnimationBounds (animationIndex)) {
                return _animationList.DataList [animationIndex].Key;
            }

            return string.Empty;
        }

        bool IsIndexInAnimationBounds (int index)
        {
            return (index >= 0) && (index < _animationList.DataList.Count);
        }

        bool IndexInCategoryListBounds (int animIndex, int catIndex)
        {
            // The animation index is checked first, so the Categories lookup runs only for a valid
            // entry.
            return IsIndexInAnimationBounds (animIndex) && (catIndex >= 0) && (catIndex < _animationList.DataList [animIndex].Categories.Count) ? true : false;
        }

        /// <summary>
        /// Rejects duplicates: returns false when the category is already in the entry or the index
        /// is out of range.
        /// </summary>
        public bool AddCategory (int animationIndex, string category)
        {
            if (IsIndexInAnimationBounds(animationIndex)) {
                var index = _animationList.DataList [animationIndex].Categories.IndexOf (category);

                if (index < 0) {
                    _animationList.DataList [animationIndex].Categories.Add (category);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the category at categoryIndex only if the new value is not already anywhere in
        /// the list, so writing the same value back into its own slot returns false.
        /// </summary>
        public bool SetCategory (int animationIndex, int categoryIndex, string category)
        {
            if ((animationIndex >= 0) && (animationIndex < _animationList.DataList.Count)) {
                if ((categoryIndex >= 0) && (categoryIndex < _animationList.DataList[animationIndex].Categories.Count)) {
                    var index = _animationList.DataList [animationIndex].Categories.IndexOf (category);
                
                    if (index < 0) {
                        _animationList.DataList [animationIndex].Categories [categoryIndex] = category;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a copy, so changing the array does not change the entry. An invalid index gives
        /// null here, while the string getters give an empty string.
        /// </summary>
        public string[] GetCategories (int animationIndex)
        {
            if (IsIndexInAnimationBounds (animationIndex)) {
                return _animationList.DataList [animationIndex].Categories.ToArray ();
            }

            return null;
        }

        public string GetCategory (int animationIndex, int categoryIndex)
        {
            if (IndexInCategoryListBounds(animationIndex, categoryIndex)) {
                return _animationList.DataList [animationIndex].Categories [categoryIndex];
            }

            return string.Empty;
        }

        public int CategoryCount (int animationIndex)
        {
            if (IsIndexInAnimationBounds (animationIndex)) {
                return _animationList.DataList [animationIndex].Categories.Count;
            }

            return 0;
        }

        public void RemoveCategory (int animationIndex, int categoryIndex)
        {
            if (IndexInCategoryListBounds(animationIndex, categoryIndex)) {
                _animationList.DataList [animationIndex].Categories.RemoveAt (categoryIndex);
            }
        }

        public void SetBundleId (int animationIndex, int bundleId)
        {
            if (IsIndexInAnimationBounds(animationIndex)) {
                _animationList.DataList [animationIndex].BundleId = bundleId;
            }
        }

        /// <summary>
        /// The stored int is cast to 16 bits, so only values from 0 to 65535 come back unchanged.
        /// An invalid index gives 0, which is also the default bundle id.
        /// </summary>
        public UInt16 GetBundleId (UInt16 animationIndex)
        {
            if (IsIndexInAnimationBounds(animationIndex)) {
                return (UInt16)_animationList.DataList [animationIndex].BundleId;
            }

            return 0;
        }

        public string GetAnimationFilename (int animationIndex)
        {
            if (IsIndexInAnimationBounds(animationIndex)) {
                return _animationList.DataList [animationIndex].FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Every later entry moves down one index.
        /// </summary>
        public void RemoveAnimation (int animationIndex)
        {
            if (animationIndex >= 0 && animationIndex < _animationList.DataList.Count) {
                _animationList.DataList.RemoveAt (animationIndex);
            }
        }

        /// <summary>
        /// Writes each entry into dir under its FileName. It walks the list from the end so that
        /// RemoveAt during cleanup does not shift entries not yet visited, and with cleanup the
        /// list ends empty. With overrideFiles false an existing file is kept, yet verification
        /// still compares that file's hash against the entry's data.
        /// </summary>
        public bool UnPack (string dir, bool overrideFiles = true, bool verifyUnpack = true, bool cleanup = false)
        {
            IOUtils.CreateDirectoryIfNonExistent (dir);

            bool verification = true;
            string byteMD5 = string.Empty;

            for (int i = _animationList.DataList.Count - 1; i >= 0; i--) {

                var toWrite = Path.Combine (dir, _animationList.DataList [i].FileName);

                if (verifyUnpack) {
                    byteMD5 = IOUtils.GenerateMD5HashString (_animationList.DataList [i].Data);
                }

                if (!overrideFiles) {
                    if (!File.Exists (toWrite)) {
                        File.WriteAllBytes (toWrite, _animationList.DataList [i].Data);
                    }
                } else {
                    File.WriteAllBytes (toWrite, _animationList.DataList [i].Data);
                }

                // Every file's check counts: one mismatch fails the whole unpack.
                if (verifyUnpack) {
                    verification &= IOUtils.CheckFileMD5 (toWrite, byteMD5);
                }

                if (cleanup) {
                    _animationList.DataList [i].Data = null;
                    _animationList.DataList.RemoveAt (i);
                }
            }

            return verification;
        }

        /// <summary>
        /// Writes one copy of each source animation per language folder, patched with that
        /// language's sound id. Lookup tables and language folders are matched by their index in
        /// languageDirs. Each language gets its own folder under animationOutputDir.
        /// </summary>
        public void GenerateLocalizedAnimations (string animationSourceDir, string languagesDir, string animationOutputDir)
        {
            // Keys are the source file names without extension. The *.bin search covers only the
            // top level of animationSourceDir.
            Dictionary<string, string> animFilenamePathDictionary = CreateFilenameAndPathDictionary (animationSourceDir);
            string[] languageDirs = Directory.GetDirectories (languagesDir);
            // Lookup tables are built in the same order as languageDirs, so index i in both refers
            // to one language. Each language folder must contain lookup.txt, or opening it throws.
            List<Dictionary<string, UInt16>> languageLookupDictionaries = new List<Dictionary<string, UInt16>> ();
            for (int i = 0; i < languageDirs.Length; i++) {
                languageLookupDictionaries.Add (CreateLookupDictionary (Path.Combine (languageDirs [i], "lookup.txt")));
            }

            foreach (KeyValuePair<string, string> animation in animFilenamePathDictionary) {
                byte[] animationByteArray = File.ReadAllBytes (animation.Value);
                for (int i = 0; i < languageLookupDictionaries.Count; i++) {
                    string languageDirName = new DirectoryInfo (languageDirs [i]).Name;
                    Debug.Log ("LANGUAGE: " + languageDirName);
                    string languageOutputPath = Path.Combine (animationOutputDir, languageDirName);
                    IOUtils.CreateDirectoryIfNonExistent (languageOutputPath);
                    languageOutputPath = Path.Combine (languageOutputPath, animation.Key + ".bin");
                    // The source bytes are cloned for each language because WriteNewAnimationFile
                    // patches its array in place.
                    byte[] newAnimationFile = WriteNewAnimationFile ((byte[])animationByteArray.Clone (), languageLookupDictionaries [i], animation.Key);
                    File.WriteAllBytes (languageOutputPath, newAnimationFile);
                }
            }
        }

        /// <summary>
        /// Walks the data as records that each start with a type byte, skipping ahead by that
        /// record's length including the type byte. Only a 0x07 record is changed: the two bytes
        /// after its type byte receive the file's lookup value, high byte first. The array passed
        /// in is modified and then returned.
        /// </summary>
        private byte[] WriteNewAnimationFile (byte[] byteArray, Dictionary<string, UInt16> lookupDictionary, string fileName)
        {
            int byteCountIndex = 0;
            fileName = Path.GetFileNameWithoutExtension (fileName);

            while (byteCountIndex < byteArray.Length - 1) {            
                switch (byteArray [byteCountIndex]) {
                case 0xFF:               
                    byteCountIndex += 3;
                    break;
                case 0x01:              
                    byteCountIndex += 4;
                    break;
                case 0x03:
                    byteCountIndex += 5;
                    break;
                case 0x04:
                    byteCountIndex += 4;
                    break;
                case 0x05:                    
                    byteCountIndex += 2;
                    break;
                case 0x06:                   
                    byteCountIndex += 2;
                    break;
                case 0x07:                                                           
                    if (lookupDictionary.ContainsKey (fileName)) {
                        // Example: the value 300 is 0x012C. GetBytes gives 2C 01 on a
                        // little-endian machine, and the reverse turns it into 01 2C, which is
                        // written right after the 0x07.
                        byte[] bytes = BitConverter.GetBytes (lookupDictionary [fileName]);

                        if (BitConverter.IsLittleEndian) {
                            Array.Reverse (bytes);
                        }

                        // index starts at the type byte and is pre-incremented, so the writes land
                        // at the next two positions.
                        for (int j = 0, index = byteCountIndex; j < bytes.Length; j++) {
                            byteArray [++index] = bytes [j];
                        }           
                        Debug.Log ("SETTING FILENAME: " + fileName + " " + lookupDictionary [fileName]);
                    } else {
                        Debug.Log (string.Format ("Animation {0} wasn't found in the lookup table", fileName.Replace (".wav", ".bin")));
                    }                                                                                

                    byteCountIndex += 4;
                    break;
                case 0x08:
                    byteCountIndex += 6;
                    break;
                case 0x0A:
                    byteCountIndex += 19;
                    break;
                case 0x0C:
                    byteCountIndex += 12;
                    break;
                case 0xFE:
                    Debug.Log ("end of file");
                    byteCountIndex += 1;             
                    break;
                // An unknown type byte advances by one and scanning goes on, so a wrong record
                // length in an earlier case shifts how every later record is read.
                default:
                    byteCountIndex += 1;
                    Debug.Log ("Hitting Default - parsing byte count was off somewhere");
                    break;
                }
            }

            return byteArray;
        }

        /// <summary>
        /// Returns the position of the first 0xFF byte, or -1 if there is none.
        /// </summary>
        private int GetIndexOfFirstFrame (byte[] array)
        {
            int indexCount = 0;
            while (indexCount < array.Length) {
                if (array [indexCount] == 0xFF) {
                    return indexCount;                
                }
                indexCount++;
            }
            return -1;
        }

        /// <summary>
        /// Each line must read name,value. The name loses its extension and the value must parse as
        /// a UInt16. A repeated name makes Dictionary.Add throw, and so does a line without a
        /// comma, through tokens[1].
        /// </summary>
        private Dictionary<string, UInt16> CreateLookupDictionary (string lookupFilePath)
        {
            Dictionary<string, UInt16> lookupDictionary = new Dictionary<string, ushort> ();
            string line = string.Empty;
            StreamReader reader = new StreamReader (lookupFilePath);

            while ((line = reader.ReadLine ()) != null) {
                string[] tokens = line.Split (new char[]{ ',' });              
                lookupDictionary.Add (Path.GetFileNameWithoutExtension (tokens [0]), Convert.ToUInt16 (tokens [1]));
            }
            reader.Close ();

            return lookupDictionary;
        }

        private Dictionary<string, string> CreateFilenameAndPathDictionary (string sourcePath)
        {
            string[] animationPaths = Directory.GetFiles (sourcePath, "*.bin");
            Dictionary<string, string> animationFileNameToPath = new Dictionary<string, string> ();
            for (int i = 0; i < animationPaths.Length; i++) {
                string filename = Path.GetFileNameWithoutExtension (animationPaths [i]);
                animationFileNameToPath.Add (filename, animationPaths [i]);               
            }
            return animationFileNameToPath;
        }

        /// <summary>
        /// Copies only the key, categories and bundle id of each entry, in list order, so the
        /// manifest carries no animation bytes.
        /// </summary>
        public void GenerateManifest (string path)
        {
            AnimationManifest manifest = new AnimationManifest ();
            manifest.Data = new List<AnimationManifestData> ();

            for (int i = 0; i < _animationList.DataList.Count; i++) {
                var data = _animationList.DataList [i];

                var manifestData = new AnimationManifestData ();
                manifestData.Key = data.Key;
                manifestData.Categories = data.Categories.ToArray ();
                manifestData.BundleId = data.BundleId;

                manifest.Data.Add (manifestData);
            }

            byte[] manifestBytes = this._serializer.Serialize (manifest);
            File.WriteAllBytes (path, manifestBytes);
        }
    }
}
