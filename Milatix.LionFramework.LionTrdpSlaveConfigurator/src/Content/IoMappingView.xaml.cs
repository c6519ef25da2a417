using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// Interaktionslogik für IoMappingView.xaml
	/// </summary>
	public partial class IoMappingView : UserControl
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public IoMappingView()
		{
			InitializeComponent();
			// Validation.Error bubbles up from bindings with NotifyOnValidationError set, so this
			// one handler sees every input field.
			AddHandler(Validation.ErrorEvent, new RoutedEventHandler(this.OnValidationRaised));
		}

		/// <summary>
		/// Event tritt auf wenn eine Property sich ändert.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Wertet die Errors der Eingabefelder aus.
		/// </summary>
		/// <param name="sender">Punkt an dem der Fehler auftrat.</param>
		/// <param name="e">Informationen zum Ereignis.</param>
		private void OnValidationRaised(object sender, RoutedEventArgs e)
		{
			ValidationErrorEventArgs validationEventArgs = (ValidationErrorEventArgs)e;
			// Only conversion and IDataErrorInfo failures are counted.
			if ((validationEventArgs.Error.RuleInError is ExceptionValidationRule) ||
			    (validationEventArgs.Error.RuleInError.GetType().Name == "ConversionValidationRule") ||
			    (validationEventArgs.Error.RuleInError is DataErrorValidationRule))
			{
				TdbBaseViewModel viewModel = DataContext as TdbBaseViewModel;
				// Every Added is later matched by a Removed, so the counter is zero once all
				// fields are valid.
				switch (validationEventArgs.Action)
				{
				case ValidationErrorEventAction.Added:
					viewModel.ErrorCounter++;
					break;
				case ValidationErrorEventAction.Removed:
					viewModel.ErrorCounter--;
					break;
				}
			}
		}
	}
}
