/*
 * Wraps a FileProtection entity in an editable copy of its three checksums. Views can bind to
 * these values and change them, and the entity is only updated when the container writes back.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editable copy of the file checksums of the LBus2 configuration.
    /// </summary>
    public class FileProtectionContainer : EntityContainerBase<FileProtection>
    {
        /// <summary>
        /// Each field mirrors the entity property of the same name and is the value that bindings
        /// read.
        /// </summary>
        private uint _sil0Checksum;
        private uint _safetyChecksum;
        private uint _fileChecksum;

        public FileProtectionContainer(FileProtection entity) : base(entity)
        {
            // As the LBus2 container's comment notes, Init reads the entity, so the fields start
            // out with the entity's checksums.
            Init();
        }

        public uint Sil0Checksum
        {
            get { return _sil0Checksum; }
            set
            {
                // An unchanged value raises no PropertyChanged. So a read that finds equal values
                // does not notify the bindings.
                if (value != _sil0Checksum)
                {
                    _sil0Checksum = value;
                    OnPropertyChanged("Sil0Checksum");
                }
            }
        }

        public uint SafetyChecksum
        {
            get { return _safetyChecksum; }
            set
            {
                if (value != _safetyChecksum)
                {
                    _safetyChecksum = value;
                    OnPropertyChanged("SafetyChecksum");
                }
            }
        }

        public uint FileChecksum
        {
            get { return _fileChecksum; }
            set
            {
                if (value != _fileChecksum)
                {
                    _fileChecksum = value;
                    OnPropertyChanged("FileChecksum");
                }
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so only checksums that differ from the current
        /// field values raise change events.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            Sil0Checksum = Entity.Sil0Checksum;
            SafetyChecksum = Entity.SafetyChecksum;
            FileChecksum = Entity.FileChecksum;
        }

        /// <summary>
        /// In this class, this method is the only place that changes the entity's checksums. Edits
        /// made before it runs stay in the container.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.Sil0Checksum = Sil0Checksum;
            Entity.SafetyChecksum = SafetyChecksum;
            Entity.FileChecksum = FileChecksum;
        }
    }
}
