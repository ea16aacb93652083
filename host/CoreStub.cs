using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Host
{
	/// <summary>The host's side of the toy stand-in (stubs/Core): what the car received, its values,
	/// and what it does on its own.</summary>
	public static class CoreStub
	{
		[DllImport("Core")] private static extern void CoreStub_reset();
		[DllImport("Core")] private static extern void CoreStub_set(string key, string value);
		[DllImport("Core")] private static extern IntPtr CoreStub_get(string key);
		[DllImport("Core")] private static extern int CoreStub_recordCount();
		[DllImport("Core")] private static extern IntPtr CoreStub_record(int index);
		[DllImport("Core")] private static extern int CoreStub_push(string name, string value);

		/// <summary>The car as it leaves the box, no link and nothing received.</summary>
		public static void Reset()
		{
			CoreStub_reset();
		}

		public static void Set(string key, string value)
		{
			CoreStub_set(key, value);
		}

		public static string Get(string key)
		{
			return Marshal.PtrToStringUTF8(CoreStub_get(key));
		}

		public static int Count
		{
			get { return CoreStub_recordCount(); }
		}

		/// <summary>Every text the stack received, from the given index on.</summary>
		public static List<string> Received(int from = 0)
		{
			var texts = new List<string>();
			for (var i = from; i < CoreStub_recordCount(); i++)
				texts.Add(Marshal.PtrToStringUTF8(CoreStub_record(i)));
			return texts;
		}

		/// <summary>Makes the car send something on its own; false if it had nothing to send.</summary>
		public static bool Push(string name, string value = "")
		{
			return CoreStub_push(name, value) == 0;
		}
	}
}
