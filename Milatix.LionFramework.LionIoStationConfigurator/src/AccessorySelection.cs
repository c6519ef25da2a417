/*
 * Holds one row of accessory choice: the selected accessory container, an order quantity and a
 * position label. Each property raises a change notice only when the new value differs, so
 * repeated assignments of the same value stay silent.
 */
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class AccessorySelection : BaseViewModel
    {
        private AccessoryContainer _selectedAccessory;
        public AccessoryContainer SelectedAccessory
        {
            get { return _selectedAccessory; }
            set
            {
                // Containers are compared by reference, so assigning a different instance with
                // equal part number and description still raises the notice.
                if (_selectedAccessory != value)
                {
                    _selectedAccessory = value;
                    OnPropertyChanged("SelectedAccessory");
                }
            }
        }
        
        private int _quantity;
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                if (value != _quantity)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// Starts as the bare prefix with no number. EmailBuilder never reads this property on
        /// accessory rows; it numbers them itself from the last IODB position.
        /// </summary>
        private string _posNumber = "Pos.";
        public string PosNumber
        {
            get { return _posNumber; }
            set
            {
                if(value != _posNumber)
                {
                    _posNumber = value;
                    OnPropertyChanged("PosNumber");
                }
            }
        }
    }
}
