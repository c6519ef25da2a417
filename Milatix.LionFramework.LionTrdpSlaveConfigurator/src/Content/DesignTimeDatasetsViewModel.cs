/*
 * Gives the view designer HeaderIdent, Name and Id held in plain fields, with no commands,
 * validation or device model behind them. Each setter raises PropertyChanged only when the value
 * actually changes, so designer bindings update as they would at run time.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// Dummy class for View-Designer
	/// </summary>
	public class DesignTimeDatasetsViewModel : DesignTimeTabViewModel, IDatasetsViewModel
	{
        private string _headerIdent;
	    private string _name;
	    private uint _id;

        public DesignTimeDatasetsViewModel()
        {
        }

        #region IDatasetsViewModel Members

        public string HeaderIdent
        {
            get { return _headerIdent; }
            set
            {
                // Assigning the current value raises no notification; Name and Id follow the same
                // pattern.
                if (value != _headerIdent)
                {
                    _headerIdent = value;
                    OnPropertyChanged("HeaderIdent");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public uint Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

	 #endregion
	}
}
