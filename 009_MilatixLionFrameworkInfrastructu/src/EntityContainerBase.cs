using System;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Editable copy of an entity: Init reads the entity into the container, ApplyChanges writes the container
    /// back and Reset reads it again (both leave the container clean); SetDirtyFlag marks an edit.
    /// </summary>
    public abstract class EntityContainerBase<T> : BaseViewModel
    {
        private bool isDirty;

        protected EntityContainerBase(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; private set; }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>Raised with the new IsDirty value when it changes.</summary>
        public event Action<bool> IsDirtyChanged;

        public void Init()
        {
            OnReadFromEntity();
        }

        public void ApplyChanges()
        {
            OnWriteToEntity();
            SetDirty(false);
        }

        /// <summary>Resets the data to the last applied data.</summary>
        public void Reset()
        {
            OnReadFromEntity();
            SetDirty(false);
        }

        protected void SetDirtyFlag()
        {
            SetDirty(true);
        }

        protected abstract void OnReadFromEntity();

        protected abstract void OnWriteToEntity();

        private void SetDirty(bool value)
        {
            if (isDirty != value)
            {
                isDirty = value;
                OnPropertyChanged("IsDirty");
                Action<bool> handler = IsDirtyChanged;
                if (handler != null)
                {
                    handler(value);
                }
            }
        }
    }
}
