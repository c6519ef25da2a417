/*
 * Wraps a TrdpProcess entity and exposes its cycle time and traffic shaping switch as
 * change-notifying properties. The two overrides copy these values from the entity and back to it.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// A class for additions to model the TrdpProcess entity
    /// </summary>
    public class TrdpProcessContainer : EntityContainerBase<TrdpProcess> {
        #region M E M B E R S

        private uint _cycleTime;
        private Switch _trafficShaping;

        #endregion

        #region C T O R S

        public TrdpProcessContainer(TrdpProcess trdpProcess) : base(trdpProcess)
        {
            Init();
        }

        #endregion

        #region P R O P E R T I E S

        /// <summary>
        /// Gets/Sets CycleTime property
        /// </summary>
        public uint CycleTime
        {
            get { return _cycleTime; }
            set
            {
                // An equal value is ignored, so unchanged input raises no notification;
                // TrafficShaping behaves the same way.
                if (value != _cycleTime)
                {
                    _cycleTime = value;
                    OnPropertyChanged("CycleTime");
                }
            }
        }
        /// <summary>
        /// Gets/Sets TrafficShaping property
        /// </summary>
        public Switch TrafficShaping
        {
            get { return _trafficShaping; }
            set
            {
                if (value != _trafficShaping)
                {
                    _trafficShaping = value;
                    OnPropertyChanged("TrafficShaping");
                }
            }
        }

        #endregion

        #region C O R E

        /// <summary>
        /// The values go through the setters, so each one that differs from the container's current
        /// value raises its change notification.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            CycleTime = Entity.CycleTime;
            TrafficShaping = Entity.TrafficShaping;
        }

        /// <summary>
        /// Both entity values are overwritten with the container's values, with no checks.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.CycleTime = CycleTime;
            Entity.TrafficShaping = TrafficShaping;
        }

        #endregion
    }
}
