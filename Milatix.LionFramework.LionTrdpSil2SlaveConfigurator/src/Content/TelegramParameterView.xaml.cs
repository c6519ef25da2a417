/*
 * Tracks how many bindings in this view are invalid, in the ErrorCounter of the
 * TdbSil2BaseViewModel in DataContext. Beside exception and IDataErrorInfo rules, it also counts
 * failed value conversions. The handler registered in the constructor receives each error that
 * bubbles up from child bindings, filters it by rule type and then adds or subtracts one.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaktionslogik für TelegramParameterView.xaml
    /// </summary>
    public partial class TelegramParameterView : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public TelegramParameterView()
        {
            InitializeComponent();
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        private void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            // WPF's conversion rule type is not public, so it cannot be used in an is test and is
            // matched by its type name instead.
            var typedE = (ValidationErrorEventArgs)e;
            // Exception, IDataErrorInfo and conversion failures are tallied; other rule types
            // are ignored.
            if (typedE.Error.RuleInError
                is ExceptionValidationRule
                || typedE.Error.RuleInError
                is DataErrorValidationRule
                || typedE.Error.RuleInError.GetType().Name == "ConversionValidationRule")
            {
                var dataContext = DataContext as TdbSil2BaseViewModel;

                if (typedE.Action == ValidationErrorEventAction.Added)
                {
                    dataContext.ErrorCounter++;

                }
                else if (typedE.Action == ValidationErrorEventAction.Removed)
                {
                    dataContext.ErrorCounter--;
                }
            }
        }
    }
}
