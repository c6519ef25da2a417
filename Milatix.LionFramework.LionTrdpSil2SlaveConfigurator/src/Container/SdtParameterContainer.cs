/*
 * Keeps an editable copy of the nine parameter values of one SdtParameter entity and copies them
 * between container and entity in both directions. OnReadFromEntity pulls the entity values in
 * through the property setters, so each value that differs from the current field raises a change
 * notification. OnWriteToEntity pushes the current property values back. The constructor hands the
 * entity to the base class before calling Init.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class SdtParameterContainer : EntityContainerBase<SdtParameter>
    {
        #region M E M B E R S

        /// <summary>
        /// The backing fields start at zero until OnReadFromEntity assigns them. In this class each
        /// field is changed only through its property setter.
        /// </summary>
        private uint _smi1;
        private uint _smi2;
        private ushort _udv;
        private ushort _rxPeriod;
        private ushort _txPeriod;
        private byte _nrxSafe;
        private ushort _nGuard;
        private uint _cmThr;
        private ushort _lmi;

        #endregion
        #region C T O R S

        public SdtParameterContainer(SdtParameter sdtParameter)
            : base(sdtParameter)
        {
            // Init is called after the base constructor has received the entity, so any read of
            // Entity that it triggers finds the wrapped object.
            Init();
        }

        #endregion
        #region P R O P E R T I E S

        public uint Smi1
        {
            get { return _smi1; }
            set
            {
                // An assignment of the current value is ignored, so re-reading an unchanged entity
                // raises no notification for Smi1. Every setter in this class follows the same
                // pattern.
                if (value != _smi1)
                {
                    _smi1 = value;
                    OnPropertyChanged("Smi1");
                }
            }
        }

        public uint Smi2
        {
            get { return _smi2; }
            set
            {
                if (value != _smi2)
                {
                    _smi2 = value;
                    OnPropertyChanged("Smi2");
                }
            }
        }

        public ushort Udv
        {
            get { return _udv; }
            set
            {
                if (value != _udv)
                {
                    _udv = value;
                    OnPropertyChanged("Udv");
                }
            }
        }

        public ushort RxPeriod
        {
            get { return _rxPeriod; }
            set
            {
                if (value != _rxPeriod)
                {
                    _rxPeriod = value;
                    OnPropertyChanged("RxPeriod");
                }
            }
        }

        public ushort TxPeriod
        {
            get { return _txPeriod; }
            set
            {
                if (value != _txPeriod)
                {
                    _txPeriod = value;
                    OnPropertyChanged("TxPeriod");
                }
            }
        }

        /// <summary>
        /// NrxSafe is a byte and holds 0 to 255. On the entity side the matching member is spelled
        /// NRxsafe.
        /// </summary>
        public byte NrxSafe
        {
            get { return _nrxSafe; }
            set
            {
                if (value != _nrxSafe)
                {
                    _nrxSafe = value;
                    OnPropertyChanged("NrxSafe");
                }
            }
        }

        public ushort NGuard
        {
            get { return _nGuard; }
            set
            {
                if (value != _nGuard)
                {
                    _nGuard = value;
                    OnPropertyChanged("NGuard");
                }
            }
        }

        public uint CmThr
        {
            get { return _cmThr; }
            set
            {
                if (value != _cmThr)
                {
                    _cmThr = value;
                    OnPropertyChanged("CmThr");
                }
            }
        }

        public ushort Lmi
        {
            get { return _lmi; }
            set
            {
                if (value != _lmi)
                {
                    _lmi = value;
                    OnPropertyChanged("Lmi");
                }
            }
        }

        #endregion
        #region C O R E

        /// <summary>
        /// Copy SdtParameter values from entity to container.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            // Assigning through the properties rather than the fields raises one change
            // notification for each value that differs. For example, Udv going from 0 to 100
            // notifies "Udv", while an unchanged Lmi stays silent.
            Smi1 = Entity.Smi1;
            Smi2 = Entity.Smi2;
            Udv = Entity.Udv;
            RxPeriod = Entity.RxPeriod;
            TxPeriod = Entity.TxPeriod;
            NrxSafe = Entity.NRxsafe;
            NGuard = Entity.NGuard;
            CmThr = Entity.CmThr;
            Lmi = Entity.Lmi;
        }

        /// <summary>
        /// Copy SdtParameter values from container to entity.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            // Only plain values are written. The nine entity members take the container's current
            // values, overwriting whatever the entity held, with no range checks.
            Entity.Smi1 = Smi1;
            Entity.Smi2 = Smi2;
            Entity.Udv = Udv;
            Entity.RxPeriod = RxPeriod;
            Entity.TxPeriod = TxPeriod;
            Entity.NRxsafe = NrxSafe;
            Entity.NGuard = NGuard;
            Entity.CmThr = CmThr;
            Entity.Lmi = Lmi;
        }

        #endregion
    }
}
