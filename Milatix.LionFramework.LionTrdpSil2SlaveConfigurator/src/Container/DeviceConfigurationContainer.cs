/*
 * Wraps a DeviceConfiguration entity so its MemorySize can be edited with change notification.
 * OnReadFromEntity copies the entity's value into the property, and OnWriteToEntity copies it
 * back.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class DeviceConfigurationContainer : EntityContainerBase<DeviceConfiguration>
    {
        private uint _memorySize = 0;

        public DeviceConfigurationContainer(DeviceConfiguration deviceConfig) : base(deviceConfig)
        {
            this.Init();
        }

        #region Properties

        public uint MemorySize
        {
            get { return _memorySize; }
            // Notifies only on a real change: setting 4096 twice raises MemorySize once.
            set
            {
                if (value != _memorySize)
                {
                    _memorySize = value;
                    this.OnPropertyChanged("MemorySize");
                }
            }
        }

        #endregion Properties

        #region Methods

        protected override void OnReadFromEntity()
        {
            // Assigning through the property, not the field, raises MemorySize when the entity
            // value differs from the current one.
            this.MemorySize = this.Entity.MemorySize;
        }

        protected override void OnWriteToEntity()
        {
            this.Entity.MemorySize = this.MemorySize;
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            if (dirtyChanged)
                this.SetDirtyFlag();
        }

        #endregion Methods
    }
}
