/*
 * Wraps a DataSet entity for editing. Only the id, the name and the elements are read from and
 * written back to the entity; IsDiagnostic, DiagPortType and LastOffset live only in this
 * container. Each element sits in an ElementContainer whose IsDirtyChanged event this container
 * subscribes to, so an element becoming dirty marks the dataset dirty. The add, update and remove
 * methods keep those subscriptions in step with Elements, and AddElement also gives each new
 * element a Position at the end of the list.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// Contains the dataset with subelements. A copy of the TRDP SIL2 configurator's DataSetContainer whose Elements hold this module's ElementContainer.
    /// </summary>
    public class DataSetContainer : EntityContainerBase<DataSet>
    {
        private uint _id = 0;
        private string _name = null;
        private bool _isDiagnostic = false;
        /// <summary>
        /// Starts at the enum's default value, since nothing in this class assigns it before a
        /// caller does.
        /// </summary>
        private DiagnosticPortType _diagPortType;
        private int _lastOffset = 0;

        public DataSetContainer(DataSet dataset) : base(dataset)
        {
            // Created before Init so that any reading of the entity during Init has a collection
            // to add elements to.
            Elements = new ObservableCollection<ElementContainer>();
            Init();
        }

        #region Properties
        #region Elements
        /// <summary>
        /// Gets the fields of this dataset.
        /// </summary>
        public ObservableCollection<ElementContainer> Elements { get; private set; }
        #endregion

        #region Id
        /// <summary>
        /// Gets/sets the id property.
        /// </summary>
        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        #endregion

        #region Name
        /// <summary>
        /// Gets/sets the name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        #region IsDiagnostic
        /// <summary>
        /// Gets/sets the isDiagnostic property.
        /// </summary>
        public bool IsDiagnostic
        {
            get
            {
                return _isDiagnostic;
            }
            set
            {
                if (value != _isDiagnostic)
                {
                    _isDiagnostic = value;
                    OnPropertyChanged("IsDiagnostic");
                }
            }
        }
        #endregion

        #region Ident
        /// <summary>
        /// Gets the ident property.
        /// </summary>
        public string Ident
        {
            get
            {
                // Id 5 with Name "Speed" gives "[5] : Speed". Ident has no setter and raises no
                // change notice of its own when Id or Name change.
                return string.Format("[{0}] : {1}", Id, Name);
            }
        }
        #endregion

        #region DiagPortType
        /// <summary>
        /// Gets/sets the diagPortType property.
        /// </summary>
        public DiagnosticPortType DiagPortType
        {
            get
            {
                return _diagPortType;
            }
            set
            {
                if (value != _diagPortType)
                {
                    _diagPortType = value;
                    OnPropertyChanged("DiagPortType");
                }
            }
        }
        #endregion
        #endregion

        #region EntityContainerBase
        protected override void OnReadFromEntity()
        {
            Id = this.Entity.Id;
            Name = this.Entity.Name;

            if (this.Entity.Elements != null)
            {
                // Elements read from the entity go through AddElement. Each one gets subscribed
                // and has its Position overwritten by the numbering there.
                this.Entity.Elements.ToList().ForEach(e => { AddElement(new ElementContainer(e)); });
            }
        }

        protected override void OnWriteToEntity()
        {
            this.Entity.Id = Id;
            this.Entity.Name = Name;
            // Builds a new array in the present order of Elements; an empty list gives an empty
            // array.
            this.Entity.Elements = Elements.Select((ElementContainer elem) => { return elem.Entity; }).ToArray<Element>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds a new element to the list of elements.
        /// </summary>
        /// <param name="element">New element</param>
        public void AddElement(ElementContainer element)
        {
            element.IsDirtyChanged += OnIsDirtyChanged;

            // Add element to end
            int pos = Elements.Count;
            int newElementPos = 0;

            // The new Position is the list length, unless the last element's Position already
            // reaches that length, in which case it is one past that Position. Three elements with
            // the last at Position 5 give 6; three with the last at Position 1 give 3; an empty
            // list gives 0.
            if (Elements.Count > 0 && Elements[pos-1].Position >= Elements.Count)
            {
                newElementPos = Elements[pos-1].Position + 1;
            }
            else
            {
                newElementPos = pos;
            }

            element.Position = newElementPos;
            Elements.Add(element);
            SetDirtyFlag();
        }

        /// <summary>
        /// Updates an existing element
        /// </summary>
        /// <param name="oldElem">Element to update</param>
        /// <param name="newElem">Updated element</param>
        public void UpdateElement(ElementContainer oldElem, ElementContainer newElem)
        {
            // An element not in the list gives -1 and nothing changes. On a hit, newElem takes the
            // slot and keeps its own Position unchanged.
            int pos = (int)Elements.IndexOf(oldElem);

            if (pos >= 0)
            {
                // Unsubscribe the replaced element before it leaves, so its later edits no longer
                // mark this dataset dirty.
                Elements[pos].IsDirtyChanged -= OnIsDirtyChanged;
                newElem.IsDirtyChanged += OnIsDirtyChanged;
                Elements[pos] = newElem;

                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Removes the specified element
        /// </summary>
        /// <param name="element">element to remove</param>
        public void RemoveElement(ElementContainer element)
        {
            // The remaining elements keep their Position values; nothing is renumbered after a
            // removal.
            element.IsDirtyChanged -= OnIsDirtyChanged;
            Elements.Remove(element);
            SetDirtyFlag();
        }

        /// <summary>
        /// Removes all elements.
        /// </summary>
        public void RemoveAllElements()
        {
            // Unsubscribe each element before Clear, which would otherwise leave them holding the
            // handler. The flag is set even on an empty list.
            foreach (ElementContainer element in Elements)
            {
                element.IsDirtyChanged -= OnIsDirtyChanged;
            }

            Elements.Clear();
            SetDirtyFlag();
        }
        #endregion

        /// <summary>
        /// Is called when IsDirty changed.
        /// </summary>
        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a change to dirty is passed up; an element becoming clean does not clear the
            // dataset's flag.
            if (dirtyChanged)
            {
                SetDirtyFlag();
            }
        }

        #region Properties

        #region Last used Offset of Size calculation
        /// <summary>
        /// Last Offset for redundant Size adaption
        /// </summary>
        public int LastOffset
        {
            get { return _lastOffset; }
            set
            {
                // LastOffset is neither read from nor written to the entity. Setting it raises
                // PropertyChanged without marking the dataset dirty.
                if (value != _lastOffset)
                {
                    _lastOffset = value;
                    OnPropertyChanged("LastOffset");
                }
            }
        }
        #endregion
        #endregion
    }

}
