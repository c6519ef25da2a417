/*
 * Maps the pd-parameter XML element to attributes read and written by XmlSerializer, with a bool
 * view over marshall and value equality over the serialized properties. The constructor supplies
 * the same values the DefaultValue attributes name, because attributes equal to their default are
 * left out on write.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("pd-parameter", Namespace = "", IsNullable = false)]
    public class PDParameter
    {
        [System.Xml.Serialization.XmlAttributeAttribute("timeout")]
        public uint Timeout { get; set; }

        /// <summary>
        /// Follows the XmlSerializer Specified convention, so the timeout attribute is written only
        /// when Timeout is nonzero; the constructor leaves it at 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool TimeoutSpecified => this.Timeout != 0;

        [System.Xml.Serialization.XmlAttributeAttribute("validity-behavior")]
        public ValidityBehavior ValidityBehavior { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("cycle")]
        public uint Cycle { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("redundant")]
        public uint Redundant { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("marshall")]
        [DefaultValue(Switch.Off)]
        public Switch Marshall { get; set; }

        /// <summary>
        /// Reads true only for Switch.On, and assigning false stores Off; it is excluded from XML
        /// so only the marshall attribute carries the value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsMarshall
        {
            get => Marshall == Switch.On;
            set => Marshall = value ? Switch.On : Switch.Off;
        }

        [XmlAttribute("callback")]
        [DefaultValue(SwitchTriState.Off)]
        public SwitchTriState Callback { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("offset-address")]
        [DefaultValue(typeof(ushort), "0")]
        public ushort OffsetAddress { get; set; }

        /// <summary>
        /// Matches each DefaultValue so that an attribute omitted on write deserializes back to the
        /// same value; Timeout and Cycle are not set and stay 0.
        /// </summary>
        public PDParameter()
        {
            ValidityBehavior = ValidityBehavior.Zero;
            Redundant = 0;
            Marshall = Switch.Off;
            Callback = SwitchTriState.Off;
            OffsetAddress = 0;
        }

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides, and it returns
        /// false for a null right side.
        /// </summary>
        public static bool operator ==(PDParameter a, PDParameter b)
        {
            if (a is null) return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(PDParameter a, PDParameter b) => !(a == b);

        /// <summary>
        /// Compares the seven serialized properties; TimeoutSpecified and IsMarshall are derived
        /// from them and need no check of their own.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (!(obj is PDParameter)) return false;
            if (obj is PDParameter p)
            {
                if (Callback != p.Callback) return false;
                if (Cycle != p.Cycle) return false;
                if (Marshall != p.Marshall) return false;
                if (OffsetAddress != p.OffsetAddress) return false;
                if (Redundant != p.Redundant) return false;
                if (Timeout != p.Timeout) return false;
                if (ValidityBehavior != p.ValidityBehavior) return false;
            }

            return true;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
