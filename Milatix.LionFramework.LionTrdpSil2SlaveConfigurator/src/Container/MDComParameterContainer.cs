/*
 * Holds an editable copy of the message-data communication defaults of a bus interface: timeouts,
 * time to live, quality of service, protocol, marshalling, UDP and TCP ports, and session count.
 * The constructor fills the fields from the entity. Each property setter notifies bindings only
 * when its value really changes. The write step copies every field back to the entity. A new
 * parameter needs a field, a property, and one line in both OnReadFromEntity and OnWriteToEntity.
 * Without the write line, edits to it are silently lost.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editable copy of the MD communication defaults of a bus interface.
    /// </summary>
    public class MDComParameterContainer : EntityContainerBase<MDComParameter>
    {
        /// <summary>
        /// The ten fields map one to one onto the entity's properties.
        /// </summary>
        private uint _confirmTimeout;
        private uint _replyTimeout;
        private uint _connectTimeout;
        private uint _timeToLive;
        private uint _qualityOfService;
        private Protocol _protocol;
        private Switch _marshall;
        /// <summary>
        /// The ports are held as uint with no range check in this class, so a value above 65535 is
        /// kept exactly as entered.
        /// </summary>
        private uint _udpPort;
        private uint _tcpPort;
        private uint _numberOfSessions;

        public MDComParameterContainer(MDComParameter entity) : base(entity)
        {
            // Init reads the entity into the fields before anything can bind to them.
            Init();
        }

        public uint ConfirmTimeout
        {
            get { return _confirmTimeout; }
            set
            {
                // Comparing first keeps a write of the same value from raising PropertyChanged.
                if (value != _confirmTimeout)
                {
                    _confirmTimeout = value;
                    OnPropertyChanged("ConfirmTimeout");
                }
            }
        }

        public uint ReplyTimeout
        {
            get { return _replyTimeout; }
            set
            {
                if (value != _replyTimeout)
                {
                    _replyTimeout = value;
                    OnPropertyChanged("ReplyTimeout");
                }
            }
        }

        public uint ConnectTimeout
        {
            get { return _connectTimeout; }
            set
            {
                if (value != _connectTimeout)
                {
                    _connectTimeout = value;
                    OnPropertyChanged("ConnectTimeout");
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

        public Protocol Protocol
        {
            get { return _protocol; }
            set
            {
                // Enum values are compared by their underlying value, so setting the same Protocol
                // twice raises one event.
                if (value != _protocol)
                {
                    _protocol = value;
                    // The string must match the property name exactly, or bound controls will not
                    // refresh.
                    OnPropertyChanged("Protocol");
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

        public uint UdpPort
        {
            get { return _udpPort; }
            set
            {
                if (value != _udpPort)
                {
                    _udpPort = value;
                    OnPropertyChanged("UdpPort");
                }
            }
        }

        public uint TcpPort
        {
            get { return _tcpPort; }
            set
            {
                if (value != _tcpPort)
                {
                    _tcpPort = value;
                    OnPropertyChanged("TcpPort");
                }
            }
        }

        public uint NumberOfSessions
        {
            get { return _numberOfSessions; }
            set
            {
                if (value != _numberOfSessions)
                {
                    _numberOfSessions = value;
                    OnPropertyChanged("NumberOfSessions");
                }
            }
        }

        /// <summary>
        /// The fields start at zero and at the enum values equal to zero. Any entity value equal to
        /// those defaults therefore raises no change event during the read.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            ConfirmTimeout = Entity.ConfirmTimeout;
            ReplyTimeout = Entity.ReplyTimeout;
            ConnectTimeout = Entity.ConnectTimeout;
            TimeToLive = Entity.TimeToLive;
            QualityOfService = Entity.QualityOfService;
            Protocol = Entity.Protocol;
            Marshall = Entity.Marshall;
            UdpPort = Entity.UdpPort;
            TcpPort = Entity.TcpPort;
            NumberOfSessions = Entity.NumberOfSessions;
        }

        /// <summary>
        /// All ten values are written back, including those that were never edited. So the entity
        /// ends up equal to the container.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.ConfirmTimeout = ConfirmTimeout;
            Entity.ReplyTimeout = ReplyTimeout;
            Entity.ConnectTimeout = ConnectTimeout;
            Entity.TimeToLive = TimeToLive;
            Entity.QualityOfService = QualityOfService;
            Entity.Protocol = Protocol;
            Entity.Marshall = Marshall;
            Entity.UdpPort = UdpPort;
            Entity.TcpPort = TcpPort;
            Entity.NumberOfSessions = NumberOfSessions;
        }
    }
}
