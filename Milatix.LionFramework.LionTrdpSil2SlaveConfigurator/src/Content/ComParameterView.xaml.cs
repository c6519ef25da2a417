/*
 * Tallies WPF validation errors bubbling up from this view's bound controls into the ErrorCounter
 * of its TdbSil2BaseViewModel data context, raising the count when an error appears and lowering
 * it when one clears.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaktionslogik für ComParameterView.xaml
    /// </summary>
    public partial class ComParameterView : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ComParameterView()
        {
            InitializeComponent();

            // hook validation handler
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        private void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is registered only for Validation.ErrorEvent,
            // whose arguments are ValidationErrorEventArgs.
            ValidationErrorEventArgs args = (ValidationErrorEventArgs) e;
            // Errors raised by any validation rule are counted.
            if (args.Error != null)
            {
                TdbSil2BaseViewModel context = DataContext as TdbSil2BaseViewModel;
                // Two errors added and one removed leave the counter at 1, the number still
                // outstanding.
                switch (args.Action)
                {
                    case ValidationErrorEventAction.Added:
                        context.ErrorCounter++;
                        break;
                    case ValidationErrorEventAction.Removed:
                        context.ErrorCounter--;
                        break;
                }
            }
        }
    }
}
