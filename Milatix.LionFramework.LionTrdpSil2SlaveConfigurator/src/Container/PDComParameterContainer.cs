/*
 * Holds an editable copy of the process-data communication defaults of a bus interface: timeout,
 * time to live, quality of service, marshalling, validity behaviour and one port. The constructor
 * loads the fields from the entity. Each setter notifies bindings only when its value changes, and
 * the write step copies all six values back. Unlike the message-data defaults, there is a single
 * port value here rather than separate UDP and TCP ports.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editable copy of the PD communication defaults of a bus interface.
    /// </summary>
    public class PDComParameterContainer : EntityContainerBase<PDComParameter>
    {
        /// <summary>
        /// The six fields mirror the entity properties of the same names.
        /// </summary>
        private uint _timeoutValue;
        private uint _timeToLive;
        private uint _qualityOfService;
        private Switch _marshall;
        private ValidityBehavior _validityBehavior;
        /// <summary>
        /// This is a uint with no range check in this class, so values above 65535 are kept as
        /// given.
        /// </summary>
        private uint _port;

        public PDComParameterContainer(PDComParameter entity) : base(entity)
        {
            // Init reads the entity so that the fields hold its values before any binding reads
            // them.
            Init();
        }

        public uint TimeoutValue
        {
            get { return _timeoutValue; }
            set
            {
                // Skipping equal values prevents a redundant PropertyChanged, for example when a
                // read finds a value already present.
                if (value != _timeoutValue)
                {
                    _timeoutValue = value;
                    OnPropertyChanged("TimeoutValue");
                }
            }
        }

        public uint TimeToLive
        {
            get { return _timeToLive; }
            set
            {
                if (value != _timeToLive)
                {
                    _timeToLive = value;
                    OnPropertyChanged("TimeToLive");
                }
            }
        }

        public uint QualityOfService
        {
            get { return _qualityOfService; }
            set
            {
                if (value != _qualityOfService)
                {
                    _qualityOfService = value;
                    OnPropertyChanged("QualityOfService");
                }
            }
        }

        public Switch Marshall
        {
            get { return _marshall; }
            set
            {
                if (value != _marshall)
                {
                    _marshall = value;
                    OnPropertyChanged("Marshall");
                }
            }
        }

        public ValidityBehavior ValidityBehavior
        {
            get { return _validityBehavior; }
            set
            {
                if (value != _validityBehavior)
                {
                    _validityBehavior = value;
                    OnPropertyChanged("ValidityBehavior");
                }
            }
        }

        public uint Port
        {
            get { return _port; }
            set
            {
                if (value != _port)
                {
                    _port = value;
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// Each value goes through its setter. Entity values equal to the zero defaults raise no
        /// change event.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            TimeoutValue = Entity.TimeoutValue;
            TimeToLive = Entity.TimeToLive;
            QualityOfService = Entity.QualityOfService;
            Marshall = Entity.Marshall;
            ValidityBehavior = Entity.ValidityBehavior;
            Port = Entity.Port;
        }

        /// <summary>
        /// All six values are written back, so the entity matches the container afterwards.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.TimeoutValue = TimeoutValue;
            Entity.TimeToLive = TimeToLive;
            Entity.QualityOfService = QualityOfService;
            Entity.Marshall = Marshall;
            Entity.ValidityBehavior = ValidityBehavior;
            Entity.Port = Port;
        }
    }
}
