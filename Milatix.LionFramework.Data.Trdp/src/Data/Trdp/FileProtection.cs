/*
 * Holds three 32-bit checksums as XML attributes and compares them by value. Nothing in this class
 * computes or verifies the checksums; it only stores them and compares the stored numbers.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("file-protection", Namespace="", IsNullable=false)]
    public class FileProtection {
        
        /// <summary>
        /// XML attribute names are case-sensitive, so only an attribute spelled exactly
        /// "Sil0-checksum" binds to this property.
        /// </summary>
        [XmlAttribute("Sil0-checksum")]
        public uint Sil0Checksum { get; set; }
        
        [XmlAttribute("safety-checksum")]
        public uint SafetyChecksum { get; set; }
        
        [XmlAttribute("file-checksum")]
        public uint FileChecksum { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(FileProtection a, FileProtection b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(FileProtection a, FileProtection b)
        {
            return !(a == b);
        }

        /// <summary>
        /// All three checksums must match; a difference in any single one, such as FileChecksum
        /// alone, makes the objects unequal.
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

            FileProtection fileProtection = obj as FileProtection;

            if (ReferenceEquals(fileProtection, null))
                return false;

            if (this.Sil0Checksum != fileProtection.Sil0Checksum)
            {
                return false;
            }
            
            if (this.SafetyChecksum != fileProtection.SafetyChecksum)
            {
                return false;
            }
            
            if (this.FileChecksum != fileProtection.FileChecksum)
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
