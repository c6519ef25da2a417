using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Counts the validation errors of a view's bindings in its view model's ErrorCounter, as
    /// IoMappingView does, so commands stay disabled while an input is invalid.
    /// </summary>
    public static class ViewValidation
    {
        public static void Attach(UIElement view)
        {
            view.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        private static void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            var args = (ValidationErrorEventArgs)e;
            var viewModel = (sender as FrameworkElement)?.DataContext as TdbBaseViewModel;
            if (viewModel == null || !(args.Error.RuleInError is ExceptionValidationRule || args.Error.RuleInError is DataErrorValidationRule || args.Error.RuleInError.GetType().Name == "ConversionValidationRule"))
                return;
            if (args.Action == ValidationErrorEventAction.Added)
                viewModel.ErrorCounter++;
            else if (viewModel.ErrorCounter > 0)
                viewModel.ErrorCounter--;
        }
    }
}
