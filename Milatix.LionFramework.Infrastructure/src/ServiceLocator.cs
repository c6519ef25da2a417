using System;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The application's one service locator, a thin wrapper over a Unity container. It exists without any
    /// bootstrapper. Resolve builds an unregistered concrete class, but gives null for an unregistered interface
    /// or abstract class and for an unregistered key; RegisterType gives a new object per Resolve, the
    /// AsSingleton and instance forms always the same one.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private static readonly ServiceLocator instance = new ServiceLocator();

        private readonly IUnityContainer container = new UnityContainer();

        public static IServiceLocator Instance
        {
            get { return instance; }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if ((type.IsInterface || type.IsAbstract) && !container.IsRegistered(type))
            {
                return null;
            }
            return container.Resolve(type);
        }

        public T Resolve<T>(string key)
        {
            return container.IsRegistered(typeof(T), key) ? container.Resolve<T>(key) : default(T);
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return container.ResolveAll<T>();
        }

        public void RegisterInstance<T>(T instance)
        {
            container.RegisterInstance<T>(instance);
        }

        public void RegisterInstance<T>(T instance, string name)
        {
            container.RegisterInstance<T>(name, instance);
        }

        public void RegisterInstanceAsSingleton<T>(T instance)
        {
            container.RegisterInstance<T>(instance, new ContainerControlledLifetimeManager());
        }

        public void RegisterType<TInterface, TImplementor>() where TImplementor : TInterface
        {
            container.RegisterType<TInterface, TImplementor>();
        }

        public void RegisterType<TInterface, TImplementor>(string key) where TImplementor : TInterface
        {
            container.RegisterType<TInterface, TImplementor>(key);
        }

        public void RegisterTypeAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface
        {
            container.RegisterType<TInterface, TImplementor>(new ContainerControlledLifetimeManager());
        }

        public void RegisterTypeAsSingleton<TInterface, TImplementor>(string key) where TImplementor : TInterface
        {
            container.RegisterType<TInterface, TImplementor>(key, new ContainerControlledLifetimeManager());
        }
    }
}
