/*
 * Trims the app audio bundle's manifest to the assets for the running platform and device language
 * that are not yet stored locally. Unlike the animation behaviour, the toy-data check runs after
 * the manifest arrives: a corrupt main app or a zero ST version empties the asset list but still
 * reports completion. Otherwise FilterBundle drops assets for other platforms, deletes and drops
 * files for other languages, and drops assets already present with a matching MD5. It then raises
 * FetchComplete.
 */
using System;
using System.Collections;
using System.IO;
using Cars.App;
using Cars.ConvoyCommon.Scripts.IO.Utils;
using Cars.ContentManagement.Fetch.InspectorButtons;
using Cars.Misc;
using Cars.SytavanPlatform;
using Cars.ToyData;
using UnityEngine;

namespace Cars.ContentManagement.Fetch
{
	public class AppAudioBundleFetchBehaviour : AbstractBundleFetchBehaviour
	{
		[SerializeField] private ToyDataVersionProviderBehaviourContainer _toyData;
		[SerializeField] private SupportedLanguageScriptableObject _supportedLanguageData;
		private Sytavan.Platform.Content.Bundle _receivedBundle;

		public override event EventHandler<BundleFilterEventArgs> FetchComplete;
		public override event EventHandler<AssetEventArgs> FilteringExistingAsset;
		public override event EventHandler<System.EventArgs> ManifestFetchFailed;
		
		public override string BundleID
		{
			get { return "LMQ_AppAudio"; }
		}
		
		protected override void OnContentBundleReceived (object sender, BundleEventArgs e)
		{
			_receivedBundle = e.ContentBundle;
			
			UnregisterHandler();
			
			StartCoroutine (FilterBundle ());
		}

		protected override void OnFailedManifestFetch (object sender, BundleFetchErrorEventArgs e)
		{
			ManifestFetchFailed.Raise(this, System.EventArgs.Empty);
		}

		private bool DoesAssetExist (Sytavan.Platform.Content.Asset asset)
		{
			var bundleDir = Path.Combine (Application.persistentDataPath, BundleID);
			var directory = Path.Combine (bundleDir, Path.GetDirectoryName (asset.File));
			var file = Path.Combine (bundleDir, asset.File);

			return Directory.Exists (bundleDir) && Directory.Exists (directory) && File.Exists (file) && IOUtils.CheckFileMD5 (file, asset.MD5);
		}

		private bool AssetIsForPlatform(Sytavan.Platform.Content.Asset asset, string platform)
		{
			// This is a case-sensitive substring test on the whole asset path, so the platform
			// text can match in a folder name or in a file name.
			return asset.File.Contains(platform);
		}

		private IEnumerator FilterBundle ()
		{
			if (_toyData.MainAppCorrupt || Cars.ConvoyCommon.Scripts.Version.VersionUtils.IsSemverZero(_toyData.StVersion))
			{
				// The bundle is still reported, but with no assets, and the manager only collects
				// bundles whose asset list is non-empty.
				_receivedBundle.Manifest.Assets.Clear();
				FetchComplete.Raise(this, new BundleFilterEventArgs(_receivedBundle));
				yield break;
			}
			
			var appLanguage = Application.systemLanguage;
			// Every player other than iPhone, including the editor, is treated as Android.
			var appPlatform = (Application.platform == RuntimePlatform.IPhonePlayer) ? "IOS" : "Android";

			var bundleDir = Path.Combine (Application.persistentDataPath, BundleID);
			var platformDir = Path.Combine (bundleDir, appPlatform);

			// Generic and traditional Chinese both map to simplified Chinese before the support
			// check.
			if (appLanguage == SystemLanguage.Chinese || appLanguage == SystemLanguage.ChineseTraditional)
			{
				appLanguage = SystemLanguage.ChineseSimplified;
			}
			
			// English is the fallback. For example, ChineseTraditional becomes ChineseSimplified,
			// and if that is not in the supported list the string used is "English".
			var appLanguageString = (SystemLanguage.English).ToString();
			if (_supportedLanguageData.IsLanguageSupported(appLanguage))
			{
				appLanguageString = appLanguage.ToString();
			}
		
			for (var i = _receivedBundle.Manifest.Assets.Count - 1; i >= 0; i--)
			{					
				if (!AssetIsForPlatform(_receivedBundle.Manifest.Assets[i], appPlatform))
				{
					_receivedBundle.Manifest.Assets.RemoveAt(i);
					yield return null;
					continue;
				}

				var AssetLanguage = AbstractBundleFetchBehaviour.GetAssetLanguage (_receivedBundle.Manifest.Assets[i]);
				// The asset's tag is compared with the enum name, such as "English" or
				// "ChineseSimplified", so tags must use that exact spelling.
				if (AbstractBundleFetchBehaviour.GetAssetLanguage (_receivedBundle.Manifest.Assets[i]) != appLanguageString)
				{
					DeleteAudioFileIfExists (bundleDir, platformDir, _receivedBundle.Manifest.Assets[i].File);
					_receivedBundle.Manifest.Assets.RemoveAt(i);
					yield return null;
					continue;
				}
				
				if (DoesAssetExist(_receivedBundle.Manifest.Assets[i]))
				{
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_receivedBundle, _receivedBundle.Manifest.Assets[i]));
					_receivedBundle.Manifest.Assets.RemoveAt(i);
				}
				yield return null;
			}
				
			FetchComplete.Raise(this, new BundleFilterEventArgs(_receivedBundle));
		}

		private void DeleteAudioFileIfExists (string bundleDir, string platformDir, string fileName)
		{
			if ( Directory.Exists (bundleDir) && Directory.Exists (platformDir) )
			{
				// The path is built from bundleDir and the manifest's relative path; platformDir
				// only serves as an existence check.
				var filePath = Path.Combine (bundleDir, fileName);
				if ( File.Exists (filePath) )
				{
					File.Delete(filePath);
				}
			}
		}
	}
}
