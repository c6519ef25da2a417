/*
 * Keeps a count of the binding validation errors inside this view on the TdbSil2BaseViewModel in
 * DataContext. The constructor hooks the bubbling Validation.ErrorEvent, and each Added or Removed
 * notice from an exception or IDataErrorInfo rule moves ErrorCounter up or down by one. For
 * example, two invalid fields give 2, and fixing one gives 1.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaktionslogik für SourceView.xaml
    /// </summary>
    public partial class SourceView : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SourceView()
        {
            InitializeComponent();
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationRaised));
        }

        private void OnValidationRaised(object sender, RoutedEventArgs e)
        {
            // The cast holds because the handler is registered only for Validation.ErrorEvent,
            // whose arguments are ValidationErrorEventArgs.
            var typedE = (ValidationErrorEventArgs)e;
            if(typedE.Error.RuleInError 
                is ExceptionValidationRule
                || typedE.Error.RuleInError 
                is DataErrorValidationRule)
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
