/*
 * Holds the module's shared declarations: two WPF value converters, module constants for file
 * handling and menus, a region name, and validation error codes with their messages.
 * SilToDeviceConverter maps SiLevel values to SIL0 to SIL2 labels and parses those labels back.
 * ValidationErrorToTextConverter turns a ValidationErrors.ErrorCodes value into the matching
 * message constant, so that converter and ValidationErrors share one set of codes and texts.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    [ValueConversion(typeof(SiLevel), typeof(String))]               //needed for source level checking
    public class SilToDeviceConverter : IValueConverter
    {
        /// <summary>
        /// A null value passes through unchanged. Any non-null value starts as the empty string,
        /// which is returned for values that are neither SiLevel nor string and for SiLevel members
        /// other than Level0 to Level2. Example: SiLevel.Level1 gives SIL1.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = null;

            if (value != null)
            {
                convertedValue = String.Empty;
                if (value is SiLevel || value is string)
                {
                    if ((SiLevel)value == SiLevel.Level0)
                        convertedValue = "SIL0";
                    else if ((SiLevel)value == SiLevel.Level1)
                        convertedValue = "SIL1";
                    else if ((SiLevel)value == SiLevel.Level2)
                        convertedValue = "SIL2";
                }
                return convertedValue;
            }
            else return value;
        }

        /// <summary>
        /// Returns null when no spelling matches, or when targetType is not SiLevel, nullable
        /// SiLevel or String.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = null;

            var testValue = value.ToString();

            // Accepts the enum member name, for example Level0 from SiLevel.Level0.ToString(), as
            // well as SIL0 and Sil0, and yields the matching SiLevel member.
            if (targetType == typeof(SiLevel) || targetType == typeof(SiLevel?))
            {
                if (testValue == SiLevel.Level0.ToString() || testValue == "SIL0" || testValue == "Sil0")
                    convertedValue = SiLevel.Level0;
                if (testValue == SiLevel.Level1.ToString() || testValue == "SIL1" || testValue == "Sil1")
                    convertedValue = SiLevel.Level1;
                if (testValue == SiLevel.Level2.ToString() || testValue == "SIL2" || testValue == "Sil2")
                    convertedValue = SiLevel.Level2;
            }

            // For string targets only the SIL and Sil spellings match, and both normalize to upper
            // case. Sil2 becomes SIL2, while Level2 yields null.
            if (targetType == typeof(String))
            {
                if (testValue == "SIL0")
                    convertedValue = "SIL0";
                if (testValue == "SIL1")
                    convertedValue = "SIL1";
                if (testValue == "SIL2")
                    convertedValue = "SIL2";
                if (testValue == "Sil0")
                    convertedValue = "SIL0";
                if (testValue == "Sil1")
                    convertedValue = "SIL1";
                if (testValue == "Sil2")
                    convertedValue = "SIL2";

            }
            return convertedValue;
        }
    }


    [ValueConversion(typeof(ValidationErrors.ErrorCodes), typeof(String))]               //needed for source level checking
    public class ValidationErrorToTextConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not an ErrorCodes member, and any code without a case below, gives the
        /// empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String convertedValue = String.Empty;
            if (value is ValidationErrors.ErrorCodes)
            {
                switch ((ValidationErrors.ErrorCodes)value)
                {
                    case ValidationErrors.ErrorCodes.DeviceMissing: 
                        convertedValue = ValidationErrors.DeviceMissingText;
                        break;
                    // The InsufficientCurrent code pairs with InsufficientPowerText; the code and
                    // text names differ.
                    case ValidationErrors.ErrorCodes.InsufficientCurrent:
                        convertedValue = ValidationErrors.InsufficientPowerText;
                        break;
                    case ValidationErrors.ErrorCodes.InvalidLineLength:
                        convertedValue = ValidationErrors.InvalidLineLengthText;
                        break;
                    case ValidationErrors.ErrorCodes.InvalidTotalDeviceCount:
                        convertedValue = ValidationErrors.InvalidTotalDeviceCountText;
                        break;
                    case ValidationErrors.ErrorCodes.NoStartPower:
                        convertedValue = ValidationErrors.NoStartPowerText;
                        break;
                    case ValidationErrors.ErrorCodes.WrongDevice:
                        convertedValue = ValidationErrors.WrongDeviceText;
                        break;
                }
            }
            return convertedValue;
        }

        /// <summary>
        /// Conversion runs one way only: every value converts back to null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }




    /// <summary>
    /// Module-wide constants. FileFilter follows the file dialog format of label|pattern pairs,
    /// listing .iodb files first and then all files.
    /// </summary>
    public static class ModuleDefinitions
    {
        public static readonly int ModuleId = 0;
        public static readonly string ModuleGroupname = "IO Station Configurator";
        public static readonly string ModuleFilename = "IODB";
        public static readonly string NewFileTag = "New IODB";
        public static readonly string FileExtension = ".iodb";
        public static readonly string FileFilter = "IODB Files (*.iodb)|*.iodb|All Files (*.*)|*.*";

        /// <summary>
        /// Module commands of the IODB menu, sent as ModuleCommandEvent.ModuleCommandId.
        /// </summary>
        public enum IodbMenuEvents
        {
            createReport = 0,
            Wizard = 1,
            deleteAll = 2
        }

    }

    public class IodbRegionNames
    {
        public static String IodbReport = "IodbReport";
    }

    /// <summary>
    /// Pairs display messages with numeric error codes, which are grouped by thousands: 1000s for
    /// power supply, 2000 for line length, 3000s for device counts, 4000 for device type and 5000
    /// for a missing preceding device.
    /// </summary>
    public static class ValidationErrors
    {
        public const string NoStartPowerText = "No line power supply.";
        public const string InsufficientPowerText = "Not enough current - additional power supply required.";
        public const string InvalidLineLengthText = "Maximum line length reached.";
        public const string InvalidLineDeviceCountText = "Too many devices in line.";
        public const string InvalidTotalDeviceCountText = "Too many devices in system";
        public const string WrongDeviceText = "Wrong device type for this position.";
        public const string DeviceMissingText = "A required device is missing before this device.";

        public enum ErrorCodes
        {
            NoStartPower = 1000,
            InsufficientCurrent = 1001,
            InvalidLineLength = 2000,
            InvalidLineDeviceCount = 3000,
            InvalidTotalDeviceCount =3001,
            WrongDevice = 4000,
            DeviceMissing = 5000
        }

        /// <summary>
        /// Lists every ErrorCodes member except NoStartPower, in declaration order.
        /// </summary>
        public static ErrorCodes[] searchListe = { 
                                                       ErrorCodes.InsufficientCurrent,
                                                       ErrorCodes.InvalidLineLength,
                                                       ErrorCodes.InvalidLineDeviceCount,
                                                       ErrorCodes.InvalidTotalDeviceCount,
                                                       ErrorCodes.WrongDevice,
                                                       ErrorCodes.DeviceMissing
                                                   };
    }
}
