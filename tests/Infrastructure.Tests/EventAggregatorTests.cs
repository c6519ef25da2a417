using Microsoft.Practices.Prism.Events;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Infrastructure.Tests
{
    [TestClass]
    public class EventAggregatorTests
    {
        private class Subscriber
        {
            public int Received;

            public void OnNewFile(NewFileEvent e)
            {
                Received = e.ModuleId;
            }
        }

        [TestMethod]
        public void PublishReachesSubscribersUntilUnsubscribed()
        {
            IEventAggregator aggregator = new EventAggregator();
            var subscriber = new Subscriber();
            aggregator.GetEvent<NewFileEvent>().Subscribe(subscriber.OnNewFile);

            aggregator.GetEvent<NewFileEvent>().Publish(new NewFileEvent { ModuleId = 5 });
            Assert.AreEqual(5, subscriber.Received);

            aggregator.GetEvent<NewFileEvent>().Unsubscribe(subscriber.OnNewFile);
            aggregator.GetEvent<NewFileEvent>().Publish(new NewFileEvent { ModuleId = 3 });
            Assert.AreEqual(5, subscriber.Received);
        }
    }
}
