/*
 * Holds a ComParameter entity's Id, QualityOfService, TimeToLive and Retries as change-notifying
 * uint properties. OnReadFromEntity copies the four values from the entity, and OnWriteToEntity
 * copies them back in the same order.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Contains the communication parameter.
    /// </summary>
    public class ComParameterContainer : EntityContainerBase<ComParameter>
    {
        /// <summary>
        /// All four values are 0 until a read from the entity fills them.
        /// </summary>
        private uint _id = 0;
        private uint _qualityOfService = 0;
        private uint _timeToLive = 0;
        private uint _retries = 0;

        public ComParameterContainer(ComParameter comParameter) : base(comParameter)
        {
            Init();
        }

        #region Properties
        #region Id
        /// <summary>
        /// Gets/sets the id property.
        /// </summary>
        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Setting an equal value does nothing. A different one raises PropertyChanged, but
                // no setter in this class calls SetDirtyFlag.
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        #endregion

        #region QualityOfService
        /// <summary>
        /// Gets/sets the qualityOfService property.
        /// </summary>
        public uint QualityOfService
        {
            get
            {
                return _qualityOfService;
            }
            set
            {
                if (value != _qualityOfService)
                {
                    _qualityOfService = value;
                    OnPropertyChanged("QualityOfService");
                }
            }
        }
        #endregion

        #region TimeToLive
        /// <summary>
        /// Gets/sets the timeToLive property.
        /// </summary>
        public uint TimeToLive
        {
            get
            {
                return _timeToLive;
            }
            set
            {
                if (value != _timeToLive)
                {
                    _timeToLive = value;
                    OnPropertyChanged("TimeToLive");
                }
            }
        }
        #endregion

        #region Retries
        /// <summary>
        /// Gets/sets the retries property.
        /// </summary>
        public uint Retries
        {
            get
            {
                return _retries;
            }
            set
            {
                if (value != _retries)
                {
                    _retries = value;
                    OnPropertyChanged("Retries");
                }
            }
        }
        #endregion
        #endregion

        #region EntityContainerBase
        /// <summary>
        /// The values go through the setters, so each one that differs from the current value
        /// raises PropertyChanged for its property.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            Id = this.Entity.Id;
            QualityOfService = this.Entity.QualityOfService;
            TimeToLive = this.Entity.TimeToLive;
            Retries = this.Entity.Retries;
        }

        /// <summary>
        /// The current values are written straight into the entity with no range checks; any uint,
        /// including 0, is passed through.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            this.Entity.Id = Id;
            this.Entity.QualityOfService = QualityOfService;
            this.Entity.TimeToLive = TimeToLive;
            this.Entity.Retries = Retries;
        }
        #endregion
    }
}
