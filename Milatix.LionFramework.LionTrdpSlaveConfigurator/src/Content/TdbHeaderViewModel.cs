/*
 * Exposes a TDB header for binding by reading and writing straight through to the assigned
 * DeviceContainer, mostly its LBus2Config.TdbVersion. Header setters call
 * DeviceContainer.ResetSafetyChecksum. The DeviceContainer setter subscribes to the container's
 * diagnostic, dirty and content events so that date and checksum bindings are re-notified.
 * Commands import an IODB file by clearing and reloading LBus2 devices from the LDD provider,
 * publish an export event, or remove all datasets or communication parameters together with their
 * telegrams and mappings. Navigating to the view checks the dataset nesting depth.
 */
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Microsoft.Practices.Prism.Regions;
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using System.Windows.Controls.Primitives;
using System.Reflection;
namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
  /// <summary>
  /// View model containing the header properties of a TDB.
  /// </summary>
  public class TdbHeaderViewModel : TdbBaseViewModel, ITdbHeaderViewModel, INavigationAware
  {
    /// <summary>Logger instance.</summary>
    private static readonly ILogger log = LoggerProvider.LoggerFor(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Backing value of CSum, kept only in this view model; unlike SafetyCSum it is not stored in
    /// DeviceContainer.
    /// </summary>
    private ushort Checksum;
    private DeviceContainer _deviceContainer = null;
    private Iodb _iodb = null;
    /// <summary>
    /// Fixed set of three target devices offered for selection; its setter is private and nothing
    /// in this class replaces the list.
    /// </summary>
    private List<TargetDevice> _tdlList = new List<TargetDevice> { TargetDevice.TCNLR, TargetDevice.TCNTG, TargetDevice.T155 };

    /// <summary>
    /// DeviceContainer is still null here, and most getters below dereference it without a check
    /// (only Date tests for null), so a container must be assigned before the view reads them.
    /// </summary>
    public TdbHeaderViewModel()
    {
      ImportIODBCommand = new RelayCommand(OnImportIODBCommand);
      ExportTDBCommand = new RelayCommand(OnExportTDBCommand);
      RemoveAllDatasetsCommand = new RelayCommand(OnRemoveAllDatasetsCommand);
      RemoveAllComParamsCommand = new RelayCommand(OnRemoveAllComParamsCommand);
    }

    /// <summary>
    /// The dataset id is ignored; any diagnostic change just re-notifies DiagnosticDataSet, which
    /// is read from the container.
    /// </summary>
    private void OnDiagnosticDataSetChanged(uint datasetId)
    {
      OnPropertyChanged("DiagnosticDataSet");
    }

    public event Action<bool> IsDirtyChanged;

    public string SafetyCSumStr
    {
      get
      {
        // Eight padded hex digits, e.g. 43981 gives 0x0000ABCD; a zero checksum while
        // IsDirtySafetyCSum is set shows as 0x00000000 (invalid).
        string safetyCSumStr = "0x" + SafetyCSum.ToString("X8");
        if (IsDirtySafetyCSum && SafetyCSum == 0)
        {
          safetyCSumStr += " (invalid)";
        }
        // Raised on every read so the brush refreshes together with the text, since
        // SafetyCSumColor depends on the same dirty flag.
        OnPropertyChanged("SafetyCSumColor");
        return safetyCSumStr;
      }
    }

    public string CSumStr
    {
      get
      {
        // Unpadded hex, unlike SafetyCSumStr: 6699 gives 0x1A2B and zero gives 0x0.
        return "0x" + Checksum.ToString("X");
      }
    }

    public string VersionString
    {
      get
      {
        return Version;
      }
      set
      {
        if (value != Version)
        {
          // Counts separators: "2.15" gives 1 and passes, "1.2.3" gives 2 and is rejected.
          int cnt = value.Sum(c => (c == ',' || c == '.') ? 1 : 0);
          // Only digits with at most one '.' or ',' reach parseVersion; other text is dropped
          // silently. The checksum is still reset and the change raised, so the view re-reads the
          // stored version.
          if (IsDigitsOnly(value) && cnt <= 1)
          {
            parseVersion(value);
          }
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("VersionString");
        }
      }
    }


    /// <summary>
    /// Accepts only 0 to 9, ',' and '.'; an empty string returns true.
    /// </summary>
    private bool IsDigitsOnly(string str)
    {
      foreach (char c in str)
      {
        if (c < '0' || c > '9')
          switch (c)
          {
            case (char)(','): continue;
            case (char)('.'): continue;
            default: return false;
          }
      }

      return true;
    }

    public string Version
    {
      get
      {
        // Shown as Major.Minor, so a stored 2 and 5 read as "2.5".
        return DeviceContainer.LBus2Config.TdbVersion.MajorVersion.ToString() + "." + DeviceContainer.LBus2Config.TdbVersion.MinorVersion.ToString();
      }
      set
      {
        // Routes through VersionString so that validation, parsing and the checksum reset happen
        // in one place.
        if (value != this.Version)
        {
          VersionString = value;
          OnPropertyChanged("VersionString");
        }
      }
    }

    /// <summary>
    /// Each part is written only if it parses as a byte: "300.1" keeps the major version and sets
    /// minor to 1. "2" sets major 2 and minor 0, because parsed2 stays true with mnv 0. "" keeps
    /// major and sets minor to 0 for the same reason.
    /// </summary>
    private void parseVersion(string version) 
    {
      byte mjv = 0;
      byte mnv = 0;
      string[] versions = version.Split(new char[] { '.', ',' });     
      Boolean parsed1 = true;
      Boolean parsed2 = true;
    
      if (versions.Length>0)
      {
        parsed1 = byte.TryParse(versions[0], out mjv);
      }
      if (versions.Length>1)
      {
        parsed2 = byte.TryParse(versions[1], out mnv);
      }
      if (parsed1) DeviceContainer.LBus2Config.TdbVersion.MajorVersion = mjv;
      if (parsed2) DeviceContainer.LBus2Config.TdbVersion.MinorVersion = mnv;
    }

    public string Date
    {
      get
      {
        // Falls back to the current time when there is no container, no TdbVersion, or a zero
        // year, month or day; seconds are not part of either result.
        if (DeviceContainer != null && DeviceContainer.LBus2Config.TdbVersion != null && DeviceContainer.LBus2Config.TdbVersion.Year != 0 && DeviceContainer.LBus2Config.TdbVersion.Month != 0 && DeviceContainer.LBus2Config.TdbVersion.Day != 0)
        {
          return new DateTime((int)DeviceContainer.LBus2Config.TdbVersion.Year, (int)DeviceContainer.LBus2Config.TdbVersion.Month, (int)DeviceContainer.LBus2Config.TdbVersion.Day, (int)DeviceContainer.LBus2Config.TdbVersion.Hour, (int)DeviceContainer.LBus2Config.TdbVersion.Minute, 0).ToString("dd.MM.yyyy HH:mm");
        }
        else
        {
          return DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }
      }
    }

    public string Description
    {
      get
      {
        return DeviceContainer.LBus2Config.TdbVersion.Description;
      }
      set
      {
        if (value != DeviceContainer.LBus2Config.TdbVersion.Description)
        {
          DeviceContainer.LBus2Config.TdbVersion.Description = value;
          // Each header edit invalidates the stored safety checksum through the container; the
          // setters below follow the same order.
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("Description");
        }
      }
    }

    public string HostName
    {
      get
      {
        return DeviceContainer.HostName;
      }
      set
      {
        if (value != DeviceContainer.HostName)
        {
          DeviceContainer.HostName = value;
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("HostName");
        }
      }
    }

    public string Type
    {
      get
      {
        return DeviceContainer.Type;
      }
      set
      {
        if (value != DeviceContainer.Type)
        {
          DeviceContainer.Type = value;
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("Type");
        }
      }
    }

    public DataSetContainer DiagnosticDataSet
    {
      get
      {
        return DeviceContainer.DiagnosticDataset;
      }      
    }

    public List<TargetDevice> TargetDeviceList
    {
      get
      {
        return _tdlList;
      }
      private set
      {
        if (value != _tdlList)
        {
          _tdlList = value;
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("TargetDeviceList");
        }
      }
    }

    public TargetDevice TargetDeviceType
    {
      get
      {
        return DeviceContainer.TargetDevice.Type;
      }
      set
      {
        if (value != DeviceContainer.TargetDevice.Type)
        {
          DeviceContainer.TargetDevice.Type = value;
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("TargetDeviceType");
        }
      }
    }

    public string ConfigurationName
    {
      get
      {
        return DeviceContainer.LBus2Config.TdbVersion.ConfigurationName;
      }
      set
      {
        if (value != DeviceContainer.LBus2Config.TdbVersion.ConfigurationName)
        {
          DeviceContainer.LBus2Config.TdbVersion.ConfigurationName = value;
          DeviceContainer.ResetSafetyChecksum();
          OnPropertyChanged("ConfigurationName");
        }
      }
    }

    public Brush SafetyCSumColor
    {
      get
      {
        return IsDirtySafetyCSum ? Brushes.Red : Brushes.Black;
      }
    }

    public Brush CSumColor
    {
      get
      {
        // Red while the container reports unsaved changes.
        return DeviceContainer.IsDirty ? Brushes.Red : Brushes.Black;
      }
    }

    /// <summary>
    /// Stored in the container's file protection block. Unlike the header setters, writing it does
    /// not reset the checksum, and it also notifies SafetyCSumStr so the formatted text updates.
    /// </summary>
    public uint SafetyCSum
    {
      get
      {
        return DeviceContainer.LBus2Config.FileProtection.SafetyChecksum;
      }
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

    public ushort CSum
    {
      get
      {
        return Checksum;
      }
      set
      {
        // No equality guard: every assignment raises both notifications, even for the same value.
        Checksum = value;
        OnPropertyChanged("CSum");
        OnPropertyChanged("CSumStr");
      }
    }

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
        // Sits outside the guard, so it is raised on every assignment, including one that leaves
        // the flag unchanged.
        if (IsDirtyChanged != null) IsDirtyChanged(value);
      }
    }

    public string TdbLength
    {
      get
      {
        return DeviceContainer.Length.ToString();
      }
    }

    public override string MenuEntryName
    {
      get
      {
        // Uses Date, so a header without a stored date shows the current time in the form Trdp
        // [dd.MM.yyyy HH:mm].
        return String.Format("Trdp [{0}]", Date);
      }
    }

    public bool HasDataSets
    {
      get
      {
        return DeviceContainer.DataSets.Count > 0;
      }
    }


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
          // Handlers are detached from the previous container only when the new value is null.
          if (value == null && _deviceContainer != null)
          {
            _deviceContainer.IsDiagnosticChanged -= OnDiagnosticDataSetChanged;
            _deviceContainer.IsDirtyChanged -= OnDirtyChanged;
            _deviceContainer.ContentChanged -= OnDirtyChanged;
          }
          _deviceContainer = value;
          if (_deviceContainer != null)
          {
            // IsDirtyChanged and ContentChanged share OnDirtyChanged, so either event refreshes
            // the date and safety-checksum bindings.
            _deviceContainer.IsDiagnosticChanged += OnDiagnosticDataSetChanged;
            _deviceContainer.IsDirtyChanged += OnDirtyChanged;
            _deviceContainer.ContentChanged += OnDirtyChanged;
          }
          OnPropertyChanged("DeviceContainer");
          // Date and DiagnosticDataSet come from the container, so a new container requires both
          // to be re-read.
          OnPropertyChanged("Date");
          OnPropertyChanged("DiagnosticDataSet");
        }
      }
    }

    /// <summary>
    /// The flag value is ignored; the four bindings are simply re-read from the container.
    /// </summary>
    private void OnDirtyChanged(bool obj)
    {
      OnPropertyChanged("Date");
      OnPropertyChanged("IsDirtySafetyCSum");
      OnPropertyChanged("SafetyCSum");
      OnPropertyChanged("SafetyCSumStr");
    }


    /// <summary>
    /// Gets the IODB.
    /// </summary>
    public Iodb IODB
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
          OnPropertyChanged("IODB");
        }
      }
    }


    public ICommand ImportIODBCommand
    {
      get;
      set;
    }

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


    protected void OnImportIODBCommand(Object sender)
    {
      Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
      dialog.Filter = "IODB-Files| *.iodb|All | *.*";
      dialog.FilterIndex = 0;
      dialog.Multiselect = false;

      if (dialog.ShowDialog() == true)
      {
        string selectedPath = dialog.FileName;
        IIodbDataProvider iodbDataProvider = ServiceLocator.Instance.Resolve<IIodbDataProvider>();
        Iodb iodb = null;

        try
        {
          iodb = iodbDataProvider.Get(selectedPath);
        }
        catch (Exception ex)
        {
          Inform(ResultCondition.Error, "Error loading IODB-File '" + selectedPath + "': " + ex.Message, false);
          return;
        }
        if (iodb != null)
        {
          // Asks only when the container has unsaved changes and already holds LBus2 devices;
          // answering No returns before anything is modified.
          if (DeviceContainer.IsDirty && DeviceContainer.LBus2Config.LBus2Devices.Count > 0)
          {
            var result = MessageBox.Show("Import may changes the current configuration. Continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.No) return;
          }

          // IsValid is evaluated first, so Lines[0] is read only for a valid file.
          if (iodb.IsValid && iodb.Lines[0].StartCoupler is BusCouplerDevice)
          {
            // These two coupler ids only trigger a warning; the import continues.
            if (iodb.Lines[0].StartCoupler.Id == "102" || iodb.Lines[0].StartCoupler.Id == "100")
            {
              MessageBox.Show("Import-File contains MVB-Module", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // The first line's start coupler picks the target: id 1103 selects TCNLR and any other
            // id selects TCNTG. This must happen before ImportIodb, which adds the target device
            // and loads each device for this type.
            if (iodb.Lines[0].StartCoupler.Id == "1103")
            {
              TargetDeviceType = TargetDevice.TCNLR;
            }
            else
            {
              TargetDeviceType = TargetDevice.TCNTG;
            }
            IODB = iodb;
            OnPropertyChanged("Vehicle");
            OnPropertyChanged("DeviceAddress");
            OnPropertyChanged("IoStationNumber");
            DeviceContainer.ResetSafetyChecksum();
            ImportIodb(iodb, selectedPath);
          }
          else
          {
            MessageBox.Show("Can't import File because it is not valid.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
          }
        }
        else
        {
          Inform(ResultCondition.Error, "No IODB-File '" + selectedPath + "' loaded.", false);
        }
      }
    }

    protected void ImportIodb(Iodb iodb, string selectedPath)
    {
      // Post-incremented once per imported IoDevice across all lines, so two devices on the first
      // line and three on the second get addresses 1 to 5; as a byte it wraps to 0 after 255.
      byte logicalDeviceAddress = 1;

      // Existing devices and module information are cleared first, so the import replaces the
      // configuration rather than merging into it.
      DeviceContainer.LBus2Config.RemoveAllLBus2Devices();
      DeviceContainer.LBus2Config.RemoveAllModuleInformation();
      DeviceContainer.AddTargetDevice(TargetDeviceType);

      ILddDataProvider provider = ServiceLocator.Instance.Resolve<ILddDataProvider>();

      List<PowerSupplyDevice> psDevices = new List<PowerSupplyDevice>();
      // The LDD devices are split into power supplies and bus couplers, and both lists are passed
      // to every module-information load below.
      provider.GetAllDevices().Where(d => d is PowerSupplyDevice).ToList().ForEach(i => psDevices.Add(i as PowerSupplyDevice));

      List<BusCouplerDevice> bc = new List<BusCouplerDevice>();
      provider.GetAllDevices().Where(d => d is BusCouplerDevice).ToList().ForEach(i => bc.Add(i as BusCouplerDevice));


      for (int lineCounter = 0; lineCounter < iodb.Lines.Count; lineCounter++)
      {
        Line line = iodb.Lines[lineCounter];

        // Module information is loaded only for lines that contain devices.
        if (line.Devices.Any())
        {
          // A missing or unparsable power supply id loads module 0.
          ushort psModuleId = 0;
          if (line.StartPowerSupply != null)
          {
            UInt16.TryParse(line.StartPowerSupply.Id, out psModuleId);
          }
          DeviceContainer.LBus2Config.LoadSingleModuleInformationFromLDD(psModuleId, bc, psDevices);

          // Falls back to the power supply id only when the line has no start coupler; an
          // unparsable coupler id becomes 0, since TryParse writes 0 on failure.
          ushort startCouplerModuleId = psModuleId;
          if (line.StartCoupler != null)
          {
            UInt16.TryParse(line.StartCoupler.Id, out startCouplerModuleId);
          }
          DeviceContainer.LBus2Config.LoadSingleModuleInformationFromLDD(startCouplerModuleId, bc, psDevices);
        }

        for (int deviceCounter = 0; deviceCounter < line.Devices.Count; deviceCounter++)
        {
          Data.Model.Device device = line.Devices[deviceCounter];

          // Exact type match, so subclasses of IoDevice are skipped and do not use up an address.
          if (device.GetType() == typeof(IoDevice))
          {
            UInt16 moduleId = 0;
            UInt16.TryParse(device.Id, out moduleId);

            DeviceContainer.LBus2Config.LoadSingleLBus2DeviceFromLDD(moduleId, logicalDeviceAddress++, null, TargetDeviceType);

            // Changes are applied after each device, and once more for the whole container at the
            // end while it stays marked dirty.
            DeviceContainer.LBus2Config.ApplyChanges();
          }
        }
      }
      DeviceContainer.ApplyAllChangesKeepDirty();
    }


    protected void OnExportTDBCommand(Object sender)
    {
      // Only publishes ExportTdbEvent; the export itself is left to the subscribers of the event
      // aggregator.
      EventAggregator.GetEvent<ExportTdbEvent>().Publish(new ExportTdbEvent());
    }

    protected void OnRemoveAllDatasetsCommand(Object sender)
    {
      if (MessageBox.Show("If you delete all DataSets the diagnostic DataSet and all Telegrams and its children will be deleted too. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
      {
        // Telegrams and IO mappings are removed first, then the diagnostic entry's dataset id is
        // set to 0, and only after that the datasets themselves.
        DeviceContainer.ResetSafetyChecksum();

        foreach (var interfaceContainer in DeviceContainer.BusInterfaces)
        {
          interfaceContainer.RemoveAllTelegrams();
        }

        if (DeviceContainer.LBus2Config.IoMappings.Any())
        {
          DeviceContainer.LBus2Config.RemoveAllIoMappings();
        }

        if (DeviceContainer.LBus2Config.SafeIoMappings.Any())
        {
          DeviceContainer.LBus2Config.RemoveAllSafeIoMappings();
        }

        // Reset diagnostic dataset...
        var diagnostic = DeviceContainer.LBus2Config.Entity.Diagnostics?.FirstOrDefault();
        // A file may have no diagnostics entry; then there is none to reset.
        if (diagnostic != null)
          diagnostic.DatasetId = 0;

        DeviceContainer.RemoveAllDataSets();
        // DiagnosticDataSet is read from the container, so the view has to re-read it after the
        // removal.
        OnPropertyChanged("DiagnosticDataSet");
      }
    }

    protected void OnRemoveAllComParamsCommand(Object sender)
    {
      if (MessageBox.Show("If you delete all Com-Parameter all Telegrams and its children will be deleted too. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
      {
        // Same cleanup as removing all datasets, except that datasets and the diagnostic entry are
        // kept and the communication parameters are removed last.
        DeviceContainer.ResetSafetyChecksum();

        foreach (var interfaceContainer in DeviceContainer.BusInterfaces)
        {
          interfaceContainer.RemoveAllTelegrams();
        }

        if (DeviceContainer.LBus2Config.IoMappings.Any())
        {
          DeviceContainer.LBus2Config.RemoveAllIoMappings();
        }

        if (DeviceContainer.LBus2Config.SafeIoMappings.Any())
        {
          DeviceContainer.LBus2Config.RemoveAllSafeIoMappings();
        }

        DeviceContainer.RemoveAllComParameters();
      }
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      // Returning true lets Prism reuse this instance for every navigation to the view.
      return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {      
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
      string deepestPath;
      // Checks the dataset nesting against a limit of 5; deepestPath names the deepest path found.
      int depth = DatasetsHelper.DetermineDepth(DeviceContainer.DataSets.ToList(), 5, out deepestPath);
      // Earlier results are cleared on each visit, so the warning shows only while the depth still
      // exceeds 5.
      Results.Clear();
      if (depth > 5)
      {
        Inform(ResultCondition.Warning, "Dataset depth > 5 [" + deepestPath + "]", true);
      }
    }
  }
}
