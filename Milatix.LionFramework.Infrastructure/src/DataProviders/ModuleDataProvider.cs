/*
 * Records module names as category and name pairs in registration order, and returns the names
 * registered under one category.
 */
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Infrastructure.DataProviders
{
    /// <summary>
    /// Keeps the names of the initialized modules per category.
    /// </summary>
    public class ModuleDataProvider : IModuleDataProvider
    {
        private readonly List<KeyValuePair<string, string>> modules = new List<KeyValuePair<string, string>>();

        public void RegisterModuleName(string moduleName, string category = "default")
        {
            // Duplicates are kept, so a module registered twice is listed twice.
            modules.Add(new KeyValuePair<string, string>(category, moduleName));
        }

        public IList<string> GetModuleNames(string category = "default")
        {
            // Categories must match exactly. An unknown category gives an empty list.
            return modules.Where(m => m.Key == category).Select(m => m.Value).ToList();
        }
    }
}
