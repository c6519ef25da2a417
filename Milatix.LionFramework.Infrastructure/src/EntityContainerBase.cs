using System;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Editable copy of an entity: Init reads the entity into the container, ApplyChanges writes the container
    /// back and Reset reads it again (both leave the container clean); SetDirtyFlag or a changed property marks
    /// an edit, a property read from the entity does not.
    /// </summary>
    public abstract class EntityContainerBase<T> : BaseViewModel
    {
        private bool isDirty;
        private bool reading;

        protected EntityContainerBase(T entity)
        {
            Entity = entity;
            PropertyChanged += (sender, e) => { if (!reading && e.PropertyName != "IsDirty") SetDirty(true); };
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
            Read();
        }

        public void ApplyChanges()
        {
            OnWriteToEntity();
            SetDirty(false);
        }

        /// <summary>Resets the data to the last applied data.</summary>
        public void Reset()
        {
            Read();
            SetDirty(false);
        }

        private void Read()
        {
            reading = true;
            try { OnReadFromEntity(); }
            finally { reading = false; }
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
