/*
 * Holds compile-time version constants and builds a display string from them by concatenation.
 */
using System;

namespace Versionprovider
{
    class Version
    {
        // Version
        public const string VERSION_MAJOR   = "3";
        public const string VERSION_MINOR   = "1";
        public const string VERSION_MICRO   = "0";

        /// <summary>
        /// The zero padding is fixed text and ignores digit count, so 3, 1 and 0 give "V3.01.0000",
        /// while a minor of 12 would give "012".
        /// </summary>
        public const string VERSION_STRING = "V"
            + VERSION_MAJOR + "."
            + "0" + VERSION_MINOR + "."
            + "000" + VERSION_MICRO;

        public const string VERSION_HASH    = "04478aa";
        public const string ISSUE_FLAGS     = "";

        // Time
        public const string VERSION_TIME         = "2026-01-09 12:18:01";
        // Year
        public const string VERSION_YEAR         = "2026";
    }
}
