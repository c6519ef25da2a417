/*
 * A Prism region view whose XAML binds to an injected view model; its KeepAlive flag, true by
 * default, decides whether Prism keeps the view in its region after deactivation, and setting it
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for NsdbFileView.xaml
    /// </summary>
    public partial class NsdbFileView: IRegionMemberLifetime, INotifyPropertyChanged
    {
        private Boolean _keepAlive = true;
        public Boolean KeepAlive
        {
            get 
            {
                Trace.WriteLine("View Get KeepAlive " + _keepAlive.ToString());
                return _keepAlive; 
            }
            set
            {
                _keepAlive = value;
                // Raised on every set, even when the value is unchanged; the null check skips it
                // when no handler is attached.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("KeepAlive"));
                Trace.WriteLine("View Set KeepAlive " + _keepAlive.ToString());
            }
        }

        public NsdbFileView(INsdbFileViewModel viewModel)
        {
            // The injected view model becomes the source for the XAML bindings.
            DataContext = viewModel;
            InitializeComponent();
        }

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
