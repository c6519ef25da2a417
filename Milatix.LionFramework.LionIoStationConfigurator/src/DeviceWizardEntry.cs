/*
 * Holds one wizard row as a chain of dependent selections: SIL level, then signal type, then
 * category, then range, with each list filled from the devices that ILddDataProvider returns. Each
 * selection setter nulls the selections below it, whose own setters then empty their lists. It
 * resets Channels to 0 and refills the next list only with options that at least one IoDevice of
 * the chosen safety level supports. The lists are cleared and refilled in place rather than
 * replaced, so bound views see collection changes instead of property changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;
using static MoreLinq.Extensions.DistinctByExtension;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DeviceWizardEntry : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Catalogue source, queried afresh by each filtering setter on every change; it stays null
        /// when the instance is built for design time.
        /// </summary>
        private ILddDataProvider _ldd;

        private ObservableCollection<SiLevel> _siLevels = new ObservableCollection<SiLevel>();
        /// <summary>
        /// Nullable so that "no level chosen" can be represented; UpdateValid in the wizard treats
        /// null as an incomplete row.
        /// </summary>
        private SiLevel? _selectedSiLevel;
        private ObservableCollection<string> _types = new ObservableCollection<string>();
        private string _selectedType;
        private ObservableCollection<string> _categories = new ObservableCollection<string>();
        private string _selectedCategory;
        private ObservableCollection<string> _ranges = new ObservableCollection<string>();
        private string _selectedRange;
        /// <summary>
        /// Each upstream selection change resets this to 0.
        /// </summary>
        private int _channels;
        #endregion

        #region Shared Code

        /// <summary>
        /// Resolves the provider at construction, so the service locator must already hold an
        /// ILddDataProvider when a row is created.
        /// </summary>
        public DeviceWizardEntry()
        {
            _ldd = ServiceLocator.Instance.Resolve<ILddDataProvider>();

            // Only SIL0 and SIL2 are offered, the two levels the wizard builds modules for; the
            // catalogue is filtered by whichever one is picked.
            SiLevels.Add(SiLevel.SIL0);
            SiLevels.Add(SiLevel.SIL2);
        }

        /// <summary>
        /// With isDesignTime true, _ldd stays null and only the level list is filled, so the
        /// setters that query _ldd must not run on such an instance.
        /// </summary>
        public DeviceWizardEntry(bool isDesignTime)
        {
            if (!isDesignTime)
            {
                _ldd = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            }

            SiLevels.Add(SiLevel.SIL0);
            SiLevels.Add(SiLevel.SIL2);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Replacing the collection raises SiLevels; the constructors instead add to the existing
        /// instance.
        /// </summary>
        public ObservableCollection<SiLevel> SiLevels
        {
            get { return _siLevels; }
            set
            {
                if (value != _siLevels)
                {
                    _siLevels = value;
                    OnPropertyChanged("SiLevels");
                }
            }
        }


        /// <summary>
        /// Root of the cascade. Setting the same level again does nothing because of the inequality
        /// check, so downstream choices survive a re-selection.
        /// </summary>
        public SiLevel? SelectedSiLevel
        {
            get { return _selectedSiLevel; }
            set
            {
                if (value != _selectedSiLevel)
                {
                    _selectedSiLevel = value;
                    OnPropertyChanged("SelectedSiLevel");

                    // Category is nulled first, while SelectedType still holds its old value; with
                    // a null category that setter adds no ranges, so the type reset that follows
                    // finds the range already cleared.
                    SelectedCategory = null;
                    SelectedType = null;
                    SelectedRange = null;

                    Types.Clear();

                    Channels = 0;

                    // Clearing the level leaves Types empty, so nothing further can be chosen
                    // until a level is picked again.
                    if (_selectedSiLevel != null)
                    {
                        // Counts IoDevices at the chosen level with any digital input, digital
                        // output or relay output, so relay-only devices still make Digital
                        // available. Entries that are not IoDevice are rejected before SafetyLevel
                        // is compared.
                        var digitalOrRelayDeviceCount = _ldd.GetAllDevices().Where(d =>
                        {
                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.DigitalInputChannelCount > 0 ||
                                           (d as IoDevice).Io.Capability.DigitalOutputChannelCount > 0 ||
                                           (d as IoDevice).Io.Capability.RelaisOutputCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count();

                        // Any analog input or output device at this level qualifies. Analog is
                        // added before Digital, which fixes the list order.
                        if (_ldd.GetAllDevices().Where(d =>
                        {
                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.AnalogInputChannelCount > 0 ||
                                           (d as IoDevice).Io.Capability.AnalogOutputChannelCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count() > 0)
                        {
                            Types.Add("Analog");
                        }

                        if (digitalOrRelayDeviceCount > 0)
                        {
                            Types.Add("Digital");
                        }
                        
                    }

                   
                }

            }
        }

        public ObservableCollection<string> Types
        {
            get { return _types; }
            set
            {
                if (value != _types)
                {
                    _types = value;
                    OnPropertyChanged("Types");
                }
            }
        }

        /// <summary>
        /// When set to "Analog" or "Digital", SelectedSiLevel must hold a value, since the filters
        /// read SelectedSiLevel.Value. A null or other string adds no categories.
        /// </summary>
        public string SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (value != _selectedType)
                {
                    _selectedType = value;
                    OnPropertyChanged("SelectedType");

                    Categories.Clear();

                    Channels = 0;

                    // These count devices, not channels, and only whether each is above zero
                    // matters. Example: Digital with two devices having digital inputs and one
                    // having only relays gives countInput 2 and countOuput 1, so both Input and
                    // Output appear.
                    int countInput = 0;
                    int countOuput = 0;

                    if (SelectedType == "Analog")
                    {
                        countInput += _ldd.GetAllDevices().Where(d =>
                        {
                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.AnalogInputChannelCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count();

                        countOuput += _ldd.GetAllDevices().Where(d =>
                        {
                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.AnalogOutputChannelCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count();
                    }

                    if (SelectedType == "Digital")
                    {
                        countInput += _ldd.GetAllDevices().Where(d =>
                        {

                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.DigitalInputChannelCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count();

                        countOuput += _ldd.GetAllDevices().Where(d =>
                        {

                            if (d is IoDevice)
                            {
                                if (d.SafetyLevel == SelectedSiLevel.Value)
                                {
                                    return (d as IoDevice).Io.Capability.DigitalOutputChannelCount > 0 ||
                                           (d as IoDevice).Io.Capability.RelaisOutputCount > 0;
                                }

                                return false;
                            }

                            return false;
                        }).Count();
                    }

                    if (countInput > 0)
                    {
                        Categories.Add("Input");
                    }

                    if (countOuput > 0)
                    {
                        Categories.Add("Output");
                    }

                    // Reset after Categories is refilled; if a category was chosen, its setter
                    // empties Ranges, and with a null category no ranges are added.
                    SelectedCategory = null;
                    SelectedRange = null;
                }
            }
        }

        public ObservableCollection<string> Categories
        {
            get { return _categories; }
            set
            {
                if (value != _categories)
                {
                    _categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

        /// <summary>
        /// Fills Ranges for the current type and level. Digital ranges are voltage spans from each
        /// device's configuration, and analog ranges are names of VoltageAnalogType values. Any
        /// other combination, including a null category or type, leaves Ranges empty.
        /// </summary>
        public string SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (value != _selectedCategory)
                {
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");

                    SelectedRange = null;

                    Ranges.Clear();
                    Channels = 0;

                    if (SelectedType == "Digital")
                    {
                        if (SelectedCategory == "Input")
                        {

                            // Keeps the first device for each minimum/maximum voltage pair, keyed
                            // on the two values' text joined together, then orders the survivors
                            // by minimum voltage ascending.
                            var q = _ldd
                                .GetAllDevices().Where(d =>
                                {

                                    // _selectedSiLevel.Value is read first, so a level must be
                                    // selected. SafetyLevel is compared before the IoDevice test,
                                    // which works because the element type itself exposes
                                    // SafetyLevel.
                                    return (d.SafetyLevel == _selectedSiLevel.Value &&
                                            d is IoDevice &&
                                            ((d as IoDevice).Io.Capability.DigitalInputChannelCount > 0));
                                }).DistinctBy(d =>
                                {
                                    return (d as IoDevice).Io.Configuration.DigitalInputChannelVoltageMinimum.ToString() + (d as IoDevice).Io.Configuration.DigitalInputChannelVoltageMaximum.ToString();
                                }).OrderBy(d => { return (d as IoDevice).Io.Configuration.DigitalInputChannelVoltageMinimum; });
                            
                            foreach (var device in q)
                            {


                                IoDevice io = device as IoDevice;

                                // Builds the label: minimum 24 and maximum 24 give "24V", while 12
                                // and 24 give "12-24V". The maximum is written only when it
                                // differs from the minimum.
                                string range = string.Empty;

                                range += io.Io.Configuration.DigitalInputChannelVoltageMinimum;
                                if (io.Io.Configuration.DigitalInputChannelVoltageMinimum != io.Io.Configuration.DigitalInputChannelVoltageMaximum)
                                {
                                    range += "-";
                                    range += io.Io.Configuration.DigitalInputChannelVoltageMaximum;
                                }

                                range += "V";
                                Ranges.Add(range);
                            }



                        }
                        else if (SelectedCategory == "Output")
                        {

                            // Same as the input case but over digital output voltages; devices
                            // with relays and no digital outputs add no voltage range here.
                            var q = _ldd
                                .GetAllDevices().Where(d =>
                                {
                                    return (d.SafetyLevel == _selectedSiLevel.Value &&
                                            d is IoDevice &&
                                            ((d as IoDevice).Io.Capability.DigitalOutputChannelCount > 0));
                                }).DistinctBy(d =>
                                {
                                    return (d as IoDevice).Io.Configuration.DigitalOutputChannelVoltageMinimum.ToString() + (d as IoDevice).Io.Configuration.DigitalOutputChannelVoltageMaximum.ToString();
                                }).OrderBy(d => { return (d as IoDevice).Io.Configuration.DigitalOutputChannelVoltageMinimum; });

                            foreach (var device in q)
                            {
                                IoDevice io = device as IoDevice;

                                string range = string.Empty;

                                range += io.Io.Configuration.DigitalOutputChannelVoltageMinimum;
                                if (io.Io.Configuration.DigitalOutputChannelVoltageMinimum != io.Io.Configuration.DigitalOutputChannelVoltageMaximum)
                                {
                                    range += "-";
                                    range += io.Io.Configuration.DigitalOutputChannelVoltageMaximum;
                                }

                                range += "V";
                                Ranges.Add(range);
                            }

                            // "Relay" is appended after all voltage ranges whenever any device at
                            // the level has relay outputs, so it comes last in the list.
                            if (_ldd.GetAllDevices().Where(d =>
                            {
                                if (d is IoDevice)
                                {
                                    if (d.SafetyLevel == SelectedSiLevel.Value)
                                    {
                                        return (d as IoDevice).Io.Capability.RelaisOutputCount > 0;
                                    }

                                    return false;
                                }

                                return false;
                            }).Count() > 0)
                            {
                                Ranges.Add("Relay");
                            }
                        }
                    }
                    else if (SelectedType == "Analog")
                    {
                        if (SelectedCategory == "Input")
                        {
                            // Input and output both read the same VoltageAnalogType field and
                            // differ only in which capability count filters the devices. The query
                            // yields one entry per distinct value, ordered by the enum value.
                            var q =
                                _ldd.GetAllDevices()
                                    .Where(d => d.SafetyLevel == _selectedSiLevel.Value && d is IoDevice &&
                                                (d as IoDevice).Io.Capability.AnalogInputChannelCount > 0)
                                    .DistinctBy(d => (d as IoDevice).Io.Configuration.VoltageAnalogType)
                                    .Select(d => (d as IoDevice).Io.Configuration.VoltageAnalogType)
                                    .OrderBy(d => d);

                            // Boxing as System.Enum lets ToString give the member name, or the
                            // number if the value matches no named member.
                            foreach (System.Enum range in q)
                            {
                                Ranges.Add(range.ToString());
                            }
                        }
                        else if (SelectedCategory == "Output")
                        {
                            // Differs from the input query only by filtering on analog output
                            // channels.
                            var q =
                                _ldd.GetAllDevices()
                                    .Where(d => d.SafetyLevel == _selectedSiLevel.Value && d is IoDevice &&
                                                (d as IoDevice).Io.Capability.AnalogOutputChannelCount > 0)
                                    .DistinctBy(d => (d as IoDevice).Io.Configuration.VoltageAnalogType)
                                    .Select(d => (d as IoDevice).Io.Configuration.VoltageAnalogType)
                                    .OrderBy(d => d);

                            foreach (System.Enum range in q)
                            {
                                Ranges.Add(range.ToString());
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Selection setters refill this instance in place; assigning a new collection raises
        /// Ranges.
        /// </summary>
        public ObservableCollection<string> Ranges
        {
            get { return _ranges; }
            set
            {
                if (value != _ranges)
                {
                    _ranges = value;
                    OnPropertyChanged("Ranges");
                }
            }
        }

        /// <summary>
        /// Leaf of the cascade: a change only raises notification. Any string is accepted, and
        /// UpdateValid checks only that it is non-null.
        /// </summary>
        public string SelectedRange
        {
            get { return _selectedRange; }
            set
            {
                if (value != _selectedRange)
                {
                    _selectedRange = value;
                    OnPropertyChanged("SelectedRange");
                }
            }
        }

        /// <summary>
        /// Upstream setters reset this to 0; no bounds are enforced on the value.
        /// </summary>
        public int Channels
        {
            get { return _channels; }
            set
            {
                if (value != _channels)
                {
                    _channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }


        #endregion
    }
}
