/*
 * Checks the data layer: the attribute-driven binary serializer, the persistence manager that
 * writes entries only after they change, the aggregator that joins and splits byte blobs, and JSON
 * byte reads. It also runs host jobs for paths, downloads, localization, analytics and asset
 * copying, each passing by returning 0. Tests that set CARS_LANGUAGE or CARS_PLATFORM clear it in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using I2.Loc;
using I2.Loc.SimpleJSON;
using IO.DataPersistence;
using PluginExtensions;
using UnityEngine;
using WelvaFen;
using Xunit;

namespace Cars.Tests
{
	public enum Colour
	{
		Red,
		Blue
	}

	/// <summary>
	/// Only members carrying the attribute are written, so NotSaved comes back null; Favourite and
	/// ByNumber can hold the same object, which tests shared references.
	/// </summary>
	[SytavanBinarySerializable]
	public class Garage
	{
		[SytavanBinarySerializable]
		public Colour Paint { get; set; }

		[SytavanBinarySerializable]
		public List<string> Names { get; set; }

		[SytavanBinarySerializable]
		public int[] Laps;

		[SytavanBinarySerializable]
		public TestData Favourite { get; set; }

		[SytavanBinarySerializable]
		public TestData Spare { get; set; }

		[SytavanBinarySerializable]
		public Dictionary<int, TestData> ByNumber { get; set; }

		public string NotSaved { get; set; }
	}

	public class DataTests
	{
		[Fact]
		public void SerializeJobReadsBackWhatItWrote()
		{
			Assert.Equal(0, DataJobs.Serialize(new string[0]));
		}

		[Fact]
		public void TheSerializerKeepsEnumsListsNullsDictionariesAndSharedObjects()
		{
			var car = new TestData { Num = 95, Name = "\u0100\u0085" };
			var garage = new Garage { Paint = Colour.Blue, Names = new List<string> { "a", "b" }, Laps = new[] { 1, 128 }, Favourite = car,
				ByNumber = new Dictionary<int, TestData> { { 95, car } }, NotSaved = "x" };
			var serializer = new BinarySerializer();
			// A non-ASCII name, a lap above 127, an unset Spare and a dictionary entry pointing at
			// Favourite all have to survive the round trip.
			var back = serializer.Deserialize<Garage>(serializer.Serialize(garage));
			Assert.Equal(Colour.Blue, back.Paint);
			Assert.Equal(new[] { "a", "b" }, back.Names);
			Assert.Equal(new[] { 1, 128 }, back.Laps);
			Assert.Equal("\u0100\u0085", back.Favourite.Name);
			Assert.Null(back.Spare);
			Assert.Null(back.NotSaved);
			// This requires the same instance, not just equal values, so the shared object must
			// come back as one object.
			Assert.Same(back.Favourite, back.ByNumber[95]);
			// Bytes that do not form a valid stream throw instead of giving an object.
			Assert.Throws<SytavanBinarySerializationException>(() => serializer.Deserialize(new byte[] { 0x84, 1 }));
		}

		[Fact]
		public void SavedObjectsAreWrittenWhenTheyChangeAndReadOnTheNextStart()
		{
			var provider = new GameObject("Memory").AddComponent<LMQPersistentDataProvider>();
			var memory = new DataPersistenceManager(provider);
			var data = new TestData { Num = 1, Name = "Mack" };
			memory.AddPersistenceEntry(data);
			// The first write after adding an entry stores nothing; only the change to Num makes
			// the provider hold data.
			memory.WriteIfChanged();
			Assert.Null(provider.Read());
			data.Num = 2;
			memory.WriteIfChanged();
			Assert.NotNull(provider.Read());

			var manager = DataJobs.PersistenceScene();
			manager.ClearEntries();
			var sally = new TestData { Num = 0, Name = "Sally" };
			manager.AddPersistenceEntry(sally);
			sally.Num = 7;
			// Building the scene again stands for the next start; the entry changed to 7 before it
			// is then found with that value.
			manager = DataJobs.PersistenceScene();
			Assert.Equal("Sally", manager.FindMatchingInstance(new TestData { Num = 7, Name = "Sally" }).Name);
		}

		[Fact]
		public void AggregatedDataSplitsIntoWhatWasJoined()
		{
			var aggregator = new PersistentDataAggregator();
			aggregator.AddObjectData(new byte[] { 1, 2 });
			aggregator.AddObjectData(new byte[] { 65 });
			// The second blob is 65, the code of the separator 'A', so the split cannot simply cut
			// at each 'A'; it also yields an empty third part.
			var parts = aggregator.GetObjectData('A', aggregator.GetAggregateData('A'));
			Assert.Equal(new byte[] { 1, 2 }, parts[0]);
			Assert.Equal(new byte[] { 65 }, parts[1]);
			Assert.Empty(parts[2]);
		}

		[Fact]
		public void PathsJobPlacesMovesAndDeletesFiles()
		{
			Assert.Equal(0, DataJobs.Paths(new string[0]));
		}

		[Fact]
		public void DownloadsStreamToAFileAndAnUnknownHostFails()
		{
			Assert.Equal(0, DataJobs.Download(new string[0]));
			// A host that cannot be resolved makes the download job exit with 1.
			Assert.Equal(1, DataJobs.Download(new[] { "http://content.invalid/bundle.zip" }));
		}

		[Theory]
		[InlineData("French", "Conduire")]
		[InlineData("Dutch", "Drive")]
		public void TheSheetSpeaksThePhonesLanguageWhenItHasIt(string language, string drive)
		{
			Environment.SetEnvironmentVariable("CARS_LANGUAGE", language);
			// Fixes the starting language so only the phone language decides the result: French
			// has its own text, while Dutch falls back to English.
			LocalizationManager.CurrentLanguage = "English";
			try
			{
				Assert.Equal(0, DataJobs.Localize(new string[0]));
				Assert.Equal(drive, ScriptLocalization.Get("Menu/Drive"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("CARS_LANGUAGE", null);
			}
		}

		[Fact]
		public void AnalyticsEventsReachTheService()
		{
			Assert.Equal(0, DataJobs.AnalyticsEvents(new string[0]));
		}

		[Theory]
		[InlineData("Android")]
		[InlineData("IPhonePlayer")]
		public void WaitingForCopiedFilesEndsOnEveryPlatform(string platform)
		{
			Environment.SetEnvironmentVariable("CARS_PLATFORM", platform);
			try
			{
				Assert.Equal(0, DataJobs.AssetCopy(new string[0]));
			}
			finally
			{
				Environment.SetEnvironmentVariable("CARS_PLATFORM", null);
			}
		}

		[Fact]
		public void JsonBytesOutOfRangeReadAsZero()
		{
			var node = JSON.Parse("{\"a\":\"255\",\"b\":\"256\",\"c\":\"x\"}");
			Assert.Equal(255, node["a"].GetAsByte());
			// 256 does not fit in a byte and x is not a number, so both read as 0.
			Assert.Equal(0, node["b"].GetAsByte());
			Assert.Equal(0, node["c"].GetAsByte());
			node["c"].SetAsByte(9);
			Assert.Equal(9, node["c"].GetAsByte());
		}
	}
}
