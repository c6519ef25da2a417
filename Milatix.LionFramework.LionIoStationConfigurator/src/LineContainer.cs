/*
 * Edits one Line record made of a start power supply, a start coupler, a list of devices and an
 * end coupler, each wrapped in a DeviceContainer and copied from and back to the entity. The
 * setters accept only matching device types and ignore anything else, and the start coupler rule
 * depends on the line's position. Every change to the line's own properties is reported as
 * ContentChanged, and edits to the device list or to a device's Device mark the line dirty.
 * Selection changes of any wrapped device are re-raised as SelectionChanged for IodbContainer.
 */
#region "using"

using Milatix.LionFramework.Data.Model;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;
using System.ComponentModel;
using System;

#endregion // using

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class LineContainer : EntityContainerBase<Line>
    {
        /// <summary>
        /// Position of the line in its record, set by the constructor; it decides which start
        /// couplers StartCoupler accepts.
        /// </summary>
        int _index = 0;
        private DeviceContainer<Device> _startPowerSupply;
        public DeviceContainer<Device> StartPowerSupply
        {
            get { return _startPowerSupply; }
            set
            {
                if(value != _startPowerSupply)
                {
                    // A container holding any other device type, or no device, is ignored without
                    // notification, so the old supply stays.
                    if (value == null || (value != null && value.Device is PowerSupplyDevice))
                    {
                        _startPowerSupply = value;

                        OnPropertyChanged("StartPowerSupply");
                        if (_startPowerSupply != null)
                        {
                            // Removing before adding keeps a single SelectionChanged subscription
                            // even when a container that was replaced is assigned again.
                            _startPowerSupply.SelectionChanged -= new Action(OnDeviceSelectionChanged);
                            _startPowerSupply.SelectionChanged += new Action(OnDeviceSelectionChanged);
                        }
                    }
                }
            }
        }

        private DeviceContainer<Device> _startCoupler;
        public DeviceContainer<Device> StartCoupler
        {
            get { return _startCoupler; }
            set
            {
                if(value != _startCoupler)
                {
                    // Example: with index 0, a bus coupler or a logic controller is accepted; with
                    // index 2, only a line coupler is accepted, and a line coupler offered with
                    // index 0 is ignored.
                    if(value == null || (value != null && ((_index == 0 && value.Device is BusCouplerDevice) || 
                        (_index != 0 && value.Device is LineCouplerDevice) ||
                        (_index == 0 && value.Device is LogicControllerDevice))))
                    {
                        _startCoupler = value;

                        OnPropertyChanged("StartCoupler");
                        if (_startCoupler != null)
                        {
                            _startCoupler.SelectionChanged -= new Action(OnDeviceSelectionChanged);
                            _startCoupler.SelectionChanged += new Action(OnDeviceSelectionChanged);
                        }
                    }
                }
            }
        }

        private DeviceObservableCollection<DeviceContainer<Device>> _devices = new DeviceObservableCollection<DeviceContainer<Device>>();
        public DeviceObservableCollection<DeviceContainer<Device>> Devices
        {
            get { return _devices; }
            set
            {
                if (value != _devices)
                {
                    _devices = value;
                    OnPropertyChanged("Devices");
                    SubscribeDevices();

                    _devices.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_devices_CollectionChanged);
                }
            }
        }

        private void _devices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adds, removals and moves of devices mark the line dirty, hook newly added devices
            // and report ContentChanged(true), which makes IodbContainer rebuild its DeviceList.
            SetDirtyFlag();
            SubscribeDevices();

            if(ContentChanged != null)
            {
                ContentChanged(true);
            }
        }

        private DeviceContainer<Device> _endCoupler;
        public DeviceContainer<Device> EndCoupler
        {
            get { return _endCoupler; }
            set
            {
                if(value != _endCoupler)
                {
                    // Only a line coupler can end a line; anything else is ignored.
                    if (value == null || (value != null && value.Device is LineCouplerDevice))
                    {
                        _endCoupler = value;
                        OnPropertyChanged("EndCoupler");

                        if (_endCoupler != null)
                        {
                            _endCoupler.SelectionChanged -= new Action(OnDeviceSelectionChanged);
                            _endCoupler.SelectionChanged += new Action(OnDeviceSelectionChanged);
                        }
                    }
                }
            }
        }

        public event Action<bool> ContentChanged;
        public event Action SelectionChanged;

        public LineContainer(Line line, int index)
            : base(line)
        {
            // Every PropertyChanged of the line itself, including the assignment of any slot or of
            // Devices, is re-raised as ContentChanged(true).
            base.PropertyChanged += new PropertyChangedEventHandler(LineContainer_PropertyChanged);
            _index = index;
        }

        private void LineContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(ContentChanged != null)
            {
                ContentChanged(true);
            }
        }

        private void OnDeviceSelectionChanged()
        {
            if(SelectionChanged != null)
            {
                SelectionChanged();
            }
        }

        protected override void OnReadFromEntity()
        {
            // Each entity device gets a fresh DeviceContainer, so selection, errors and timings
            // start at their defaults after every read. A start coupler that the position does not
            // allow is dropped by the setter.
            this.StartPowerSupply = (Entity.StartPowerSupply != null) ? new DeviceContainer<Device>(Entity.StartPowerSupply) : null;
            this.StartCoupler = (Entity.StartCoupler != null) ? new DeviceContainer<Device>(Entity.StartCoupler) : null;

            // The collection is filled before it is assigned, so reading a record leaves the line
            // clean (a line left dirty would report no later edit); the setter subscribes the devices.
            var devices = new DeviceObservableCollection<DeviceContainer<Device>>();

            foreach (Device device in Entity.Devices)
            {
                // Line and bus couplers among the entity's devices are dropped here by
                // DeviceObservableCollection.
                devices.Add(new DeviceContainer<Device>(device));
            }

            Devices = devices;

            EndCoupler = (Entity.EndCoupler != null) ? new DeviceContainer<Device>(Entity.EndCoupler) : null;
        }

        protected override void OnWriteToEntity()
        {
            // An empty slot writes null. Devices is written as a new collection in list order.
            Entity.StartPowerSupply = this.StartPowerSupply != null ? this.StartPowerSupply.Device as PowerSupplyDevice : null;
            Entity.StartCoupler = this.StartCoupler != null ? this.StartCoupler.Device : null;

            Entity.Devices = new ObservableCollection<Device>();

            foreach (DeviceContainer<Device> device in Devices)
            {
                Entity.Devices.Add(device.Device);
            }

            Entity.EndCoupler = this.EndCoupler != null ? this.EndCoupler.Device as LineCouplerDevice : null;
        }

        private void SubscribeDevices()
        {
            foreach (DeviceContainer<Device> device in _devices)
            {
                // Removing before adding keeps one handler per device across repeated calls. Only
                // devices in Devices get device_PropertyChanged; the supply and couplers are
                // hooked for selection only.
                device.PropertyChanged -= new PropertyChangedEventHandler(device_PropertyChanged);
                device.PropertyChanged += new PropertyChangedEventHandler(device_PropertyChanged);
                device.SelectionChanged -= new Action(OnDeviceSelectionChanged);
                device.SelectionChanged += new Action(OnDeviceSelectionChanged);
            }
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The list excludes every property DeviceContainer declares except Device, so
            // selection, validation and timing state never make the line dirty, while swapping the
            // wrapped Device does.
            if(e.PropertyName != "IsSelected" &&
                e.PropertyName != "IsEmpty" &&
                e.PropertyName != "IsValid" &&
                e.PropertyName != "Errors" &&
                e.PropertyName != "IsInputTimingAvailable" &&
                e.PropertyName != "IsOutputTimingAvailable" &&
                e.PropertyName != "InputTiming" &&
                e.PropertyName != "OutputTiming" &&
                e.PropertyName != "DeviceCount")
            {
                SetDirtyFlag();
            }
        }
    }
}
