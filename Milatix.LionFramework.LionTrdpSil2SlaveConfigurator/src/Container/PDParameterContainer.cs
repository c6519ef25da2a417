/*
 * Holds an editable copy of the process-data parameters of one telegram: timeout, cycle,
 * marshalling, a three-state callback, validity behaviour and a redundancy value. The constructor
 * loads the fields from the entity, and each setter notifies bindings only on a real change. The
 * write step copies all six values back. The container's property is spelled ValidityBehaviour
 * while the entity's is ValidityBehavior, so bindings and code must use the container's spelling.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editable copy of the PD parameters of one telegram.
    /// </summary>
    public class PDParameterContainer : EntityContainerBase<PDParameter>
    {
        /// <summary>
        /// The fields map one to one onto the entity's properties. The uint values have no range or
        /// unit check here.
        /// </summary>
        private uint _timeout;
        private uint _cycle;
        private Switch _marshall;
        /// <summary>
        /// This is a three-state switch, unlike the two-state Callback of the MD parameters.
        /// </summary>
        private SwitchTriState _callback;
        private ValidityBehavior _validityBehaviour;
        private uint _redundant;

        public PDParameterContainer(PDParameter entity) : base(entity)
        {
            // Init reads the entity so that the properties show its values from the start.
            Init();
        }

        public uint Timeout
        {
            get { return _timeout; }
            set
            {
                // An equal value raises no PropertyChanged, so re-reading unchanged data stays
                // silent.
                if (value != _timeout)
                {
                    _timeout = value;
                    OnPropertyChanged("Timeout");
                }
            }
        }

        public uint Cycle
        {
            get { return _cycle; }
            set
            {
                if (value != _cycle)
                {
                    _cycle = value;
                    OnPropertyChanged("Cycle");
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

        public SwitchTriState Callback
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

        public ValidityBehavior ValidityBehaviour
        {
            get { return _validityBehaviour; }
            set
            {
                if (value != _validityBehaviour)
                {
                    _validityBehaviour = value;
                    // The event name uses the container's spelling, which is what bindings must
                    // use.
                    OnPropertyChanged("ValidityBehaviour");
                }
            }
        }

        public uint Redundant
        {
            get { return _redundant; }
            set
            {
                if (value != _redundant)
                {
                    _redundant = value;
                    OnPropertyChanged("Redundant");
                }
            }
        }

        protected override void OnReadFromEntity()
        {
            Timeout = Entity.Timeout;
            Cycle = Entity.Cycle;
            Marshall = Entity.Marshall;
            Callback = Entity.Callback;
            // This line is where the two spellings meet: the entity's ValidityBehavior is read
            // into the container's ValidityBehaviour.
            ValidityBehaviour = Entity.ValidityBehavior;
            Redundant = Entity.Redundant;
        }

        /// <summary>
        /// Every value is written back whether edited or not. Any property left out here would lose
        /// its edits.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.Timeout = Timeout;
            Entity.Cycle = Cycle;
            Entity.Marshall = Marshall;
            Entity.Callback = Callback;
            Entity.ValidityBehavior = ValidityBehaviour;
            Entity.Redundant = Redundant;
        }
    }
}
