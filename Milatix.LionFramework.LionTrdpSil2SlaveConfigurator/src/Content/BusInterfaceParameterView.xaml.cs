/*
 * Keeps a count of this view's binding validation errors on the TdbSil2BaseViewModel in its
 * DataContext. Validation.ErrorEvent bubbles up from child bindings, and the handler adds one when
 * an error appears and subtracts one when it clears.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for BusInterfaceParameterView.xaml
    /// </summary>
    public partial class BusInterfaceParameterView : UserControl
    {

        public event PropertyChangedEventHandler PropertyChanged;

        public BusInterfaceParameterView()
        {
            InitializeComponent();

            // Validations
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        // Validation
        private void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is registered only for Validation.ErrorEvent,
            // whose arguments are ValidationErrorEventArgs.
            ValidationErrorEventArgs args = (ValidationErrorEventArgs)e;

            // Only errors from exception, IDataErrorInfo and conversion rules change the count,
            // so ErrorCounter reflects just those bindings' active errors.
            if (args.Error.RuleInError is ExceptionValidationRule || args.Error.RuleInError is DataErrorValidationRule || args.Error.RuleInError.GetType().Name == "ConversionValidationRule")
            {

                // The DataContext must be a TdbSil2BaseViewModel, or baseModel is null when the
                // counter is updated.
                TdbSil2BaseViewModel baseModel = this.DataContext as TdbSil2BaseViewModel;

                if (args.Action == ValidationErrorEventAction.Added)
                {
                    // Each Added is later matched by a Removed, so two errors followed by one fix
                    // leaves the counter at 1.
                    baseModel.ErrorCounter++;
                }
                else if (args.Action == ValidationErrorEventAction.Removed)
                {
                    baseModel.ErrorCounter--;
                }
            }
        }


    }
}
