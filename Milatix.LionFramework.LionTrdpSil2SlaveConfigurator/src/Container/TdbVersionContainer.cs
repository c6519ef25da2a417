/*
 * Holds an editable copy of a TdbVersion entity: version numbers, a date and time split into
 * parts, a description and a configuration name. The two overrides copy these to and from the
 * entity, and every value passes through a setter that notifies only on change. ConfigurationName
 * is the one value reshaped on the way in. StringOperationsHelper removes special characters, the
 * result is cut to 31 characters, and that cleaned form is what OnWriteToEntity writes back.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Provide a container class for TdbVersion.
    /// </summary>
    public class TdbVersionContainer : EntityContainerBase<TdbVersion>
    {
        #region M E M B E R S

        /// <summary>
        /// The version and date parts are stored as given because no setter checks ranges. For
        /// example, Month 13 or Hour 25 is kept and written back unchanged.
        /// </summary>
        private byte _majorVersion;
        private byte _minorVersion;
        private ushort _year;
        private byte _month;
        private byte _day;
        private byte _hour;
        private byte _minute;
        private string _description;
        /// <summary>
        /// This field starts empty rather than null, and OnReadFromEntity skips a null entity name,
        /// so the field keeps its previous value in that case.
        /// </summary>
        private string _configurationName = String.Empty;

        #endregion

        #region C T O R S

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="tdbVersion"></param>
        public TdbVersionContainer(TdbVersion tdbVersion)
            : base(tdbVersion)
        {
            // Init is called only after the base constructor has received the entity, so anything
            // it triggers that reads Entity finds the wrapped TdbVersion.
            Init();
        }

        #endregion

        #region P R O P E R T I E S

        /// <summary>
        /// Gets/Sets Major version number(0...255).
        /// </summary>
        public byte MajorVersion
        {
            get { return _majorVersion; }
            set
            {
                if (value != _majorVersion)
                {
                    _majorVersion = value;
                    OnPropertyChanged("MajorVersion");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Minor version number(0...255)
        /// </summary>
        public byte MinorVersion
        {
            get { return _minorVersion; }
            set
            {
                if (value != _minorVersion)
                {
                    _minorVersion = value;
                    OnPropertyChanged("MinorVersion");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Year
        /// </summary>
        public ushort Year
        {
            get { return _year; }
            set
            {
                if (value != _year)
                {
                    _year = value;
                    OnPropertyChanged("Year");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Month
        /// </summary>
        public byte Month
        {
            get { return _month; }
            set
            {
                if (value != _month)
                {
                    _month = value;
                    OnPropertyChanged("Month");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Day
        /// </summary>
        public byte Day
        {
            get { return _day; }
            set
            {
                if (value != _day)
                {
                    _day = value;
                    OnPropertyChanged("Day");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Hour
        /// </summary>
        public byte Hour
        {
            get { return _hour; }
            set
            {
                if (value != _hour)
                {
                    _hour = value;
                    OnPropertyChanged("Hour");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Minute
        /// </summary>
        public byte Minute
        {
            get { return _minute; }
            set
            {
                if (value != _minute)
                {
                    _minute = value;
                    OnPropertyChanged("Minute");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Description string.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Configuration Name (max. 31 characters)
        /// </summary>
        public string ConfigurationName
        {
            get { return _configurationName; }
            set
            {
                // The raw input is compared with the stored, already cleaned value. Reassigning a
                // long name or one with special characters therefore passes this test again and
                // raises another notification, even if the stored result stays the same.
                if (value != _configurationName)
                {
                    var str = StringOperationsHelper.RemoveSpecialCharacters(value);
                    // Remove(31) keeps characters 0 to 30. For example, a cleaned name of 40
                    // characters becomes its first 31 characters, while a name of 31 characters or
                    // fewer is kept whole.
                    if (str.Length > 31)
                        _configurationName = str.Remove(31);
                    else
                        _configurationName = str;
                    OnPropertyChanged("ConfigurationName");
                }
            }
        }

        #endregion

        #region C O R E
        /// <summary>
        /// Copy TdbVersion values from entity to container.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            MajorVersion = Entity.MajorVersion;
            MinorVersion = Entity.MinorVersion;
            Year = Entity.Year;
            Month = Entity.Month;
            Day = Entity.Day;
            Hour = Entity.Hour;
            Minute = Entity.Minute;
            Description = Entity.Description;
            // A null entity name is skipped, leaving the current name, which is empty for a new
            // container. Any other name is cleaned and shortened by the setter, so right after
            // reading the container's name can differ from the entity's.
            if (Entity.ConfigurationName != null)
                ConfigurationName = Entity.ConfigurationName;
        }

        /// <summary>
        /// Copy TdbVersion values from container to entity.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            Entity.MajorVersion = MajorVersion;
            Entity.MinorVersion = MinorVersion;
            Entity.Year = Year;
            Entity.Month = Month;
            Entity.Day = Day;
            Entity.Hour = Hour;
            Entity.Minute = Minute;
            Entity.Description = Description;
            // The cleaned name of at most 31 characters is written, so saving shortens a longer
            // name held by the entity.
            Entity.ConfigurationName = ConfigurationName;
        }

        #endregion
    }
}
