using System.ComponentModel;
using System.Windows;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// Interaction logic for EULA.xaml
    /// </summary>
    public partial class EULA : Window, INotifyPropertyChanged
    {
        #region Attributes
        private string _eula;
        #endregion

        /// <summary>
        /// Initializes a new instance of the EULA class
        /// </summary>
        public EULA()
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent. Eula raises PropertyChanged, so the
            // text assigned next still reaches the bindings.
            DataContext = this;

            // Bind eula
            Eula = Client.Properties.Resources.Eula;
        }

        /// <summary>
        /// Gets or sets the eula
        /// </summary>
        public string Eula
        {
            get
            {
                return _eula;
            }
            set
            {
                // Assigning the same text again raises no notification.
                if (value != _eula)
                {
                    _eula = value;
                    OnPropertyChanged("Eula");
                }
            }
        }
        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first keeps an unsubscribe between the null check and
            // the call from causing a null invocation.
            var change = (PropertyChanged);
            if (change != null)
                change(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
