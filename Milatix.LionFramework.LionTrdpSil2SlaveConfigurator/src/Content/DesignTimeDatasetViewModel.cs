/*
 * Implements IDatasetViewModel on top of DesignTimeTabViewModel as plain observable state with no
 * logic of its own. Eight backed properties describe one dataset element: name, type, unit, array
 * size, offset, scale, header ident and diagnostic port type. Every setter follows one pattern. It
 * stores the value and calls OnPropertyChanged with the property's name only when the value
 * differs, so assigning an equal value again causes no update.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public class DesignTimeDatasetViewModel : DesignTimeTabViewModel, IDatasetViewModel
    {
        #region IDatasetViewModel Members

        /// <summary>
        /// Backing fields keep their defaults until a setter runs: null strings, zero numbers and
        /// the zero value of each enum. Nothing here validates them.
        /// </summary>
        private string _elementName;
        private TdbDataType _elementType;
        private string _elementUnit;
        private uint _arraySize;
        private int _elementOffset;
        private float _elementScale;
        private string _headerIdent;
        private DiagnosticPortType _diagnosticPortType;

        /// <summary>
        /// Adds nothing to the base constructor, so every property starts from its field default.
        /// </summary>
        public DesignTimeDatasetViewModel() : base()
        {
        }

        public string ElementName
        {
            get
            {
                return _elementName;
            }
            set
            {
                // The string != operator compares by value, so assigning an equal string held in
                // another instance raises no event.
                if (value != _elementName)
                {
                    _elementName = value;
                    OnPropertyChanged("ElementName");
                }
            }
        }

        public TdbDataType ElementType
        {
            get
            {
                return _elementType;
            }

            set
            {
                if (value != _elementType)
                {
                    _elementType = value;
                    OnPropertyChanged("ElementType");
                }
            }
        }

        public string ElementUnit
        {
            get
            {
                return _elementUnit;
            }

            set
            {
                if (value != _elementUnit)
                {
                    _elementUnit = value;
                    OnPropertyChanged("ElementUnit");
                }
            }
        }

        public uint ArraySize
        {
            get
            {
                return _arraySize;
            }

            set
            {
                // As a uint, ArraySize cannot be negative, and the setter accepts 0 and 1 like any
                // other size without a check.
                if (value != _arraySize)
                {
                    _arraySize = value;
                    OnPropertyChanged("ArraySize");
                }
            }
        }

        public int ElementOffset
        {
            get
            {
                return _elementOffset;
            }

            set
            {
                if (value != _elementOffset)
                {
                    _elementOffset = value;
                    OnPropertyChanged("ElementOffset");
                }
            }
        }

        public float ElementScale
        {
            get
            {
                return _elementScale;
            }

            set
            {
                // For float, != is true when either side is NaN, so assigning NaN raises
                // ElementScale on every set, even when NaN is already stored.
                if (value != _elementScale)
                {
                    _elementScale = value;
                    OnPropertyChanged("ElementScale");
                }
            }
        }

        public string HeaderIdent
        {
            get
            {
                return _headerIdent;
            }

            set
            {
                if (value != _headerIdent)
                {
                    _headerIdent = value;
                    OnPropertyChanged("HeaderIdent");
                }
            }
        }

        public DiagnosticPortType DiagPortType
        {
            get
            {
                return _diagnosticPortType;
            }

            set
            {
                if (value != _diagnosticPortType)
                {
                    _diagnosticPortType = value;
                    // The event carries the property name DiagPortType, not the field's name, so
                    // bindings must use the property name.
                    OnPropertyChanged("DiagPortType");
                }
            }
        }
        #endregion
    }
}
