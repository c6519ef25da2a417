/*
 * Maps one element of a safe data set to a slot and byte offset, with the same fields as the
 * non-safe element mapping but as a separate type. It is serialized under its own element name and
 * compared by value.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("safe-element-mapping", Namespace="", IsNullable=false)]
    public class SafeElementMapping {
        
        /// <summary>
        /// The index and offset are 16-bit (0–65535) and the slot is 8-bit (0–255).
        /// </summary>
        [XmlAttribute("dataset-element-idx")]
        public ushort DatasetElementIdx { get; set; }
        
        [XmlAttribute("io-slot")]
        public byte IoSlot { get; set; }
        
        [XmlAttribute("io-offset")]
        public ushort IoOffset { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(SafeElementMapping a, SafeElementMapping b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(SafeElementMapping a, SafeElementMapping b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Index, slot and offset must all match. Since the as-cast targets this type, an
        /// ElementMapping with identical values is never equal to a SafeElementMapping.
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

            SafeElementMapping safeElementMapping = obj as SafeElementMapping;

            if (ReferenceEquals(safeElementMapping, null))
                return false;

            if (this.DatasetElementIdx != safeElementMapping.DatasetElementIdx)
            {
                return false;
            }
            
            if (this.IoSlot != safeElementMapping.IoSlot)
            {
                return false;
            }
            
            if (this.IoOffset != safeElementMapping.IoOffset)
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
