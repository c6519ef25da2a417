/*
 * Presents and edits the header of a TDB held by a DeviceContainer: most properties read and write
 * straight through to the container, its LBus2Config.TdbVersion, its TargetDevice or its
 * DeviceConfiguration, and several setters call ResetSafetyChecksum after writing. DeviceContainer
 * has to be assigned before properties are read, since only Date tests it for null. Assigning a
 * container attaches OnDirtyChanged to its IsDirtyChanged and ContentChanged events, and that
 * handler re-announces the date, checksum and diagnostic dataset properties. The commands publish
 * an export event, clear all datasets or com parameters after a Yes/No prompt, or copy the safety
 * checksum to the clipboard, and each navigation to the view re-checks how deep the datasets nest.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public class TdbHeaderViewModel : TdbSil2BaseViewModel, ITdbHeaderViewModel, INavigationAware
    {
        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The plain checksum is kept in this view model, not in the container, and is only changed
        /// through CSum.
        /// </summary>
        private UInt16 Checksum;

        private DeviceContainer _deviceContainer;
        /// <summary>
        /// Built once from every TargetDevice member; Distinct matters because Enum.GetValues
        /// returns an aliased value once per name, so two names sharing a number would otherwise
        /// show twice.
        /// </summary>
        private List<TargetDevice> _tdlList = new List<TargetDevice>(Enum.GetValues(typeof(TargetDevice)).Cast<TargetDevice>().Distinct());

        public TdbHeaderViewModel()
            : base()
        {
            ExportTDBCommand = new RelayCommand(OnExportTDBCommand);
            RemoveAllDatasetsCommand = new RelayCommand(action => OnRemoveAllDatasetsCommand(action));
            RemoveAllComParamsCommand = new RelayCommand(action => OnRemoveAllComParamsCommand(action));
            CopySafetyChecksumCommand = new RelayCommand(action => OnCopySafetyChecksumCommand(action));
        }
        
        /// <summary>
        /// Raised with the assigned value each time IsDirtySafetyCSum is set, even when the value
        /// did not change.
        /// </summary>
        public event Action<bool> IsDirtyChanged;

        /// <summary>
        /// Pads the checksum to eight hex digits, e.g. 0x1A2B gives "0x00001A2B", and a zero
        /// checksum while the dirty flag is set gives "0x00000000 (invalid)". Reading it also
        /// announces SafetyCSumColor, so the colour is re-read whenever the text is.
        /// </summary>
        public string SafetyCSumStr
        {
            get 
            {
                string ret = "0x" + SafetyCSum.ToString("X8");
                if (IsDirtySafetyCSum && SafetyCSum == 0)
                {
                    ret += " (invalid)";
                }
                OnPropertyChanged("SafetyCSumColor");
                return ret; 
            }
        }
        public string CSumStr
        {
            // Uses "X" with no width, so 31 shows as "0x1F" without padding, unlike the
            // eight-digit safety checksum.
            get { return "0x" + Checksum.ToString("X"); }
        }

        /// <summary>
        /// Accepts only digits with at most one '.' or ',', e.g. "2.15" sets major 2 and minor 15
        /// while "1.2.3" or "v2" change nothing. Even rejected input announces VersionString and
        /// resets the safety checksum, which lets a binding re-read the stored version.
        /// </summary>
        public string VersionString
        {
            get { return Version; }
            set
            {
                if (value != Version)
                {
                    if ((IsDigitsOnly(value)) && (value.Sum(c => ((c == '.' || c == ',') ? 1 : 0)) <= 1))
                    {
                        parseVersion(value, 1);
                    }

                    OnPropertyChanged("VersionString");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }

        /// <summary>
        /// Also returns true for an empty string, which reaches parseVersion and, as traced there,
        /// sets only the minor part to 0.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c != '0' && c != '1' && c != '2' && c != '3' && c != '4' && c != '5' && c != '6' && c != '7' && c != '8' && c != '9' && c != ',' && c != '.' )
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Shows the stored bytes as "major.minor"; the setter passes the text on to VersionString,
        /// where it is checked and parsed.
        /// </summary>
        public string Version
        {
            get { return DeviceContainer.LBus2Config.TdbVersion.MajorVersion.ToString() + "." + DeviceContainer.LBus2Config.TdbVersion.MinorVersion.ToString(); }
            set
            {
                if (value != Version)
                {
                    VersionString = value;
                    OnPropertyChanged("VersionString");
                }
            }
        }
        /// <summary>
        /// A part that is missing counts as parsed with value 0, so "5" sets major 5 and minor 0,
        /// and "" leaves major alone but sets minor 0. Each part must fit a byte: "300.1" fails the
        /// major part, so only minor 1 is written. An index other than 1 or 2 parses but writes
        /// nothing.
        /// </summary>
        private void parseVersion(string version, int index)
        { //index 1 für Datenbankversion, index 2 für Zielgeräteversion
            byte newMajor = 0;
            byte newMinor = 0;
            string[] VersionParts = version.Split('.', ',');
            bool majorParsed = true;
            bool minorParsed = true;
            if (VersionParts.Length >= 1)
            {
                majorParsed = byte.TryParse(VersionParts[0], out newMajor);
            }
            if (VersionParts.Length >= 2)
            {
                minorParsed = byte.TryParse(VersionParts[1], out newMinor);
            }
            
            if (majorParsed)
            {
                switch (index)
                {
                    case 1:
                        DeviceContainer.LBus2Config.TdbVersion.MajorVersion = newMajor;
                        break;
                    case 2:
                        DeviceContainer.TargetDevice.MajorVersion = newMajor;
                        break;
                    default:
                        break;
                }
            }
            if (minorParsed)
            {
                switch (index)
                {
                    case 1:
                        DeviceContainer.LBus2Config.TdbVersion.MinorVersion = newMinor;
                        break;
                    case 2:
                        DeviceContainer.TargetDevice.MinorVersion = newMinor;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// If the container is missing or the stored year, month or day is 0, the current time is
        /// shown instead. Seconds are always 0, and stored values outside DateTime's ranges, such
        /// as month 13, make the constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public string Date
        {
            get
            {
                if ((DeviceContainer != null) && (DeviceContainer.LBus2Config.TdbVersion != null) &&
                    (DeviceContainer.LBus2Config.TdbVersion.Year != 0) && (DeviceContainer.LBus2Config.TdbVersion.Month != 0) && (DeviceContainer.LBus2Config.TdbVersion.Day != 0))
                {
                    DateTime dt = new DateTime((Int32)DeviceContainer.LBus2Config.TdbVersion.Year,
                                               (Int32)DeviceContainer.LBus2Config.TdbVersion.Month,
                                               (Int32)DeviceContainer.LBus2Config.TdbVersion.Day,
                                               (Int32)DeviceContainer.LBus2Config.TdbVersion.Hour,
                                               (Int32)DeviceContainer.LBus2Config.TdbVersion.Minute,
                                               0);
                    return dt.ToString("dd.MM.yyyy HH:mm");
                }
                else
                {
                    return System.DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                }
            }
        }
        /// <summary>
        /// Changing the description resets the safety checksum, as HostName, ConfigurationName and
        /// TrdpMemorySize do.
        /// </summary>
        public string Description
        {
            get { return DeviceContainer.LBus2Config.TdbVersion.Description; }
            set
            {
                if (value != DeviceContainer.LBus2Config.TdbVersion.Description)
                {
                    DeviceContainer.LBus2Config.TdbVersion.Description = value;
                    OnPropertyChanged("Description");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }   
        public string HostName
        {
            get { return DeviceContainer.HostName; }
            set
            {
                if (value != DeviceContainer.HostName)
                {
                    DeviceContainer.HostName = value;
                    OnPropertyChanged("HostName");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }
        /// <summary>
        /// Unlike HostName, changing Type does not reset the safety checksum.
        /// </summary>
        public string Type
        {
            get { return DeviceContainer.Type; }
            set
            {
                if (value != DeviceContainer.Type)
                {
                    DeviceContainer.Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// No datasets give an empty string, one gives just its Id, and several give each Id
        /// followed by "; ", e.g. ids 3 and 7 give "3; 7; ".
        /// </summary>
        public string DiagnosticDataSetStr
        {
            get
            {
                String dataSetStr = string.Empty;

                if ((null != DeviceContainer.DiagnosticDatasets)&&(0 != DeviceContainer.DiagnosticDatasets.Count()))
                {
                    if (1 != DeviceContainer.DiagnosticDatasets.Count())
                    {
                        foreach (DataSetContainer ds in this.DeviceContainer.DiagnosticDatasets)
                        {
                            dataSetStr += string.Format("{0}; ", ds.Id);
                        }
                        return dataSetStr;
                    }
                    else
                    {
                        return Convert.ToString(DeviceContainer.DiagnosticDatasets.FirstOrDefault().Id);
                    }
                }
                else
                {
                    return dataSetStr;
                }

            }
        }

        public List<TargetDevice> TargetDeviceList
        {
            get { return _tdlList; }
            private set
            {
                if (value != _tdlList)
                {
                    _tdlList = value;
                    OnPropertyChanged("TargetDeviceList");
                }
            }
        }

        /// <summary>
        /// Writes the target device type without resetting the safety checksum.
        /// </summary>
        public TargetDevice TargetDeviceType
        {
            get { return DeviceContainer.TargetDevice.Type; }
            set
            {
                if (value != DeviceContainer.TargetDevice.Type)
                {
                    DeviceContainer.TargetDevice.Type = value;
                    OnPropertyChanged("TargetDeviceType");
                }
            }
        }

        /// <summary>
        /// Reads the target device's version as "major.minor" and sends new text through
        /// VersionTargetDeviceString, which checks and parses it.
        /// </summary>
        public string VersionTargetDevice
        {
            get { return DeviceContainer.TargetDevice.MajorVersion.ToString() + "." + DeviceContainer.TargetDevice.MinorVersion.ToString(); }
            set
            {
                if (value != VersionTargetDevice)
                {
                    VersionTargetDeviceString = value;
                    OnPropertyChanged("VersionTargetDevice");
                }
            }
        }

        /// <summary>
        /// Same rules as VersionString, but parseVersion gets index 2, so the parts land on the
        /// target device's major and minor version.
        /// </summary>
        public string VersionTargetDeviceString
        {
            get
            {
                return VersionTargetDevice;
            }
            set
            {
                if (value != VersionTargetDevice)
                {
                    if ((IsDigitsOnly(value)) && (value.Sum(c => ((c == '.' || c == ',') ? 1 : 0)) <= 1))
                    {
                        parseVersion(value, 2);
                    }
                    OnPropertyChanged("VersionTargetDeviceString");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }

        public UInt32 TrdpMemorySize
        {
            get { return DeviceContainer.DeviceConfiguration.MemorySize; }
            set
            {
                if (value != DeviceContainer.DeviceConfiguration.MemorySize)
                {
                    DeviceContainer.DeviceConfiguration.MemorySize = value;
                    OnPropertyChanged("TrdpMemorySize");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }
        public string ConfigurationName
        {
            get { return DeviceContainer.LBus2Config.TdbVersion.ConfigurationName; }
            set
            {
                if (value != DeviceContainer.LBus2Config.TdbVersion.ConfigurationName)
                {
                    DeviceContainer.LBus2Config.TdbVersion.ConfigurationName = value;
                    OnPropertyChanged("ConfigurationName");
                    DeviceContainer.ResetSafetyChecksum();
                }
            }
        }

        /// <summary>
        /// Red while the safety checksum is marked dirty, black otherwise.
        /// </summary>
        public Brush SafetyCSumColor
        {
            get
            {   
                if (!IsDirtySafetyCSum)
                {
                    return Brushes.Black;
                }
                else
                {
                    return Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Follows the container's IsDirty flag, not IsDirtySafetyCSum, so the two checksum colours
        /// can differ.
        /// </summary>
        public Brush CSumColor
        {
            get
            {
                if (!DeviceContainer.IsDirty)
                {
                    return Brushes.Black;
                }
                else
                {
                    return Brushes.Red;
                }
            }
        }



        /// <summary>
        /// Stored in the container's FileProtection; the setter also announces SafetyCSumStr so the
        /// hex text follows the number.
        /// </summary>
        public UInt32 SafetyCSum
        {
            get { return DeviceContainer.LBus2Config.FileProtection.SafetyChecksum; }
            set
            {
                if (value != DeviceContainer.LBus2Config.FileProtection.SafetyChecksum)
                {
                    DeviceContainer.LBus2Config.FileProtection.SafetyChecksum = value;
                    OnPropertyChanged("SafetyCSum");
                    OnPropertyChanged("SafetyCSumStr");
                }
            }
        }

        /// <summary>
        /// Has no equality test, so every assignment announces both CSum and CSumStr, even with an
        /// unchanged value.
        /// </summary>
        public UInt16 CSum
        {
            get { return Checksum; }
            set
            {
                Checksum = value;
                OnPropertyChanged("CSum");
                OnPropertyChanged("CSumStr");
            }
        }

        /// <summary>
        /// Announces the property and its text only on a real change, but invokes IsDirtyChanged on
        /// every assignment.
        /// </summary>
        public bool IsDirtySafetyCSum
        {
            get { return DeviceContainer.IsDirtySafetyCSum; }
            set
            {
                if (value != DeviceContainer.IsDirtySafetyCSum)
                {
                    DeviceContainer.IsDirtySafetyCSum = value;
                    OnPropertyChanged("IsDirtySafetyCSum");
                    OnPropertyChanged("SafetyCSumStr");
                }
                if (IsDirtyChanged != null)
                {
                    IsDirtyChanged(value);
                }
            }
        }

        public String TdbLength
        {
            get { return DeviceContainer.Length.ToString(); }
        }


        #region Content implementation
        /// <summary>
        /// Built from Date, so an unset TDB timestamp shows the current time in the menu text.
        /// </summary>
        public override string MenuEntryName
        {
            get { return String.Format("Trdp [{0}]", Date); }
        }
        #endregion

        public bool HasDataSets
        {
            get 
            {
                return (DeviceContainer.DataSets.Count > 0);
            }
        }

        /// <summary>
        /// Setting null detaches OnDirtyChanged from the previous container; any non-null container
        /// gets it attached to both events. Of the derived properties, only TrdpMemorySize is
        /// announced here.
        /// </summary>
        public DeviceContainer DeviceContainer
        {
            get
            {
                return _deviceContainer;
            }
            set
            {
                if (value != _deviceContainer)
                {
                    if (value == null)
                    {
                        if (_deviceContainer != null)
                        {
                            _deviceContainer.IsDirtyChanged -= OnDirtyChanged;
                            _deviceContainer.ContentChanged -= OnDirtyChanged;
                        }
                    }
                    _deviceContainer = value;
                    if (_deviceContainer != null)
                    {
                        _deviceContainer.IsDirtyChanged += OnDirtyChanged;
                        _deviceContainer.ContentChanged += OnDirtyChanged;
                    }
                    OnPropertyChanged("DeviceContainer");
                    OnPropertyChanged("TrdpMemorySize");
                }
            }
        }

        /// <summary>
        /// The flag passed in is ignored; every container change re-announces the same fixed set of
        /// properties.
        /// </summary>
        private void OnDirtyChanged(bool obj)
        {
            OnPropertyChanged("Date");
            OnPropertyChanged("IsDirtySafetyCSum");
            OnPropertyChanged("SafetyCSum");
            OnPropertyChanged("SafetyCSumStr");
            OnPropertyChanged("CSumColor");
            OnPropertyChanged("DiagnosticDataSet");
            OnPropertyChanged("DiagnosticDataSetStr");
        }

        #region ICommand

        public ICommand ExportTDBCommand
        {
            get;
            set;
        }

        public ICommand RemoveAllDatasetsCommand
        {
            get;
            set;
        }
        public ICommand RemoveAllComParamsCommand
        {
            get;
            set;
        }
        public ICommand CopySafetyChecksumCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Only publishes ExportTdbEvent through the event aggregator; the export is done by
        /// whatever subscribes to it.
        /// </summary>
        protected void OnExportTDBCommand(object sender)
        {
            EventAggregator.GetEvent<ExportTdbEvent>().Publish(new ExportTdbEvent());
        }
        /// <summary>
        /// Does nothing unless the user answers Yes. Then it resets the safety checksum, removes
        /// the telegrams of every bus interface and sets every diagnostics DatasetId to 0 before
        /// the datasets themselves are removed.
        /// </summary>
        protected void OnRemoveAllDatasetsCommand(object sender)
        {
            String msgBoxText = "If you delete all DataSets the diagnostic DataSet and all Telegrams and its children will be deleted too. Do you want to continue?";
            if (MessageBox.Show(msgBoxText, "Warning", 
                                              System.Windows.MessageBoxButton.YesNo, 
                                              System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
            {
                DeviceContainer.ResetSafetyChecksum();

                foreach (BusInterfaceContainer bus in DeviceContainer.BusInterfaces)
                {
                    bus.RemoveAllTelegrams();
                }

                if ((DeviceContainer.LBus2Config.Entity.Diagnostics != null) && (DeviceContainer.LBus2Config.Entity.Diagnostics.Count() > 0))
                {
                    foreach (Diagnostics diag in DeviceContainer.LBus2Config.Entity.Diagnostics)
                    {
                        diag.DatasetId = 0;
                    }
                }

                DeviceContainer.RemoveAllDataSets();

                OnPropertyChanged("DiagnosticDataSet");
            }
        }
        /// <summary>
        /// Does nothing unless the user answers Yes; telegrams on every bus interface are removed
        /// before the com parameters.
        /// </summary>
        protected void OnRemoveAllComParamsCommand(object sender)
        {
            String msgBoxText = "If you delete all Com-Parameter all Telegrams and its children will be deleted too. Do you want to continue?";
            if (MessageBox.Show(msgBoxText, "Warning",
                                              System.Windows.MessageBoxButton.YesNo,
                                              System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
            {
                DeviceContainer.ResetSafetyChecksum();

                foreach (BusInterfaceContainer bus in DeviceContainer.BusInterfaces)
                {
                    bus.RemoveAllTelegrams();
                }

                DeviceContainer.RemoveAllComParameters();
            }
        }

        /// <summary>
        /// Copies eight uppercase hex digits without the "0x" prefix, e.g. 0x1A2B gives "00001A2B".
        /// </summary>
        protected void OnCopySafetyChecksumCommand(object sender)
        {
            Clipboard.SetData(DataFormats.Text, this.SafetyCSum.ToString("X8"));
        }
        
        #endregion

        #region INavigationAware
        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation request to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        /// <summary>
        /// Clears Results on each visit, then asks DatasetsHelper for the nesting depth with a
        /// limit of 5; if the depth it returns is above 5, a warning quoting the returned tree text
        /// is added.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            string treeStr;
            int depth = DatasetsHelper.DetermineDepth(DeviceContainer.DataSets.ToList(), 5, out treeStr);
            Results.Clear();
            if (depth > 5)
            {
                Inform(ResultCondition.Warning, "Dataset depth > 5 [" + treeStr + "]", bClearFirst: true);
            }
        }
        #endregion
    }
}
