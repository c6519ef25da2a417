/*
 * Declares a service locator contract: callers register instances or interface-to-implementor
 * mappings, optionally keyed or as singletons, then resolve them by type, by type and key, or all
 * together.
 */
using System.Collections.Generic;


namespace Milatix.LionFramework.Infrastructure
{
    public interface IServiceLocator
    {
        T Resolve<T>();


        object Resolve(System.Type type);

        T Resolve<T>(string key);

        
        IEnumerable<T> ResolveAll<T>();

        void RegisterInstance<T>(T instance);
        void RegisterInstance<T>(T instance, string name);

        void RegisterInstanceAsSingleton<T>(T instance);


        /// <summary>
        /// The where clause makes the compiler reject implementors not assignable to TInterface.
        /// </summary>
        void RegisterType<TInterface, TImplementor>() where TImplementor : TInterface;
        void RegisterType<TInterface, TImplementor>(string key) where TImplementor : TInterface;


        void RegisterTypeAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface;
        void RegisterTypeAsSingleton<TInterface, TImplementor>(string key) where TImplementor : TInterface;
    }
}
