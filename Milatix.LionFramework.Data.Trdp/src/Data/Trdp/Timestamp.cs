/*
 * Holds creation and last-change times, serialized as attributes of a root element named Node.
 */
using System;
using System.Xml.Serialization;


namespace Milatix.LionFramework.Data.Trdp
{
    [System.Xml.Serialization.XmlRootAttribute("Node", Namespace = "", IsNullable = false)]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Timestamp
    {
        public Timestamp()
        {
            // Both start at local time from two separate DateTime.Now reads, so they can differ
            // slightly.
            Created = DateTime.Now;
            LastChange = DateTime.Now;
        }

        [XmlAttribute("Created")]
        public DateTime Created { get; set; }

        [XmlAttribute("LastChange")]
        public DateTime LastChange { get; set; }
    }
}
