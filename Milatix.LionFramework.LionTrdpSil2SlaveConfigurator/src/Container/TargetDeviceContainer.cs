using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Provide a container class for TargetDeviceType.
    /// </summary>
    public class TargetDeviceContainer : EntityContainerBase<TargetDeviceType>
    {
        #region M E M B E R S

        /// <summary>
        /// Editable copy of a TargetDeviceType record with device type and version bytes.
        /// </summary>
        private TargetDevice _type;
        private byte _majorVersion;
        private byte _minorVersion;

        #endregion

        #region C T O R S

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="tDevice"></param>
        public TargetDeviceContainer(TargetDeviceType tDevice)
            : base(tDevice)
        {
            // Init loads Type and both version numbers from the entity.
            Init();
        }

        #endregion

        #region P R O P E R T I E S

        /// <summary>
        /// Gets/Sets Target device type
        /// </summary>
        public TargetDevice Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Major version number(0...255).
        /// </summary>
        public byte MajorVersion
        {
            get { return _majorVersion; }
            set
            {
                if (value != _majorVersion)
                {
                    _majorVersion = value;
                    OnPropertyChanged("MajorVersion");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Minor version number(0...255)
        /// </summary>
        public byte MinorVersion
        {
            get { return _minorVersion; }
            set
            {
                if (value != _minorVersion)
                {
                    _minorVersion = value;
                    OnPropertyChanged("MinorVersion");
                }
            }
        }

        #endregion

        #region C O R E

        /// <summary>
        /// Copy TargetDevice values from entity to container.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            Type = Entity.Type;
            MajorVersion = Entity.MajorVersion;
            MinorVersion = Entity.MinorVersion;
        }

        /// <summary>
        /// Copy TargetDevice values from container to entity.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.Type = Type;
            Entity.MajorVersion = MajorVersion;
            Entity.MinorVersion = MinorVersion;
        }

        /// <summary>
        /// Called automatically when notified by sub-containers
        /// </summary>
        /// <param name="dirtyChanged"></param>
        void OnIsDirtyChanged(bool dirtyChanged)
        {
            if (dirtyChanged)
                SetDirtyFlag();
        }

        #endregion
    }
}
