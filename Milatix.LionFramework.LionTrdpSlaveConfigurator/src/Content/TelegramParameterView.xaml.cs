/*
 * Loads the XAML, then hooks ViewValidation so each binding error adds to and each cleared error
 * takes from the view model's ErrorCounter.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class TelegramParameterView : UserControl
    {
        public TelegramParameterView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
