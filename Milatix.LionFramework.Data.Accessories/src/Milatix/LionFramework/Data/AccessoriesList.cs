/*
 * Describes, through XmlSerializer attributes, the XML layout of an accessory list: a root element
 * with date, comment and version attributes that holds an Accessories array whose entries keep
 * every field as an attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data
{
    [XmlRoot("LION_IO-Station_AccessoryList")]
    public class AccessoryList
    {
        [XmlAttribute("date")]
        public DateTime Date { get; set; }

        [XmlAttribute("comment")]
        public string Comment { get; set; }

        [XmlAttribute("version")]
        public decimal Version { get; set; }

        [XmlArray("Accessories")]
        public List<Accessory> Accessories { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [Serializable()]
    [XmlRoot("Accessories", Namespace = "", IsNullable = false)]
    public class Accessory
    {
        [XmlAttribute("category")]
        public string Category { get; set; }

        /// <summary>
        /// A byte, so an id attribute outside 0 to 255 makes deserialization throw.
        /// </summary>
        [XmlAttribute("id")]
        public byte Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("order-number")]
        public decimal OrderNumber { get; set; }
    }
}
