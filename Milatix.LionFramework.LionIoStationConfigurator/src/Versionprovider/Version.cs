#region "using"

using System;
using Milatix.LionFramework.Data.Model;
using System.Windows;

#endregion // using

namespace Versionprovider
{
   /// <summary>
   /// Holds the release identity as constants; VERSION_STRING is kept by hand in step with the
   /// major, minor and micro parts, for example 3, 1, 0 gives V3.01.0000.
   /// </summary>
   class Version
   {
      public const string VERSION_MAJOR = "3";   // INCREASE TO DECLARE API/ABI CHANGE WITH BACKWARD INCOMPABILITY
      public const string VERSION_MINOR = "1";   // new features or incompatible design changes
      public const string VERSION_MICRO = "0";   // only Bug fixes
      public const string VERSION_STRING = "V3.01.0000";   // form things together
      public const string VERSION_HASH = "04478aa";   // automatically delivery of current git hash
      public const string ISSUE_FLAGS = "";   // in case of issues from the cleaning script
      public const string VERSION_TIME = "2026-01-09 12:18:01";   // update and code monkey time of release
      public const string VERSION_YEAR = "2026";  // update and code monkey year of release
   }
}
