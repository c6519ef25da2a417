/*
 * Wraps an ElementMapping entity that maps a dataset element, by index, to an IO slot and offset.
 * The element index is one-based in the entity and zero-based in this container: the read step
 * subtracts one and the write step adds one. Ident shows it one-based again.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class ElementMappingContainer : EntityContainerBase<ElementMapping>
    {
        private ushort _datasetElementIdx;

        private byte _ioSlot;
        private ushort _ioOffset;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="elementMapping"></param>
        public ElementMappingContainer(ElementMapping elementMapping) :
            base(elementMapping)
        {
            this.Init();
        }

        #region Properties
        public ushort DatasetElementIdx
        {
            get { return _datasetElementIdx; }
            set
            {
                if (value != _datasetElementIdx)
                {
                    _datasetElementIdx = value;
                    this.OnPropertyChanged("DatasetElementIdx");
                }
            }
        }

        public byte IoSlot
        {
            get { return _ioSlot; }
            set
            {
                if (value != _ioSlot)
                {
                    _ioSlot = value;
                    this.OnPropertyChanged("IoSlot");
                }
            }
        }

        public ushort IoOffset
        {
            get { return _ioOffset; }
            set
            {
                if (value != _ioOffset)
                {
                    _ioOffset = value;
                    this.OnPropertyChanged("IoOffset");
                }
            }
        }

        public string Ident
        {
            // Example: DatasetElementIdx 4, IoSlot 2 and IoOffset 16 give "[5] Slot 2 : 16".
            get { return string.Format("[{0}] Slot {1} : {2}", DatasetElementIdx + 1, IoSlot, IoOffset); }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnReadFromEntity"/>
        /// </summary>
        protected override void OnReadFromEntity()
        {

            // Entity index 5 becomes 4 here. Entity index 0 becomes -1, which the ushort cast (in
            // the default unchecked context) turns into 65535.
            this.DatasetElementIdx = (ushort)(this.Entity.DatasetElementIdx-1);
            this.IoSlot = this.Entity.IoSlot;
            this.IoOffset = this.Entity.IoOffset;
        }

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnWriteToEntity"/>
        /// </summary>
        protected override void OnWriteToEntity()
        {
            // Adds the one back: 4 is written as 5, and 65535 wraps through 65536 to 0, so both
            // values round-trip to the entity unchanged.
            this.Entity.DatasetElementIdx = (ushort)(this.DatasetElementIdx + 1);
            this.Entity.IoSlot = this.IoSlot;
            this.Entity.IoOffset = this.IoOffset;
        }

        #endregion Methods
    }
}
