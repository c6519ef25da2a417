using System;
using System.IO;
using System.Xml.Serialization;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// A device of the LDD catalogue, as placed in an IO station. The kinds derive from it; an
    /// IODB file keeps each device in full with its kind.
    /// </summary>
    [XmlInclude(typeof(IoDevice))]
    [XmlInclude(typeof(PowerSupplyDevice))]
    [XmlInclude(typeof(BusCouplerDevice))]
    [XmlInclude(typeof(LineCouplerDevice))]
    [XmlInclude(typeof(LogicControllerDevice))]
    public class Device : ICloneable
    {
        private static readonly Lazy<XmlSerializer> Serializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(Device)));

        public Device()
        {
            Id = string.Empty;
            OrderNumber = string.Empty;
            Name = string.Empty;
            Category = string.Empty;
            HwVersion = string.Empty;
            SwVersion = string.Empty;
            General = new General();
        }

        /// <summary> Numeric module type id, as text. </summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary> Order number; identifies the device in the catalogue. </summary>
        [XmlAttribute]
        public string OrderNumber { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Category { get; set; }

        [XmlAttribute]
        public string HwVersion { get; set; }

        [XmlAttribute]
        public string SwVersion { get; set; }

        [XmlAttribute]
        public SiLevel SafetyLevel { get; set; }

        public string Description { get; set; }

        /// <summary> Path of the device picture. </summary>
        public string Image { get; set; }

        public General General { get; set; }

        /// <summary>
        /// Deep copy that keeps the kind of the device.
        /// </summary>
        public object Clone()
        {
            using (var reader = new StringReader(ToXml()))
            {
                return Serializer.Value.Deserialize(reader);
            }
        }

        /// <summary>
        /// Devices are equal when they are of the same kind and hold the same values.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Device;
            return other != null && other.GetType() == GetType() && other.ToXml() == ToXml();
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode() ^ (OrderNumber ?? string.Empty).GetHashCode();
        }

        private string ToXml()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Value.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
