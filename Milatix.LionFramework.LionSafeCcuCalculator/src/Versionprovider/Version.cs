/*
 * Holds the program's version details as compile-time string constants and builds from them one
 * formatted version string.
 */
namespace Versionprovider
{
    class Version
    {
        public const string VERSION_MAJOR = "3";
        public const string VERSION_MINOR = "1";
        public const string VERSION_MICRO = "0";
        /// <summary>
        /// Joins the parts with fixed zero padding, so major 3, minor 1 and micro 0 give
        /// V3.01.0000.
        /// </summary>
        public const string VERSION_STRING = "V"+VERSION_MAJOR+".0"+VERSION_MINOR+".000"+VERSION_MICRO;
        public const string VERSION_HASH = "04478aa";
        public const string ISSUE_FLAGS  = "";
        public const string VERSION_TIME = "2026-01-09 12:18:01";
        public const string VERSION_YEAR = "2026";
    }
}
