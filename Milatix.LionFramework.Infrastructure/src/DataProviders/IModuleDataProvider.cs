using System.Collections.Generic;

namespace Milatix.LionFramework.Infrastructure.DataProviders
{
    /// <summary>
    /// Data-Provider-Interface to provide module administration
    /// 
    /// Diese Datenbereitstellungsschnittstelle kapselt die Geschäftslogik, die
    /// in verschiedene Module verteilt ist. Sie dient dazu, die Geschäftslogik aus den Modulen herauszulösen.
    /// So kann diese auch von anderen Modulen optimal genutzt werden.
    /// </summary>
    public interface IModuleDataProvider
    {
        /// <summary>
        /// Register a module
        /// </summary>
        /// <param name="moduleName">name of the module</param>
        /// <param name="category">the category that should be registered for this module</param>
        /// <returns>void</returns>
        void RegisterModuleName(string moduleName, string category = "default");

        /// <summary>
        /// Gets a list of module names for a given category
        /// </summary>
        /// <returns>IList of string</returns>
        IList<string> GetModuleNames(string category = "default");
    }
}
