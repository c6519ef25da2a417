/*
 * Groups the safe element mappings for one com-id, mirroring IoMapping but with SafeElementMapping
 * items. It is compared by com-id and the ordered mapping list.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("safe-io-mapping", Namespace="", IsNullable=false)]
    public class SafeIoMapping {
        
        /// <summary>
        /// Mappings are direct safe-element-mapping children of safe-io-mapping, with no wrapper,
        /// in document order.
        /// </summary>
        [XmlElement("safe-element-mapping")]
        public SafeElementMapping[] SafeElementMappings { get; set; }
        
        [XmlAttribute("com-id")]
        public uint ComID { get; set; }

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals is used.
        /// </summary>
        public static bool operator ==(SafeIoMapping a, SafeIoMapping b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(SafeIoMapping a, SafeIoMapping b)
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

            SafeIoMapping safeIoMapping = obj as SafeIoMapping;

            if (ReferenceEquals(safeIoMapping, null))
                return false;

            // ComID is compared first, so mismatched ids return before any array work.
            if (this.ComID != safeIoMapping.ComID)
            {
                return false;
            }

            // Two nulls or the same array pass, one null fails, and otherwise SequenceEqual calls
            // SafeElementMapping.Equals pairwise, with order significant.
            if (this.SafeElementMappings != safeIoMapping.SafeElementMappings)
            {
                if (this.SafeElementMappings == null || safeIoMapping.SafeElementMappings == null)
                {
                    return false;
                }

                if (!this.SafeElementMappings.SequenceEqual(safeIoMapping.SafeElementMappings))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The hash depends only on ComID, which every pair of equal instances shares, so both land
        /// in the same bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComID.GetHashCode();
        }
    }
}
