/*
 * Holds build version data as compile-time string constants, from the separate number parts to a
 * combined display string and build stamp.
 */
namespace Versionprovider {
	internal class Version {
		public const string VERSION_MAJOR  = "3";
		public const string VERSION_MINOR  = "1";
		public const string VERSION_MICRO  = "0";
		 
		public const string VERSION_STRING = "V3.01.0000";
		public const string VERSION_HASH = "04478aa";
		
		public const string ISSUE_FLAGS = "";
		public const string VERSION_TIME = "2026-01-09 12:18:01";
		public const string VERSION_YEAR = "2026";
	}
}
