/*
 * Wraps one data set element for editing and copies its name, offset, scale, array size, type and
 * unit to and from the Element entity. The type travels as its Ident string. OnWriteToEntity
 * stores Type.Ident, and OnReadFromEntity turns the stored name back into a type through
 * TdbDataTypeCollection.GetDatatypeByName. Arrayindex, Position and Idx are never read from or
 * written to the entity here, so they hold only what other code assigns.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    public class ElementContainer : EntityContainerBase<Element>
    {
        #region private fields
        private string _name;
        private int _arrayindex;
        private int _position;
        private TdbDataType _type;
        private uint _arraySize;
        private string _unit;
        private float _scale;
        private int _offset;

        #endregion
        public ElementContainer(Element element) :base(element)
        {
            Init();
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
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
                    OnPropertyChanged("Arrayindex");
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
                    OnPropertyChanged("Position");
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
                    OnPropertyChanged("Type");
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
                    OnPropertyChanged("ArraySize");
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
                    OnPropertyChanged("Unit");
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
                    OnPropertyChanged("Scale");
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
                    OnPropertyChanged("Offset");
                }
            }
        }

        public int Idx { get; set; }

        /// <summary>
        /// Builds the display text from Idx, Name, an optional array index and the type's Ident;
        /// Type must be set. The bracketed array index appears only when Arrayindex is above 0,
        /// because the format string is otherwise empty and string.Format ignores the argument.
        /// Example: Idx 3, Name Speed and Arrayindex 2 give "[3] Speed[2] : " plus the Ident. With
        /// Arrayindex 0 the result is "[3] Speed : " plus the Ident.
        /// </summary>
        public string Ident => $"[{Idx}] {Name}{string.Format(Arrayindex > 0 ? "[{0}]" : "", Arrayindex)} : {Type.Ident}";

        protected override void OnReadFromEntity() 
        {
            Name = Entity.Name;
            Offset = Entity.Offset;
            Scale = Entity.Scale;
            ArraySize = Entity.ArraySize;
            Type = TdbDataTypeCollection.GetDatatypeByName(Entity.Type);
            Unit = Entity.Unit;
        }

        protected override void OnWriteToEntity() {
            Entity.Name = Name;
            Entity.Offset = Offset;
            Entity.Scale = Scale;
            Entity.ArraySize = ArraySize;
            // Type must be non-null here, and its Ident must be a name that GetDatatypeByName
            // resolves for the type to survive a read back.
            Entity.Type = Type.Ident;
            Entity.Unit = Unit;
        }
    }
}
