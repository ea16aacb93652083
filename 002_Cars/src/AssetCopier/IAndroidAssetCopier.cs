namespace AssetCopier
{
	/// <summary>
	/// Copies the files packed in the app to where the app reads them.
	/// </summary>
	public interface IAndroidAssetCopier
	{
		bool FilesCopied { get; }

		System.Collections.IEnumerator WaitForFilesToBeCopied();

		string GetFileNameForAsset(string assetPath);
	}
}
