/*
 * Holds one diagnostics entry that names a data set id. It writes the id only when it is non-zero
 * and compares entries by that id alone.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("diagnostics", Namespace="", IsNullable=false)]
    public class Diagnostics {

        [XmlAttribute("dataset-id")]
        public uint DatasetId { get; set; }
        
        /// <summary>
        /// XmlSerializer looks for a property named DatasetIdSpecified before writing dataset-id.
        /// Because this returns false at 0, a zero id produces no attribute, and reading that XML
        /// leaves DatasetId at 0 again. XmlIgnore keeps this flag from being written as its own
        /// attribute.
        /// </summary>
        [XmlIgnore]
        public bool DatasetIdSpecified
        {
            get
            {
                return this.DatasetId != default(uint);
            }
        }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals is used.
        /// </summary>
        public static bool operator ==(Diagnostics a, Diagnostics b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(Diagnostics a, Diagnostics b)
        {
            return !(a == b);
        }

        /// <summary>
        /// DatasetId is the only field, so two entries with the same id are equal and can match
        /// each other inside an array comparison.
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

            Diagnostics diagnostics = obj as Diagnostics;

            if (ReferenceEquals(diagnostics, null))
                return false;

            if (this.DatasetId != diagnostics.DatasetId)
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
