/*
 * XML-bound entry naming a device by its host-name and leader-name attributes, with value equality
 * on those two strings. The == operator handles a null left operand itself and otherwise defers to
 * Equals, so null == null is true and null == x is false.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    /// <summary>
    /// An entry of the device's mapped-device-list: another device whose telegrams this one maps,
    /// named by its host and leader name.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("mapped-device", Namespace="", IsNullable=false)]
    public class MappedDevice {

        [XmlAttribute("host-name")]
        public string HostName { get; set; }

        [XmlAttribute("leader-name")]
        public string LeaderName { get; set; }

        public static bool operator ==(MappedDevice a, MappedDevice b)
        {
            // When a is null, the result is true only if b is null as well.
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(MappedDevice a, MappedDevice b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            MappedDevice other = obj as MappedDevice;

            // A null argument or an object of another type is never equal.
            if (ReferenceEquals(other, null))
                return false;

            // String == is ordinal and case-sensitive, and two null names compare equal.
            return this.HostName == other.HostName && this.LeaderName == other.LeaderName;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
