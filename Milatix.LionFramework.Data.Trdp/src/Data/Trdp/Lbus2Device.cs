/*
 * Describes one device on the bus by slot, device id and a free-text parameter string, all as XML
 * attributes, and compares devices by value over all three.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("lbus2-device", Namespace="", IsNullable=false)]
    public class LBus2Device {
        
        /// <summary>
        /// The slot is a byte (0–255) and the device id is 16-bit (0–65535); XML values outside
        /// these ranges fail to read.
        /// </summary>
        [XmlAttribute("slot")]
        public byte Slot { get; set; }
        
        [XmlAttribute("device-id")]
        public ushort DeviceID { get; set; }
        
        /// <summary>
        /// Parameter is kept as uninterpreted text and compared ordinally.
        /// </summary>
        [XmlAttribute("parameter")]
        public string Parameter { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(LBus2Device a, LBus2Device b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(LBus2Device a, LBus2Device b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Slot, device id and parameter must all match. Two null parameters are equal, but a null
        /// and an empty string are not.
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

            LBus2Device lbus2Device = obj as LBus2Device;

            if (ReferenceEquals(lbus2Device, null))
                return false;

            if (this.Slot != lbus2Device.Slot)
            {
                return false;
            }

            if (this.DeviceID != lbus2Device.DeviceID)
            {
                return false;
            }

            if (this.Parameter != lbus2Device.Parameter)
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
