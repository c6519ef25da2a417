using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// Base of the NSDB objects shown in the navigation tree; MenuEntry is the tree node that
    /// shows this object, null while it is not in the tree.
    /// </summary>
    public abstract class NsdbVMBase : BaseViewModel
    {
        protected NsdbVMBase()
            : base()
        {
        }

        public abstract string MenuEntryName { get; }

        NsdbNavItemVM _MenuEntry;
        public NsdbNavItemVM MenuEntry
        {
            get { return _MenuEntry; }
            set
            {
                _MenuEntry = value;
                OnPropertyChanged("MenuEntry");
            }
        }
    }
}
