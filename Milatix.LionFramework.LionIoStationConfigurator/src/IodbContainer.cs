/*
 * Edits one Iodb record as a set of LineContainer objects, copying its header fields and lines in
 * from the entity and writing them back, and keeps a flat DeviceList across all lines for
 * selection. Reading builds the lines, assigns Lines (which hooks the collection and each line)
 * and then rebuilds DeviceList. A line's dirty change marks this container dirty, a content change
 * rebuilds DeviceList and is re-raised as ContentChanged, and a device selection is re-raised as
 * SelectionChanged. ItemSelectionCommand toggles a device's selection and SelectNext moves it
 * forward; both update IsDeviceSelected.
 */
#region "using"

using Milatix.LionFramework.Data.Model;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Milatix.LionFramework.Infrastructure;
using System.Windows.Input;
using System.Linq;

#endregion // using

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class IodbContainer : EntityContainerBase<Iodb>
    {
        /// <summary>
        /// Flat, ordered view of all devices over all lines. UpdateDeviceList rebuilds it in place
        /// and DeviceList hands out this same instance, so callers see it change.
        /// </summary>
        private IList<DeviceContainer<Device>> _deviceList = new List<DeviceContainer<Device>>();
        private string _lddVersion = String.Empty;
        private string _projectName = String.Empty;
        private string _version = String.Empty;
        private string _author = String.Empty;
        /// <summary>
        /// Unlike the other text fields, Comment starts as null rather than empty.
        /// </summary>
        private string _comment;
        private string _vehicle = String.Empty;
        private string _sectionNumber = String.Empty;
        private string _ioStationNumber = String.Empty;
        private string _ioStationAddress = String.Empty;
        private bool _isValid;
        /// <summary>
        /// A new container carries the current local time until OnReadFromEntity copies the
        /// entity's date over it.
        /// </summary>
        private DateTime _creationDate = DateTime.Now;
        private DateTime _lastUpdateDate;

        public event Action<bool> ContentChanged;
        public event Action SelectionChanged;

        public IodbContainer(Iodb iodb)
            : base(iodb)
        {
            ItemSelectionCommand = new RelayCommand<DeviceContainer<Device>>(OnItemSelection);

            // Among this container's own properties, only LddVersion marks it dirty on change.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IodbContainer_PropertyChanged);
        }

        public void SetDirty()
        {
            this.SetDirtyFlag();
        }

        public void SelectNext(DeviceContainer<Device> device)
        {
            int index = _deviceList.IndexOf(device);
            // A device that is not found gives index -1, which this test rejects before any
            // indexing.
            if (index >= 0 && index + 1 < _deviceList.Count)
            {
                // Setting both flags raises SelectionChanged on each container, which reaches this
                // container through the owning line. Example: with three devices and the second
                // selected, index 1 passes, the second is cleared and the third selected.
                _deviceList[index].IsSelected = false;
                _deviceList[index + 1].IsSelected = true;
                var selected = _deviceList.FirstOrDefault(d => d.IsSelected);
                IsDeviceSelected = selected != null;
                return;
            }

            // Reached when the device is missing or last. With three devices and the third at
            // index 2, the test 3 < 3 fails, so IsDeviceSelected becomes false while that device's
            // own flag is left as it was.
            IsDeviceSelected = false;
        }

        public ICommand ItemSelectionCommand { get; set; }
        /// <summary>
        /// Clicking a selected device deselects it. Clicking another one clears every device in
        /// DeviceList first and then selects the clicked one, raising SelectionChanged for each
        /// flag that actually changes.
        /// </summary>
        private void OnItemSelection(DeviceContainer<Device> device)
        {
            if (device.IsSelected)
            {
                device.IsSelected = false;
            }
            else
            {
                foreach(var d in _deviceList)
                {
                    d.IsSelected = false;
                }

                device.IsSelected = true;
            }

            // Recomputed from the flags rather than set directly, because the IsSelected getter
            // also requires a device; after a deselect this yields false.
            var d1 = _deviceList.FirstOrDefault(d => d.IsSelected);
            IsDeviceSelected = d1 != null;
        }

        public IList<DeviceContainer<Device>> DeviceList
        {
            get
            {
                return _deviceList;
            }
        }

        public string LddVersion
        {
            get { return _lddVersion; }
            set
            {
                if (value != _lddVersion)
                {
                    _lddVersion = value;

                    OnPropertyChanged("LddVersion");
                }
            }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (value != _projectName)
                {
                    _projectName = value;

                    OnPropertyChanged("ProjectName");
                }
            }
        }

        public string Version
        {
            get { return _version; }
            set
            {
                if (value != _version)
                {
                    _version = value;

                    OnPropertyChanged("Version");
                }
            }
        }

        public string Author
        {
            get { return _author; }
            set
            {
                if (value != _author)
                {
                    _author = value;
                    OnPropertyChanged("Author");
                }
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        public string Vehicle
        {
            get { return _vehicle; }
            set
            {
                if (value != _vehicle)
                {
                    _vehicle = value;
                    OnPropertyChanged("Vehicle");
                }
            }
        }

        public string SectionNumber
        {
            get { return _sectionNumber; }
            set
            {
                if (value != _sectionNumber)
                {
                    _sectionNumber = value;
                    OnPropertyChanged("SectionNumber");
                }
            }
        }

        public string IoStationNumber
        {
            get { return _ioStationNumber; }
            set
            {
                if (value != _ioStationNumber)
                {
                    _ioStationNumber = value;
                    OnPropertyChanged("IoStationNumber");
                }
            }
        }

        public string IoStationAddress
        {
            get { return _ioStationAddress; }
            set
            {
                if (value != _ioStationAddress)
                {
                    _ioStationAddress = value;
                    OnPropertyChanged("IoStationAddress");
                }
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (value != _isValid)
                {
                    _isValid = value;

                    OnPropertyChanged("IsValid");
                }
            }
        }

        public DateTime CreationDate
        {
            get { return _creationDate; }
            set
            {
                if (value != _creationDate)
                {
                    _creationDate = value;
                    OnPropertyChanged("CreationDate");
                }
            }
        }

        public DateTime LastUpdateDate
        {
            get { return _lastUpdateDate; }
            set
            {
                if (value != _lastUpdateDate)
                {
                    _lastUpdateDate = value;
                    OnPropertyChanged("LastUpdateDate");
                }
            }
        }

        private ObservableCollection<LineContainer> _lines = new ObservableCollection<LineContainer>();
        public ObservableCollection<LineContainer> Lines
        {
            get { return _lines; }
            set
            {
                if (value != _lines)
                {
                    _lines = value;

                    // The handler is attached only to the new collection once it is stored, so
                    // items added to a collection before it is assigned raise nothing here.
                    _lines.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_lines_CollectionChanged);

                    OnPropertyChanged("Lines");
                    SubscribeLines();
                }
            }
        }

        private bool _isDeviceSelected;
        public bool IsDeviceSelected
        {
            get { return _isDeviceSelected; }
            set
            {
                // Unlike the other properties here, the setter raises no PropertyChanged. The
                // value is refreshed by the selection methods and by UpdateDeviceList.
                if (value != _isDeviceSelected)
                {
                    _isDeviceSelected = value;
                }
            }
        }

        public DeviceDataVolumeContainer DeviceDataVolumeCol { get; set; }

        protected void UpdateDeviceList()
        {
            // Lines follow the order of Lines, and within each line the order is start power
            // supply, start coupler, the line's devices, end coupler. Containers that are null or
            // hold no Device are left out. Example: a line with a supply, a coupler, two devices
            // and no end coupler adds four entries.
            _deviceList.Clear();

            foreach(LineContainer l in _lines)
            {
                if (l.StartPowerSupply != null && l.StartPowerSupply.Device != null)
                {
                    _deviceList.Add(l.StartPowerSupply);
                }
                if (l.StartCoupler != null && l.StartCoupler.Device != null)
                {
                    _deviceList.Add(l.StartCoupler);
                }
                foreach(DeviceContainer<Device> dev in l.Devices)
                {
                    if (dev != null && dev.Device != null)
                    {
                        _deviceList.Add(dev);
                    }
                }
                if (l.EndCoupler != null && l.EndCoupler.Device != null)
                {
                    _deviceList.Add(l.EndCoupler);
                }
            }

            // Selection flags live on the device containers, so they survive the rebuild, and
            // IsDeviceSelected is recomputed from the containers that are still listed.
            var selected = _deviceList.FirstOrDefault(d => d.IsSelected);
            IsDeviceSelected = selected != null;
        }

        protected override void OnReadFromEntity()
        {
            this.SectionNumber = Entity.SectionNumber;
            this.IoStationAddress = Entity.IoStationAddress;
            this.IoStationNumber = Entity.IoStationNumber;
            this.Vehicle = Entity.Vehicle;
            this.LddVersion = Entity.LddVersion;
            this.Author = Entity.Author;
            this.Version = Entity.Version;
            this.ProjectName = Entity.ProjectName;
            this.Comment = Entity.Comment;
            this.CreationDate = Entity.CreationDate;
            this.IsValid = Entity.IsValid;
            this.LastUpdateDate = Entity.LastUpdateDate;

            // Lines are built into a separate collection and assigned once, so building them does
            // not pass through _lines_CollectionChanged or its dirty marking.
            ObservableCollection<LineContainer> linelist = new ObservableCollection<LineContainer>();

            int index = 0;
            foreach (Line l in Entity.Lines)
            {
                // The position is passed to each line because it decides which start couplers the
                // line accepts: index 0 takes a bus coupler or logic controller, any other index a
                // line coupler.
                LineContainer line = new LineContainer(l, index);
                line.Init();
                linelist.Add(line);
                index++;
            }
            this.Lines = linelist;

            // Called explicitly because assigning Lines raises no CollectionChanged.
            UpdateDeviceList();
        }

        protected override void OnWriteToEntity()
        {
            Entity.SectionNumber = this.SectionNumber;
            Entity.IoStationAddress = this.IoStationAddress;
            Entity.IoStationNumber = this.IoStationNumber;
            Entity.Vehicle = this.Vehicle;
            Entity.LddVersion = this.LddVersion;
            Entity.Author = this.Author;
            Entity.Version = this.Version;
            Entity.ProjectName = this.ProjectName;
            Entity.Comment = this.Comment;
            Entity.CreationDate = this.CreationDate;
            Entity.IsValid = this.IsValid;
            Entity.LastUpdateDate = this.LastUpdateDate;

            // The entity's existing line list is emptied and then replaced by a new collection
            // built in Lines order.
            Entity.Lines.Clear();
            
            ObservableCollection<Line> linelist = new ObservableCollection<Line>();

            foreach(LineContainer l in Lines)
            {
                // ApplyChanges runs on each line before its Entity is collected, so whatever the
                // line writes into its entity is in place when the list is assigned.
                l.ApplyChanges();
                linelist.Add(l.Entity);
            }

            Entity.Lines = linelist;
        }

        private void _lines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace or move of a line marks this container dirty, hooks new
            // lines, reports ContentChanged(true) and rebuilds DeviceList, in that order.
            // ContentChanged listeners therefore still see the previous DeviceList here.
            SetDirtyFlag();
            SubscribeLines();
            if(ContentChanged != null)
            {
                ContentChanged(true);
            }

            UpdateDeviceList();
        }

        private void SubscribeLines()
        {
            // Removing each handler before adding it keeps exactly one subscription per line
            // however often this runs, since delegate removal matches on target and method.
            foreach(LineContainer line in _lines)
            {
                line.IsDirtyChanged -= new Action<bool>(line_IsDirtyChanged);
                line.IsDirtyChanged += new Action<bool>(line_IsDirtyChanged);

                line.ContentChanged -= new Action<bool>(line_ContentChanged);
                line.ContentChanged += new Action<bool>(line_ContentChanged);

                line.SelectionChanged -= new Action(line_SelectionChanged);
                line.SelectionChanged += new Action(line_SelectionChanged);
            }
        }

        private void line_SelectionChanged()
        {
            if(SelectionChanged != null)
            {
                SelectionChanged();
            }
        }

        private void line_ContentChanged(bool obj)
        {
            // DeviceList is rebuilt before ContentChanged is re-raised, so listeners see the
            // updated list. The flag from the line is passed on unchanged.
            UpdateDeviceList();

            if(ContentChanged != null)
            {
                ContentChanged(obj);
            }
        }

        private void line_IsDirtyChanged(bool obj)
        {
            // The flag is ignored, so a line becoming either clean or dirty marks this container
            // dirty.
            SetDirtyFlag();
        }

        private void IodbContainer_PropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only LddVersion is checked here; the other header setters raise PropertyChanged
            // without marking dirty through this handler.
            if(e.PropertyName == "LddVersion")
            {
                SetDirtyFlag();
            }
        }
    }
}
