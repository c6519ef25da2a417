/*
 * Holds the four values of an IO mapping as bindable properties on top of DesignTimeTabViewModel:
 * ident, data set element index, IO slot and IO offset. It has no logic beyond storing the values
 * and raising change notifications.
 */
#region Using Directives

using System.Windows;


using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Infrastructure;

#endregion // Using Directives

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// DesignTimeSafeIoMappingViewModel class implementation
	/// </summary>
	public class DesignTimeSafeIoMappingViewModel : DesignTimeTabViewModel, IIoMappingViewModel
	{
		#region MANDATORY

		private string _ident;
		/// <summary>
		/// The numeric fields start at zero and the ident at null until they are set.
		/// </summary>
		private ushort _datasetElementIdx = 0;
		private byte _ioSlot = 0;
		private ushort _ioOffset = 0;

		#endregion // MANDATORY

		/// <summary>
		/// DesignTimeSafeIoMappingViewModel constructor
		/// </summary>
		public DesignTimeSafeIoMappingViewModel()
		{
		}

		#region OWN

		public string Ident
		{
			get { return _ident; }
			set
			{
				// Each setter raises PropertyChanged only when the value actually changes, so
				// assigning the current value again causes no refresh.
				if (value != _ident)
				{
					_ident = value;
					OnPropertyChanged("Ident");
				}
			}
		}

		public ushort DataSetElementIdx
		{
			get { return _datasetElementIdx; }
			set
			{
				if (value != _datasetElementIdx)
				{
					_datasetElementIdx = value;
					OnPropertyChanged("DataSetElementIdx");
				}
			}
		}


		public byte IoSlot
		{
			get { return _ioSlot; }
			set
			{
				if (value != _ioSlot)
				{
					_ioSlot = value;
					OnPropertyChanged("IoSlot");
				}
			}
		}

		public ushort IoOffset
		{
			get { return _ioOffset; }
			set
			{
				if (value != _ioOffset)
				{
					_ioOffset = value;
					OnPropertyChanged("IoOffset");
				}
			}
		}


		#endregion
		
	}
}
