/*
 * Wraps a TDB dataset element (name, offset, scale, array size, data type, unit) with
 * change-notifying properties. The data type is looked up by name through TdbDataTypeCollection
 * when read and stored back by its Ident when written. Ident builds a one-line label from the
 * index, name, array index and type.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    public class ElementContainer : EntityContainerBase<Element>
    {
        private string _name;
        /// <summary>
        /// Arrayindex, Position and the Idx property are never read from or written to the entity.
        /// Only callers set them.
        /// </summary>
        private int _arrayindex;
        private int _position;
        private TdbDataType _type;
        private uint _arraySize;
        private string _unit;
        private float _scale;
        private int _offset;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="element"></param>
        public ElementContainer(Element element) : base(element)
        {
            this.Init();
        }

        #region Properties

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public int Arrayindex
        {
            get { return _arrayindex; }
            set
            {
                if (value != _arrayindex)
                {
                    _arrayindex = value;
                    this.OnPropertyChanged("Arrayindex");
                }
            }
        }

        public int Position
        {
            get { return _position; }
            set
            {
                if (value != _position)
                {
                    _position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }

        public TdbDataType Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    this.OnPropertyChanged("Type");
                }
            }
        }

        public uint ArraySize
        {
            get { return _arraySize; }
            set
            {
                if (value != _arraySize)
                {
                    _arraySize = value;
                    this.OnPropertyChanged("ArraySize");
                }
            }
        }

        public string Unit
        {
            get { return _unit; }
            set
            {
                if (value != _unit)
                {
                    _unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }

        public float Scale
        {
            get { return _scale; }
            set
            {
                if (value != _scale)
                {
                    _scale = value;
                    this.OnPropertyChanged("Scale");
                }
            }
        }

        public int Offset
        {
            get { return _offset; }
            set
            {
                if (value != _offset)
                {
                    _offset = value;
                    this.OnPropertyChanged("Offset");
                }
            }
        }

        public int Idx { get; set; }

        public string Ident
        {
            // Example: Idx 3, Name "speed" and Arrayindex 2 give "[3] speed[2] : " followed by the
            // type's Ident. With Arrayindex 0 the bracket format is an empty string, giving "[3]
            // speed : " plus the Ident. Type must be non-null.
            get { return string.Format("[{0}] {1}{2} : {3}", this.Idx, this.Name, string.Format((this.Arrayindex > 0) ? "[{0}]" : "", this.Arrayindex), this.Type.Ident); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnReadFromEntity"/>
        /// </summary>
        protected override void OnReadFromEntity()
        {
            this.Name = this.Entity.Name;
            this.Offset = this.Entity.Offset;
            this.Scale = this.Entity.Scale;
            this.ArraySize = this.Entity.ArraySize;
            // The entity holds the type as a name. The container holds the resolved TdbDataType,
            // which OnWriteToEntity turns back into its Ident.
            this.Type = TdbDataTypeCollection.GetDatatypeByName(this.Entity.Type);
            this.Unit = this.Entity.Unit;
        }

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnWriteToEntity"/>
        /// </summary>
        protected override void OnWriteToEntity()
        {
            this.Entity.Name = this.Name;
            this.Entity.Offset = this.Offset;
            this.Entity.Scale = this.Scale;
            this.Entity.ArraySize = this.ArraySize;
            // Type must be non-null here, or the write throws before Unit is copied.
            this.Entity.Type = this.Type.Ident;
            this.Entity.Unit = this.Unit;
        }

        #endregion Methods
    }
}
