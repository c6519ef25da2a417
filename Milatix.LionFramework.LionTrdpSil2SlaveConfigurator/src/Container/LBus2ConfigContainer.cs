using System;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Editing container of the LBus2 configuration with the parts this module edits: TDB version,
    /// file protection and diagnostics. The module's own copy of the TRDP slave configurator's
    /// container, holding only the members used here. Other lists of the entity are kept as read.
    /// </summary>
    public class LBus2ConfigContainer : EntityContainerBase<LBus2Config>
    {
        private FileProtectionContainer _fileProtection;
        private TdbVersionContainer _tdbVersion;

        public LBus2ConfigContainer(LBus2Config config)
            : base(config ?? new LBus2Config())
        {
            // Must exist before Init, because reading the entity fills it.
            Diagnostics = new ObservableCollection<DiagnosticsContainer>();
            Init();
        }

        /// <summary>
        /// Raised when a subscribed child becomes dirty.
        /// </summary>
        public event Action<bool> ContentChanged;

        public FileProtectionContainer FileProtection
        {
            get { return _fileProtection; }
            set
            {
                if (value != _fileProtection)
                {
                    if (_fileProtection != null)
                        _fileProtection.IsDirtyChanged -= OnIsDirtyChanged;
                    _fileProtection = value;
                    if (_fileProtection != null)
                        _fileProtection.IsDirtyChanged += OnIsDirtyChanged;
                    OnPropertyChanged("FileProtection");
                }
            }
        }

        /// <summary>
        /// A file without a version gets an empty one, which the header view shows and edits.
        /// </summary>
        public TdbVersionContainer TdbVersion
        {
            get { return _tdbVersion; }
            set
            {
                if (value != _tdbVersion)
                {
                    if (_tdbVersion != null)
                        _tdbVersion.IsDirtyChanged -= OnIsDirtyChanged;
                    _tdbVersion = value;
                    if (_tdbVersion != null)
                        _tdbVersion.IsDirtyChanged += OnIsDirtyChanged;
                    OnPropertyChanged("TdbVersion");
                }
            }
        }

        public ObservableCollection<DiagnosticsContainer> Diagnostics { get; private set; }

        protected override void OnReadFromEntity()
        {
            TdbVersion = new TdbVersionContainer(Entity.TdbVersion ?? new Data.Trdp.TdbVersion());
            FileProtection = new FileProtectionContainer(Entity.FileProtection ?? new Data.Trdp.FileProtection());

            Diagnostics.Clear();
            if (Entity.Diagnostics != null)
                Entity.Diagnostics.ToList().ForEach(d => Diagnostics.Add(new DiagnosticsContainer(d)));
        }

        protected override void OnWriteToEntity()
        {
            TdbVersion.ApplyChanges();
            Entity.TdbVersion = TdbVersion.Entity;
            FileProtection.ApplyChanges();
            Entity.FileProtection = FileProtection.Entity;
            ApplyDiagnostics();
        }

        /// <summary>
        /// Writes only the diagnostics list to the entity. Only edited entries are applied: the
        /// header's "remove all datasets" clears the dataset ids in the entities.
        /// </summary>
        public void ApplyDiagnostics()
        {
            foreach (var d in Diagnostics.Where(d => d.IsDirty))
                d.ApplyChanges();
            Entity.Diagnostics = Diagnostics.Select(d => d.Entity).ToArray();
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            if (dirtyChanged)
            {
                SetDirtyFlag();
                if (ContentChanged != null)
                    ContentChanged(dirtyChanged);
            }
        }
    }
}
