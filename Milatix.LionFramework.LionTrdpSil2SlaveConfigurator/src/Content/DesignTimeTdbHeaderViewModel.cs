/*
 * Holds every header value of ITdbHeaderViewModel in its own private field, with no device
 * container behind it, so a view bound to that interface can be filled without loading any TDB.
 * Each setter compares the incoming value with its field, stores it only when it differs and then
 * calls OnPropertyChanged with the property's name, so assigning the same value twice gives one
 * notification. Unlike TdbHeaderViewModel, the checksum, length and date texts here are plain
 * settable strings rather than values derived from other data, and nothing resets a safety
 * checksum.
 */
using System;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public class DesignTimeTdbHeaderViewModel : DesignTimeTabViewModel, ITdbHeaderViewModel
    {
        /// <summary>
        /// The string fields are compared with !=, which in C# compares string content, so
        /// assigning an equal but separate string instance raises no notification.
        /// </summary>
        private string _safetyCSumStr;
        private string _cSumStr;
        private string _tdbLength;
        private string _version;
        private string _date;
        private string _description;
        private string _hostName;
        private string _type;
        /// <summary>
        /// The != test on this field compares references unless DataSetContainer defines its own
        /// equality operator, so a different container object with the same content still counts as
        /// a change.
        /// </summary>
        private DataSetContainer _diagnosticDataSet;
        /// <summary>
        /// Backs TargetDeviceType and starts as the enum's default value, which is the member whose
        /// value is zero.
        /// </summary>
        private TargetDevice _tdType;
        /// <summary>
        /// Starts at 0 until a value is assigned; the type allows 0 to 4294967295.
        /// </summary>
        private UInt32 _trdpMemorySize;
        /// <summary>
        /// Kept apart from _diagnosticDataSet: setting one never updates or announces the other, so
        /// sample data has to set both if a view shows both.
        /// </summary>
        private string _diagnosticDataSetStr; 
        private string _configurationName;

        /// <summary>
        /// Adds nothing to the base constructor, so every string starts as null and the numeric and
        /// enum fields start at zero until sample values are assigned.
        /// </summary>
        public DesignTimeTdbHeaderViewModel()
            : base()
        { 
        }

        /// <summary>
        /// Settable text here, whereas the live model builds this string from the numeric safety
        /// checksum and adds an invalid marker.
        /// </summary>
        public string SafetyCSumStr
        {
            get
            {
                return _safetyCSumStr;
            }
            set
            {
                if (value != _safetyCSumStr)
                {
                    _safetyCSumStr = value;
                    OnPropertyChanged("SafetyCSumStr");
                }
            }
        }

        public string CSumStr
        {
            get
            {
                return _cSumStr;
            }
            set
            {
                if (value != _cSumStr)
                {
                    _cSumStr = value;
                    OnPropertyChanged("CSumStr");
                }
            }
        }

        /// <summary>
        /// A string here, while the live model turns the container's length into text and offers no
        /// setter.
        /// </summary>
        public string TdbLength
        {
            get
            {
                return _tdbLength;
            }
            set
            {
                if (value != _tdbLength)
                {
                    _tdbLength = value;
                    OnPropertyChanged("TdbLength");
                }
            }
        }

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                if (value != _version)
                {
                    _version = value;
                    OnPropertyChanged("Version");
                }
            }
        }

        /// <summary>
        /// Free text with no parsing or formatting; the live model builds it from the stored
        /// version timestamp or the current time.
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (value != _date)
                {
                    _date = value;
                    OnPropertyChanged("Date");
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                if (value != _hostName)
                {
                    _hostName = value;
                    OnPropertyChanged("HostName");
                }
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }
        
        /// <summary>
        /// Changing this object does not announce DiagnosticDataSetStr; the text has to be set on
        /// its own.
        /// </summary>
        public DataSetContainer DiagnosticDataSet
        {
            get
            {
                return _diagnosticDataSet;
            }
            set
            {
                if (value != _diagnosticDataSet)
                {
                    _diagnosticDataSet = value;
                    OnPropertyChanged("DiagnosticDataSet");
                }
            }
        }

        /// <summary>
        /// The notification name is the property name TargetDeviceType, not the field name, so
        /// bindings must use TargetDeviceType.
        /// </summary>
        public TargetDevice TargetDeviceType
        {
            get
            {
                return _tdType;
            }
            set
            {
                if (value != _tdType)
                {
                    _tdType = value;
                    OnPropertyChanged("TargetDeviceType");
                }
            }
        }

        public UInt32 TrdpMemorySize
        {
            get
            {
                return _trdpMemorySize;
            }
            set
            {
                if (value != _trdpMemorySize)
                {
                    _trdpMemorySize = value;
                    OnPropertyChanged("TrdpMemorySize");
                }
            }
        }

        public string DiagnosticDataSetStr
        {
            get
            {
                return _diagnosticDataSetStr;
            }
            set
            {
                if (value != _diagnosticDataSetStr)
                {
                    _diagnosticDataSetStr = value;
                    OnPropertyChanged("DiagnosticDataSetStr");
                }
            }
        }

        public string ConfigurationName
        {
            get
            {
                return _configurationName;
            }
            set
            {
                if (value != _configurationName)
                {
                    _configurationName = value;
                    OnPropertyChanged("ConfigurationName");
                }
            }
        }
    }
}
