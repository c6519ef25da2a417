/*
 * Holds one bus interface as XML for XmlSerializer: child elements for the process and the PD and
 * MD communication parameters, a repeated telegram list, and attributes for network id, name and
 * two IP addresses. Equality is by value. Equals checks each field in turn and returns false at
 * the first difference. The == and != operators route through Equals, so either form gives the
 * same answer. Nested objects are compared with their own == operators, and the telegram array is
 * compared element by element.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("bus-interface", Namespace="", IsNullable=false)]
    public class BusInterface {
        
        [XmlElement("trdp-process")]
        public TrdpProcess TrdpProcess { get; set; }
        
        [XmlElement("pd-com-parameter")]
        public PDComParameter PDComParameter { get; set; }
        
        [XmlElement("md-com-parameter")]
        public MDComParameter MDComParameter { get; set; }
        
        /// <summary>
        /// Telegrams are written as sibling telegram elements directly under bus-interface, with no
        /// wrapper element; null entries are not written with a nil marker.
        /// </summary>
        [XmlElement("telegram", IsNullable = false)]
        public Telegram[] Telegrams { get; set; }
        
        /// <summary>
        /// A byte attribute, so the XML value must fit 0–255 or reading the document fails.
        /// </summary>
        [XmlAttribute("network-id")]
        public byte NetworkId { get; set; }
        
        [XmlAttribute("name")]
        public string Name { get; set; }
        
        [XmlAttribute("host-ip")]
        public string HostIP { get; set; }
        
        [XmlAttribute("leader-ip")]
        public string LeaderIP { get; set; }

        /// <summary>
        /// Name starts as "eth1", so a document with no name attribute reads back with that value.
        /// With no DefaultValue attribute, it is still always written out.
        /// </summary>
        public BusInterface()
        {
            Name = "eth1";
        }
        
        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides, and it returns
        /// false for a null right side.
        /// </summary>
        public static bool operator ==(BusInterface a, BusInterface b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(BusInterface a, BusInterface b)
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

            BusInterface busInterface = obj as BusInterface;

            if (ReferenceEquals(busInterface, null))
                return false;

            if (this.HostIP != busInterface.HostIP)
            {
                return false;
            }

            if (this.LeaderIP != busInterface.LeaderIP)
            {
                return false;
            }

            // Nested parameter objects go through their own == operators, so two nulls match and a
            // null against a non-null does not.
            if (this.MDComParameter != busInterface.MDComParameter)
            {
                return false;
            }

            if (this.Name != busInterface.Name)
            {
                return false;
            }
            
            if (this.NetworkId != busInterface.NetworkId)
            {
                return false;
            }
            
            if (this.PDComParameter != busInterface.PDComParameter)
            {
                return false;
            }
            
            if (this.TrdpProcess != busInterface.TrdpProcess)
            {
                return false;
            }

            // The first test is a reference comparison on the arrays. The same array or two nulls
            // pass at once, exactly one null fails, and otherwise SequenceEqual compares length,
            // order and each element.
            if (this.Telegrams != busInterface.Telegrams)
            {
                if (this.Telegrams == null || busInterface.Telegrams == null)
                {
                    return false;
                }

                if (!this.Telegrams.SequenceEqual(busInterface.Telegrams))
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
