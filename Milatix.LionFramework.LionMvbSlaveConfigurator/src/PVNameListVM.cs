/*
 * Edits one port for the view. New PV names are put together from the New* properties, placed
 * through Port.Add and then connected to an L-Bus module. Signals are edited through an
 * EditSignalVM buffer that each change of SelectedSignal replaces, and the Sig* properties read
 * and write that buffer. Each add, apply or remove that changes the port marks the owning NSDB
 * dirty, including its safety checksum flag, and the results of the latest add or apply replace
 * the list behind InfoList. The PropertyChanged subscriptions to PV names follow their adds and
 * removes, so only name or failsafe edits of PV names in the port mark the file dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    /// <summary>
    /// Editor of one port: its PV names (name, failsafe, connection to an L-Bus module) and its
    /// signals, which are edited through an EditSignalVM buffer.
    /// </summary>
    public class PVNameListVM : BaseViewModel
    {
        readonly ResultPresenterVM _Results = new ResultPresenterVM();
        /// <summary>
        /// With no signal selected the buffer is blank, so AddSignal works from fresh values.
        /// </summary>
        EditSignalVM _EditSignal = new EditSignalVM();
        Signal _SelectedSignal;

        public PVNameListVM(Port port)
        {
            Port = port;
            NewDataType = MVBDataTypeCollection.Types[0];
            NewName = "PVName";
            // PV names that already exist are watched too, so editing them marks the file dirty.
            foreach (var pv in port.PVNames)
                pv.PropertyChanged += PVName_PropertyChanged;

            AddPVNameCommand = new RelayCommand(OnAddPVName);
            RemovePVNameCommand = new RelayCommand(OnRemovePVName);
            AddSignalCommand = new RelayCommand(OnAddSignal);
            ApplySignalCommand = new RelayCommand(OnApplySignal);
            RemoveSignalCommand = new RelayCommand(OnRemoveSignal);
        }

        public Port Port { get; private set; }
        public ObservableCollection<PVName> PVNames { get { return Port.PVNames; } }
        public ObservableCollection<Signal> Signals { get { return Port.Signals; } }
        public IList<MVBDataType> DataTypes { get { return MVBDataTypeCollection.Types; } }
        public IList<EAModule> Modules { get { return Port.Owner.Station.ModuleList; } }
        public Array FailsafeValues { get { return Enum.GetValues(typeof(FailsafeBehavior)); } }
        public IEnumerable InfoList { get { return _Results.InfoList; } }

        public PVName SelectedPVName { get; set; }

        #region new PV name

        public MVBDataType NewDataType { get; set; }
        public ushort NewBitOffset { get; set; }
        public string NewName { get; set; }
        public FailsafeBehavior NewFailsafe { get; set; }
        public EAModule NewModule { get; set; }
        public ushort NewModuleOffset { get; set; }

        #endregion

        #region signal edit buffer

        public Signal SelectedSignal
        {
            get { return _SelectedSignal; }
            set
            {
                _SelectedSignal = value;
                // A new buffer replaces the old one, so edits not yet applied to the previous
                // signal are discarded.
                _EditSignal = (value != null) ? new EditSignalVM(value) : new EditSignalVM();
                // Every Sig* property reads from the new buffer, so each binding is refreshed.
                foreach (var p in new[] { "SelectedSignal", "SigDataType", "SigBitOffset", "SigCVEnable", "SigCVOffset", "SigName", "SigGroupName", "SigCycleTime" })
                    OnPropertyChanged(p);
            }
        }

        /// <summary>
        /// The Sig* setters change only the buffer and raise no notification; the Signal itself
        /// changes only through OnApplySignal.
        /// </summary>
        public MVBDataType SigDataType { get { return _EditSignal.DataType; } set { _EditSignal.DataType = value; } }
        public ushort SigBitOffset { get { return _EditSignal.BitOffset; } set { _EditSignal.BitOffset = value; } }
        public bool SigCVEnable { get { return _EditSignal.bCVEnable; } set { _EditSignal.bCVEnable = value; } }
        public ushort SigCVOffset { get { return _EditSignal.CVOffset; } set { _EditSignal.CVOffset = value; } }
        public string SigName { get { return _EditSignal.SignalName; } set { _EditSignal.SignalName = value; } }
        public string SigGroupName { get { return _EditSignal.SignalGroupName; } set { _EditSignal.SignalGroupName = value; } }
        public ushort SigCycleTime { get { return _EditSignal.CycleTime; } set { _EditSignal.CycleTime = value; } }

        #endregion

        public ICommand AddPVNameCommand { get; private set; }
        public ICommand RemovePVNameCommand { get; private set; }
        public ICommand AddSignalCommand { get; private set; }
        public ICommand ApplySignalCommand { get; private set; }
        public ICommand RemoveSignalCommand { get; private set; }

        void OnAddPVName(object obj)
        {
            var pv = new PVName(NewDataType, NewBitOffset, NewName) { FailsafeAction = NewFailsafe };
            var rs = Port.Add(pv);
            if (rs.Condition == ResultCondition.Success)
            {
                // The connection result is merged into the same set; the PV name stays in the port
                // whatever the connection returns.
                rs.Add(pv.ConnectToEAModule(NewModule, NewModuleOffset));
                pv.PropertyChanged += PVName_PropertyChanged;
                MarkDirty();
            }
            Inform(rs);
        }

        void OnRemovePVName(object obj)
        {
            if (SelectedPVName == null)
                return;
            // The handler is removed before the removal, so later edits of the detached PV name no
            // longer mark the file dirty.
            SelectedPVName.PropertyChanged -= PVName_PropertyChanged;
            Port.Remove(SelectedPVName);
            MarkDirty();
        }

        void OnAddSignal(object obj)
        {
            // With a signal selected, the buffer starts with that signal's values, so adding
            // without changes is refused with an overlap warning against the selected signal.
            var rs = AddSignal(_EditSignal);
            Inform(rs);
        }

        /// <summary>
        /// Replaces the selected signal by the edited one when the buffer differs from it; if the
        /// edited signal does not fit, the original is put back.
        /// </summary>
        void OnApplySignal(object obj)
        {
            var orig = _EditSignal.origSignal;
            if (orig == null || !_EditSignal.IsModified())
                return;
            // The original goes out first so that the edited version is not reported as
            // overlapping it; moving a 16-bit signal from bit 0 to bit 8 would otherwise collide
            // with itself.
            Port.Remove(orig);
            var rs = AddSignal(_EditSignal);
            if (rs.Condition != ResultCondition.Success)
                Port.Add(orig);
            Inform(rs);
        }

        void OnRemoveSignal(object obj)
        {
            if (SelectedSignal == null)
                return;
            Port.Remove(SelectedSignal);
            // Setting null also resets the buffer to blank and refreshes the Sig* bindings.
            SelectedSignal = null;
            MarkDirty();
        }

        ResultSet AddSignal(EditSignalVM edit)
        {
            // A new Signal is built from the buffer, so the signal in the port is never changed in
            // place.
            var sig = new Signal(edit.DataType, edit.BitOffset)
            {
                SignalName = edit.SignalName,
                SignalGroupName = edit.SignalGroupName,
                CycleTime = edit.CycleTime
            };
            var rs = Port.Add(sig);
            if (rs.Condition == ResultCondition.Success)
            {
                // The check value is attached only after the signal is in the port, because
                // AddCheckValue tests the bound against PortRef. With the check value disabled,
                // the "none" offset clears Referenz, and a check value beyond the port adds a
                // warning to rs while the signal stays in the port without one.
                sig.AddCheckValue(ref rs, edit.bCVEnable ? edit.CVOffset : CheckValue.OffsetInvalidCheckValue);
                MarkDirty();
            }
            return rs;
        }

        void PVName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties count as edits; any other notification of a PV name is
            // ignored.
            if (e.PropertyName == "Name" || e.PropertyName == "FailsafeAction")
                MarkDirty();
        }

        void Inform(ResultSet rs)
        {
            // The list is cleared first, so it shows only the outcome of the latest operation.
            _Results.Clear();
            _Results.Add(rs);
        }

        void MarkDirty()
        {
            // Without an owning NSDB there is no dirty flag to set.
            if (Port.Owner == null)
                return;
            Port.Owner.IsDirty = true;
            Port.Owner.IsDirtySafetyCSum = true;
        }
    }
}
