/*
 * Maps one element of a data set to a position in an I/O slot, given as element index, slot number
 * and byte offset. It is serialized as XML attributes and compared by value.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("element-mapping", Namespace="", IsNullable=false)]
    public class ElementMapping {
        
        /// <summary>
        /// The index and offset are 16-bit (0–65535) and the slot is 8-bit (0–255); XML values
        /// outside these ranges fail to read.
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
        public static bool operator ==(ElementMapping a, ElementMapping b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(ElementMapping a, ElementMapping b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Index, slot and offset must all match. The as-cast means a SafeElementMapping holding
        /// the same three values is not equal to an ElementMapping, because the cast gives null and
        /// the method returns false.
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

            ElementMapping elementMapping = obj as ElementMapping;

            if (ReferenceEquals(elementMapping, null))
                return false;

            if (this.DatasetElementIdx != elementMapping.DatasetElementIdx)
            {
                return false;
            }

            if (this.IoSlot != elementMapping.IoSlot)
            {
                return false;
            }

            if (this.IoOffset != elementMapping.IoOffset)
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
