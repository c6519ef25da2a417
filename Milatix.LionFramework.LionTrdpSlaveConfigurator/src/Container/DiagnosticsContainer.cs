namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    using Milatix.LionFramework.Data.Trdp;
    using Infrastructure;

    /// <summary>
    /// Class DiagnosticsContainer.
    /// </summary>
    /// <seealso cref="Milatix.LionFramework.Infrastructure.EntityContainerBase{Milatix.LionFramework.Data.Trdp.Diagnostics}" />
    public class DiagnosticsContainer : EntityContainerBase<Diagnostics>
    {
        #region Private Fields

        /// <summary>
        /// Id of the diagnostic data set. DeviceContainer writes 0 here when no diagnostic data set
        /// is selected.
        /// </summary>
        private uint _datasetId;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsContainer"/> class.
        /// </summary>
        /// <param name="diasnostics">The diasnostics.</param>
        public DiagnosticsContainer(Diagnostics diasnostics)
            : base(diasnostics)
        {
            Init();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the dataset identifier.
        /// </summary>
        /// <value>The dataset identifier.</value>
        public uint DatasetId
        {
            get { return _datasetId; }
            set
            {
                // Raises a change only for a different value, so writing the same id again
                // notifies nobody.
                if (value != _datasetId)
                {
                    _datasetId = value;
                    OnPropertyChanged("DatasetId");
                }
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Called when [read from entity].
        /// </summary>
        protected override void OnReadFromEntity()
        {
            // Only the dataset id is carried between entity and container.
            DatasetId = Entity.DatasetId;
        }

        /// <summary>
        /// Called when [write to entity].
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.DatasetId = DatasetId;
        }

        #endregion Protected Methods
    }
}
