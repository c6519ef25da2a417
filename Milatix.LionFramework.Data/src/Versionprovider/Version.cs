using System;

namespace Versionprovider
{
	/// <summary>
	/// Without an access modifier this class is internal, so callers outside this assembly cannot
	/// read these constants. Being const, each value is copied into any referencing assembly at
	/// compile time and only changes there on rebuild.
	/// </summary>
	class Version
	{
		/// <summary> Major version part. </summary>
		public const string VERSION_MAJOR = "3";

		/// <summary> Minor version part. </summary>
		public const string VERSION_MINOR = "1";

		/// <summary> Micro version part. </summary>
		public const string VERSION_MICRO = "0";

		/// <summary> Version string. </summary>
		public const string VERSION_STRING = "V3.01.0000";

		/// <summary> Current git commit hash. </summary>
		public const string VERSION_HASH = "04478aa";

		/// <summary> Issue flags from UPM.CONF (file versioning). </summary>
		public const string ISSUE_FLAGS = "";

		/// <summary> Version date and time. </summary>
		public const string VERSION_TIME = "2026-01-09 12:18:01";

		/// <summary> Current year. </summary>
		public const string VERSION_YEAR = "2026";
	}
}
