/*
 * Hosts the injected view model as the data context of a WPF user control and exposes Prism's
 * KeepAlive flag, which tells the region whether to keep this view once it is deactivated. Reads
 * and writes of the flag are traced, and writes raise PropertyChanged.
 */
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.ViewResources;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaktionslogik für TdbSil2FileView.xaml
    /// </summary>
    public partial class TdbSil2FileView : UserControl, IRegionMemberLifetime, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as true, so the region keeps the view after deactivation until something sets it
        /// to false.
        /// </summary>
        bool                    _keepAlive = true;
        
        public TdbSil2FileView(ITdbSil2FileViewModel viewModel)
        {
            // Assigned before InitializeComponent, so bindings created while the XAML loads
            // already resolve against the view model.
            DataContext = viewModel;
            InitializeComponent();
        }

        public bool     KeepAlive
        {
            get
            {
                Trace.WriteLine("View Get KeepAlive " + this._keepAlive.ToString());
                return this._keepAlive;
            }
            set
            {
                this._keepAlive = value;
                // With no subscribers the event is null, so raising it is skipped.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("KeepAlive"));
                }
                Trace.WriteLine("View Set KeepAlive " + this._keepAlive.ToString());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
