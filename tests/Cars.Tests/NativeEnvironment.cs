using System.Runtime.InteropServices;

namespace Cars.Tests
{
	/// <summary>The process's own environment, which the native stand-ins read and .NET's copy does not reach.</summary>
	internal static class NativeEnvironment
	{
		[DllImport("libc.so.6")] private static extern int setenv(string name, string value, int overwrite);

		[DllImport("libc.so.6")] private static extern int unsetenv(string name);

		/// <summary>Sets a variable, or removes it when the value is null.</summary>
		public static void Set(string name, string value)
		{
			if (value == null)
				unsetenv(name);
			else
				setenv(name, value, 1);
		}
	}
}
