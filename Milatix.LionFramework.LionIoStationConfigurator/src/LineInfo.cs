/*
 * Holds display data for one line: an id, its width, height, depth and weight with unit labels,
 * the device containers under CurrentDevicesOnPowerSupply, and a PowerConsumptionProLine
 * collection. Each setter stores the value and raises PropertyChanged only when it differs from
 * the current one. Nothing here computes or checks the figures.
 */
#region "using"

using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;

#endregion // using

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class LineInfo : BaseViewModel
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // Reassigning the current value raises no event, so bindings are refreshed only on
                // a real change.
                if(value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                // Doubles compare exactly, so any tiny difference notifies, and NaN notifies on
                // every assignment since it never equals itself.
                if(value != _width)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double _height;
        public double Height
        {
            get { return _height; }
            set
            {
                if(value != _height)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private double _depth;
        public double Depth
        {
            get { return _depth; }
            set
            {
                if(value != _depth)
                {
                    _depth = value;
                    OnPropertyChanged("Depth");
                }
            }
        }

        private double _weight;
        public double Weight
        {
            get { return _weight; }
            set
            {
                if(value != _weight)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// The unit labels start as kg and mm and are plain text; changing them does not convert
        /// Weight or the dimensions.
        /// </summary>
        private string _unitWeight = "kg";
        public string UnitWeight
        {
            get { return _unitWeight; }
            set
            {
                if(value != _unitWeight)
                {
                    _unitWeight = value;
                    OnPropertyChanged("UnitWeight");
                }
            }
        }

        private string _unitDim = "mm";
        public string UnitDim
        {
            get { return _unitDim; }
            set
            {
                if(value != _unitDim)
                {
                    _unitDim = value;
                    OnPropertyChanged("UnitDim");
                }
            }
        }

        private ObservableCollection<DeviceContainer<Data.Model.Device>> _devices = new ObservableCollection<DeviceContainer<Data.Model.Device>>();
        public ObservableCollection<DeviceContainer<Data.Model.Device>> CurrentDevicesOnPowerSupply
        {
            get { return _devices; }
            set
            {
                // Only replacing the whole collection raises PropertyChanged here; adding or
                // removing items is reported by the collection's own CollectionChanged.
                if(value != _devices)
                {
                    _devices = value;
                    OnPropertyChanged("CurrentDevicesOnPowerSupply");
                }
            }
        }

        private ObservableCollection<CalculatingPowerConsumptionContainer> _powerConsumptionProLine = new ObservableCollection<CalculatingPowerConsumptionContainer>();
        public ObservableCollection<CalculatingPowerConsumptionContainer> PowerConsumptionProLine
        {
            get { return _powerConsumptionProLine; }
            set
            {
                // As with CurrentDevicesOnPowerSupply, item changes go through the collection's
                // CollectionChanged, and assigning the same instance again raises nothing.
                if(value != _powerConsumptionProLine)
                {
                    _powerConsumptionProLine = value;
                    OnPropertyChanged("PowerConsumptionProLine");
                }
            }
        }
    }
}
