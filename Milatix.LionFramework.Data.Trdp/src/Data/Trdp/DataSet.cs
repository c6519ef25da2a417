/*
 * Describes a named, numbered data set made of an ordered list of elements. It is serialized as a
 * data-set element and compared by id, name and the element sequence.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("data-set", Namespace="", IsNullable=false)]
    public class DataSet {
        
        /// <summary>
        /// Elements are repeated element children with no wrapper, and their order in the XML is
        /// kept in the array.
        /// </summary>
        [XmlElement("element")]
        public Element[] Elements { get; set; }
        
        [XmlAttribute("name")]
        public string Name { get; set; }
        
        [XmlAttribute("id")]
        public uint Id { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals is used.
        /// </summary>
        public static bool operator ==(DataSet a, DataSet b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(DataSet a, DataSet b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Id is checked first, then name as plain text, then the element arrays. Stopping at the
        /// first mismatch means, for example, two sets with ids 5 and 6 never reach the element
        /// comparison.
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

            DataSet dataSet = obj as DataSet;

            if (ReferenceEquals(dataSet, null))
                return false;

            if (this.Id != dataSet.Id)
            {
                return false;
            }
            
            if (this.Name != dataSet.Name)
            {
                return false;
            }
            
            // Two nulls or the same array pass; a null against an empty array fails; otherwise
            // SequenceEqual requires equal length and pairwise-equal elements in the same order.
            if (this.Elements != dataSet.Elements)
            {
                if (this.Elements == null || dataSet.Elements == null)
                {
                    return false;
                }

                if (!this.Elements.SequenceEqual(dataSet.Elements))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
