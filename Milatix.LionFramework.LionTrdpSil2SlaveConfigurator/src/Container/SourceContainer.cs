/*
 * Wraps one Source entity for editing: its id, its name, two URIs and an SdtParameterContainer
 * whose dirty state is forwarded to this container. On read, a missing entity SdtParameter is
 * replaced by an empty placeholder with IsSdtSelected false, so SDT is set after every read. On
 * write, IsSdtSelected decides whether the entity gets the SDT entity or null. The *Str properties
 * turn SDT values into display text that stays empty while no SDT is selected.
 * UpdateSourceSdtFromDestinationSdt lets a DestinationContainer hand over its SDT container and
 * its flags.
 */
using System.ComponentModel;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// A class for additions to model the source entity class
    /// </summary>
    public class SourceContainer : EntityContainerBase<Source>
    {
        #region M E M B E R S

        /// <summary>
        /// This container is subscribed to IsDirtyChanged for as long as it is assigned; see the
        /// SDT setter.
        /// </summary>
        private SdtParameterContainer _sdt;
        private uint _id;
        private string _name;
        private string _uri1;
        private string _uri2;
        private bool _isSdtSelected;
        private bool _isSmi2Checked;


        #endregion
        #region C T O R S

        public SourceContainer(Source source) : base(source)
        {
            Init();
        }

        #endregion
        #region P R O P E R T I E S

        /// <summary>
        /// Gets/Sets SDT
        /// </summary>
        public SdtParameterContainer SDT
        {
            get { return _sdt; }
            set
            {
                // Moving the handler from the old container to the new one keeps exactly one
                // subscription. A replaced SDT container no longer marks this source dirty, and
                // the current one does. Null on either side is skipped.
                if (value != _sdt)
                {
                    if (_sdt != null)
                        _sdt.IsDirtyChanged -= OnIsDirtyChanged;
                    _sdt = value;
                    if (_sdt != null)
                        _sdt.IsDirtyChanged += OnIsDirtyChanged;
                    OnPropertyChanged("SDT");
                }
            }
        }
        /// <summary>
        /// Gets/Sets Id
        /// </summary>
        public uint Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// Gets/Sets Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Gets/Sets Uri1
        /// </summary>
        public string Uri1
        {
            get { return _uri1; }
            set
            {
                if (value != _uri1)
                {
                    _uri1 = value;
                    OnPropertyChanged("Uri1");
                }
            }
        }
        /// <summary>
        /// Gets/Sets Uri2
        /// </summary>
        public string Uri2
        {
            get { return _uri2; }
            set
            {
                if (value != _uri2)
                {
                    _uri2 = value;
                    OnPropertyChanged("Uri2");
                }
            }
        }

        /// <summary>
        /// This flag decides both the display strings below and whether OnWriteToEntity keeps or
        /// clears the SDT parameters.
        /// </summary>
        public bool IsSdtSelected
        {
            get { return _isSdtSelected; }
            set
            {
                if (value != _isSdtSelected)
                {
                    _isSdtSelected = value;
                    OnPropertyChanged("IsSdtSelected");
                }
            }
        }

        public string Smi1Str
        {
            // The string is empty while no SDT is selected and otherwise holds the decimal text of
            // the value; for example, Smi1 4660 gives "4660". These computed strings raise no
            // notification of their own; only "SDT" and "IsSdtSelected" are announced.
            get { return IsSdtSelected == false ? string.Empty : SDT.Smi1.ToString(); }
        }

        public string Smi2Str
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.Smi2.ToString(); }
        }

        public string UdvStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.Udv.ToString(); }
        }

        public string RxStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.RxPeriod.ToString(); }
        }

        public string TxStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.TxPeriod.ToString(); }
        }

        public string NrxStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.NrxSafe.ToString(); }
        }

        public string NGuardStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.NGuard.ToString(); }
        }

        public string CmThrStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.CmThr.ToString(); }
        }

        public bool SMI2Selected
        {
            // The && short-circuits, so SDT is not read while no SDT is selected. The result is
            // true only when an SDT is selected and Smi2 is nonzero.
            get { return IsSdtSelected && SDT.Smi2 != 0; }
        }
         
        public string LmiStr
        {
            get { return IsSdtSelected == false ? string.Empty : SDT.Lmi.ToString();}
        }

        public bool IsSmi2Checked
        {
            get { return _isSmi2Checked; }
            set
            {
                // Unlike the other setters in this class, this one raises a notification even when
                // the value is unchanged.
                _isSmi2Checked = value;
                OnPropertyChanged("IsSmi2Checked");
            }
        }

        #endregion
        #region C O R E

        /// <summary>
        /// Invoked by Destination.OnIsDirtyChanged() when the containing destination is set dirty.
        /// </summary>
        /// <param name="container"></param>
        public void UpdateSourceSdtFromDestinationSdt(DestinationContainer container)
        {
            // This assigns the destination's container object itself, not a copy. Both containers
            // then share one SdtParameterContainer, and the SDT setter subscribes this source to
            // its dirty changes.
            SDT = container.SDT;
            IsSdtSelected = container.IsSdtSelected;
            IsSmi2Checked = container.IsSmi2Checked;
            // The source is marked dirty unconditionally, even when the destination's values equal
            // the current ones.
            SetDirtyFlag();
        }

        /// <summary>
        /// Copy Source values from entity to container.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            Id = Entity.Id;
            Name = Entity.Name;
            Uri1 = Entity.Uri1;
            Uri2 = Entity.Uri2;
            // A null entity SdtParameter still yields an SDT container over a new SdtParameter, so
            // the *Str getters do not meet a null SDT after a read. Setting IsSdtSelected to false
            // keeps that placeholder out of OnWriteToEntity.
            if (Entity.SdtParameter == null)
            {
                SDT = new SdtParameterContainer(new SdtParameter());
                IsSdtSelected = false;
            }
            else
            {
                SDT = new SdtParameterContainer(Entity.SdtParameter);
                IsSdtSelected = true;
                // IsSmi2Checked is only ever set to true here. When Smi2 is 0 it keeps its earlier
                // value.
                if (Entity.SdtParameter.Smi2 > 0)
                    IsSmi2Checked = true;
            }
        }

        /// <summary>
        /// Copy Source values from container to entity.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.Id = Id;
            Entity.Name = Name;
            Entity.Uri1 = Uri1;
            Entity.Uri2 = Uri2;
            // The entity receives the SDT container's entity object; this method does not itself
            // copy SDT's property values into that object. When no SDT is selected, the entity
            // loses its SdtParameter. For example, a source that was read with SDT and then
            // deselected is written back with null.
            if (IsSdtSelected)
                Entity.SdtParameter = SDT.Entity;
            else
                Entity.SdtParameter = null;
        }

        /// <summary>
        /// Called automatically when notified by sub-containers
        /// </summary>
        /// <param name="dirtyChanged"></param>
        void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a change to dirty is passed on. A sub-container becoming clean leaves this
            // container's flag as it is.
            if (dirtyChanged)
                SetDirtyFlag();
        }

        #endregion
    }
}
