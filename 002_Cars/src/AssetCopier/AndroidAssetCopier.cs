/*
 * On Android, copies each listed StreamingAssets file and then every file listed in each folder
 * entry out of the APK into persistentDataPath. Files are copied one at a time in sequence. When
 * all are done it sets the copied flag and fires OnFilesFinishedCopying. On other platforms
 * FilesCopied is true at once and Start fires the event. Callers can yield on
 * WaitForFilesToBeCopied or map an asset path to its copy with GetFileNameForAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace AssetCopier
{
	[Serializable]
	public class StreamingAssetsFolderContents
	{
		[SerializeField]
		string _baseFolder;

		public List<string> SubFiles { get { return _subFiles; } }

		[SerializeField]
		List<string> _subFiles;
	}

	public class AndroidAssetCopier : MonoBehaviour, IAndroidAssetCopier
	{
		[SerializeField] 
		string[] m_streamingAssetFilesToCopy;

		[SerializeField]
		StreamingAssetsFolderContents[] _foldersToCopy;

		bool m_filesCopied = false;
		public UnityEvent OnFilesFinishedCopying;

		public bool FilesCopied
		{
			// Non-Android platforms read assets in place, so they always count as copied.
			get { return (Application.platform != RuntimePlatform.Android || m_filesCopied); }
		}

		void Awake()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				StartCoroutine(CopyFromStreamingAssets());
			}
		}

		void Start()
		{
			// On Android the copy coroutine normally fires the event itself after its last file.
			if( Application.platform != RuntimePlatform.Android || m_filesCopied )
			{
				OnFilesFinishedCopying.Invoke();
			}
		}

		public System.Collections.IEnumerator WaitForFilesToBeCopied()
		{
			// Polls once per frame until the flag is set.
			while ( !FilesCopied )
			{
				yield return null;
			}
		}

		IEnumerator CopyFromStreamingAssets()
		{
			foreach (var assetPath in m_streamingAssetFilesToCopy)
			{
				// Waiting on each nested coroutine keeps the copies strictly sequential.
				yield return StartCoroutine(CopyFile(assetPath));
			}

			foreach (var folder in _foldersToCopy)
			{
				var files = folder.SubFiles;

				foreach (var file in files)
				{
					yield return StartCoroutine(CopyFile(file));
				}
			}

			m_filesCopied = true;
			OnFilesFinishedCopying.Invoke();
		}

		IEnumerator CopyFile(string assetPath)
		{
			// Copy file from apk
			var dataPath = Path.Combine("jar:file://" + Application.dataPath + "!/assets", assetPath);
			// Streaming assets sit inside the APK archive, so they are read through WWW with a
			// jar: URL instead of File IO.
			var www = new WWW(dataPath);
			yield return www;
			if (www.error == null)
			{
				var bytes = www.bytes;

				// Save file to appropriate data directory
				var outputFileName = GenerateOutputFileName(assetPath);
				var outputDirectory = Path.GetDirectoryName(outputFileName);

				// Creates any subfolders named in the asset path. For example, data/a.bin becomes
				// persistentDataPath/data/a.bin, and its data folder must exist before the write.
				Directory.CreateDirectory(outputDirectory);

				File.WriteAllBytes(outputFileName, bytes);
			}
			else if (!Application.isEditor)
			{
				throw new Exception("Error in obbWWW: " + www.error);
			}
		}

		static string GenerateOutputFileName(string assetPath)
		{
			var outputFileName = Path.Combine(Application.persistentDataPath, assetPath);
			return outputFileName;
		}

		public string GetFileNameForAsset(string assetPath)
		{
			return GenerateOutputFileName(assetPath);
		}

		void OnDestroy()
		{
			// After destruction FilesCopied reports false on Android.
			m_filesCopied = false;
		}
	}
}
