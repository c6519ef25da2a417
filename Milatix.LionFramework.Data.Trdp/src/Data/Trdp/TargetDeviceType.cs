/*
 * Names a target device type with a major and minor version as XML attributes, and compares the
 * three values.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("target-device-type", Namespace="", IsNullable=false)]
    public class TargetDeviceType {
        
        /// <summary>
        /// The type value is written as an XML attribute and must read back as a valid TargetDevice
        /// value.
        /// </summary>
        [XmlAttribute("type")]
        public TargetDevice Type { get; set; }
        
        /// <summary>
        /// Both versions are bytes, so each part ranges 0–255; version 1.2 is stored as
        /// MajorVersion 1 and MinorVersion 2.
        /// </summary>
        [XmlAttribute("majorversion")]
        public byte MajorVersion { get; set; }
        
        [XmlAttribute("minorversion")]
        public byte MinorVersion { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(TargetDeviceType a, TargetDeviceType b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(TargetDeviceType a, TargetDeviceType b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Type, major and minor version must all match; 1.2 and 1.3 of the same type differ at the
        /// last check.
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

            TargetDeviceType targetDeviceType = obj as TargetDeviceType;

            if (ReferenceEquals(targetDeviceType, null))
                return false;

            if (this.Type != targetDeviceType.Type)
            {
                return false;
            }

            if (this.MajorVersion != targetDeviceType.MajorVersion)
            {
                return false;
            }
            
            if (this.MinorVersion != targetDeviceType.MinorVersion)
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
