/*
 * Observable collection that refuses line and bus coupler containers and can trim its tail in one
 * call.
 */
#region "using"

using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Model;

#endregion // using

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DeviceObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            DeviceContainer<Device> dev = item as DeviceContainer<Device>;

            // Add also goes through InsertItem, so such items are dropped silently, with no
            // exception or notification. Items that are not DeviceContainer<Device>, or whose
            // Device is null, are kept.
            if ((dev == null) || ((dev.Device is LineCouplerDevice == false) && dev.Device is BusCouplerDevice == false))
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// Removes the item at startIndex and every item after it.
        /// </summary>
        public void RemoveRange(int startIndex)
        {
            while (Count > startIndex)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
