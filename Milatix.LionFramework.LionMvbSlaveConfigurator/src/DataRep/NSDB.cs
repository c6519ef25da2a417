/*
 * A view model for one NSDB configuration: it keeps the header, MVBC and version records, the port
 * container and the station, and shows them to the WPF UI through properties that raise change
 * notifications. Edits go through setters that set IsDirty, which stamps the header date and
 * zeroes both checksums and the web server version. The commands import an IODB file or clear
 * ports, PV names or signals in bulk. ImportIODB lines up the station's modules with the IODB's
 * IoDevices, and every outcome is collected in a ResultPresenterVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows;
using System.Globalization;
using Milatix.LionFramework.Infrastructure;
using WPF = System.Windows.Media;
using Milatix.LionFramework.Data.Model;

using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;
using Milatix.LionFramework.Data.Provider.Interface;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    public class NSDB : NsdbVMBase
    {
        #region CONSTANTS

        /// <summary>
        /// Warning limits used only by CheckConsistency; going over one adds a Warning result and
        /// blocks nothing.
        /// </summary>
        private const int MaxSoucePVNameNumber = 254;
        private const int MaxSinkPVNameNumber = 254;
        private const int MaxSignalNumber = 128;

        #endregion

        #region VARIABLES

        /// <summary>
        /// Backing value for SafetyCSum; set to 0 in the constructor and set to 0 again each time
        /// IsDirty is set to true.
        /// </summary>
        uint uiSafetyChecksum;
        ushort Checksum;

        /// <summary>
        /// Backing value for BaseCycle, which starts at 16; the BaseCycle setter treats nonzero
        /// multiples of 16 as regular.
        /// </summary>
        public ushort BasicPeriod_ms;

        public PortContainer PC;
        public NSDBHeaderRec NsdbHdr;
        public NSDBMVBCRecord MVBCRec;
        public NSDBVersionRec VersionRec;

        /// <summary>
        /// Key of the companion PV names (ident and checksum) as read from the file, taken before
        /// any load warning dirties the NSDB; null for a new NSDB.
        /// </summary>
        public string LoadedIdent;

        #endregion

        #region PROPERTIES


        /// <summary>
        /// Assigning through the property runs RefreshInfoList, so the results panel is cleared and
        /// then shows only the new set.
        /// </summary>
        ResultSet _NSDBResultSet;
        /// <summary>
        /// Collects results from Imports, Exports, Creations, Deletions
        /// </summary>
        public ResultSet NSDBResultSet
        {
            get { return _NSDBResultSet; }
            set
            {
                _NSDBResultSet = value;
                RefreshInfoList();
            }
        }

        public EAStation Station { get; internal set; }


        bool _bIsDirty;
        /// <summary>
        /// Raised on every assignment to IsDirty, including one that does not change the value.
        /// </summary>
        public event Action<bool> IsDirtyChanged;

        public DeviceDataVolumeContainer DeviceDataVolumeCol { get; set; }


        #endregion

        #region BINDINGS

        /// <summary>
        /// White while BaseCycle is a nonzero multiple of 16, coral otherwise.
        /// </summary>
        WPF.Brush _BaseCycleBackground = WPF.Brushes.White;

        /// <summary>
        /// Holds a decimal number as text; it is reset to "0" whenever the NSDB becomes dirty.
        /// </summary>
        string webServerVersion = String.Empty;

        #endregion
        #region REPORTING

        /// <summary>
        /// Collects result of import, export, configuration checks
        /// </summary>
        ResultPresenterVM _Results = new ResultPresenterVM();



        #endregion

        /// <summary>
        /// The header is created before PC and Station, and both of those get this instance;
        /// _Results comes from its field initializer, so it already exists when the last line
        /// triggers RefreshInfoList.
        /// </summary>
        public NSDB()
            : base()
        {
            uiSafetyChecksum = 0;

            NsdbHdr = new NSDBHeaderRec();
            PC = new PortContainer(this);
            Station = new EAStation(this);


            MVBCRec = new NSDBMVBCRecord();
            VersionRec = new NSDBVersionRec();

            this.BasicPeriod_ms = 16;

            CmdImport = new RelayCommand(DoImportCmd);

            CmdRemoveAllPorts = new RelayCommand(DoCmdRemoveAllPorts);
            CmdRemoveAllPVNames = new RelayCommand(DoCmdRemoveAllPVNames);
            CmdRemoveAllSignals = new RelayCommand(DoCmdRemoveAllSignals);

            // Set through the property, not the field, so the results panel starts out cleared and
            // filled from an empty set.
            NSDBResultSet = new ResultSet();
        }


        public string NSDBIdent
        {
            get
            {
                // Datum is the header date as dd.MM.yyyy, so the identifier and the menu entry
                // name change each time IsDirty is set to true.
                return "NSDB [" + Datum + "]";
            }
        }
        public override string  MenuEntryName { get { return NSDBIdent; } }

        #region NSDB: Checksum & Config

        public string SafetyCSumStr
        {
            get
            {
                // Uppercase hex without leading zeros, e.g. 6699 gives "0x1A2B". Setting IsDirty
                // to true zeroes the value and flags it, which always adds " (invalid)".
                string sStr = "0x" + this.uiSafetyChecksum.ToString("X");
                if ((IsDirtySafetyCSum) && (this.SafetyCSum == 0))
                    sStr += " (invalid)";

                // Raised from inside the getter, so the colour binding refreshes every time the
                // text is read.
                OnPropertyChanged("SafetyCSumColor");

                return sStr;
            }
        }

        public uint SafetyCSum
        {
            get
            {
                return this.uiSafetyChecksum;
            }
            set
            {
                this.uiSafetyChecksum = value;
                OnPropertyChanged("SafetyCSum");
                OnPropertyChanged("SafetyCSumStr");
            }
        }

        public string CSumStr
        {
            get
            {
                // Uppercase hex without padding, e.g. a checksum of 255 shows as "0xFF".
                return "0x" + this.Checksum.ToString("X");
            }
        }
        public ushort CSum
        {
            get
            {
                return this.Checksum;
            }
            set
            {
                this.Checksum = value;
                OnPropertyChanged("CSum");
                OnPropertyChanged("CSumStr");
            }
        }
        /// <summary>
        /// Red while dirty; the IsDirty setter raises CSumColor whenever the flag flips.
        /// </summary>
        public Brush CSumColor
        {
            get
            {
                if (IsDirty)
                    return Brushes.Red;
                else
                    return Brushes.Black;
            }
        }


        public string NSDBLength
        {
            get
            {
                return NsdbHdr.LenNSDB.ToString();
            }
        }
        /// <summary>
        /// Reads and writes NsdbHdr.LenNSDB directly, and also notifies NSDBLength, which shows the
        /// same value as text.
        /// </summary>
        public int HeaderNSDBLength
        {
            get { return NsdbHdr.LenNSDB; }
            set
            {
                NsdbHdr.LenNSDB = value;
                OnPropertyChanged("HeaderNSDBLength");
                OnPropertyChanged("NSDBLength");
            }
        }

        /// <summary>
        /// Version of the NSDB itself
        /// </summary>
        public string Version
        {
            get { return (this.NsdbHdr.nVersionHigh.ToString() + "." + this.NsdbHdr.nVersionLow.ToString()); }
            // Compares against the current "high.low" text and leaves the parsing to
            // NsdbHdr.SetVersionString; a real change marks the NSDB dirty, and that zeroes the
            // checksums.
            set
            {
                if (value != Version)
                {
                    NsdbHdr.SetVersionString(value);
                    this.IsDirty = true;
                    this.IsDirtySafetyCSum = true;
                    OnPropertyChanged("Version");
                }
            }
        }

        public string Datum
        {
            get { return (this.NsdbHdr.Datum.ToString("dd.MM.yyyy")); }
        }

        public UInt16 DeviceAddress
        {
            get { return this.MVBCRec.DeviceAddress; }
            set
            {
                // Only a different value counts as an edit. ImportIODB also writes here, with
                // addresses below 4096.
                if (this.MVBCRec.DeviceAddress != value)
                {
                    MVBCRec.DeviceAddress = value;
                    OnPropertyChanged("DeviceAddress");

                    this.IsDirty = true;
                    this.IsDirtySafetyCSum = true;
                }
            }
        }

        public WPF.Brush BaseCycleBackground
        {
            get { return _BaseCycleBackground; }
            set
            {
                if (value != _BaseCycleBackground)
                {
                    _BaseCycleBackground = value;
                    OnPropertyChanged("BaseCycleBackground");
                }
            }
        }

        public ushort BaseCycle
        {
            get { return this.BasicPeriod_ms; }
            // Before storing, every port's STS is scaled by value/16; if any product goes over
            // 65535, a warning is shown and BasicPeriod_ms stays unchanged.
            set
            {
                if (this.BasicPeriod_ms != value)
                {
                    bool bSafe = true;

                    if (this.PC != null && this.PC.PortListSortedView != null)
                    {
                        // check the STS ratio of every port against the new base cycle
                        foreach (Port p in this.PC.PortListSortedView)
                        {
                            // Floating-point division, so non-multiples give a fractional factor.
                            // E.g. value 32 with STS 40000 gives 2 × 40000 = 80000, which is over
                            // the limit; value 24 with STS 40000 gives 60000, which passes.
                            if ((value / 16.0)*p.STS > 65535)
                            {
                                MessageBox.Show("The ratio between STS and the Base-Cycle is over the limit. Port:" + p.Ident, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                bSafe = false;
                            }
                        }
                    }
                    if (bSafe == true)
                    {
                        this.BasicPeriod_ms = value;
                        // Low four bits all zero and a nonzero value mean a multiple of 16: 16 and
                        // 48 give white, 20 or 0 give coral.
                        if (this.BasicPeriod_ms > 0 && ((this.BasicPeriod_ms & 0xF) == 0))
                            this.BaseCycleBackground = WPF.Brushes.White;
                        else
                            this.BaseCycleBackground = WPF.Brushes.Coral;

                        OnPropertyChanged("BaseCycle");
                    }
                    this.IsDirty = true;
                    this.IsDirtySafetyCSum = true;

                }
            }
        }

        /// <summary>
        /// Notifications fire only when the flag flips, but the true branch runs on every
        /// assignment of true: it restamps the date, zeroes both checksums and resets
        /// WebServerVersion. Setting false leaves the checksums and IsDirtySafetyCSum as they are.
        /// </summary>
        public bool IsDirty
        {
            get { return _bIsDirty; }
            set
            {
                if (value != _bIsDirty)
                {
                    _bIsDirty = value;

                    OnPropertyChanged("CSumColor");
                    OnPropertyChanged("SafetyCSumStr");
                    OnPropertyChanged("WebServerVersion");
                }

                if (value == true)
                {
                    // Local current time; Datum and the NSDBIdent built from it follow.
                    this.NsdbHdr.Datum = DateTime.Now;
                    OnPropertyChanged("Datum");

                    IsDirtySafetyCSum = true;
                    // Together with IsDirtySafetyCSum, a zero value makes SafetyCSumStr add "
                    // (invalid)".
                    SafetyCSum = 0;
                    CSum = 0;
                    WebServerVersion = "0";
                }

                if (IsDirtyChanged != null)
                    IsDirtyChanged(value);
            }
        }

        public string Vehicle
        {
            // Read-only; ImportIODB writes these into the header directly, then calls
            // UpdateIODBData so bindings refresh.
            get { return (NsdbHdr == null) ? "" : NsdbHdr.Vehicle; }
        }

        public string IOStationNumber
        {
            get { return (NsdbHdr == null) ? "" : NsdbHdr.IOStationNumber; }
        }

        /// <summary>
        /// Needed because Vehicle and IOStationNumber have no setters that could raise these
        /// notifications themselves.
        /// </summary>
        public void UpdateIODBData()
        {
            OnPropertyChanged("Vehicle");
            OnPropertyChanged("IOStationNumber");
        }

        /// <summary>
        /// Version 0 <= Undefined,
        /// </summary>
        public String WebServerVersion
        {
            // Filled by SaveWebServerVersion and set to "0" by the IsDirty setter.
            get { return webServerVersion; }
            set
            {
                if (value != webServerVersion)
                {
                    webServerVersion = value;
                    OnPropertyChanged("WebServerVersion");
                }
            }
        }

        bool _bIsDirtySafetyCSum;
        /// <summary>
        /// Kept apart from IsDirty: setting IsDirty to true forces this true, but setting IsDirty
        /// to false does not clear it.
        /// </summary>
        public bool IsDirtySafetyCSum
        {
            get { return _bIsDirtySafetyCSum; }
            set
            {
                if (value != _bIsDirtySafetyCSum)
                {
                    _bIsDirtySafetyCSum = value;
                    OnPropertyChanged("IsDirtySafetyCSum");
                    OnPropertyChanged("SafetyCSumColor");
                }
            }
        }
        public Brush SafetyCSumColor
        {
            get
            {
                if (IsDirtySafetyCSum)
                    return Brushes.Red;
                else
                    return Brushes.Black;
            }
        }

        #endregion


        #region COMMANDS

        public ICommand CmdImport { get; internal set; }


        /// <summary>
        /// Flow: pick a file, clear old results, load it through the resolved IIodbDataProvider,
        /// confirm losing unsaved work, import, then mark dirty. A cancelled dialog, a load failure
        /// or a declined confirmation returns without touching the dirty flags.
        /// </summary>
        public void DoImportCmd(object obj)
        {
            // [+]Open File dialog..
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = @"IODB-Files|*.iodb|All | *.*";
            fd.FilterIndex = 0;
            fd.Multiselect = false;

            if (fd.ShowDialog() != true)  // check for "Yes", "No" "Cancel"
                return;

            // Runs only after a file was chosen, so cancelling the dialog keeps the previous
            // results on display.
            Inform_Cleanup();
            String sIODBFName = fd.FileName;

            IIodbDataProvider provider = ServiceLocator.Instance.Resolve<IIodbDataProvider>();
            Iodb iodb = null;
            try
            {
                // Only this call is inside the try; a failure is shown as an Error result and ends
                // the command.
                iodb = provider.Get(sIODBFName);
            }
            catch (Exception e)
            {
                Inform(ResultCondition.Error, "Error loading IODB-File '" + sIODBFName + "': " + e.Message);
                return;
            }
            if (iodb == null)
            {
                Inform(ResultCondition.Error, "No IODB-File '" + sIODBFName + "' loaded.");
                return;
            }

            // The question is asked only when there are unsaved edits and the station already has
            // modules; Cancel leaves the NSDB unchanged.
            if (IsDirty && (Station.ModuleList.Count > 0))
                if (MessageBox.Show("Importing IODB-file modifies current NSDB configuration. Unsaved modifications will be lost.",
                    "Warning - unsaved modifications", MessageBoxButton.OKCancel, MessageBoxImage.Hand) == MessageBoxResult.Cancel)
                    return;

            // Perform IODB data import
            if ((iodb.IsValid == true)
                && (iodb.Lines[0].StartCoupler is BusCouplerDevice))
            {
                // Reached only when the IODB is valid and its first line starts with a
                // BusCouplerDevice. An Id of "103" only shows a warning, and the import still goes
                // on.
                if (iodb.Lines[0].StartCoupler.Id == "103")
                    MessageBox.Show("Import-File contains TRDP-Module", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                // start import, produces a resultset of imports, exports, creations and deletion
                ResultSet rs = ImportIODB(iodb, sIODBFName);

                // The import's results are added to the results that are already shown, not
                // swapped in for them.
                Inform(rs);
            }
            else
            {
                MessageBox.Show("Can't import File because it is not valid.", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }


            // Reached after both the import branch and the invalid-file message.
            this.IsDirty = true;
            this.IsDirtySafetyCSum = true;
        }

        public ICommand CmdRemoveAllPorts { get; internal set; }


        /// <summary>
        /// Takes the first port each time until the list is empty, which avoids changing PortList
        /// inside a foreach. This needs RemovePort to take p out of PortList, or the loop never
        /// ends.
        /// </summary>
        public void DoCmdRemoveAllPorts(object obj)
        {
            if (MessageBox.Show("All ports and all of its items (PVNames and Signals) will be removed!",
                                "Warning: removing all ports", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            while (PC.PortList.Count > 0)
            {
                Port p = this.PC.PortList.First();

                // remove all signals of port
                p.RemoveAll();

                // remove port menu
                if (p.MenuEntry != null)
                {
                    // The port's own menu items are emptied before its entry is detached from the
                    // container menu.
                    p.MenuEntry.RemoveAll();
                    this.PC.MenuEntry.Remove(p.MenuEntry);
                }

                // remove the port itself
                this.PC.RemovePort(p);

                IsDirty = true;
                this.IsDirtySafetyCSum = true;
            }
        }

        public ICommand CmdRemoveAllPVNames { get; internal set; }


        /// <summary>
        /// The foreach over PortList is fine because only each port's PVNames shrinks. The flags
        /// are set once per removed item, so with no PV names the NSDB stays clean.
        /// </summary>
        public void DoCmdRemoveAllPVNames(object obj)
        {
            if (MessageBox.Show("PVNames of all ports will be removed!", "Warning: removing all PVNames",
                                MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            foreach (Port p in this.PC.PortList)
            {

                while (p.PVNames.Count > 0)
                {
                    PVName pv = p.PVNames.First();

                    p.Remove(pv);

                    IsDirty = true;
                    this.IsDirtySafetyCSum = true;
                }
            }
        }

        public ICommand CmdRemoveAllSignals { get; internal set; }


        /// <summary>
        /// Same pattern as for PV names: drain each port's Signals from the front; with no signals
        /// the NSDB is not marked dirty.
        /// </summary>
        public void DoCmdRemoveAllSignals(object obj)
        {
            if (MessageBox.Show("Signals of all ports will be removed!", "Warning: removing all Signals",
                                MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            foreach (Port p in this.PC.PortList)
            {
                while (p.Signals.Count > 0)
                {
                    Signal sig = p.Signals.First();

                    p.Remove(sig);

                    IsDirty = true;
                    this.IsDirtySafetyCSum = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Übernahme der Daten der I/O-Datenbank
        /// </summary>
        /// <returns>
        /// Protokollereignis
        /// </returns>
        public ResultSet ImportIODB(Iodb iodb, string sIODBFName)
        {
            // iDIdx counts IoDevices across all lines in order and is used as the module position
            // on the station. A mismatch at a position removes that module and every one after it,
            // then adds a new module of the IODB's type. E.g. station [A,B,C] against IODB
            // [A,X,C]: position 1 removes B and C and adds X; position 2 has no module (ID 0)
            // against C, so C is added, giving [A,X,C].
            ResultSet rs = new ResultSet();
            int iDIdx = 0;

            /* 
             * start with first busdevice of all lines configured in IODB
             * remove any Module after the first not equal one
             * fill missing device from ModuleCollectionSet with default values (build new port)
             */
            for (int l = 0; l < iodb.Lines.Count; l++)
            {
                Line ioLine = iodb.Lines[l];


                for (int d = 0; d < ioLine.Devices.Count; d++)
                {
                    Device ioDevice = ioLine.Devices[d];

                    // An exact type comparison, so devices of types derived from IoDevice are
                    // skipped as well.
                    if (ioDevice.GetType() != typeof(IoDevice))
                        continue;

                    EAModule mod = this.Station.Module(iDIdx);

                    ushort NSDBModID = (ushort)((mod != null) ? mod.TypeID : 0);
                    // ushort.Parse throws on a non-numeric Id or one above 65535. ImportIODB does
                    // not catch it, and the try in DoImportCmd wraps only provider.Get.
                    ushort IODBModID = ushort.Parse(ioDevice.Id);

                    if (NSDBModID != IODBModID)
                    {
                        Console.WriteLine("LBus Idx" + iDIdx + @": NSDB/EAStation ModuleID=" + NSDBModID + " <> IODB/EAModueID=" + IODBModID);
                        // After this the station holds exactly iDIdx modules when the new module
                        // is added.
                        RemoveEAModulesFromPosition(iDIdx);

                        EAModule newMod = NSDBCollection.NewEAModule(IODBModID, ref rs);
                        rs.Add(this.Station.Add(newMod));
                    }

                    iDIdx++;

                }


            }

            // Drops modules past the last IoDevice, e.g. a station of 5 modules against 3
            // IoDevices loses positions 4 and 3; with no surplus nothing changes.
            RemoveEAModulesFromPosition(iDIdx);

            ushort ioAdr;
            // The address is taken only if it parses and is below 4096: "4095" is kept, while
            // "4096" or "abc" shows a message and keeps the old address.
            if (ushort.TryParse(iodb.IoStationAddress, out ioAdr) == true && ioAdr < 4096)
            {
                this.DeviceAddress = ioAdr;
                OnPropertyChanged("DeviceAddress");
            }
            else
            {
                MessageBox.Show("Imported value from " + sIODBFName + " \"IO-Properties => I/O Station Adress\" is not in range", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }

            // Copied first, then cut to their first 16 characters if longer, each with a notice; a
            // 20-character name keeps 16.
            this.NsdbHdr.Vehicle = iodb.Vehicle;
            this.NsdbHdr.IOStationNumber = iodb.IoStationNumber;

            if (iodb.Vehicle.Length > 16)
            {
                MessageBox.Show("Imported value from " + sIODBFName + " \"IO-Properties => VehicleName\" is cutted down to 16 characters!", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                this.NsdbHdr.Vehicle = iodb.Vehicle.Substring(0, 16);
            }
            if (iodb.IoStationNumber.Length > 16)
            {
                MessageBox.Show("Imported value from " + sIODBFName + " \"IO-Properties => I/O Station Number\" is cutted down to 16 characters!", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                this.NsdbHdr.IOStationNumber = iodb.IoStationNumber.Substring(0, 16);
            }

            UpdateIODBData();

            return rs;
        }



        /// <summary>
        /// Walks from the last module down to lbuspos. For each module, every PV name that
        /// references it is removed through its own port, until ListLBusRefs is empty, and then the
        /// module itself goes. If lbuspos is at or past the count, nothing runs and the dirty flags
        /// stay as they are.
        /// </summary>
        private void RemoveEAModulesFromPosition(int lbuspos)
        {
            // from end -> delete all unused modules
            for (int k = (Station.ModuleList.Count - 1); k >= lbuspos; k--)
            {
                EAModule curMod = this.Station.ModuleList[k];

                while (curMod.ListLBusRefs.Count > 0)
                {
                    PVName tPVName = curMod.ListLBusRefs.First().RefPVName;
                    tPVName.PortRef.Remove(tPVName);
                }

                this.Station.Remove(curMod);
                IsDirty = true;
                this.IsDirtySafetyCSum = true;
            }
        }


        public ResultPresenterVM Results { get { return _Results; } }


        /// <summary>
        /// refreshes InfoList
        /// </summary>
        void RefreshInfoList()
        {
            // Rebuilds the panel from NSDBResultSet alone.
            this._Results.Clear();
            Inform(NSDBResultSet);
        }

        void Inform_Cleanup()
        {
            _Results.Cleanup();
        }

        void Inform(ResultSet rs)
        {
            _Results.Add(rs);
        }

        /// <summary>
        /// Also writes the text to the console; with bClearFirst, earlier results are cleaned up
        /// before this single text result is added.
        /// </summary>
        void Inform(ResultCondition cond, string sWhat, bool bClearFirst = false)
        {
            Console.WriteLine("Inform: " + sWhat);

            if (bClearFirst)
                _Results.Cleanup();
            this._Results.Add(new Result_Text(cond, sWhat));

        }

        public void SaveWebServerVersion()
        {
            // Treats the two version bytes as one big-endian number: high 1 and low 2 give
            // "01-02", then "0102", then 0x0102 = 258, stored as "258" (high × 256 + low).
            string hex = BitConverter.ToString(new byte[] { this.NsdbHdr.nVersionHigh, this.NsdbHdr.nVersionLow });
            hex = hex.Replace("-", String.Empty);
            WebServerVersion = int.Parse(hex, System.Globalization.NumberStyles.HexNumber).ToString();
        }

        /// <summary>
        /// warning or reminders on inconsistent numbers
        /// WARNING LIMITS
        /// - more than 254 source pvs, more than 254 sink pvs, more than 128 signals
        /// </summary>
        /// <returns>
        /// warnings found
        /// </returns>
        ResultSet CheckConsistency()
        {
            // Any port whose type is not Source counts as a sink. The checks are strict, so 254 PV
            // names pass and 255 warn; an empty PortList returns an empty set.
            ResultSet rs = new ResultSet();
            int nSignals = 0;
            int nSources = 0;
            int nSinks = 0;

            foreach (Port p in this.PC.PortList)
            {
                if (p.Type == PortType.Source)
                    nSources += p.PVNames.Count;
                else
                    nSinks += p.PVNames.Count;

                nSignals += p.Signals.Count;
            }

            if (nSources > MaxSoucePVNameNumber)
            {
                rs.Add(new Result_Text(ResultCondition.Warning,
                    "Number of Source PVNames (" + nSources + ") > max(" + MaxSoucePVNameNumber + ")"));
            }

            if (nSinks > MaxSinkPVNameNumber)
            {
                rs.Add(new Result_Text(ResultCondition.Warning,
                    "Number of Sink PVNames (" + nSinks + ") > max(" + MaxSinkPVNameNumber + ")"));
            }

            if (nSignals > MaxSignalNumber)
            {
                rs.Add(new Result_Text(ResultCondition.Warning,
                    "Number of Signals (" + nSignals + ") > max(" + MaxSignalNumber + ")"));
            }

            return rs;
        }
    }
}
