using System;
using System.Collections.Generic;
using System.Linq;
using Sytavan;

namespace Host
{
	/// <summary>The toy SDK's jobs (001_Sytavan).</summary>
	public static class SdkJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("sistr", "<text>  parse a toy protocol text and build it again", Sistr);
			}
		}

		/// <summary>Parses the text as the bridge does with what a toy sends, and builds it again.</summary>
		public static int Sistr(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: sistr \"c:name(key=value;)\"");
				return 2;
			}
			var parsed = SistrFactory.ParseSistr(args[0]);
			if (parsed == null)
			{
				Console.WriteLine("not a sistr: " + args[0]);
				return 1;
			}
			Console.WriteLine("type: " + parsed.Type);
			Console.WriteLine("name: " + parsed.Name);
			foreach (var pair in parsed.DataDictionary)
				Console.WriteLine("  " + pair.Key + " = " + pair.Value);
			Console.WriteLine("built again: " + SistrFactory.MakeSistr(parsed.Type, parsed.Name, parsed.DataDictionary));
			return 0;
		}
	}
}
