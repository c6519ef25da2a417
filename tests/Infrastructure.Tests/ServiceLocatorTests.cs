/*
 * Checks how the shared ServiceLocator resolves types. Unregistered concrete classes are built,
 * while unregistered interfaces and unknown keys give null. Plain registrations give a new object
 * per call, singleton registrations give the same one, and keyed instances come back by their key.
 * All tests use the one static Instance, so registrations made in one remain visible to the
 * others.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Infrastructure.Tests
{
    [TestClass]
    public class ServiceLocatorTests
    {
        public interface IUnregistered { }
        public interface IService { }
        public class Service : IService { }
        public interface ISingle { }
        public class Single : ISingle { }
        public class Concrete { }

        [TestMethod]
        public void UnregisteredConcreteClassIsBuiltAndUnregisteredInterfaceIsNull()
        {
            Assert.IsNotNull(ServiceLocator.Instance.Resolve<Concrete>());
            Assert.IsNull(ServiceLocator.Instance.Resolve<IUnregistered>());
            // A keyed lookup with an unknown key gives null rather than building an object, even
            // for the concrete type object.
            Assert.IsNull(ServiceLocator.Instance.Resolve<object>("no such key"));
        }

        [TestMethod]
        public void RegisterTypeGivesNewObjectsAndSingletonAlwaysTheSame()
        {
            ServiceLocator.Instance.RegisterType<IService, Service>();
            ServiceLocator.Instance.RegisterTypeAsSingleton<ISingle, Single>();

            Assert.IsInstanceOfType(ServiceLocator.Instance.Resolve<IService>(), typeof(Service));
            // Each Resolve of a plain registration constructs a new Service.
            Assert.AreNotSame(ServiceLocator.Instance.Resolve<IService>(), ServiceLocator.Instance.Resolve<IService>());
            Assert.AreSame(ServiceLocator.Instance.Resolve<ISingle>(), ServiceLocator.Instance.Resolve<ISingle>());
        }

        [TestMethod]
        public void KeyedInstancesRoundTrip()
        {
            object view = new object(), toolbox = new object();
            // The type argument is inferred as object here, so both instances are stored under
            // object and told apart only by their keys.
            ServiceLocator.Instance.RegisterInstance(view, "1234");
            ServiceLocator.Instance.RegisterInstance<object>(toolbox, "T1234");

            Assert.AreSame(view, ServiceLocator.Instance.Resolve<object>("1234"));
            Assert.AreSame(toolbox, ServiceLocator.Instance.Resolve<object>("T1234"));
        }
    }
}
