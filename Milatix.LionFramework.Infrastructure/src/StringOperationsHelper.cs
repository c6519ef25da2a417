using System.Text.RegularExpressions;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// String clean-up for names written into device configurations.
    /// </summary>
    public static class StringOperationsHelper
    {
        /// <summary>
        /// Keeps letters, digits, '_' and '.'; null gives an empty string.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            return Regex.Replace(str ?? string.Empty, "[^a-zA-Z0-9_.]+", string.Empty);
        }
    }
}
