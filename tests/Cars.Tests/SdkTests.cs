using System.Collections.Generic;
using Sytavan;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cars.Tests
{
	public class SdkTests
	{
		[Fact]
		public void SistrJobParsesATextAndBuildsItAgain()
		{
			Assert.Equal(0, Host.SdkJobs.Sistr(new[] { "c:driveheadingspeed(angle=90;speed=0.5;)" }));
			var parsed = SistrFactory.ParseSistr(SistrFactory.MakeCommandSistr("driveheadingspeed",
				new Dictionary<string, string> { { "angle", "90" }, { "speed", "0.5" } }));
			Assert.Equal('c', parsed.Type);
			Assert.Equal("driveheadingspeed", parsed.Name);
			Assert.Equal("0.5", parsed.DataDictionary["speed"]);
		}

		[Fact]
		public void ParseKeepsEqualSignsInValuesAndSkipsEmptyArguments()
		{
			var parsed = SistrFactory.ParseSistr("r:setname(name=QUI=;;x=1;)");
			Assert.Equal("QUI=", parsed.DataDictionary["name"]);
			Assert.Equal(2, parsed.DataDictionary.Count);
			Assert.Empty(SistrFactory.ParseSistr(SistrFactory.MakeSistr('b', "getbuildid")).DataDictionary);
		}

		[Theory]
		[InlineData(null)]
		[InlineData("c")]
		[InlineData("cx(a=1;)")]
		[InlineData("c:x(a=(1);)")]
		[InlineData("c:x(a=1;")]
		[InlineData("a:x(")]
		[InlineData("c:x(a;)")]
		public void MalformedTextGivesNull(string text)
		{
			Assert.Null(SistrFactory.ParseSistr(text));
		}

		[Fact]
		public void ManualSistrCarriesTheBytesAsHex()
		{
			var parsed = SistrFactory.ParseSistr(SistrFactory.MakeManualSistr(2, 7, new byte[] { 1, 255 }));
			Assert.Equal("raw", parsed.Name);
			Assert.Equal("01-FF", parsed.DataDictionary["data"]);
		}

		[Theory]
		[InlineData("LM-1234", ToyType.LMQ)]
		[InlineData("bb-8A2C", ToyType.BB8)]
		[InlineData("Q5-77", ToyType.R2Q5)]
		[InlineData("LM-", ToyType.None)]
		[InlineData("XX-1234", ToyType.None)]
		public void ToyTypeComesFromTheNamePrefix(string name, ToyType type)
		{
			Assert.Equal(type, Toy.TypeFromName(name));
		}
	}
}
