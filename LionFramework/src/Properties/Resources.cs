using System.Resources;

namespace Milatix.LionFramework.Client.Properties
{
    /// <summary>
    /// The shell's string resources (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("Milatix.LionFramework.Client.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Gets the end user license agreement text
        /// </summary>
        internal static string Eula
        {
            get { return resourceManager.GetString("Eula"); }
        }
    }
}
