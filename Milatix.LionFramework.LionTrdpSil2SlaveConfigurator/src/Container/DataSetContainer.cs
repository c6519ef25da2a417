/*
 * Holds the editable model of a dataset and a catalogue of TDB data types. DataSetContainer wraps
 * a DataSet entity and keeps its elements as ElementContainer items; their IsDirtyChanged events
 * feed its own dirty flag, and each added element gets a Position at or after the end of the list.
 * TdbDataType is a fixed type descriptor whose equality depends on Ident alone.
 * TdbDataTypeCollection looks types up by TypeID and bit length, or by name. A failed lookup falls
 * back to the shared Unknown entry or to a type built from a dataset id.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Contains the dataset with subelements.
    /// </summary>
    public class DataSetContainer : EntityContainerBase<DataSet>
    {
        private uint _id = 0;
        private string _name = null;
        /// <summary>
        /// IsDiagnostic, DiagPortType and LastOffset are not copied to or from the entity by the
        /// overrides below; they live only in this container.
        /// </summary>
        private bool _isDiagnostic = false;
        private DiagnosticPortType _diagPortType;
        private int _lastOffset = 0;

        public DataSetContainer(DataSet dataset) : base(dataset)
        {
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
                // The text is built on every read; for example, Id 5 and Name "Speed" give "[5] :
                // Speed". The Id and Name setters raise no PropertyChanged for Ident.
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
                // Elements are added through AddElement, which subscribes each one, calls
                // SetDirtyFlag and replaces the element's Position with the next position in the
                // list.
                this.Entity.Elements.ToList().ForEach(e => { AddElement(new ElementContainer(e)); });
            }
        }

        protected override void OnWriteToEntity()
        {
            this.Entity.Id = Id;
            this.Entity.Name = Name;
            // A new array is built in list order, so the entity's element order follows the
            // collection, not the Position values.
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

            // The new position is the count, unless the last element's Position is already at or
            // past the count; then it is one past that Position. For example, positions 0, 1, 2
            // give 3, positions 0, 1, 5 give 6, and an empty list gives 0.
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
            int pos = (int)Elements.IndexOf(oldElem);

            if (pos >= 0)
            {
                // The replacement takes the old index but not the old Position; newElem keeps its
                // own Position. If oldElem is not found, the list and the flag are left untouched.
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
            element.IsDirtyChanged -= OnIsDirtyChanged;
            // Remaining elements keep their Position values, so gaps can appear. For example,
            // removing the middle of 0, 1, 2 leaves 0, 2, and the next AddElement gives 3.
            Elements.Remove(element);
            SetDirtyFlag();
        }

        /// <summary>
        /// Removes all elements.
        /// </summary>
        public void RemoveAllElements()
        {
            // Handlers are detached before Clear so that cleared elements stop setting this
            // container's dirty flag.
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
            // Only a change to dirty is passed up; a child becoming clean does not clear this
            // flag.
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

    public class TdbDataType
    {
        #region Properties
        string _ident = null;
        string _name = null;
        uint _typeID = 0;
        byte _relevantBitLenth = 0;

        public string Ident { get { return _ident; } }
        public string Name { get { return _name; } }
        public uint TypeID { get { return _typeID; } }
        public byte RelevantBitLength { get { return _relevantBitLenth; } }
        #endregion

        /// <summary>
        /// TdbDataType
        /// </summary>
        public TdbDataType(string Ident, uint TypeID, byte RelevantBitLength, string name = "")
        {
            _ident = Ident;
            // A null or empty name falls back to the Ident.
            if (string.IsNullOrEmpty(name))
                _name = _ident;
            else
                _name = name;
            _typeID = TypeID;
            _relevantBitLenth = RelevantBitLength;
        }

        /// <summary>
        /// Equals Method
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            TdbDataType p = obj as TdbDataType;

            if ((object)p == null)
                return false;

            // Equality depends on Ident alone, compared case-sensitively; TypeID, bit length and
            // Name are ignored. So two types with Ident "1001" are equal whether built from a
            // dataset id or parsed from a name.
            return (Ident == p.Ident);
        }

        public override int GetHashCode()
        {
            // The hash uses the same field Equals compares, so equal types hash alike; Ident must
            // be non-null here.
            return Ident.GetHashCode();
        }
    }

    public class TdbDataTypeCollection
    {
        /// <summary>
        /// Equals the highest TypeID in the list below.
        /// </summary>
        public static readonly int MAX_TYPE_ID = 16;
        /// <summary>
        /// TypeID 1 is shared by BOOL8, BITSET8 and ANTIVALENT8, which differ only in
        /// RelevantBitLength; every other TypeID appears once, with bit length 0.
        /// </summary>
        public static readonly System.Collections.Generic.List<TdbDataType> TdbDataTypeList = new System.Collections.Generic.List<TdbDataType>()
        {
            new TdbDataType("BOOL8", 1, 1),
            new TdbDataType("BITSET8", 1, 8),
            new TdbDataType("ANTIVALENT8", 1, 2),
            new TdbDataType("CHAR8", 2, 0),
            new TdbDataType("UTF16", 3, 0),
            new TdbDataType("INT8", 4, 0),
            new TdbDataType("INT16", 5, 0),
            new TdbDataType("INT32", 6, 0),
            new TdbDataType("INT64", 7, 0),
            new TdbDataType("UINT8", 8, 0),
            new TdbDataType("UINT16", 9, 0),
            new TdbDataType("UINT32", 10, 0),
            new TdbDataType("UINT64", 11, 0),
            new TdbDataType("REAL32", 12, 0),
            new TdbDataType("REAL64", 13, 0),
            new TdbDataType("TIMEDATE32", 14, 0),
            new TdbDataType("TIMEDATE48", 15, 0),
            new TdbDataType("TIMEDATE64", 16, 0),
            };

        #region public static methods
        public static TdbDataType GetDatatype(uint TypeId, byte RelevantBitLength)
        {
            // TypeId 1 with bit length 8 finds three entries and picks BITSET8, while TypeId 1
            // with bit length 3 matches none of them and gives Unknown. TypeId 9 has one entry and
            // gives UINT16 whatever the bit length. An unlisted id such as 20 gives an empty list
            // and then Unknown.
            System.Collections.Generic.List<TdbDataType> lList = TdbDataTypeList.FindAll((TdbDataType dt) => { return (dt.TypeID == TypeId); });
            if (lList != null)
            {
                if (lList.Count == 1)
                    return lList[0];

                TdbDataType dt = lList.FirstOrDefault((TdbDataType d) => { return (d.RelevantBitLength == RelevantBitLength); });
                if (dt == null)
                    return Unknown;
                return dt;
            }
            return Unknown;
        }

        public static TdbDataType GetDatatypeByName(string name)
        {
            if (name != null)
            {
                // The name is matched against Ident ignoring case, so "uint16" returns the listed
                // UINT16 instance.
                TdbDataType dt = TdbDataTypeList.FirstOrDefault((TdbDataType d) => { return (d.Ident.Equals(name, System.StringComparison.OrdinalIgnoreCase)); });

                if (dt != null)
                {
                    return dt;
                }
                else
                {
                    // An unlisted name becomes a new type whose TypeID is the name parsed as a
                    // number, or 0 when it is not numeric: "1001" gives TypeID 1001, and "Foo"
                    // gives 0.
                    uint dsId = 0;
                    uint.TryParse(name, out dsId);
                    return new TdbDataType(name, dsId, 0);
                }
            }
            return Unknown;
        }

        public static TdbDataType GetDataTypeByDatasetId(uint datasetId, string name)
        {
            // Ident and TypeID both come from the id; for example, 1001 and "Speed" give Ident
            // "1001", TypeID 1001 and Name "Speed".
            return new TdbDataType(datasetId.ToString(), datasetId, 0, name);
        }

        public static uint GetDatasetIdByDataTypeName(string name)
        {
            uint dsId = 0;
            // A failed parse leaves 0, so null and listed names such as "UINT16" return 0, while
            // "1001" returns 1001.
            uint.TryParse(name, out dsId);
            return dsId;           
        }
        #endregion

        #region static propertis
        /// <summary>
        /// One shared instance is returned for every failed lookup; the field is public and not
        /// readonly.
        /// </summary>
        public static TdbDataType Unknown = new TdbDataType("UNKNOWN", 0, 255);
        #endregion
    }
}
