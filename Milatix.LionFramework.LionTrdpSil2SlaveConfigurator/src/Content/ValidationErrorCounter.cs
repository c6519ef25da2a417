/*
 * Keeps a view model's ErrorCounter in step with the binding errors of one view. Attach hooks the
 * bubbling Validation.Error event on the view. Each Added or Removed notice from an exception,
 * data-error or conversion rule then adds one to or takes one from the counter of the view's
 * TdbSil2BaseViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Counts the validation errors of a view in its view model's ErrorCounter: Validation.Error
    /// bubbles up from child bindings that set NotifyOnValidationError.
    /// </summary>
    internal static class ValidationErrorCounter
    {
        public static void Attach(UserControl view)
        {
            view.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        private static void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            ValidationErrorEventArgs args = (ValidationErrorEventArgs)e;
            TdbSil2BaseViewModel vm = ((FrameworkElement)sender).DataContext as TdbSil2BaseViewModel;
            // Errors from other rule types are ignored, as are views whose DataContext is not that
            // view model. The conversion rule is matched by its type name.
            if (vm == null || !(args.Error.RuleInError is ExceptionValidationRule || args.Error.RuleInError is DataErrorValidationRule || args.Error.RuleInError.GetType().Name == "ConversionValidationRule"))
                return;
            if (args.Action == ValidationErrorEventAction.Added)
                vm.ErrorCounter++;
            else if (args.Action == ValidationErrorEventAction.Removed)
                vm.ErrorCounter--;
        }
    }
}
