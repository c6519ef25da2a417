/*
 * Backs one open calculator file shown as a tab. It loads a saved IODB or builds an empty one with
 * three lines, then recomputes weight, power, validity and device counts each time the container
 * reports a content change. It reacts to application-wide events (save, save as, close, close all,
 * delete key, module commands), and most handlers act only when the event's Guid matches this tab.
 * CreateCalculator must run before most members, because they read Iodb without a null check.
 * SaveFile writes the container and then reloads it through CreateCalculator. CloseFile closes the
 * report windows, removes the tab's views from their regions and calls Cleanup, which drops four
 * subscriptions and the container.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;

using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
	public class SafeCcuCalculatorViewModel : TabViewModel, ISafeCcuCalculatorViewModel, IRegionMemberLifetime
	{
		#region members
			/// <summary>
			/// One logger shared by every instance, keyed to the declaring type that reflection
			/// reports for the current method; used for load, save, close and report errors.
			/// </summary>
			private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

			/// <summary>
			/// Backing value for IsDeviceSelected; its setter also refreshes whether
			/// DeleteSelectedCommand can run.
			/// </summary>
			private bool _isDeviceSelected;
			/// <summary>
			/// Number shown after NewFileTag in the header and suggested names while the file has
			/// no name, e.g. NewFileTag + " 3".
			/// </summary>
			private int _newFileId;
			/// <summary>
			/// Identity of this tab: handlers compare incoming event Guids with it, and CloseFile
			/// uses it as the key for the tab's view and toolbox view.
			/// </summary>
			private Guid _guid;
			private bool _isSelected;

            /// <summary>
            /// Set by ValidateContent after rounding to two decimals; not computed anywhere else in
            /// this class.
            /// </summary>
            private double _systemWeight;
            private double _systemPowerConsumption;
            private double _currentPowerConsumption;

            /// <summary>
            /// The container being edited. It is null until CreateCalculator succeeds and again
            /// after Cleanup.
            /// </summary>
            private Milatix.LionFramework.LionIoStationConfigurator.IodbContainer _iodb;
            private Milatix.LionFramework.LionIoStationConfigurator.DeviceWizardWindow _deviceWizard = new Milatix.LionFramework.LionIoStationConfigurator.DeviceWizardWindow();
		#endregion // members
		
		#region ctors
			public SafeCcuCalculatorViewModel()
			{
				// These handlers compare the event's Guid with this tab's Guid, which is assigned
				// a few lines below; events arriving before that compare against an empty Guid.
				EventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(OnCloseSelectedFile);
				EventAggregator.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllFiles);
				EventAggregator.GetEvent<ModuleCommandEvent>().Subscribe(OnModuleCommand);
				EventAggregator.GetEvent<DeletePressedEvent>().Subscribe(OnDeletePressed);

				// A new Guid per instance, so two tabs showing the same file still tell their
				// events apart.
				Guid = Guid.NewGuid();

				ZoomInCommand = new RelayCommand(OnZoomInCommand);
				ZoomOutCommand = new RelayCommand(OnZoomOutCommand);

				CloseCommand = new RelayCommand(OnCloseCommand);
				// Can-execute depends on a loaded Iodb and a selected device; the IsDeviceSelected
				// setter raises RaiseCanExecuteChanged so bound controls refresh.
				DeleteSelectedCommand = new RelayCommand(OnDeleteSelectedItem, OnCanDeleteSelectedItem);
				DeleteAllCommand = new RelayCommand(OnDeleteAllItems);

				EventAggregator.GetEvent<SaveSelectedFileEvent>().Subscribe(OnSaveSelectedFile);
				EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Subscribe(OnSaveSelectedFileAs);

				// Resolved once here; CreateCalculator reads files through it and SaveFile writes
				// them through it.
				IodbDataProvider = ServiceLocator.Instance.Resolve<IIodbDataProvider>();
				if (_iodb != null)
				{
					_iodb.IsDirtyChanged += _iodb_IsDirtyChanged;
				}

			}
			/// <summary>
			/// Finalizer: runs on the garbage collector's finalizer thread, writes a trace line and
			/// calls Cleanup, which unsubscribes events and sets Iodb to null.
			/// </summary>
			~SafeCcuCalculatorViewModel()
			{
				System.Diagnostics.Trace.WriteLine(">>>>>>SafeCcuCalculator ViewModel terminated Guid " + Guid.ToString());
				Cleanup();
			}
		#endregion // ctors

		#region properties

			public bool IsDeviceSelected
			{
				get { return _isDeviceSelected; }
				set
				{
					// Notifies and re-queries the delete command only on a real change, so
					// repeated selection updates cause no extra UI work.
					if (value != _isDeviceSelected)
					{
						_isDeviceSelected = value;
						OnPropertyChanged("IsDeviceSelected");
						((RelayCommand)DeleteSelectedCommand).RaiseCanExecuteChanged(new EventArgs());
					}
				}
			}

			// Region manager for subRegions (S1 Iodb - S2 Device Properties
			public IRegionManager SubRegionManager { get; set; }
			public ISafeCcuCalculatorToolboxViewModel ToolboxViewModel { get; set; }
			public object ToolboxView { get; set; }

			private bool _isActive = true;
			/// <summary>
			/// Starts true. CloseFile sets it to false once, which also clears KeepAlive so the
			/// region can drop the view; CloseFile's teardown runs only while it is still true.
			/// </summary>
			public bool IsActive
			{
				get { return _isActive; }
				set
				{
					if (value != _isActive)
					{
						_isActive = value;
						// Keeps the region lifetime flag in step with the tab's active state.
						KeepAlive = value;
						OnPropertyChanged("IsActive");
					}
				}
			}

			// define lifetime of view
			private bool _keepAlive = true;
			/// <summary>
			/// Read by the region through IRegionMemberLifetime: when it is false, the region
			/// removes the view on deactivation. Each get and set is traced.
			/// </summary>
			public bool KeepAlive
			{
				get 
				{
					System.Diagnostics.Trace.WriteLine("Get SafeCcuCalculator VM KeepAlive " + _keepAlive.ToString());
					return _keepAlive; 
				}
				set
				{
					_keepAlive = value;
					System.Diagnostics.Trace.WriteLine("Set SafeCcuCalculator VM KeepAlive " + _keepAlive.ToString());
					OnPropertyChanged("VM KeepAlive");
				}
			}

			/// <summary>
			/// Private, so it can only be set from inside this class; the constructor sets it from
			/// the service locator.
			/// </summary>
			private IIodbDataProvider IodbDataProvider { get; set; }

			/// <summary>
			/// Only a change raises PropertyChanged; the header is not rebuilt here, UpdateHeader
			/// has to run for that.
			/// </summary>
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

			private bool _canClose = true;
			public bool CanClose
			{
				get { return _canClose; }
				set
				{
					if (value != _canClose)
					{
						_canClose = value;
						OnPropertyChanged("CanClose");
					}
				}
			}

			private bool _canFloat = true;
			public bool CanFloat
			{
				get { return _canFloat; }
				set
				{
					if (value != _canFloat)
					{
						_canFloat = value;
						OnPropertyChanged("CanFloat");
					}
				}
			}

			/// <summary>The reports opened for this file, each in its own window; they close with the file.</summary>
			private readonly List<IReportViewModel> _reports = new List<IReportViewModel>();

			private string _filename = String.Empty;
			/// <summary>
			/// True while _filename is empty. Once SaveFile succeeds, Filename is set and the tab
			/// counts as a saved file.
			/// </summary>
			public bool IsNewFile { get { return _filename.Length == 0; } }

			public Guid Guid
			{
				get { return _guid; }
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
			/// Setting true publishes SelectedFilenameChangedEvent and shows the toolbox even when
			/// the value was already true. It reads Iodb.IsDirty, so a container must be loaded
			/// first.
			/// </summary>
			public bool IsSelected
			{
				get { return _isSelected; }
				set
				{
					if (value != _isSelected)
					{
						_isSelected = value;
						OnPropertyChanged("IsSelected");
					}

					System.Diagnostics.Trace.WriteLine("SafeCcuCalculator IsSelected >>>> " + _isSelected.ToString());
					if (_isSelected== true)
					{
						// The label for an unsaved file is NewFileTag, a space and NewFileId; the
						// suggested name also appends FileExtension. A saved file sends its full
						// Filename for both.
						EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(
							new SelectedFilenameChangedEvent()
							{
								Filename = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : Filename,
								IsDirty = Iodb.IsDirty,
								Guid = Guid,
								SaveFileFilter = ModuleDefinitions.FileFilter,
								ModuleID = ModuleDefinitions.ModuleId,
								SuggestedName = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
							});

						IRegionManager reg1 = ServiceLocator.Instance.Resolve<IRegionManager>();

						try
						{
							// The toolbox view is added to the shared "Toolbox" region the first
							// time and only activated afterwards, so it never appears twice.
							if (reg1.Regions["Toolbox"].Views.Contains(ToolboxView) == false)
							{
								reg1.Regions["Toolbox"].Add(ToolboxView);
							}
							else
							{
								reg1.Regions["Toolbox"].Activate(ToolboxView);
							}
						}
						catch (Exception ee)
						{
							System.Diagnostics.Trace.WriteLine("Toolbox Navigation failed");
							ee.ToString();
						}

						System.Diagnostics.Trace.WriteLine("RequestNavigate NavigationView T" + Guid.ToString());
					}
				}
			}

			/// <summary>
			/// Starts at 1.0. The zoom commands move it in steps of 0.5 and keep it within
			/// ZoomMin..ZoomMax, so from the start the reachable values are 0.5, 1.0 … 4.0.
			/// </summary>
			private float _zoomFactor = 1.0f;
			public float ZoomFactor
			{
				get { return _zoomFactor; }
				set
				{
					if (value != _zoomFactor)
					{
						_zoomFactor = value;
						OnPropertyChanged("ZoomFactor");
					}
				}
			}

			private float _zoomMin = 0.5f;
			public float ZoomMin
			{
				get { return _zoomMin; }
				set
				{
					if (value != _zoomMin)
					{
						_zoomMin = value;
						OnPropertyChanged("ZoomMin");
					}
				}
			}

			private float _zoomMax = 4.0f;
			public float ZoomMax
			{
				get { return _zoomMax; }
				set
				{
					if (value != _zoomMax)
					{
						_zoomMax = value;
						OnPropertyChanged("ZoomMax");
					}
				}
			}

			public double SystemWeight
			{
				get { return _systemWeight; }
				set
				{
					if (value != _systemWeight)
					{
						_systemWeight = value;
						OnPropertyChanged("SystemWeight");
					}
				}
			}

			/// <summary>
			/// Computed on each read, with no backing field, so ValidateContent raises the
			/// notification for it by name.
			/// </summary>
			public int TotalDeviceCount
			{
				get
				{
					if (Iodb == null)
						return 0;

					return Iodb.DeviceList.Count;
				}
			}

			/// <summary>
			/// Counts only containers whose Device is an IoDevice; couplers and supplies are
			/// excluded.
			/// </summary>
			public int IoDeviceCount
			{
				get
				{
					if (Iodb == null)
						return 0;

					return Iodb.DeviceList.Where(d => d.Device is IoDevice).Count();
				}
			}

            /// <summary>
            /// ValidateContent replaces the whole collection instead of editing it, so bindings see
            /// the new list through PropertyChanged.
            /// </summary>
            private ObservableCollection<LineInfo> _lineInfos = new ObservableCollection<LineInfo>();
            public ObservableCollection<LineInfo> LineInfos
            {
                get { return _lineInfos; }
                set
                {
                    if (value != _lineInfos)
                    {
                        _lineInfos = value;
                        OnPropertyChanged("LineInfos");
                    }
                }
            }

			public double SystemPowerConsumption
			{
				get { return _systemPowerConsumption; }
				set
				{
					if (value != _systemPowerConsumption)
					{
						_systemPowerConsumption = value;
						OnPropertyChanged("SystemPowerConsumption");
					}
				}
			}

			/// <summary>
			/// No equality check: every assignment raises PropertyChanged, even with the same name.
			/// </summary>
			public string Filename
			{
				get { return _filename; }
				set
				{
					_filename = value;
					OnPropertyChanged("Filename");
				}
			}

			public double CurrentPowerConsumption
			{
				get { return _currentPowerConsumption; }
				set
				{
					if (value != _currentPowerConsumption)
					{
						_currentPowerConsumption = value;
						OnPropertyChanged("CurrentPowerConsumption");
					}
				}
			}

			/// <summary>
			/// Attaches the dirty-state handler to each new non-null container, so the header
			/// follows IsDirty. Assigning null, as Cleanup does, attaches nothing.
			/// </summary>
			public IodbContainer Iodb
			{
				get { return _iodb; }
                set
                {
                    if (_iodb != value)
                    {
                        _iodb = value;
                        OnPropertyChanged("Iodb");

						if (_iodb != null)
						{
							_iodb.IsDirtyChanged += _iodb_IsDirtyChanged;
						}

                    }
                }
			}

			public ICommand ZoomInCommand { get; set; }
			public ICommand ZoomOutCommand { get; set; }
			public ICommand CloseCommand { get; set; }
			public ICommand DeleteSelectedCommand { get; set; }
			public ICommand DeleteAllCommand { get; set; }

		#endregion // properties

		#region methods

			/// <summary>
			/// Adds cloned SafetyLevel2 modules with direction "2" and digital outputs to the
			/// planned list. The configured voltage range must cover [min, max], compared after
			/// truncation to int. Needed modules = ceil(required channels / outputs per module),
			/// minus the modules of that kind already in the list.
			/// </summary>
			private static void CreateDigitalSil2Output(Dictionary<string, int> DigitalSil2OutputRequirements, List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, List<Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>> DiDoDevices, string range, double min, double max)
			{
				// Counts planned modules that already meet the same criteria, so calling this
				// again for another range doesn't duplicate modules that can serve it.
				int existingDidoModuleCount = DiDoDevices.Where(d => d.Device.SafetyLevel == SiLevel.SafetyLevel2 &&
																d.Device.Io.Direction == "2" &&
																d.Device.Io.Capability.DigitalOutputChannelCount > 0 &&
																(int)d.Device.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
																(int)d.Device.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max).Count();
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel2 &&
																d.Io.Direction == "2" &&
																d.Io.Capability.DigitalOutputChannelCount > 0 &&
																(int)d.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
																(int)d.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max);
				// Picks the first matching catalog entry in list order, not the one with the best
				// channel count.
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					// Modules are added only when the chosen device also has digital inputs;
					// otherwise nothing is added.
					if (device.Io.Capability.DigitalInputChannelCount > 0)
					{
						int reqCnt = 0;
						// Throws KeyNotFoundException when the requirements dictionary has no
						// entry for this range.
						reqCnt = DigitalSil2OutputRequirements[range];
						int noDi = reqCnt;
						// Ceiling division: 10 channels on a 4-output module gives (10+3)/4 = 3
						// modules; with 1 already planned, 2 are added. A negative result adds
						// nothing.
						noDi += device.Io.Capability.DigitalOutputChannelCount - 1;
						noDi /= device.Io.Capability.DigitalOutputChannelCount;
						noDi -= existingDidoModuleCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							// Throws InvalidOperationException once the list reaches
							// MaxIoDevicesTotal; modules added before the throw stay in the list.
							if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							// Each entry gets its own device.Clone() result. A Clone result that
							// is not an IoDevice gives a container with a null device.
							DiDoDevices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>(device.Clone() as Milatix.LionFramework.Data.Model.IoDevice));
						}
					}
				}
			}

			/// <summary>
			/// Input counterpart of CreateDigitalSil2Output, but it does not subtract modules
			/// already planned. Example: 9 inputs on an 8-input module gives (9+7)/8 = 2 modules.
			/// </summary>
			private static void CreateDigitalSil2Input(Dictionary<string, int> DigitalSil2InputRequirements, List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, List<Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>> DiDoDevices, string range, double min, double max)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel2 &&
																d.Io.Direction == "2" &&
																d.Io.Capability.DigitalInputChannelCount > 0 &&
																(int)d.Io.Configuration.DigitalInputChannelVoltageMinimum <= (int)min &&
																(int)d.Io.Configuration.DigitalInputChannelVoltageMaximum >= (int)max);
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.DigitalInputChannelCount > 0)
					{
						int noDi = DigitalSil2InputRequirements[range];
						noDi += device.Io.Capability.DigitalInputChannelCount - 1;
						noDi /= device.Io.Capability.DigitalInputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							DiDoDevices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>(device.Clone() as Milatix.LionFramework.Data.Model.IoDevice));
						}
					}
				}
			}

			private void CreateDigitalSil0Output(List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, DeviceWizardEntry deviceEntry, double min, double max)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel0 &&
																d.Io.Direction == "1" &&
																d.Io.Capability.DigitalOutputChannelCount > 0 &&
																(int)d.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
																(int)d.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max);
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.DigitalOutputChannelCount > 0)
					{
						int noDi;
						noDi = deviceEntry.Channels;
						noDi += device.Io.Capability.DigitalOutputChannelCount - 1;
						// Example: 20 channels on a 16-output module gives (20+15)/16 = 2 modules;
						// 0 channels gives 0.
						noDi /= device.Io.Capability.DigitalOutputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							Iodb.Lines[0].Devices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device));
						}
					}
				}
			}

			/// <summary>
			/// Analog modules match on VoltageAnalogType. A range code that RangeToAnalogType
			/// doesn't know maps to Unknown and matches only devices configured as Unknown.
			/// </summary>
			private static void CreateAnalogSil2Input(Dictionary<string, int> AnalogSil2InputRequirements, List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, List<Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>> DiDoDevices, string range)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel2 &&
																d.Io.Direction == "2" &&
																d.Io.Capability.AnalogInputChannelCount > 0 &&
																d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(range));
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.AnalogInputChannelCount > 0)
					{
						int reqCnt = 0;
						reqCnt = AnalogSil2InputRequirements[range];
						int noDi = reqCnt;
						noDi += device.Io.Capability.AnalogInputChannelCount - 1;
						noDi /= device.Io.Capability.AnalogInputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							DiDoDevices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.IoDevice>(device.Clone() as Milatix.LionFramework.Data.Model.IoDevice));
						}
					}
				}
			}

			/// <summary>
			/// Relay modules are chosen with no voltage or range filter: the first SafetyLevel0
			/// entry with direction "1" and relay outputs. Example: 5 relays on a 4-relay module
			/// gives 2 modules.
			/// </summary>
			private void CreateRelay(List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel0 &&
																d.Io.Direction == "1" &&
																d.Io.Capability.RelaisOutputCount > 0);
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.RelaisOutputCount > 0)
					{
						int noDi;
						noDi = deviceEntry.Channels;
						noDi += device.Io.Capability.RelaisOutputCount - 1;
						noDi /= device.Io.Capability.RelaisOutputCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							Iodb.Lines[0].Devices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device));
						}
					}
				}
			}

			/// <summary>
			/// Digital inputs for SafetyLevel0 use direction "0", while the SafetyLevel0 outputs
			/// use "1".
			/// </summary>
			private void CreateDigitalSil0Input(List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, DeviceWizardEntry deviceEntry, double min, double max)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel0 &&
																d.Io.Direction == "0" &&
																d.Io.Capability.DigitalInputChannelCount > 0 &&
																(int)d.Io.Configuration.DigitalInputChannelVoltageMinimum <= (int)min &&
																(int)d.Io.Configuration.DigitalInputChannelVoltageMaximum >= (int)max);
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.DigitalInputChannelCount > 0)
					{
						int noDi;
						noDi = deviceEntry.Channels;
						noDi += device.Io.Capability.DigitalInputChannelCount - 1;
						noDi /= device.Io.Capability.DigitalInputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							Iodb.Lines[0].Devices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device));
						}
					}
				}
			}

			/// <summary>
			/// The range comes from the wizard entry's SelectedRange, not from a dictionary key as
			/// in CreateAnalogSil2Input.
			/// </summary>
			private void CreateAnalogSil0Output(List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel0 &&
																d.Io.Direction == "1" &&
																d.Io.Capability.AnalogOutputChannelCount > 0 &&
																d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(deviceEntry.SelectedRange));
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.AnalogOutputChannelCount > 0)
					{
						int noDi;
						noDi = deviceEntry.Channels;
						noDi += device.Io.Capability.AnalogOutputChannelCount - 1;
						noDi /= device.Io.Capability.AnalogOutputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							Iodb.Lines[0].Devices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device));
						}
					}
				}
			}

			private void CreateAnalogSil0Input(List<Milatix.LionFramework.Data.Model.IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
			{
				IEnumerable<IoDevice> didoDevices = ioDevices.Where(d => d.SafetyLevel == SiLevel.SafetyLevel0 &&
																d.Io.Direction == "0" &&
																d.Io.Capability.AnalogInputChannelCount > 0 &&
																d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(deviceEntry.SelectedRange));
				if (didoDevices.Count() > 0)
				{
					IoDevice device = didoDevices.FirstOrDefault();
					if (device.Io.Capability.AnalogInputChannelCount > 0)
					{
						int noDi;
						noDi = deviceEntry.Channels;
						noDi += device.Io.Capability.AnalogInputChannelCount - 1;
						noDi /= device.Io.Capability.AnalogInputChannelCount;
						for (int cnt = 0; cnt < noDi; ++cnt)
						{
							if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
								throw new InvalidOperationException();
							Iodb.Lines[0].Devices.Add(new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device));
						}
					}
				}
			}

			private void DeterminePowerSupply(ILddDataProvider ldd)
			{
				List<PowerSupplyDevice> supplies = new List<PowerSupplyDevice>();
				// Sorted ascending by rated current, so the first supply that fits is the smallest
				// adequate one.
				ldd.GetAllDevices().Where(d => d is PowerSupplyDevice).OrderBy(p => GetPowerSupplyCurrent(p)).ToList().ForEach(i => supplies.Add(i as PowerSupplyDevice));
				double totalCurrent = 0.0;
				// first device is the coupler with power consumption
				totalCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[0].StartCoupler.Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[0].StartCoupler.Device.General.PowerConsumption.CurrentUnit);
				foreach (Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device> dc in Iodb.Lines[0].Devices)
				{
					if (dc.Device is IoDevice)
					{
						totalCurrent += UnitConverter.GetCurrentInAmpere(dc.Device.General.PowerConsumption.MaxCurrent, dc.Device.General.PowerConsumption.CurrentUnit);
					}
				}
				PowerSupplyDevice device = null;
				foreach (PowerSupplyDevice supply in supplies)
				{
					// Strict comparison: with supplies of 2 A, 5 A and 10 A, a total of 4.2 A
					// picks 5 A, and a total of exactly 5 A skips it and picks 10 A.
					if (totalCurrent < GetPowerSupplyCurrent(supply))
					{
						device = supply;
						break;
					}
				}
				if (device == null)
				{
					// When no supply exceeds the total (12 A against a 10 A maximum), the largest
					// one is used anyway.
					device = supplies.OrderByDescending(p => GetPowerSupplyCurrent(p)).FirstOrDefault();
				}
				Iodb.Lines[0].StartPowerSupply = new Milatix.LionFramework.LionIoStationConfigurator.DeviceContainer<Milatix.LionFramework.Data.Model.Device>(device.Clone() as Milatix.LionFramework.Data.Model.Device);
			}

		#endregion

		#region Command handling

			/// <summary>
			/// Invokes when Zoomin command received
			/// </summary>
			/// <param name="obj"></param>
			protected void OnZoomInCommand(object obj)
			{
				// At 3.5 the zoom goes to 4.0; at 4.0 the step would reach 4.5, above ZoomMax, so
				// nothing changes.
				if (ZoomFactor + 0.5f <= ZoomMax)
				{
					ZoomFactor += 0.5f;
				}
			}

			/// <summary>
			/// Invokes when ZoomOut command received
			/// </summary>
			/// <param name="obj"></param>
			protected void OnZoomOutCommand(object obj)
			{
				// Mirror of zoom in: at 0.5 a further step would go below ZoomMin, so the factor
				// stays.
				if (ZoomFactor - 0.5f >= ZoomMin)
				{
					ZoomFactor -= 0.5f;
				}
			}

			/// <param name="obj">void</param>
			protected void OnCloseCommand(object obj)
			{
				// A modified file is not closed here; this publishes a SaveRequest carrying the
				// Guid and names, and the tab stays open.
				if (Iodb.IsDirty) // setup file is modified
				{
					SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();
					saveRequest.Publish(
						new SaveRequest()
						{
							Guid = Guid,
							Filename = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : Filename,
							IsNewFile = IsNewFile,
							SaveAsFilter = ModuleDefinitions.FileFilter,
							SuggestedName = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
						});
				}
				else                // device file is not modified -> close directly
				{
					CloseFile();
				}
			}

			/// <param name="obj">void</param>
			protected void OnDeleteAllItems(object obj)
			{
				if (Iodb != null)
				{
					// A modal confirmation comes first. Clearing empties each line's supply,
					// couplers and devices, but the lines themselves remain.
					if (MessageBox.Show(Application.Current.MainWindow, "Are you sure to delete all devices?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						foreach (LineContainer line in Iodb.Lines)
						{
							line.StartPowerSupply = null;
							line.StartCoupler = null;
							line.Devices.Clear();
							line.EndCoupler = null;
						}
					}
				}
			}

			/// <param name="obj">void</param>
			protected bool OnCanDeleteSelectedItem(object obj)
			{
				// Both conditions are needed: a selection can only be deleted when a container is
				// loaded and something in it is selected.
				return Iodb != null && IsDeviceSelected;
			}

			/// <param name="obj">void</param>
			protected void OnDeleteSelectedItem(object obj)
			{
				if (Iodb != null)
				{
					// Lines are scanned in order, and within a line the order is supply, start
					// coupler, devices, end coupler. The first selected item found is removed and
					// the method returns, so one call deletes one item.
					foreach (LineContainer line in Iodb.Lines)
					{
						if (line.StartPowerSupply != null && line.StartPowerSupply.IsSelected)
						{
							// SelectNext runs before the removal, so the selection can move on
							// from an item that is still in the container.
							Iodb.SelectNext(line.StartPowerSupply);
							line.StartPowerSupply = null;
							return;
						}
						if (line.StartCoupler !=null && line.StartCoupler.IsSelected)
						{
							Iodb.SelectNext(line.StartCoupler);
							line.StartCoupler = null;
							return;
						}
						DeviceContainer<Milatix.LionFramework.Data.Model.Device> device = line.Devices.FirstOrDefault(i => i != null && i.IsSelected);
						if (device != null)
						{
							Iodb.SelectNext(device);
							line.Devices.Remove(device);
							return;
						}
						if (line.EndCoupler != null && line.EndCoupler.IsSelected == true)
						{
							Iodb.SelectNext(line.EndCoupler);
							line.EndCoupler = null;
							return;
						}
					}
				}
			}

			private void OnDeletePressed(DeletePressedEvent eventData)
			{
				// Every open file receives the Delete key; only the file on view deletes its selection.
				if (IsSelected)
					DeleteSelectedCommand.Execute(null);
			}

			private void Iodb_SelectionChanged()
			{
				// Recomputed from the whole DeviceList on each selection change; the setter raises
				// notifications only on a real change.
				IsDeviceSelected = (Iodb != null && Iodb.DeviceList.Where(d => d.IsSelected == true).Count() > 0);
			}
			private void Iodb_ContentChanged(bool obj)
			{
				// The event's bool argument is ignored. Any content change triggers revalidation
				// and a new toolbox count.
				if (Iodb != null)
				{
					ValidateContent();
					CalculateDeviceCount();
				}
			}

			private void _iodb_IsDirtyChanged(bool obj)
			{
				// Rebuilds the header so the "*" marker follows the dirty flag.
				UpdateHeader();
			}

			/// <param name="eventInfo">void</param>
			protected void OnCloseSelectedFile(CloseSelectedFileEvent eventInfo)
			{
				System.Diagnostics.Trace.WriteLine(Filename + " CloseSelected IsSelected " + IsSelected.ToString());

				// Every open tab receives this event; only the tab whose Guid matches acts on it.
				if (eventInfo.Guid == Guid)
				{
					// A null SaveBeforeClose means the user has not been asked yet. True saves and
					// then closes, unless the save failed and left the file dirty; false closes
					// without saving.
					if (Iodb.IsDirty && eventInfo.SaveBeforeClose == null)
					{
						SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();
						saveRequest.Publish(
							new SaveRequest()
							{
								Guid = Guid,
								Filename = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : Filename,
								IsNewFile = IsNewFile,
								SaveAsFilter = ModuleDefinitions.FileFilter,
								SuggestedName = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
							});
					}
					else
					{
						if (eventInfo.SaveBeforeClose == true)
						{
							// Saves under SaveAsFilename. On failure SaveFile marks the file dirty
							// again, so the early return keeps the tab open.
							SaveFile(eventInfo.SaveAsFilename);
							if (Iodb.IsDirty)
							{
								return;
							}
						}
						CloseFile();
					}
				}
			}

			protected void OnCloseAllFiles(CloseAllFilesEvent eventInfo)
			{
				// No Guid filter here: every open tab handles close-all. Clean tabs, and tabs with
				// no container, close at once; modified ones publish a SaveRequest.
				if (Iodb != null && Iodb.IsDirty)
				{
					SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();
					saveRequest.Publish(
						new SaveRequest()
						{
							Guid = Guid,
							Filename = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : Filename,
							IsNewFile = IsNewFile,
							SaveAsFilter = ModuleDefinitions.FileFilter,
							SuggestedName = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
						});
				}
				else
				{
					CloseFile();
				}
			}


			protected void OnModuleCommand(ModuleCommandEvent eventInfo)
			{
				// Both the module id and the Guid must match, so commands meant for other modules
				// or other tabs are ignored.
				if (eventInfo.ModuleId == ModuleDefinitions.ModuleId && eventInfo.Guid == Guid)
				{
					if (eventInfo.ModuleCommandId == (int)ModuleCommand.CreateReport)
					{
						// IsValid is set by ValidateContent; an incomplete or faulty configuration
						// shows a message instead of a report.
						if (Iodb.IsValid == false)
						{
							MessageBox.Show("IODB is not complete or contains errors. Correct this first.");
						}
						else
						{
							CreateReport();
						}
					}
					else if (eventInfo.ModuleCommandId == (int)ModuleCommand.DeleteAll)
					{
						DeleteAllCommand.Execute(null);
					}
				}
			}

			protected void OnSaveSelectedFile(SaveSelectedFileEvent eventInfo)
			{
				if (eventInfo.Guid == Guid)
				{
					// A file with no name asks for a target through a save-as request, with a
					// suggested name such as NewFileTag + " 3" + FileExtension.
					if (string.IsNullOrEmpty(Filename) == true)
					{
						EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent()
						{
							SaveAsFilter = ModuleDefinitions.FileFilter,
							SuggestedName = ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension
						});
					}
					else
					{
						SaveFile(Filename);
					}
				}
			}

			protected void OnSaveSelectedFileAs(SaveSelectedFileAsEvent eventInfo)
			{
				System.Diagnostics.Trace.WriteLine("SaveSelectedAs IsSelected " + IsSelected.ToString());

				// The chosen name is passed straight to SaveFile, which sets Filename only if the
				// write succeeds.
				if (eventInfo.Guid == Guid)
				{
					SaveFile(eventInfo.Filename);
				}
			}

		#endregion // Command handling

		#region public API

			/// <summary>
			/// Builds Iodb from _filename when one is set, or otherwise creates a new IODB, then
			/// wires the handlers and runs a first validation. SaveFile calls it again after each
			/// successful write. Any exception is logged and gives false; by then Iodb may already
			/// have been replaced.
			/// </summary>
			public bool CreateCalculator()
			{
				bool result = false;

				try
				{
					if (!string.IsNullOrEmpty(_filename))
					{
						// load from IODB
						IodbContainer container = new IodbContainer(IodbDataProvider.Get(_filename));
						// Loaded files are padded to at least three lines; files with more lines
						// keep them all.
						while (container.Entity.Lines.Count < 3)
						{
							container.Entity.Lines.Add(new Line());
						}

						container.Init();
						// Assigning through the property attaches the dirty-state handler to the
						// new container.
						Iodb = container;
						Iodb.Reset();

						var ilddVersionCheck = ServiceLocator.Instance.Resolve<ILddVersionCheck>();

						if (ilddVersionCheck != null)
						{
							// Only the two old-version results change anything: an unused change
							// is applied silently, and a used one is applied only if the user
							// agrees.
							LddCheckResult chk = ilddVersionCheck.CheckVersion(Iodb);
							if (chk == LddCheckResult.OldVersionButNotUsed)
							{
								ilddVersionCheck.ApplyIodbChanges(Iodb);
							}
							else if (chk == LddCheckResult.OldVersionAndUsed)
							{
								if (MessageBox.Show(Application.Current.MainWindow, "Some devices in the LDD have been changed to a new version. Update IODB?", "Update required", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
								{
									ilddVersionCheck.ApplyIodbChanges(Iodb);
								}
							}
						}
					}
					else
					{
						// A new IODB is stamped with the current LDD version and creation time and
						// gets three empty lines.
						Iodb iodb = new Iodb();
						ILddDataProvider ldd = ServiceLocator.Instance.Resolve<ILddDataProvider>();
						iodb.LddVersion = ldd.GetLddVersion();
						iodb.CreationDate = DateTime.Now;
						iodb.Lines.Add(new Line());
						iodb.Lines.Add(new Line());
						iodb.Lines.Add(new Line());
						Iodb = new IodbContainer(iodb);
						Iodb.Init();
						Iodb.Reset();
					}

					// Detaching before attaching keeps a handler from being attached twice if this
					// container already has it.
					Iodb.ContentChanged -= Iodb_ContentChanged;
					Iodb.ContentChanged += Iodb_ContentChanged;

					Iodb.SelectionChanged -= Iodb_SelectionChanged;
					Iodb.SelectionChanged += Iodb_SelectionChanged;

					// The header and the first validation need Iodb set, so they come after the
					// container is in place.
					UpdateHeader();

					ValidateContent();
					CalculateDeviceCount();

					result = true;
				}
				catch (Exception e)
				{
					log.Error("Error on opening IODB " + Filename, e);
				}

				return result;
			}

            /// <summary>
            /// Rated current of a power supply in amperes, taken from the first Voltage entry only;
            /// 0.0 for other devices or a supply with no voltage entries.
            /// </summary>
            protected static double GetPowerSupplyCurrent(Device device)
            {
                double current = 0.0;
                if (device is PowerSupplyDevice)
                {
                    Voltage voltage = ((PowerSupplyDevice)device).PowerSupply.Voltage.FirstOrDefault();
                    if (voltage != null)
                    {
                        current = UnitConverter.GetCurrentInAmpere(voltage.MaxCurrentValue, voltage.CurrentUnit);
                    }
                }
                return current;
            }

			/// <summary>
			/// Exact, case-sensitive match: "U" gives VoltageAnalog, while "u" or an unknown code
			/// gives Unknown.
			/// </summary>
			protected static AnalogType RangeToAnalogType(string range)
			{
				if (range == "U")
					return AnalogType.VoltageAnalog;
				if (range == "I")
					return AnalogType.CurrentAnalog;
				if (range == "PT100")
					return AnalogType.PT100;
				if (range == "PT1000")
					return AnalogType.PT1000;
				return AnalogType.Unknown;
			}

			/// <summary>
			/// Creates the temp file and the splash screen on the calling thread, renders the PDF
			/// on a thread-pool thread, then returns to the UI thread to open the report window. An
			/// IOException while creating the temp file shows a message and no report.
			/// </summary>
			protected void CreateReport()
			{
				string tmp;
				try
				{
					tmp = Path.GetTempFileName();
					WaitForReport.CreateSplashScreen("Creating Report...");
					//Render the report in another thread
					ThreadPool.QueueUserWorkItem(d =>
					{
                        // Runs on a thread-pool thread, so an exception while the document is
                        // built counts as a failed report instead of escaping.
                        bool created = false;
                        try
                        {
                            // The generator writes into tmp and reports success; its fourth
                            // argument is passed as 0.0.
                            created = SafeCcuCalculatorPdfReportGenerator.CreateReport(tmp, Iodb, Filename, 0.0, SystemPowerConsumption, LineInfos);
                        }
                        catch (Exception e)
                        {
                            log.Error("Report not created", e);
                        }

						//When complete back to MainWindows thread to create the ReportView and display it in the tab
						Application.Current.Dispatch(() =>
						{
							EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());

							// A failed report opens no window; its empty temporary file goes.
							if (!created)
							{
								// A failed render leaves only the empty temp file, so it is
								// deleted here.
								File.Delete(tmp);
								return;
							}

							IReportViewModel viewModel = ServiceLocator.Instance.Resolve<IReportViewModel>();
							viewModel.PdfFile = new Uri(tmp, UriKind.Absolute);
							viewModel.Title = "IODB Report: " + this.Header;
							// Detaching before attaching keeps the PDF delete handler from running
							// twice for one window.
							viewModel.CloseWindow -= iodbReportViewModel_CloseWindow;
							viewModel.CloseWindow += iodbReportViewModel_CloseWindow;

							ReportView newView = new ReportView(viewModel);
							viewModel.View = newView;
							ReportWindow window = new ReportWindow(viewModel, newView);

							viewModel.CurrentView = "SafeCcuCalculatorView";
							window.Owner = Application.Current.MainWindow;
							window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
							window.ShowInTaskbar = false;
							window.Show();
							// Recorded so that CloseFile can close this report window when the
							// file closes.
							_reports.Add(viewModel);

						});
					}
					);

				}
				catch (IOException e)
				{
					log.Error("Report not created", e);
					MessageBox.Show("Report cannot be created.");
					return;
				}
			}

			private void iodbReportViewModel_CloseWindow(IReportViewModel viewModel, object view)
			{
				// Deletes the report's PDF when its window closes, using the local path of the
				// file URI.
				File.Delete(viewModel.PdfFile.LocalPath);
			}

			protected void UpdateHeader()
			{
				if (_filename.Length > 0)
				{

					// For "dir\\name.ext" the header is "name.ext*" when dirty and "name.ext "
					// when clean; Iodb must be loaded.
					Header = Path.GetFileName(_filename) + (Iodb.IsDirty ? "*" : " ");
				}
				else
				{
					Header = ModuleDefinitions.NewFileTag + " " + NewFileId + (Iodb.IsDirty ? "*" : " ");
				}

				// Publishes the current name and dirty state each time, whether or not this tab is
				// the one on view.
				EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(
					new SelectedFilenameChangedEvent()
					{
						Filename = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : Filename,
						IsDirty = Iodb.IsDirty,
						Guid = Guid,
						SaveFileFilter = ModuleDefinitions.FileFilter,
						ModuleID = ModuleDefinitions.ModuleId,
						SuggestedName = IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
					} );
			}

			/// <summary>
			/// Stamps the update time, fills an empty Author from the Windows identity, applies
			/// pending edits and writes. On success it adopts the name and reloads; on failure or
			/// exception it marks the file dirty and asks for a save-as.
			/// </summary>
			protected void SaveFile(string filename)
			{
				try
				{
					Iodb.LastUpdateDate = DateTime.Now;

					// Author is read without a null check, so the entity must carry a non-null
					// author string.
					if (Iodb.Author.Length == 0)
					{
						try
						{
							Iodb.Author = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
						}
						catch (Exception e)
						{
							log.Error("Could not determine username");
							e.ToString();
						}
					}

					Iodb.ApplyChanges();
					if (IodbDataProvider.AddOrUpdate(filename, Iodb.Entity))
					{
						Filename = filename;
						// The reload replaces Iodb with a new container read back from the written
						// file, so the state on screen is what was saved.
						if (CreateCalculator())
						{ 
							log.Info("Iodb saved successfully " + Filename);
						}
						else
						{
							MessageBox.Show("Can't open IODB file " + Filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
					else
					{
						// SetDirty keeps the tab marked modified, which is what makes
						// OnCloseSelectedFile stay open after a failed save.
						Iodb.SetDirty();
						EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent()
						{
							SaveAsFilter = ModuleDefinitions.FileFilter,
							SuggestedName = Filename
						});
					}
					System.Diagnostics.Trace.WriteLine("IODB saved - dirty: " + Iodb.IsDirty.ToString());
				}
				catch (Exception e)
				{
					log.Error("Exception on saving Iodb", e);
					e.ToString();
					Iodb.SetDirty();
					EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent()
					{
						SaveAsFilter = ModuleDefinitions.FileFilter
						,
						SuggestedName = Filename
					});
				}
			}

			protected void CloseFile()
			{
				// FileClosedEvent goes out first, carrying whether this tab was on view, before
				// any teardown.
				EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent() { Guid = Guid, IsSelected = IsSelected });

				try
				{
					// The reports shown in their own windows close through their own command.
					foreach (var report in _reports)
					{
						// Reports opened in their own windows close through their own command;
						// errors here are logged and teardown goes on.
						report.CloseCommand.Execute(0);
					}
					// A report shown in the sub-region is closed through its view model; a null
					// SubRegionManager lands in the catch below.
					if (SubRegionManager.Regions[IodbRegionNames.IodbReport].Views.Count() > 0)
					{
						ReportView oldView = (ReportView)SubRegionManager.Regions[IodbRegionNames.IodbReport].Views.First();
						IReportViewModel vm = oldView.DataContext as IReportViewModel;
						if (vm != null)
						{
							vm.CloseCommand.Execute(0);
						}
					}
				}
				catch(Exception e)
				{
					log.Error("Exception while closing", e);
				}

				// The IsActive guard makes the teardown run once; a second call only republishes
				// FileClosedEvent.
				if (IsActive)
				{
					// The tab's view is resolved by its Guid string, and its toolbox view below by
					// "T" followed by the Guid.
					SafeCcuCalculatorView view = ServiceLocator.Instance.Resolve<SafeCcuCalculatorView>(Guid.ToString());
					IRegionManager reg = ServiceLocator.Instance.Resolve<IRegionManager>();

					// Clearing IsActive also clears KeepAlive, so the region lifetime behavior can
					// release the view.
					IsActive = false; // VM is now deleted from all regions
					view.KeepAlive = false;
					view.DataContext = null;

					try
					{
						// Checking Contains before Remove avoids removing a view that was never
						// added; an ArgumentException is traced and ignored.
						if (reg.Regions["File"].Views.Contains(view))
						{
							reg.Regions["File"].Remove(view);
						}
					}
					catch (ArgumentException aex)
					{
						System.Diagnostics.Trace.WriteLine("View was not registered");
						aex.ToString();
					}

					try
					{
						object toolboxView = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());

						if (reg.Regions["Toolbox"].Views.Contains(toolboxView))
						{
							reg.Regions["Toolbox"].Remove(toolboxView);
						}

					}
					catch (ArgumentException aex)
					{
						System.Diagnostics.Trace.WriteLine("Toolbox View was not registered");
						aex.ToString();
					}

					// Cleanup runs after the views are gone, so no handler fires into a tab that
					// is half torn down.
					Cleanup();
					view.DataContext = null;
					view = null;

					GC.Collect();
				}
			}

			/// <summary>
			/// Drops the four file event subscriptions and the container. After this, members that
			/// read Iodb without a null check must not run.
			/// </summary>
			private void Cleanup()
			{
				// remove eventhandler when file is closed
				EventAggregator.GetEvent<CloseSelectedFileEvent>().Unsubscribe(OnCloseSelectedFile);
				EventAggregator.GetEvent<CloseAllFilesEvent>().Unsubscribe(OnCloseAllFiles);
				EventAggregator.GetEvent<SaveSelectedFileEvent>().Unsubscribe(OnSaveSelectedFile);
				EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Unsubscribe(OnSaveSelectedFileAs);

				Iodb = null;
			}

		private void ValidateContent()
			{
	double systemWeight = 0.0;
	double consumption = 0.0;
	double current = 0.0;
	ObservableCollection<LineInfo> lineInfo = new ObservableCollection<LineInfo>();
	IodbConstraintValidator.ValidateContent(Iodb, ref lineInfo, out systemWeight, out consumption);

	// Rounded to two decimals for display, e.g. 12.3456 becomes 12.35.
	SystemWeight = Math.Round(systemWeight, 2);
	SystemPowerConsumption = Math.Round(consumption, 2);
	// The local current is never passed to the validator, so CurrentPowerConsumption is 0.0 after
	// each validation.
	CurrentPowerConsumption = current;
	LineInfos = lineInfo;

	DeviceContainer<Device> error = Iodb.DeviceList.FirstOrDefault(d => d.Errors.Count > 0);
	Iodb.IsValid = Iodb.DeviceList.Count > 0 && Iodb.Lines[0].StartPowerSupply != null && Iodb.Lines[0].StartCoupler != null && error == null;

	// These counts are computed on read, so bindings are told by name that they may have changed.
	OnPropertyChanged("TotalDeviceCount");
	OnPropertyChanged("IoDeviceCount");

	IsDeviceSelected = (Iodb != null && Iodb.DeviceList.Where(d => d.IsSelected == true).Count() > 0);
}
			/// <summary>
			/// Resets each toolbox module's count to 0. Each container then gets the number of
			/// containers sharing its device Id, and that number goes to the toolbox module
			/// matching both Id and OrderNumber. Example: three containers with one Id each get 3.
			/// Modules not used in the file stay at 0.
			/// </summary>
			private void CalculateDeviceCount()
			{
				if (Iodb != null)
				{
					if (ToolboxViewModel != null)
					{
						ToolboxViewModel.Modules.ToList().ForEach(m => { m.DeviceCount = 0; });
					}

					foreach (DeviceContainer<Device> dc in Iodb.DeviceList)
					{
						// Runs a full scan for each container, so the work grows with the square
						// of the device count.
						int count = dc.DeviceCount = Iodb.DeviceList.Where(d => d.Device.Id == dc.Device.Id).Count();

						if (ToolboxViewModel != null)
						{
							DeviceContainer<Device> module = ToolboxViewModel.Modules.Where(d => d.Device.Id == dc.Device.Id && d.Device.OrderNumber == dc.Device.OrderNumber).FirstOrDefault();
							if (module != null)
							{
								module.DeviceCount = count;
							}
						}
					}
				}
			}
        #endregion // methods
	}

}
