/*
 * Identifies a node by GUID and carries a timestamp child. It is serialized as a Node element, and
 * two nodes compare equal when their GUIDs match.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("Node", Namespace="", IsNullable=false)]
    public class NodeProperty {

        /// <summary>
        /// The Guid is written as an attribute in its standard text form and parsed back on read; a
        /// malformed value makes reading fail.
        /// </summary>
        [XmlAttribute("GUID")]
        public Guid GUID { get; set; }

        [XmlElement("Timestamp")]
        public Timestamp Timestamp { get; set; }

        /// <summary>
        /// A Timestamp object is created up front so the property is never null after construction,
        /// even when the XML has no Timestamp element.
        /// </summary>
        public NodeProperty()
        {
            this.Timestamp = new Timestamp();
        }

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(NodeProperty a, NodeProperty b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(NodeProperty a, NodeProperty b)
        {
            return !(a == b);
        }
        
        /// <summary>
        /// Only GUID is compared, so two nodes with the same GUID but different timestamps are
        /// equal.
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

            NodeProperty nodeProperty = obj as NodeProperty;

            if (ReferenceEquals(nodeProperty, null))
                return false;

            if (this.GUID != nodeProperty.GUID)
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
