/*
 * Binary-serializable records for robot animations, each holding a file name, key, category names,
 * bundle id and raw byte data. The list wrapper starts with an empty list, so items can be added
 * to a new instance directly.
 */
using System.Collections.Generic;
using WelvaFen;
using UnityEngine;

namespace Cars.Animation
{
	[SytavanBinarySerializable]
	public class RobotAnimationData 
	{
		[SytavanBinarySerializable]
		public string FileName {get; set;}
		[SytavanBinarySerializable]
		public string Key {get; set;}
		[SytavanBinarySerializable]
		public List<string> Categories {get; set;}
		[SytavanBinarySerializable]
		public int BundleId {get; set;}

		[SytavanBinarySerializable]
		public byte[] Data {get; set;}
	}

	[SytavanBinarySerializable]	
	public class RobotAnimationDataList 
	{
		[SytavanBinarySerializable]
		public List<RobotAnimationData> DataList = new List<RobotAnimationData>();	
	}
}
