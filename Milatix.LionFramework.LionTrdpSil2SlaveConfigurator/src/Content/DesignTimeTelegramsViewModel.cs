/*
 * Holds the values ITelegramsViewModel exposes for one telegram, such as name, com id, parameter,
 * direction and header ident, each in its own private field with no model object behind it. Every
 * setter changes its field only when the new value differs and then calls OnPropertyChanged;
 * Parameter also announces ParameterString. IsDirty and HasSelectedItem are plain flags here, with
 * no logic that sets them.
 */
using System;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public class DesignTimeTelegramsViewModel : DesignTimeTabViewModel, ITelegramsViewModel
    {
        /// <summary>
        /// The backing fields start as null, zero, false or the zero enum member until values are
        /// assigned.
        /// </summary>
        private string _name;
        /// <summary>
        /// Both ids are unsigned 32-bit values, from 0 to 4294967295.
        /// </summary>
        private UInt32 _comId;
        private UInt32 _comParameterId;
        /// <summary>
        /// Only an explicit assignment changes this flag; editing other properties does not set it.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Only assigned from outside; nothing in this class selects an item.
        /// </summary>
        private bool _hasSelectedItem;
        private Parameters _parameter;
        private Container.Directions _direction;
        private string _headerIdent;
        
        /// <summary>
        /// Adds nothing to the base constructor, so the telegram starts with a null name, ids of 0
        /// and default flags.
        /// </summary>
        public DesignTimeTelegramsViewModel()
            : base()
        { 
        }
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

        /// <summary>
        /// The equality test means writing the same com id twice raises only one notification.
        /// </summary>
        public UInt32 ComId
        {
            get
            {
                return _comId;
            }
            set
            {
                if (value != _comId)
                {
                    _comId = value;
                    OnPropertyChanged("ComId");
                }
            }
        }

        public UInt32 ComParameterId
        {
            get
            {
                return _comParameterId;
            }
            set
            {
                if (value != _comParameterId)
                {
                    _comParameterId = value;
                    OnPropertyChanged("ComParameterId");
                }
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                return _hasSelectedItem;
            }
            set
            {
                if (value != _hasSelectedItem)
                {
                    _hasSelectedItem = value;
                    OnPropertyChanged("HasSelectedItem");
                }
            }
        }
        /// <summary>
        /// Announces ParameterString before Parameter, so a binding that shows the parameter as
        /// text refreshes together with one bound to the object.
        /// </summary>
        public Parameters Parameter
        {
            get
            {
                return _parameter;
            }
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                    OnPropertyChanged("ParameterString");
                    OnPropertyChanged("Parameter");
                }
            }
        }
        /// <summary>
        /// The type is named as Container.Directions, so it resolves through the Container
        /// namespace imported above.
        /// </summary>
        public Container.Directions Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                if (value != _direction)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// Free text with no check on format or length.
        /// </summary>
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
    }
}
