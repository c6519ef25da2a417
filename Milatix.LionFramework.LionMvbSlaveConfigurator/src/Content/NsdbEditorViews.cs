using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    /// <summary>
    /// Builds the editor view for a navigation node of a file tab.
    /// </summary>
    public static class NsdbEditorViews
    {
        public static object Create(NsdbNavItemVM node, INsdbFileViewModel fileViewModel)
        {
            switch (node.Kind)
            {
                case "Header":
                    return new NsdbHeaderView { DataContext = node.Item };
                case "Ports":
                    return new NsdbPortListView { DataContext = new PortListVM(((PortContainer)node.Item).Owner) };
                case "Port":
                    return new PVNameListView { DataContext = new PVNameListVM((Port)node.Item) };
                case "Station":
                    return new EAStationView { DataContext = new EAStationVM(((EAStation)node.Item).Owner) };
                default:
                    return null;
            }
        }

        internal static void MarkDirty(NSDB nsdb)
        {
            nsdb.IsDirty = true;
            nsdb.IsDirtySafetyCSum = true;
        }
    }

    /// <summary>
    /// Editor of the port list of an NSDB: add a port (address, length, direction, sink-time
    /// supervision) or remove the selected one with all its items.
    /// </summary>
    public class PortListVM : BaseViewModel
    {
        readonly ResultPresenterVM _Results = new ResultPresenterVM();

        public PortListVM(NSDB nsdb)
        {
            Nsdb = nsdb;
            NewByteLength = 2;
            AddPortCommand = new RelayCommand(OnAddPort);
            RemovePortCommand = new RelayCommand(OnRemovePort);
        }

        public NSDB Nsdb { get; private set; }
        public ObservableCollection<Port> Ports { get { return Nsdb.PC.PortList; } }
        public Port SelectedPort { get; set; }
        public Array PortTypes { get { return Enum.GetValues(typeof(PortType)); } }
        public ObservableCollection<ResultInfoVM> InfoList { get { return _Results.InfoList; } }

        public ushort NewAddress { get; set; }
        public ushort NewByteLength { get; set; }
        public PortType NewType { get; set; }
        public ushort NewSTS { get; set; }

        public ICommand AddPortCommand { get; private set; }
        public ICommand RemovePortCommand { get; private set; }

        /// <summary>Addresses have 12 bits and must be unique; MVB ports carry 2 to 32 bytes.</summary>
        void OnAddPort(object obj)
        {
            _Results.Clear();
            if (NewAddress > 0xFFF || Nsdb.PC.GetPort(NewAddress) != null)
                _Results.Add(new Result_Text(ResultCondition.Warning, "Port address " + NewAddress + " is out of range or already used"));
            else if (NewByteLength < 2 || NewByteLength > 32 || (NewByteLength & (NewByteLength - 1)) != 0)
                _Results.Add(new Result_Text(ResultCondition.Warning, "Port length must be 2, 4, 8, 16 or 32 bytes"));
            else
            {
                Nsdb.PC.AddPort(new Port(Nsdb, NewType, NewAddress, NewByteLength) { STS = NewSTS });
                NsdbEditorViews.MarkDirty(Nsdb);
            }
        }

        void OnRemovePort(object obj)
        {
            var p = SelectedPort;
            if (p == null)
                return;
            p.RemoveAll();
            Nsdb.PC.RemovePort(p);
            NsdbEditorViews.MarkDirty(Nsdb);
        }
    }

    /// <summary>
    /// Shows the L-Bus modules of the station and the process data description of the selected
    /// module (page images of the configured process data PDF).
    /// </summary>
    public class EAStationVM : BaseViewModel
    {
        List<PdfViewerWindowViewModel> _Pages;
        PdfViewerData _ProcessDataPage;

        public EAStationVM(NSDB nsdb)
        {
            Nsdb = nsdb;
            ShowProcessDataCommand = new RelayCommand(OnShowProcessData);
        }

        public NSDB Nsdb { get; private set; }
        public IList<EAModule> Modules { get { return Nsdb.Station.ModuleList; } }
        public EAModule SelectedModule { get; set; }

        public PdfViewerData ProcessDataPage
        {
            get { return _ProcessDataPage; }
            private set { _ProcessDataPage = value; OnPropertyChanged("ProcessDataPage"); }
        }

        public ICommand ShowProcessDataCommand { get; private set; }

        /// <summary>
        /// Loads the page images once and shows the page whose order number matches the
        /// selected module (the first page when none matches).
        /// </summary>
        void OnShowProcessData(object obj)
        {
            if (_Pages == null)
                _Pages = PdfViewerWindowHelper.LoadPdfViewerImages();
            string order = (SelectedModule != null) ? SelectedModule.OrderNumber : null;
            var page = _Pages.FirstOrDefault(p => order != null && p.Selected_PdfViewerObj.OrderNumberStr == order) ?? _Pages.FirstOrDefault();
            ProcessDataPage = (page != null) ? page.Selected_PdfViewerObj : null;
        }
    }
}
