/*
 * Builds and parses the toy's text command format, type:name(key=value;key=value;). The builders
 * turn a dictionary into that string, with MakeCommandSistr fixing the type to 'c'. ParseSistr
 * reverses the process into a ParsedSistr, logging and returning null on malformed input.
 */
using Sytavan.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Sytavan
{
	public static class SistrFactory
	{
		public sealed class ParsedSistr
		{
			public ParsedSistr(char type, string name, IDictionary<string, string> dataDictionary)
			{
				Type = type;
				Name = name;
				DataDictionary = dataDictionary;
			}

			public char Type { get; private set; }

			public string Name { get; private set; }

			public IDictionary<string, string> DataDictionary { get; private set; }
		}

		public static string MakeManualSistr(byte deviceId, byte commandId, byte[] data)
		{
			// BitConverter.ToString writes the bytes as hyphen-separated hex pairs, so {0x01,
			// 0xAB} goes out as data=01-AB.
			var dict = new Dictionary<string, string>()
		{
			{"did", deviceId.ToString() },
			{"cid", commandId.ToString() },

			{"data", BitConverter.ToString(data) }
		};
			return MakeSistr('c', "raw", dict);
		}

		public static string MakeCommandSistr(string name, IDictionary<string, string> args = null)
		{
			return MakeSistr('c', name, args);
		}

		/// <summary>
		/// Every pair is written with a trailing semicolon, and a null dictionary gives empty
		/// parentheses, as in c:wake().
		/// </summary>
		public static string MakeSistr(char type, string name, IDictionary<string, string> dataDictionary = null)
		{
			string dataStr = String.Empty;
			if (dataDictionary != null)
			{
				StringBuilder builder = new StringBuilder();
				foreach (var kvp in dataDictionary)
				{
					builder.AppendFormat("{0}={1};", kvp.Key, kvp.Value);
				}
				dataStr = builder.ToString();
			}

			return MakeSistr(type, name, dataStr);
		}

		private static string MakeSistr(char type, string name, string args)
		{
			return String.Format("{0}:{1}({2})", type, name, args);
		}

		internal static SistrFactory.ParsedSistr ParseSistr(string sistr)
		{
			if (sistr == null)
			{
				DLog.Error("Could not parse sistr, string is null");
				return null;
			}
			// Together with the next check, this returns null for an empty string, a one-character
			// string, or one whose second character is not ':'.
			if (sistr.Length > 1 && sistr[1] != ':')
			{
				DLog.Error("Could not build Sistr, second character should be ':'");
				return null;
			}
			if (sistr.Length <= 1)
			{
				DLog.Error("Could not build Sistr. Sistr string should have more than one character");
				return null;
			}

			char type = sistr[0];

			string withoutType = sistr.Substring(2);
			string name = withoutType.Split(new char[] { '(' })[0];
			// Splitting the whole string on '(' must give exactly two parts, so a '(' anywhere in
			// the name or values rejects the string.
			string[] splitString = sistr.Split(new char[] { '(' });
			if (splitString.Length != 2)
			{
				DLog.Error("Could not build Sistr, split by open parenthesis should have length 2");
				return null;
			}
			string args = splitString[1];

			if (args.Length == 0 || args[args.Length - 1] != ')')
			{
				DLog.Error("Could not build Sistr, args string is missing closing parenthesis");
				return null;
			}
			args = args.Substring(0, args.Length - 1);

			// For example, x:getbattvolt(volt=3.9;) leaves volt=3.9; here, which splits into
			// volt=3.9 and an empty part that is skipped.
			string[] argsStrings = args.Split(new char[] { ';' });
			IDictionary<string, string> argsDict = new Dictionary<string, string>();
			for (int i = 0; i < argsStrings.Length; i++)
			{
				string argStr = argsStrings[i];

				// If this is an empty arg (if sistrf had multiple ';')
				// skip it (if we're to be flexible)
				if (String.IsNullOrEmpty(argStr))
					continue;

				string[] argKeyVal = argStr.Split(new char[] { '=' });
				if (argKeyVal.Length < 2)
				{
					DLog.Error("Could not build Sistr, arg is not of the right format: " + argStr);
					return null;
				}

				// Only the first '=' separates key from value, so a=b=c stores b=c under a. A
				// repeated key keeps its last value.
				argsDict[argKeyVal[0]] = argStr.Remove(0, argKeyVal[0].Length + 1);
			}

			// Dbg
			StringBuilder build = new StringBuilder();
			build.Append("[");
			foreach (var kvp in argsDict)
			{
				build.AppendFormat("[{0}:{1}], ", kvp.Key, kvp.Value);
			}
			build.Append("]");

			return new ParsedSistr(type, name, argsDict);
		}
	}
}
