/*
 * Holds one accessory's part number and description for binding. Either setter also raises a
 * change notice for Ident, so views showing the combined text refresh even though Ident has no
 * field of its own.
 */
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class AccessoryContainer : BaseViewModel
    {
        private decimal _partNumber;
        public decimal PartNumber
        {
            get { return _partNumber; }
            set
            {
                if (_partNumber != value)
                {
                    _partNumber = value;
                    OnPropertyChanged("PartNumber");
                    // Ident is computed and has no setter, so its change notice must be raised
                    // here and in Description; without it, bound displays of Ident keep the old
                    // text.
                    OnPropertyChanged("Ident");
                }
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description =value;
                    OnPropertyChanged("Description");
                    OnPropertyChanged("Ident");
                }
            }
        }

        public string Ident
        {
            // PartNumber 1234.5 and Description "Cable" give "1234.5 - Cable"; a null Description
            // leaves the text ending in " - ".
            get { return $"{PartNumber} - {Description}"; }
        }
        public AccessoryContainer(){}
    }
}
