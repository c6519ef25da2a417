/*
 * Wraps one safe I/O mapping for editing as a com id plus a list of element mapping containers
 * built from the entity's array. Each add, replace, remove or clear goes through the methods here.
 * They hook or unhook the child's IsDirtyChanged handler and set this container's dirty flag.
 * Writing back stores the com id and rebuilds the entity's array from the children's entities, in
 * list order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// Wraps a SafeIoMapping entity (twin of IoMappingContainer) for editing. Each child element mapping forwards its dirty state,
    /// so an edit inside any child marks this container dirty.
    /// </summary>
    public class SafeIoMappingContainer : EntityContainerBase<SafeIoMapping>
    {
        #region Constructor

        public SafeIoMappingContainer(SafeIoMapping ioMapping) : base(ioMapping)
        {
            // The list is created before Init, so it is never null afterwards.
            SafeElementMappings = new ObservableCollection<SafeElementMappingContainer>();

            Init();
        }

        #endregion
#region Fields

        private uint _comId;

        #endregion
#region Properties

        public uint ComId
        {
            get { return _comId; }
            set
            {
                if (value != _comId)
                {
                    _comId = value;
                    OnPropertyChanged("ComId");
                }
            }
        }

        public ObservableCollection<SafeElementMappingContainer> SafeElementMappings { get; private set; }


        #endregion

        #region Methods

        public void AddSafeElementMapping(SafeElementMappingContainer elementMapping)
        {
            elementMapping.IsDirtyChanged += OnIsDirtyChanged;
            SafeElementMappings.Add(elementMapping);
            SetDirtyFlag();
        }

        public void UpdateSafeElementMapping(SafeElementMappingContainer oldElementMapping, SafeElementMappingContainer newElementMapping)
        {
            // A mapping that is not in the list is ignored: nothing is replaced and the dirty flag
            // is left as it is.
            var index = SafeElementMappings.IndexOf(oldElementMapping);
            if (index >= 0)
            {
                // The handler moves from the old mapping to the new one before the slot is
                // replaced, so the replaced mapping can no longer mark this container dirty.
                SafeElementMappings[index].IsDirtyChanged -= OnIsDirtyChanged;
                newElementMapping.IsDirtyChanged += OnIsDirtyChanged;
                SafeElementMappings[index] = newElementMapping;
                SetDirtyFlag();
            }
        }

        public void RemoveSafeElementMapping(SafeElementMappingContainer elementMapping)
        {
            elementMapping.IsDirtyChanged -= OnIsDirtyChanged;
            // The handler is removed and the flag is set even when the mapping was not in the
            // list.
            SafeElementMappings.Remove(elementMapping);
            SetDirtyFlag();
        }

        public void RemoveAllSafeElementMappings()
        {
            // Handlers are unhooked before Clear, because the children can no longer be reached
            // through the list afterwards.
            foreach (var eM in SafeElementMappings)
                eM.IsDirtyChanged -= OnIsDirtyChanged;

            SafeElementMappings.Clear();
            SetDirtyFlag();
        }

        #endregion

        #region Overrides of EntityContainerBase

        /// <summary>
        /// A null SafeElementMappings leaves the list empty. Each mapping goes through
        /// AddSafeElementMapping and so also sets the dirty flag.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            ComId = Entity.ComID;

            if (Entity.SafeElementMappings != null)
                Entity.SafeElementMappings.ToList().ForEach(em => AddSafeElementMapping(new SafeElementMappingContainer(em)));
        }

        protected override void OnWriteToEntity()
        {
            Entity.ComID = ComId;
            // Each child's Entity is taken as it stands; this method does not write the children's
            // edited values into those entities.
            Entity.SafeElementMappings = SafeElementMappings.Select(mapping => mapping.Entity).ToArray();
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a change to dirty is forwarded; a child becoming clean never clears this
            // container's flag.
            if (dirtyChanged)
                SetDirtyFlag();
        }

        #endregion
    }
}
