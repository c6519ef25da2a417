/*
 * Wraps a Destination entity as an editable model with an id, a name, a uri and optional safety
 * parameters held in an SdtParameterContainer. IsSdtSelected decides whether those parameters
 * exist. A read sets it from whether the entity has an SdtParameter, and a write stores or clears
 * the entity's SdtParameter according to it. The string properties show the safety values for
 * display and are empty while no safety parameters are selected. Dirty changes inside the current
 * SDT container reach this container's dirty flag through the subscription made in the SDT setter.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class DestinationContainer : EntityContainerBase<Destination>
    {
        #region private fields

        private uint _id = 0;
        private string _name = null;
        private string _uri = null;
        private bool _isSdtSelected = false;
        private bool _isSmi2Checked = false;
        /// <summary>
        /// This first container is assigned directly, bypassing the SDT setter, so it is not
        /// subscribed. Its dirty changes are forwarded only once SDT is assigned, which
        /// OnReadFromEntity does in both branches.
        /// </summary>
        private SdtParameterContainer _sdt = new SdtParameterContainer(new SdtParameter());

        #endregion

        #region Constructor
        public DestinationContainer(Destination destination)
            : base(destination)
        {
            Init();
        }
        #endregion

        #region Properties

        #region Id
        /// <summary>
        /// Get / set the Id properties
        /// </summary>
        public uint Id
        {
            get
            {
                return (_id);
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        #endregion

        #region Name
        /// <summary>
        /// Get / set the Name properties
        /// </summary>
        public string Name
        {
            get
            {
                return (_name);
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        #region Uri
        /// <summary>
        /// Get / set the Uri properties
        /// </summary>
        public string Uri
        {
            get
            {
                return (_uri);
            }
            set
            {
                if (value != _uri)
                {
                    _uri = value;
                    OnPropertyChanged("Uri");
                }
            }
        }
        #endregion

        #region Safety Parameter
        /// <summary>
        /// Get / set the SD Time properties
        /// </summary>
        public SdtParameterContainer SDT
        {
            get
            {
                return (_sdt);
            }
            set
            {
                if (value != _sdt)
                {
                    // The outgoing container is unsubscribed and the incoming one subscribed, so
                    // only the current SDT can mark this destination dirty; null is accepted on
                    // either side.
                    if (_sdt != null)
                    {
                        _sdt.IsDirtyChanged -= OnIsDirtyChanged;
                    }

                    _sdt = value;

                    if (_sdt != null)
                    {
                        _sdt.IsDirtyChanged += OnIsDirtyChanged;
                    }

                    // Swapping SDT raises PropertyChanged but does not call SetDirtyFlag.
                    OnPropertyChanged("SDT");
                }
            }
        }
        #endregion

        #region IsSdtSelected
        /// <summary>
        /// Is true if Safety Parameter is selected.
        /// </summary>
        public bool IsSdtSelected
        {
            get
            {
                return (_isSdtSelected);
            }
            set
            {
                if (value != _isSdtSelected)
                {
                    _isSdtSelected = value;
                    OnPropertyChanged("IsSdtSelected");
                }
            }
        }
        #endregion

        #region Smi1
        /// <summary>
        /// Get / set the Smi1 properties
        /// </summary>
        public string Smi1Str
        {
            get
            {
                // Each of these display strings is empty while safety parameters are not selected,
                // and otherwise is the ToString of the matching SDT value. This class raises no
                // PropertyChanged for them, and SDT must be non-null whenever IsSdtSelected is
                // true.
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.Smi1.ToString());
            }
        }
        #endregion

        #region Smi2
        /// <summary>
        /// Get / set the Smi2 properties
        /// </summary>
        public string Smi2Str
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.Smi2.ToString());
            }
        }
        #endregion

        #region Udv
        /// <summary>
        /// Get / set the Udv properties
        /// </summary>
        public string UdvStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.Udv.ToString());
            }
        }
        #endregion

        #region Rx
        /// <summary>
        /// Get / set the Rx properties
        /// </summary>
        public string RxStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.RxPeriod.ToString());
            }
        }
        #endregion

        #region Tx
        /// <summary>
        /// Get / set the Tx properties
        /// </summary>
        public string TxStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.TxPeriod.ToString());
            }
        }
        #endregion

        #region Nrx
        /// <summary>
        /// Get / set the Nrx properties
        /// </summary>
        public string NrxStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.NrxSafe.ToString());
            }
        }
        #endregion

        #region NGuard
        /// <summary>
        /// Get / set the NGuard properties
        /// </summary>
        public string NGuardStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.NGuard.ToString());
            }
        }
        #endregion

        #region CmThr
        /// <summary>
        /// Get / set the CmThr properties
        /// </summary>
        public string CmThrStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.CmThr.ToString());
            }
        }
        #endregion

        #region Lmi
        /// <summary>
        /// Get / set the Lmi properties
        /// </summary>
        public string LmiStr
        {
            get
            {
                if (!IsSdtSelected)
                {
                    return string.Empty;
                }
                return (SDT.Lmi.ToString());
            }
        }
        #endregion

        #region IsSmi2Checked
        /// <summary>
        /// Get / set the is SMI2 true/false
        /// </summary>
        public bool IsSmi2Checked
        {
            get
            {
                return (_isSmi2Checked);
            }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the same value
                // still raises PropertyChanged.
                _isSmi2Checked = value;
                OnPropertyChanged("IsSmi2Checked");
            }
        }
        #endregion

        #endregion

        protected override void OnReadFromEntity()
        {
            Id = this.Entity.Id;
            Name = this.Entity.Name;
            Uri = this.Entity.Uri;

            // A missing SdtParameter gives an empty container with the selection off, so SDT is
            // non-null after a read either way.
            if (this.Entity.SdtParameter == null)
            {
                SDT = new SdtParameterContainer(new SdtParameter());
                IsSdtSelected = false;
            }
            else
            {
                // The container is built from the entity's own SdtParameter.
                SDT = new SdtParameterContainer(this.Entity.SdtParameter);
                IsSdtSelected = true;
                // IsSmi2Checked is only ever set to true here; a Smi2 of 0 leaves the flag as it
                // was, for example still true from an earlier read.
                if (this.Entity.SdtParameter.Smi2 > 0)
                {
                    IsSmi2Checked = true;
                }
            }
        }

        protected override void OnWriteToEntity()
        {
            this.Entity.Id = Id;
            this.Entity.Name = Name;
            this.Entity.Uri = Uri;

            // With the selection off, the entity's SdtParameter is cleared to null while the SDT
            // container keeps its values, so reading that entity again gives an empty, unselected
            // container.
            if (IsSdtSelected && SDT != null)
            {
                this.Entity.SdtParameter = SDT.Entity;
            }
            else
            {
                this.Entity.SdtParameter = null;
            }
        }

        /// <summary>
        /// Is called when SDT Container is changed.
        /// </summary>
        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only the SDT container is subscribed to this handler, and a change back to clean is
            // not passed up.
            if (dirtyChanged)
            {
                SetDirtyFlag();
            }
        }
    }
}
