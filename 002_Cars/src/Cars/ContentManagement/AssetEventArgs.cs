/*
 * Event arguments that carry a newly built AssetData, made either from a bundle manifest entry or
 * from a path, MD5 and metadata.
 */
using System;
using System.Collections.Generic;
using Sytavan.Platform.Content;

namespace Cars.ContentManagement
{
    public class AssetEventArgs : EventArgs
    {
        public AssetEventArgs(Bundle bundle, Asset asset)
        {
            Data = new AssetData(bundle, asset);
        }

        public AssetEventArgs(string filePath, string md5, Dictionary<string, string> metadata)
        {
            Data = new AssetData(filePath, md5, metadata);
        }

        public AssetData Data { get; private set; }
    }
}
