/*
 * Holds one IODB position for the quotation email (id, part number, position label, quantity and
 * order quantity), with change notices on each setter. It also validates OrderQuantity through
 * IDataErrorInfo, so a binding that checks data errors marks negative input. EmailBuilder writes
 * PosNumber, PartNumber and OrderQuantity of each entry into its HTML list; Quantity and Unit are
 * not used there.
 */
using Milatix.LionFramework.Infrastructure;
using System.ComponentModel;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class EmailIodbInfoContainer : BaseViewModel, IDataErrorInfo
    {
        private int _id;
        public int Id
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

        private string _partNumber;
        public string PartNumber
        {
            get { return _partNumber; }
            set
            {
                if(value != _partNumber)
                {
                    _partNumber = value;
                    OnPropertyChanged("PartNumber");
                }
            }
        }

        /// <summary>
        /// Defaults to the bare prefix. EmailBuilder reads everything after the first five
        /// characters of the last entry's label as a number to continue accessory numbering, so
        /// labels such as "Pos. 20" are expected here.
        /// </summary>
        private string _posNumber = "Pos.";
        public string PosNumber
        {
            get { return _posNumber; }
            set
            {
                if (value != _posNumber)
                {
                    _posNumber = value;
                    OnPropertyChanged("PosNumber");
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

        private int _orderQuantity;
        public int OrderQuantity
        {
            get { return _orderQuantity; }
            set
            {
                if (value != _orderQuantity)
                {
                    _orderQuantity = value;
                    OnPropertyChanged("OrderQuantity");
                }
            }
        }

        /// <summary>
        /// Fixed at "pcs.", since the property has no setter.
        /// </summary>
        private string _unit = "pcs.";
        public string Unit
        {
            get { return _unit; }
        }

        public EmailIodbInfoContainer() { }

        #region Validation

        /// <summary>
        /// WPF asks this per property name; only OrderQuantity is checked. For example, -1 yields
        /// the message, while 0 or a request for any other column yields an empty string, which
        /// means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (columnName == "OrderQuantity" && OrderQuantity < 0)
                {
                    result = "Quantity must not be negative.";
                }

                return result;
            }
        }
        /// <summary>
        /// The object-level error is always empty; all checking happens per property in the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
