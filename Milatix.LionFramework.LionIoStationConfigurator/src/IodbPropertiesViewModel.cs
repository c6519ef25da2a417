/*
 * Holds editable copies of an Iodb container's descriptive fields, so a dialog can change them
 * without touching the container until the user confirms. Assigning Iodb copies its eight fields
 * through the property setters, which raise change notifications, and edits then go only to these
 * copies. The apply command writes all eight back onto the container, if one is set, and then
 * raises CloseWindow. The cancel command only raises CloseWindow, so the edits are dropped. Iodb
 * must be assigned before apply for anything to be written, and CloseWindow needs a subscriber for
 * anything to close.
 */
using System;
using System.Windows.Input;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// View model for Iodb properties.
    /// </summary>
    public class IodbPropertiesViewModel : BaseViewModel, IIodbPropertiesViewModel
    {
        /// <summary>Iodb container.</summary>
        private IodbContainer _iodb;

        /// <summary>Version of Iodb file.</summary>
        private string _version;

        /// <summary>Author of Iodb file.</summary>
        private string _author;

        /// <summary>Comment for Iodb file.</summary>
        private string _comment;

        /// <summary>Project name of Iodb file.</summary>
        private string _projectName;

        /// <summary>Vehicle (usually train number).</summary>
        private string _vehicle = string.Empty;

        /// <summary>Section number of electric guidance.</summary>
        private string _sectionNumber = string.Empty;

        /// <summary>IO station number.</summary>
        private string _ioStationNumber = string.Empty;

        /// <summary>IO station address.</summary>
        private string _ioStationAddress = string.Empty;

        /// <summary>Constructor.</summary>
        public IodbPropertiesViewModel()
        {
            // The handlers are wrapped at construction, so both command properties are set before
            // a view can bind to them.
            ApplyCommand = new RelayCommand((OnApplyCommand));
            CancelCommand = new RelayCommand((OnCancelCommand));
        }

        /// <summary>Event for closing window.</summary>
        public event Action CloseWindow;

        /// <summary>Apply button command.</summary>
        public ICommand ApplyCommand { get; set; }

        /// <summary>Cancel button command.</summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>Iodb container.</summary>
        public IodbContainer Iodb
        {
            get
            {
                return _iodb;
            }

            set
            {
                // Reassigning the same container is ignored, so edits already typed into the
                // copies are not overwritten by copying the container again.
                if (value != _iodb)
                {
                    _iodb = value;

                    // A null container clears the reference but leaves the copied values as they
                    // were, so the properties still hold the previous container's data.
                    if (_iodb != null)
                    {
                        // Each value goes through its public setter, so only changed fields raise
                        // PropertyChanged; for example, if Version already holds "1.0" and the
                        // container's is "1.0", nothing fires for Version. Iodb itself raises no
                        // notification.
                        Version = _iodb.Version;
                        Comment = _iodb.Comment;
                        ProjectName = _iodb.ProjectName;
                        Author = _iodb.Author;
                        Vehicle = _iodb.Vehicle;
                        SectionNumber = _iodb.SectionNumber;
                        IoStationNumber = _iodb.IoStationNumber;
                        IoStationAddress = _iodb.IoStationAddress;
                    }
                }
            }
        }

        /// <summary>Version of Iodb file.</summary>
        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                // The string != operator compares by value, so setting an equal string raises
                // nothing; null and "" count as different, so changing null to "" does notify.
                if (value != _version)
                {
                    _version = value;
                    // The name passed must match the property name exactly, or bound controls will
                    // not refresh.
                    OnPropertyChanged("Version");
                }
            }
        }

        /// <summary>Author of Iodb file.</summary>
        public string Author
        {
            get
            {
                return _author;
            }

            set
            {
                if (value != _author)
                {
                    _author = value;
                    OnPropertyChanged("Author");
                }
            }
        }

        /// <summary> Comment of Iodb file.</summary>
        public string Comment
        {
            get
            {
                return _comment;
            }

            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>Project name of Iodb file.</summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }

            set
            {
                if (value != _projectName)
                {
                    _projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        /// <summary>Vehicle (usually train number).</summary>
        public string Vehicle
        {
            get
            {
                // Unlike Version, Author, Comment and ProjectName, this and the three fields after
                // it start as empty strings rather than null before any container is assigned.
                return _vehicle;
            }

            set
            {
                if (value != _vehicle)
                {
                    _vehicle = value;
                    OnPropertyChanged("Vehicle");
                }
            }
        }

        /// <summary>Section number of electric guidance.</summary>
        public string SectionNumber
        {
            get
            {
                return _sectionNumber;
            }

            set
            {
                if (value != _sectionNumber)
                {
                    _sectionNumber = value;
                    OnPropertyChanged("SectionNumber");
                }
            }
        }

        /// <summary>IO station number.</summary>
        public string IoStationNumber
        {
            get
            {
                return _ioStationNumber;
            }

            set
            {
                if (value != _ioStationNumber)
                {
                    _ioStationNumber = value;
                    OnPropertyChanged("IoStationNumber");
                }
            }
        }

        /// <summary>IO station address.</summary>
        public string IoStationAddress
        {
            get
            {
                return _ioStationAddress;
            }

            set
            {
                if (value != _ioStationAddress)
                {
                    _ioStationAddress = value;
                    OnPropertyChanged("IoStationAddress");
                }
            }
        }

        /// <summary>
        /// Apply command event.
        /// </summary>
        /// <param name="obj">Command parameter.</param>
        private void OnApplyCommand(object obj)
        {
            // Without a container the edits are dropped and the window is still asked to close.
            if (Iodb != null)
            {
                // Values are written straight onto the container object the caller passed in, so
                // the caller sees them; nothing is validated, and null or empty values are written
                // as they are.
                Iodb.Author = Author;
                Iodb.Comment = Comment;
                Iodb.Version = Version;
                Iodb.ProjectName = ProjectName;
                Iodb.Vehicle = Vehicle;
                Iodb.SectionNumber = SectionNumber;
                Iodb.IoStationNumber = IoStationNumber;
                Iodb.IoStationAddress = IoStationAddress;
            }

            // The check avoids invoking an event with no subscribers, which would throw
            // NullReferenceException.
            if (CloseWindow != null)
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// Cancel command event.
        /// </summary>
        /// <param name="obj">Command parameter.</param>
        private void OnCancelCommand(object obj)
        {
            // The container is left untouched; the edited copies stay in this view model but are
            // never written back.
            if (CloseWindow != null)
            {
                CloseWindow();
            }
        }
    }
}
