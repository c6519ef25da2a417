/*
 * Maps the telegram XML element: its attributes, optional md-parameter and pd-parameter children,
 * and repeated source and destination elements gathered into arrays. Equals compares every
 * serialized member, nested parameter objects through their own operators and the arrays element
 * by element in order.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("telegram", Namespace = "", IsNullable = false)]
    public class Telegram
    {
        [System.Xml.Serialization.XmlElementAttribute("md-parameter")]
        public MDParameter MDParameter { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("pd-parameter")]
        public PDParameter PDParameter { get; set; }

        [XmlElement("source")]
        public Source[] Sources { get; set; }

        [XmlElement("destination")]
        public Destination[] Destinations { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("com-id")]
        public uint ComId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("data-set-id")]
        public uint DataSetId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("com-parameter-id")]
        public uint ComParameterId { get; set; }

        /// <summary>
        /// XmlSerializer Specified convention: com-parameter-id is written only when ComParameterId
        /// is nonzero.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool ComParameterIdSpecified => ComParameterId != 0;

        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public PortType Type { get; set; }

        /// <summary>
        /// Same convention for type: the attribute is left out when Type holds the zero value of
        /// PortType.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool TypeSpecified => Type != 0;

        [XmlAttribute("create")]
        [DefaultValue(Switch.Off)]
        public Switch Create { get; set; }

        /// <summary>
        /// Has no DefaultValue or Specified member, so diag is always written, even when it is 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("diag")]
        public uint DiagPortType { get; set; }

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(Telegram a, Telegram b)
        {
            if (a is null) return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(Telegram a, Telegram b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (!(obj is Telegram)) return false;
            if (obj is Telegram t)
            {
                if (ComId != t.ComId) return false;
                if (ComParameterId != t.ComParameterId) return false;
                if (DataSetId != t.DataSetId) return false;
                // Nested parameters go through their own != operators; for PDParameter that is the
                // field-by-field comparison, with two nulls counting as equal.
                if (MDParameter != t.MDParameter) return false;
                // String != compares by value, so two separately built identical names match.
                if (Name != t.Name) return false;
                if (PDParameter != t.PDParameter) return false;
                if (Type != t.Type) return false;
                if (Create != t.Create) return false;
                if (DiagPortType != t.DiagPortType) return false;

                // The reference check lets two null arrays, or one shared array, pass; a null
                // against a non-null array fails, and otherwise SequenceEqual needs the same
                // length and equal elements in the same order, so reordered destinations make two
                // telegrams unequal.
                if (Destinations != t.Destinations)
                {
                    if (Destinations is null || t.Destinations is null) return false;
                    if (!Destinations.SequenceEqual(t.Destinations)) return false;
                }

                // Sources follow the same rule as Destinations.
                if (Sources != t.Sources)
                {
                    if (Sources is null || t.Sources is null) return false;
                    if (!Sources.SequenceEqual(t.Sources)) return false;
                }
            }

            return true;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
