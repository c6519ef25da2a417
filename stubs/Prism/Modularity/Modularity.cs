// Replacement of Prism 4.1 (Microsoft.Practices.Prism.Modularity), which is not served: only the members this
// program calls. A module is a class implementing IModule and marked [Module]; a catalog lists the modules,
// and a DirectoryModuleCatalog finds them in the assemblies of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    /// <summary>A module that is required, cannot be found or failed to start.</summary>
    public class ModularityException : Exception
    {
        public ModularityException(string moduleName, string message, Exception innerException = null)
            : base(message, innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }
    }

    /// <summary>A catalog entry: the module's name and its class (assembly-qualified name; null while only required).</summary>
    public class ModuleInfo
    {
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get { return modules; }
        }

        /// <summary>Adds an entry; an entry of the same name without a class takes the class of the new one.</summary>
        public void AddModule(ModuleInfo moduleInfo)
        {
            ModuleInfo known = modules.FirstOrDefault(m => m.ModuleName == moduleInfo.ModuleName);
            if (known == null)
            {
                modules.Add(moduleInfo);
            }
            else if (known.ModuleType == null)
            {
                known.ModuleType = moduleInfo.ModuleType;
            }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>The class of a module entry; ModularityException when it is missing.</summary>
        public static Type GetModuleClass(ModuleInfo moduleInfo)
        {
            Type type = moduleInfo.ModuleType == null ? null : Type.GetType(moduleInfo.ModuleType, false)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(moduleInfo.ModuleType.Split(',')[0], false)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new ModularityException(moduleInfo.ModuleName, "The module " + moduleInfo.ModuleName + " has not been found.");
            }
            return type;
        }
    }

    /// <summary>Adds every [Module] class of the assemblies (*.dll) in ModulePath that reference this library.</summary>
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        public override void Initialize()
        {
            // Paths written with Windows separators (@".\") also work on other systems.
            string path = (ModulePath ?? ".").Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(path))
            {
                throw new ModularityException(null, "The module folder " + ModulePath + " does not exist.");
            }
            string prism = typeof(IModule).Assembly.GetName().Name;
            foreach (string file in Directory.GetFiles(path, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception)
                {
                    continue;   // not a .NET assembly
                }
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == prism))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(IsModuleClass))
                {
                    var attribute = (ModuleAttribute)type.GetCustomAttributes(typeof(ModuleAttribute), false).First();
                    AddModule(new ModuleInfo(attribute.ModuleName ?? type.Name, type.AssemblyQualifiedName));
                }
            }
        }

        private static bool IsModuleClass(Type type)
        {
            try
            {
                return type.IsDefined(typeof(ModuleAttribute), false) && typeof(IModule).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (Exception)
            {
                return false;   // a class whose parts cannot be loaded here
            }
        }
    }
}
