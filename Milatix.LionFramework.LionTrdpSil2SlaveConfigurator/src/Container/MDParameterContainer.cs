/*
 * Holds an editable copy of the message-data parameters of one telegram: confirm and reply
 * timeouts, marshalling, callback and protocol. The constructor loads the fields from the entity.
 * Setters notify bindings only on a real change, and the write step copies all five values back to
 * the entity.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editable copy of the MD parameters of one telegram.
    /// </summary>
    public class MDParameterContainer : EntityContainerBase<MDParameter>
    {
        /// <summary>
        /// These fields mirror the entity's properties one to one. The timeouts are uint with no
        /// unit or range check here.
        /// </summary>
        private uint _confirmTimeout;
        private uint _replyTimeout;
        private Switch _marshall;
        /// <summary>
        /// Callback is a plain Switch here, while the PD telegram parameters use a three-state
        /// switch.
        /// </summary>
        private Switch _callback;
        private Protocol _protocol;

        public MDParameterContainer(MDParameter entity) : base(entity)
        {
            // Init reads the entity into the fields so that the properties show its values
            // straight away.
            Init();
        }

        public uint ConfirmTimeout
        {
            get { return _confirmTimeout; }
            set
            {
                // An equal value is ignored, so reading unchanged data does not notify the
                // bindings.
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

        public Switch Callback
        {
            get { return _callback; }
            set
            {
                if (value != _callback)
                {
                    _callback = value;
                    OnPropertyChanged("Callback");
                }
            }
        }

        public Protocol Protocol
        {
            get { return _protocol; }
            set
            {
                if (value != _protocol)
                {
                    _protocol = value;
                    OnPropertyChanged("Protocol");
                }
            }
        }

        /// <summary>
        /// Values read here pass through the setters. Only those that differ from the field
        /// defaults raise PropertyChanged.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            ConfirmTimeout = Entity.ConfirmTimeout;
            ReplyTimeout = Entity.ReplyTimeout;
            Marshall = Entity.Marshall;
            Callback = Entity.Callback;
            Protocol = Entity.Protocol;
        }

        /// <summary>
        /// Every value is copied back, edited or not. A property missing from this method would
        /// keep its edits in the container only.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.ConfirmTimeout = ConfirmTimeout;
            Entity.ReplyTimeout = ReplyTimeout;
            Entity.Marshall = Marshall;
            Entity.Callback = Callback;
            Entity.Protocol = Protocol;
        }
    }
}
