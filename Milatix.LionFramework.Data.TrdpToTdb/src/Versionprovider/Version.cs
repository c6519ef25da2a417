using System;

[assembly: System.Reflection.AssemblyFileVersion("3.01.0000.0")]
[assembly: System.Reflection.AssemblyVersion("3.1.0.0")]
#pragma warning disable 1591

namespace Versionprovider
{
    internal class Version
    {
        public const string VERSION_MAJOR = "3";
        public const string VERSION_MINOR = "1";
        public const string VERSION_MICRO = "0";
        /// <summary>
        /// Minor and micro are padded here to two and four digits, matching the assembly file
        /// version 3.01.0000.
        /// </summary>
        public const string VERSION_STRING = "V3.01.0000";
        public const string VERSION_HASH = "04478aa";
        public const string ISSUE_FLAGS = "";
        public const string VERSION_TIME = "2026-01-09 12:18:01";
        public const string VERSION_YEAR = "2026";
    }
}
