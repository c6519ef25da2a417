/*
 * Fills an IIoStationConfigFileViewModel with fixed sample values. The constructor wraps an empty
 * Data.Model.Iodb in an IodbContainer and adds one sample LineInfo. All other members start from
 * their field initializers. Each field-backed property stores its value and raises
 * OnPropertyChanged with its own name only when the new value differs, so assigning an equal value
 * triggers no refresh. OpenFile does no work and reports success.
 */
using System;
using System.Collections.ObjectModel;


using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DesignTimeIoStationConfigFileViewModel : DesignTimeTabViewModel, IIoStationConfigFileViewModel
    {
        public DesignTimeIoStationConfigFileViewModel()
        {
            // Assigning through the property rather than the field raises a change notification
            // for Iodb, because _iodb starts null and the new container differs from it.
            Iodb = new IodbContainer(new Data.Model.Iodb());
            // LineInfos is already non-null here because field initializers such as _lineInfos run
            // before the constructor body. The sample line measures 10 x 10 x 10 mm, weighs 10 kg
            // and has Id 1.
            LineInfos.Add(new LineInfo()
            {
                Depth = 10.0,
                Width = 10.0,
                Height = 10.0,
                UnitDim = "mm",
                UnitWeight = "kg",
                Weight = 10.0,
                Id = 1
            });
        }


        /// <summary>
        /// Auto-properties such as this one and IsActive raise no change notification, unlike the
        /// field-backed properties below.
        /// </summary>
        public Microsoft.Practices.Prism.Regions.IRegionManager SubRegionManager { get; set; }


        public bool IsActive { get; set; }


        public int NewFileId
        {
            get { return _newFileId; }
            set
            {
                if (value != _newFileId)
                {
                    _newFileId = value;
                    OnPropertyChanged("NewFileId");
                }
            }
        }
        int _newFileId = 1;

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
        bool _canClose = true;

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
        bool _canFloat = true;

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
        /// <summary>
        /// Each instance draws its own identifier from Guid.NewGuid when it is constructed.
        /// </summary>
        Guid _guid = Guid.NewGuid();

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
        bool _isSelected = false;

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
        bool _isDirty = false;

        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }

            set
            {
                // Exact float comparison, so any difference, however small, raises ZoomFactor.
                if (value != _zoomFactor)
                {
                    _zoomFactor = value;
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }
        float _zoomFactor = 1.0f;

        public ObservableCollection<LineInfo> LineInfos
        {
            get
            {
                return _lineInfos;
            }

            set
            {
                // Compares references, so reassigning the same collection raises nothing. Adds and
                // removes inside the collection are reported by the ObservableCollection itself,
                // not through this property.
                if (value != _lineInfos)
                {
                    _lineInfos = value;
                    OnPropertyChanged("LineInfos");
                }
            }
        }
        ObservableCollection<LineInfo> _lineInfos = new ObservableCollection<LineInfo>();

        /// <summary>
        /// SystemWeight and SystemPowerConsumption start at 0 and are not derived from LineInfos
        /// here; they change only when something sets them.
        /// </summary>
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
        double _systemWeight = 0;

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
        double _systemPowerConsumption = 0;

        string _filename = string.Empty;
        public string Filename
        {
            get
            {
                return _filename;
            }

            set
            {
                // String inequality compares contents, so setting an equal but distinct string
                // instance raises nothing.
                if (value != _filename)
                {
                    this._filename = value;
                    OnPropertyChanged("Filename");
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
        private IodbContainer _iodb;

        /// <summary>
        /// Returns true without reading any file or changing any property.
        /// </summary>
        public bool OpenFile()
        {
            return true;
        }

        /// <summary>
        /// Defaults to null and raises no change notification, as does ToolboxView.
        /// </summary>
        public IIoStationConfiguratorToolboxViewModel ToolboxViewModel
        {
            get;set;
        }


        public Object ToolboxView
        {
            get;set;
        }

    }
}
