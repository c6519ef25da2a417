/*
 * Groups the element mappings that belong to one com-id. It is serialized as an io-mapping element
 * with the mappings as direct children, and compared by com-id and the ordered mapping list.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("io-mapping", Namespace="", IsNullable=false)]
    public class IoMapping {
        
        /// <summary>
        /// Mappings appear as element-mapping children directly under io-mapping, with no wrapper,
        /// and keep their document order.
        /// </summary>
        [XmlElement("element-mapping")]
        public ElementMapping[] ElementMappings { get; set; }
        
        [XmlAttribute("com-id")]
        public uint ComID { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals is used.
        /// </summary>
        public static bool operator ==(IoMapping a, IoMapping b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(IoMapping a, IoMapping b)
        {
            return !(a == b);
        }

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

            IoMapping ioMapping = obj as IoMapping;

            if (ReferenceEquals(ioMapping, null))
                return false;

            // ComID is checked before the array so that mismatched ids return without walking the
            // mappings.
            if (this.ComID != ioMapping.ComID)
            {
                return false;
            }

            // Two nulls or the same array pass, exactly one null fails, and otherwise
            // SequenceEqual calls ElementMapping.Equals pairwise, so [A,B] against [B,A] is
            // unequal.
            if (this.ElementMappings != ioMapping.ElementMappings)
            {
                if (this.ElementMappings == null || ioMapping.ElementMappings == null)
                {
                    return false;
                }

                if (!this.ElementMappings.SequenceEqual(ioMapping.ElementMappings))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The hash uses only ComID. Objects that Equals treats as equal always share a ComID and
        /// so share a hash, while mappings with the same ComID but different elements share a hash
        /// and are separated by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComID.GetHashCode();
        }
    }
}
