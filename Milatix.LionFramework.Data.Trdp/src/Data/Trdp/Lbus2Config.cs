/*
 * Holds a whole lbus2 configuration as one XML document: a version block, lists of diagnostics,
 * module information, I/O mappings, devices and safe I/O mappings, and a file-protection block.
 * Each list is serialized inside its own wrapper element. Equals compares the two single-object
 * blocks first and then each list element by element, using each item type's own Equals. Each
 * comparison stops at the first difference.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("lbus2-config", Namespace="", IsNullable=false)]
    public class LBus2Config {

        /// <summary>
        /// Single child element; when absent from the XML the property stays null, and Equals
        /// treats null on both sides as matching.
        /// </summary>
        [XmlElement("tdb-version")]
        public TdbVersion TdbVersion { get; set; }
        
        /// <summary>
        /// Each XmlArray list is written as a wrapper element holding repeated items, for example
        /// diagnostics-list containing diagnostics entries. If the wrapper is missing when reading,
        /// the property is never assigned and stays null. Equals counts null and an empty array as
        /// different.
        /// </summary>
        [XmlArray("diagnostics-list")]
        [XmlArrayItem("diagnostics", IsNullable=false)]
        public Diagnostics[] Diagnostics { get; set; }

        [XmlArray("module-information-list")]
        [XmlArrayItem("module-information", IsNullable=false)]
        public ModuleInformation[] ModuleInformations { get; set; }

        [XmlArray("io-mapping-list")]
        [XmlArrayItem("io-mapping", IsNullable=false)]
        public IoMapping[] IoMappings { get; set; }
        
        [XmlArray("lbus2-device-list")]
        [XmlArrayItem("lbus2-device", IsNullable=false)]
        public LBus2Device[] LBus2Devices { get; set; }

        [XmlArray("safe-io-mapping-list")]
        [XmlArrayItem("safe-io-mapping", IsNullable=false)]
        public SafeIoMapping[] SafeIoMappings { get; set; }
        
        [XmlElement("file-protection")]
        public FileProtection FileProtection { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(LBus2Config a, LBus2Config b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(LBus2Config a, LBus2Config b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Order of checks: file protection, version, then the arrays in the order I/O mappings,
        /// devices, safe I/O mappings, module information and diagnostics. The first difference
        /// ends the comparison.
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

            LBus2Config lbus2Config = obj as LBus2Config;

            if (ReferenceEquals(lbus2Config, null))
                return false;

            // Goes through FileProtection's == operator, so the three checksums are compared by
            // value, not by reference.
            if (this.FileProtection != lbus2Config.FileProtection)
            {
                return false;
            }

            if (this.TdbVersion != lbus2Config.TdbVersion)
            {
                return false;
            }

            // Each array check follows the same pattern: the same reference or two nulls pass, one
            // null fails, and otherwise the contents are compared in order.
            if (this.IoMappings != lbus2Config.IoMappings)
            {
                if (this.IoMappings == null || lbus2Config.IoMappings == null)
                {
                    return false;
                }

                // SequenceEqual uses the default equality comparer, which calls IoMapping.Equals,
                // so each pair is compared by ComID and its element mappings. Two configs with the
                // same mappings in a different order are unequal.
                if (!this.IoMappings.SequenceEqual(lbus2Config.IoMappings))
                {
                    return false;
                }
            }

            if (this.LBus2Devices != lbus2Config.LBus2Devices)
            {
                if (this.LBus2Devices == null || lbus2Config.LBus2Devices == null)
                {
                    return false;
                }

                if (!this.LBus2Devices.SequenceEqual(lbus2Config.LBus2Devices))
                {
                    return false;
                }
            }

            if (this.SafeIoMappings != lbus2Config.SafeIoMappings)
            {
                if (this.SafeIoMappings == null || lbus2Config.SafeIoMappings == null)
                {
                    return false;
                }

                if (!this.SafeIoMappings.SequenceEqual(lbus2Config.SafeIoMappings))
                {
                    return false;
                }
            }

            if (this.ModuleInformations != lbus2Config.ModuleInformations)
            {
                if (this.ModuleInformations == null || lbus2Config.ModuleInformations == null)
                {
                    return false;
                }

                if (!this.ModuleInformations.SequenceEqual(lbus2Config.ModuleInformations))
                {
                    return false;
                }
            }

            // Diagnostics entries compare only their DatasetId, so two lists [1,2] and [1,2] match
            // regardless of any other state the objects might hold.
            if (this.Diagnostics != lbus2Config.Diagnostics)
            {
                if (this.Diagnostics == null || lbus2Config.Diagnostics == null)
                {
                    return false;
                }

                if (!this.Diagnostics.SequenceEqual(lbus2Config.Diagnostics))
                {
                    return false;
                }
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
