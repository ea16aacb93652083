/*
 * Binary-serializable shape of the animation manifest: a list of entries, each with a key, its
 * category names and an integer bundle id that the players cast to ushort.
 */
using System.Collections.Generic;
using WelvaFen;
using UnityEngine;


namespace Cars.Animation
{
	[SytavanBinarySerializable]
	public class AnimationManifestData
	{
		[SytavanBinarySerializable]
		public string Key { get; set; }

		[SytavanBinarySerializable]
		public string[] Categories { get; set; }

		[SytavanBinarySerializable]
		public int BundleId { get; set; }
	}

	[SytavanBinarySerializable]
	public class AnimationManifest
	{
		[SytavanBinarySerializable]
		public List<AnimationManifestData> Data { get; set; }
	}
}
