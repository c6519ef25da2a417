using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Base of the view models shown as a tab of the shell: the tab's header text and the event aggregator,
    /// which is there already in the constructors of derived classes.
    /// </summary>
    public class TabViewModel : BaseViewModel
    {
        private string header;

        public TabViewModel()
        {
            EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
        }

        public IEventAggregator EventAggregator { get; private set; }

        public string Header
        {
            get { return header; }
            set
            {
                if (header != value)
                {
                    header = value;
                    OnPropertyChanged("Header");
                }
            }
        }
    }

    /// <summary>
    /// Base of the design-time view models of tabs (sample data for the XAML designer).
    /// </summary>
    public class DesignTimeTabViewModel : TabViewModel
    {
    }
}
