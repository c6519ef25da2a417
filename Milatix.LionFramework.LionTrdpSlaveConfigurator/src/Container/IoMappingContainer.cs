/*
 * Wraps an IoMapping entity for editing, holding its ComId and a bindable list of element-mapping
 * containers. On read, the entity's element mappings are wrapped into containers; on write, they
 * are turned back into an array in list order. Each method that adds, replaces or removes a child
 * moves this container's handler between children and marks it dirty. As a result, a child turning
 * dirty also marks this mapping dirty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    public class IoMappingContainer : EntityContainerBase<IoMapping>
    {
        #region Constructor

        public IoMappingContainer(IoMapping ioMapping) : base(ioMapping)
        {
            // OnReadFromEntity adds to this collection, so it has to exist before the entity is
            // read.
            ElementMappings = new ObservableCollection<ElementMappingContainer>();

            Init();
        }

        #endregion
#region Fields

        private uint _comId;
        private bool _isSafe;

        #endregion
#region Properties

        public uint ComId
        {
            get { return _comId; }
            set
            {
                // Assigning the value already held raises no PropertyChanged.
                if (value != _comId)
                {
                    _comId = value;
                    OnPropertyChanged("ComId");
                }
            }
        }

        public ObservableCollection<ElementMappingContainer> ElementMappings { get; private set; }

        public bool IsSafe
        {
            get { return _isSafe; }
            set
            {
                if (value != _isSafe)
                {
                    _isSafe = value;
                    OnPropertyChanged("IsSafe");
                }
            }
        }

        #endregion

        #region Methods

        public void AddElementMapping(ElementMappingContainer elementMapping)
        {
            elementMapping.IsDirtyChanged += OnIsDirtyChanged;
            ElementMappings.Add(elementMapping);
            SetDirtyFlag();
        }

        public void UpdateElementMapping(ElementMappingContainer oldElementMapping, ElementMappingContainer newElementMapping)
        {
            // Replaces in place so the mapping keeps its position; if the old mapping is not in
            // the list, nothing changes and the dirty flag is left alone.
            var index = ElementMappings.IndexOf(oldElementMapping);
            if (index >= 0)
            {
                ElementMappings[index].IsDirtyChanged -= OnIsDirtyChanged;
                newElementMapping.IsDirtyChanged += OnIsDirtyChanged;
                ElementMappings[index] = newElementMapping;
                SetDirtyFlag();
            }
        }

        public void RemoveElementMapping(ElementMappingContainer elementMapping)
        {
            elementMapping.IsDirtyChanged -= OnIsDirtyChanged;
            ElementMappings.Remove(elementMapping);
            SetDirtyFlag();
        }

        public void RemoveAllElementMappings()
        {
            // Handlers are detached before Clear so the dropped containers can no longer mark this
            // one dirty.
            foreach (var eM in ElementMappings)
                eM.IsDirtyChanged -= OnIsDirtyChanged;

            ElementMappings.Clear();
            SetDirtyFlag();
        }

        #endregion

        #region Overrides of EntityContainerBase

        protected override void OnReadFromEntity()
        {
            ComId = Entity.ComID;

            // A null array leaves the list empty. Each mapping goes through AddElementMapping, so
            // reading also subscribes handlers and sets the dirty flag.
            if (Entity.ElementMappings != null)
                Entity.ElementMappings.ToList().ForEach(em => AddElementMapping(new ElementMappingContainer(em)));
        }

        protected override void OnWriteToEntity()
        {
            Entity.ComID = ComId;
            Entity.ElementMappings = ElementMappings.Select(mapping => mapping.Entity).ToArray();
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a change to dirty propagates; a child becoming clean does not clear this
            // container's flag.
            if (dirtyChanged)
                SetDirtyFlag();
        }

        #endregion
    }
}
