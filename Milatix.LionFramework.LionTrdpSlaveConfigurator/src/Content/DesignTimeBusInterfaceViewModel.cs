/*
 * Implements IBusInterfaceViewModel with plain backing fields and no device container, commands or
 * validation. Every property, including HeaderIdent and HasSelectedItem, which the runtime view
 * model computes, is a simple settable value that raises PropertyChanged only when it changes.
 */
#region

using Milatix.LionFramework.Infrastructure;

#endregion

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public class DesignTimeBusInterfaceViewModel : DesignTimeTabViewModel, IBusInterfaceViewModel
    {

        #region Private members

        /// <summary>
        /// HeaderIdent is stored directly here, not derived from a selection.
        /// </summary>
        private string _headerIdent;
        private byte _networkId;
        private string _name;
        private string _hostIP;
        private string _leaderIP;

        /// <summary>
        /// Nothing in this class changes these flags except their own setters.
        /// </summary>
        private bool _isDirty;
        private bool _hasSelectedItem;
        #endregion

        #region C'tors

        /// <summary>
        /// Leaves every field at its default: null strings, NetworkId 0 and both flags false.
        /// </summary>
        public DesignTimeBusInterfaceViewModel()
        {
        }
        #endregion

        #region Getter / Setter

        public string HeaderIdent
        {
            get 
            {
                return _headerIdent; 
            }
            set 
            {
                // Comparing before assigning keeps equal writes from raising PropertyChanged;
                // every setter below follows the same pattern.
                if (value != _headerIdent)
                {
                    _headerIdent = value;
                    OnPropertyChanged(nameof(HeaderIdent));
                }
            }
        }

        public byte NetworkId
        {
            get { return _networkId; }
            set 
            {
                if (value != _networkId)
                {
                    _networkId = value;
                    OnPropertyChanged(nameof(NetworkId));
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string HostIP
        {
            get { return _hostIP; }
            set 
            {
                if (value != _hostIP)
                {
                    _hostIP = value;
                    OnPropertyChanged(nameof(HostIP));
                }
            }
        }

        public string LeaderIP
        {
            get { return _leaderIP; }
            set 
            {
                if (value != _leaderIP)
                {
                    _leaderIP = value;
                    OnPropertyChanged(nameof(LeaderIP));
                }
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        public bool HasSelectedItem
        {
            get { return _hasSelectedItem; }
            // Settable here, whereas the runtime view model derives it from whether a bus
            // interface is selected.
            set
            {
                if (value != _hasSelectedItem)
                {
                    _hasSelectedItem = value;
                    OnPropertyChanged(nameof(HasSelectedItem));
                }
            }
        }
        #endregion

        #region Command Methods

        #endregion
    }
}
