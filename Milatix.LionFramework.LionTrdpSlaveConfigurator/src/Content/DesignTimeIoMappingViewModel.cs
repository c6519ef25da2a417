/*
 * Holds the four values of an IO mapping entry (an identifier, a data set element index, an IO
 * slot and an IO offset) and calls OnPropertyChanged with a property's name whenever a setter
 * receives a value different from the stored one.
 */
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public class DesignTimeIoMappingViewModel : DesignTimeTabViewModel, IIoMappingViewModel
    {
        private string _ident;
        private ushort _datasetElementIdx;
        private byte _ioSlot;
        private ushort _ioOffset;

        /// <summary>
        /// All fields keep their defaults, so Ident starts as null and the three numbers start at
        /// zero.
        /// </summary>
        public DesignTimeIoMappingViewModel()
        {
        }

        public string Ident
        {
            get { return _ident; }
            set
            {
                // String != compares contents, so assigning an equal string, or null over null,
                // raises no notification.
                if (value != _ident)
                {
                    _ident = value;
                    // The name passed must match the property name exactly, since it identifies
                    // which property changed.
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
    }
}
