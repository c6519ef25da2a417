/*
 * Wraps a Diagnostics entity, exposing its DatasetId with change notification.
 * DeviceContainer.ApplyDiagnosticDatasets builds these from diagnostic datasets and uses DatasetId
 * to link each entry to a dataset.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class DiagnosticsContainer : EntityContainerBase<Diagnostics>
    {
        private uint _datasetId = 0;

        public DiagnosticsContainer(Diagnostics diagnostics) :
            base(diagnostics)
        {
            this.Init();
        }

        #region Properties

        public uint DatasetId
        {
            get { return _datasetId; }
            set
            {
                // Notifies only when the Id really changes.
                if (value != _datasetId)
                {
                    _datasetId = value;
                    this.OnPropertyChanged("DatasetId");
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnReadFromEntity"/>
        /// </summary>
        protected override void OnReadFromEntity()
        {
            // The Id is copied unchanged in both directions; Id 7 in the entity is 7 here and 7
            // when written back.
            this.DatasetId = this.Entity.DatasetId;
        }

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnWriteToEntity"/>
        /// </summary>
        protected override void OnWriteToEntity()
        {
            this.Entity.DatasetId = this.DatasetId;
        }

        #endregion Methods
    }
}
