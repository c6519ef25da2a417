/*
 * Records a configuration version: a date and time split into separate numeric fields, a
 * description, a major and minor version, and a configuration name, all as XML attributes.
 * Equality requires every one of the nine fields to match.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("tdb-version", Namespace="", IsNullable=false)]
    public class TdbVersion {
        
        /// <summary>
        /// The year is 16-bit and the other date and time parts are bytes. An XML value too large
        /// for the type, such as month="300", fails to read, but smaller out-of-range values such
        /// as month="13" are accepted as-is.
        /// </summary>
        [XmlAttribute("year")]
        public ushort Year { get; set; }
        
        [XmlAttribute("month")]
        public byte Month { get; set; }
        
        [XmlAttribute("day")]
        public byte Day { get; set; }
        
        [XmlAttribute("hour")]
        public byte Hour { get; set; }
        
        [XmlAttribute("minute")]
        public byte Minute { get; set; }
        
        /// <summary>
        /// Description and ConfigurationName are plain text and are compared ordinally.
        /// </summary>
        [XmlAttribute("description")]
        public string Description { get; set; }
        
        [XmlAttribute("major-version")]
        public byte MajorVersion { get; set; }
        
        [XmlAttribute("minor-version")]
        public byte MinorVersion { get; set; }
        
        [XmlAttribute("configuration-name")]
        public string ConfigurationName { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(TdbVersion a, TdbVersion b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(TdbVersion a, TdbVersion b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Fields are checked from year down to minute, then description, versions and
        /// configuration name. For example, two versions differing only in minute (10 against 11)
        /// pass the first four checks and return false at the fifth.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            TdbVersion tdbVersion = obj as TdbVersion;

            if (ReferenceEquals(tdbVersion, null))
                return false;

            if (this.Year != tdbVersion.Year)
            {
                return false;
            }

            if (this.Month != tdbVersion.Month)
            {
                return false;
            }
            
            if (this.Day != tdbVersion.Day)
            {
                return false;
            }
            
            if (this.Hour != tdbVersion.Hour)
            {
                return false;
            }
            
            if (this.Minute != tdbVersion.Minute)
            {
                return false;
            }
            
            if (this.Description != tdbVersion.Description)
            {
                return false;
            }
            
            if (this.MajorVersion != tdbVersion.MajorVersion)
            {
                return false;
            }
            
            if (this.MinorVersion != tdbVersion.MinorVersion)
            {
                return false;
            }
            
            if (this.ConfigurationName != tdbVersion.ConfigurationName)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
