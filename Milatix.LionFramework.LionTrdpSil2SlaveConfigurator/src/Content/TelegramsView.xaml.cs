/*
 * Keeps the view model's ErrorCounter in step with binding validation errors raised anywhere
 * inside the telegrams view, counting each error up when it appears and down when it clears.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for TelegramsView
    /// </summary>
    public partial class TelegramsView : UserControl
    {
        public TelegramsView()
        {
            InitializeComponent();
            // WPF bubbles Validation.ErrorEvent up from child bindings that notify on validation
            // errors, so one handler on the control catches them all.
            this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(this.OnValidationRaised));
        }

        void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            ValidationErrorEventArgs args = (ValidationErrorEventArgs)e;
            // Only exception, data-error and conversion failures change the shared counter.
            // Added increments it and Removed decrements it.
            if (args.Error.RuleInError is ExceptionValidationRule ||
                args.Error.RuleInError is DataErrorValidationRule ||
                args.Error.RuleInError.GetType().Name == "ConversionValidationRule")
            {
                // Example: two fields fail, then one is corrected, so ErrorCounter goes 1, 2, 1.
                TdbSil2BaseViewModel vm = this.DataContext as TdbSil2BaseViewModel;
                if (args.Action == ValidationErrorEventAction.Added)
                {
                    vm.ErrorCounter++;
                    return;
                }
                else if (args.Action == ValidationErrorEventAction.Removed)
                    vm.ErrorCounter--;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
