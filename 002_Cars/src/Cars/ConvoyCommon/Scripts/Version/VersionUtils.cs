using Sytavan.Platform;

namespace Cars.ConvoyCommon.Scripts.Version
{
	/// <summary>
	/// Checks on firmware versions. A version of 0.0.0 means "not known yet".
	/// </summary>
	public class VersionUtils
	{
		public static Semver ZeroSemver()
		{
			return new Semver("0.0.0");
		}

		public static bool IsSemverZero(Semver version)
		{
			return version == null || SemverEquals(version, ZeroSemver());
		}

		public static bool SemverEquals(Semver a, Semver b)
		{
			return a.Major == b.Major && a.Minor == b.Minor && a.Patch == b.Patch;
		}
	}
}

namespace Cars.Utils
{
	/// <summary>
	/// The same checks, for code that imports Cars.Utils.
	/// </summary>
	public class VersionUtils : Cars.ConvoyCommon.Scripts.Version.VersionUtils
	{
	}

	/// <summary>
	/// The zero check as a method of the version, for code that reads it that way.
	/// </summary>
	public static class SemverExtensions
	{
		public static bool IsSemverZero(this Semver version)
		{
			return VersionUtils.IsSemverZero(version);
		}
	}
}
