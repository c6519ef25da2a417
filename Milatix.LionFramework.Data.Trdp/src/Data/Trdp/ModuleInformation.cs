/*
 * Holds one module's article number, id, description and a reserved field as XML attributes, with
 * value equality over all four.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("module-information", Namespace="", IsNullable=false)]
    public class ModuleInformation {
        
        [XmlAttribute("article-number")]
        public string ArticleNumber { get; set; }
        
        /// <summary>
        /// The reserved field is still read, written and compared, so two entries that differ only
        /// in reserved1 are unequal.
        /// </summary>
        [XmlAttribute("reserved1")]
        public ushort Reserved1 { get; set; }
        
        [XmlAttribute("module-id")]
        public ushort ModuleId { get; set; }
        
        /// <summary>
        /// The property is named Description, but the XML attribute it binds to is
        /// description-text.
        /// </summary>
        [XmlAttribute("description-text")]
        public string Description { get; set; }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(ModuleInformation a, ModuleInformation b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(ModuleInformation a, ModuleInformation b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Article number, module id, reserved field and description must all match. The strings
        /// are compared ordinally and case-sensitively.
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

            ModuleInformation moduleInformation = obj as ModuleInformation;

            if (ReferenceEquals(moduleInformation, null))
                return false;

            if (this.ArticleNumber != moduleInformation.ArticleNumber)
            {
                return false;
            }

            if (this.ModuleId != moduleInformation.ModuleId)
            {
                return false;
            }

            if (this.Reserved1 != moduleInformation.Reserved1)
            {
                return false;
            }

            if (this.Description != moduleInformation.Description)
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
