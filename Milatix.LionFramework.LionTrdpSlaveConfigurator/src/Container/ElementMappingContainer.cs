/*
 * Wraps one mapping from a data set element to an IO slot and offset, copying the three values to
 * and from the ElementMapping entity. The entity counts the element index from 1 and the container
 * counts it from 0: reading subtracts 1, writing adds 1, and Ident adds 1 again for display.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    public class ElementMappingContainer : EntityContainerBase<ElementMapping>
    {
        #region private fields
        private ushort _datasetElementIdx;
        private byte _ioSlot;
        private ushort _ioOffset;
        #endregion

        public ElementMappingContainer(ElementMapping elementMapping) : base(elementMapping)
        {
            Init();
        }

        public ushort DatasetElementIdx
        {
            get { return _datasetElementIdx; }
            set
            {
                if (value != _datasetElementIdx)
                {
                    _datasetElementIdx = value;
                    OnPropertyChanged("DatasetElementIdx");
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
                    OnPropertyChanged("IoSlot");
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
                    OnPropertyChanged("IoOffset");
                }
            }
        }
        
        public string Ident => $"[{DatasetElementIdx + 1}] Slot {IoSlot} : {IoOffset}";

        protected override void OnReadFromEntity()
        {
            // Example: entity index 1 becomes 0 here and is written back as 1. An entity index of
            // 0 wraps to 65535 in the default unchecked context, and writing adds 1, which wraps
            // back to 0.
            DatasetElementIdx = (ushort)(Entity.DatasetElementIdx - 1);
            IoSlot = Entity.IoSlot;
            IoOffset = Entity.IoOffset;
        }

        protected override void OnWriteToEntity() {
            Entity.DatasetElementIdx = (ushort)(DatasetElementIdx + 1);
            Entity.IoSlot = IoSlot;
            Entity.IoOffset = IoOffset;
        }
    }
}
