/*
 * Holds one set of communication settings (id, quality of service, time to live and retry count)
 * as XML attributes, and compares two sets by value over all four.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("com-parameter", Namespace="", IsNullable=false)]
    public class ComParameter {
        
        [XmlAttribute("id")]
        public uint Id { get; set; }
        
        [XmlAttribute("qos")]
        public uint QualityOfService { get; set; }
        
        [XmlAttribute("ttl")]
        public uint TimeToLive { get; set; }
        
        [XmlAttribute("retries")]
        public uint Retries { get; set; }

        /// <summary>
        /// Time to live starts at 64 and retries at 2, so attributes missing from the XML keep
        /// these values. With no DefaultValue on them, both are always written back out.
        /// </summary>
        public ComParameter()
        {
            TimeToLive = 64;
            Retries = 2;
        }
        
        /// <summary>
        /// A null left side is equal only to a null right side; otherwise Equals decides, which
        /// returns false for a null right side.
        /// </summary>
        public static bool operator ==(ComParameter a, ComParameter b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(ComParameter a, ComParameter b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Two instances match only when id, qos, ttl and retries are all equal. For example, ttl
        /// 64 against ttl 32 passes the first two checks and returns false at the third. Because of
        /// the as-cast, an instance of a derived type compares equal when these four values match.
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

            ComParameter comParameter = obj as ComParameter;

            if (ReferenceEquals(comParameter, null))
                return false;

            if (this.Id != comParameter.Id)
            {
                return false;
            }

            if (this.QualityOfService != comParameter.QualityOfService)
            {
                return false;
            }

            if (this.TimeToLive != comParameter.TimeToLive)
            {
                return false;
            }

            if (this.Retries != comParameter.Retries)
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
