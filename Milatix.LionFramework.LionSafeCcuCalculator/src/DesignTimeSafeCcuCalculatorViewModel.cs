using System;
using System.ComponentModel;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    #region Design Time VM Description
    /// <summary>
    /// Implements ISafeCcuCalculatorViewModel, so it exposes the members ModuleFileViewHandler
    /// drives on a live view model, such as NewFileId, Filename, ToolboxView and SubRegionManager,
    /// but holds them as inert values.
    /// </summary>
    public class DesignTimeSafeCcuCalculatorViewModel : DesignTimeTabViewModel, ISafeCcuCalculatorViewModel
    {
        int          _newFileId = 1;
        bool         _canClose = true;
        bool         _canFloat = true;
        /// <summary>
        /// Each instance draws a fresh Guid. ModuleFileViewHandler uses a view model's Guid as the
        /// key for registering its views, so distinct instances get distinct keys.
        /// </summary>
        Guid         _guid     = Guid.NewGuid();
        bool         _isSelected = false;
        bool         _isDirty    = false;
        /// <summary>
        /// 1.0f means unscaled. The setter compares floats exactly, so any change, however small,
        /// raises a notification.
        /// </summary>
        float        _zoomFactor = 1.0f;
        double       _systemWeight = 0.0;
        double       _systemPowerConsumption = 0.0;
        double       _currentPowerConsumption = 0.0;
        IodbContainer _iodb;
        /// <summary>
        /// Starts empty rather than null, matching the empty Filename that OnNewFile assigns to a
        /// new, unsaved calculator.
        /// </summary>
        String          _filename = String.Empty;

        /// <summary>
        /// Created eagerly so the constructor can add a sample row without going through the
        /// LineInfos setter.
        /// </summary>
        ObservableCollection<LineInfo>  _lineInfos = new ObservableCollection<LineInfo>();

        public DesignTimeSafeCcuCalculatorViewModel()
        {
            // Wrapping an empty model in a container gives bindings on Iodb a non-null source.
            var iodb = new Milatix.LionFramework.Data.Model.Iodb();
            Iodb = new IodbContainer(iodb);
            // One 10 × 10 × 10 mm line weighing 10 kg with Id 1 gives list and detail templates a
            // row to show at design time.
            LineInfos.Add(new LineInfo { Depth = 10.0, Width = 10.0, Height = 10.0, UnitDim = "mm", UnitWeight = "kg", Weight = 10.0, Id = 1});
        }

        /// <summary>
        /// Left null here. In live use, OnNewFile and OnOpenFile assign the scoped region manager
        /// returned when the view is added to the File region.
        /// </summary>
        public IRegionManager SubRegionManager { get; set; }

        public bool IsActive { get; set; }


        public int NewFileId
        {
            get
            {
                return _newFileId;
            }
            set
            {
                // Every notifying setter repeats this guard: assigning the current value again
                // raises nothing. For example, setting NewFileId to 1 on a fresh instance does
                // nothing.
                if (value != _newFileId)
                {
                    _newFileId = value;
                    OnPropertyChanged("NewFileId");
                }
            }
        }

        public bool CanClose
        {
            get
            {
                return _canClose;
            }
            set
            {
                if (value != _canClose)
                {
                    _canClose = value;
                    OnPropertyChanged("CanClose");
                }
            }
        }

        public bool CanFloat
        {
            get
            {
                return _canFloat;
            }
            set
            {
                if (value != _canFloat)
                {
                    _canFloat = value;
                    OnPropertyChanged("CanFloat");
                }
            }
        }

        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                if (value != _guid)
                {
                    _guid = value;
                    OnPropertyChanged("Guid");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                if (value != _zoomFactor)
                {
                    _zoomFactor = value;
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }

        #region ICalculatorViewModel implementation

        public ObservableCollection<LineInfo> LineInfos
        {
            get
            {
                return _lineInfos;
            }
            set
            {
                // Compares references, so assigning a different collection with the same contents
                // still notifies. Adding items to the current collection bypasses this setter and
                // relies on the collection's own change events.
                if (value != _lineInfos)
                {
                    _lineInfos = value;
                    OnPropertyChanged("LineInfos");
                }
            }
        }

        public double SystemWeight
        {
            get
            {
                return _systemWeight;
            }
            set
            {
                if (value != _systemWeight)
                {
                    _systemWeight = value;
                    OnPropertyChanged("SystemWeight");
                }
            }
        }

        public double SystemPowerConsumption
        {
            get
            {
                return _systemPowerConsumption;
            }
            set
            {
                if (value != _systemPowerConsumption)
                {
                    _systemPowerConsumption = value;
                    OnPropertyChanged("SystemPowerConsumption");
                }
            }
        }

        public String Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                // String inequality compares contents, so reassigning an equal filename raises
                // nothing.
                if (value != _filename)
                {
                    _filename = value;
                    OnPropertyChanged("Filename");
                }
            }
        }

        public double CurrentPowerConsumption
        {
            get
            {
                return _currentPowerConsumption;
            }
            set
            {
                if (value != _currentPowerConsumption)
                {
                    _currentPowerConsumption = value;
                    OnPropertyChanged("CurrentPowerConsumption");
                }
            }
        }

        public IodbContainer Iodb
        {
            get
            {
                return _iodb;
            }
            set
            {
                if (value != _iodb)
                {
                    _iodb = value;
                    OnPropertyChanged("Iodb");
                }
            }
        }


        /// <summary>
        /// Reports success without reading Filename. OnOpenFile branches on this result, so this
        /// object would always take its success path.
        /// </summary>
        public bool CreateCalculator()
        {
           return true;
        }
        #endregion ICalculatorViewModel implementation


        public ISafeCcuCalculatorToolboxViewModel ToolboxViewModel { get; set; }

        public object ToolboxView { get; set; }

     }
        #endregion Design Time VM Description
}
