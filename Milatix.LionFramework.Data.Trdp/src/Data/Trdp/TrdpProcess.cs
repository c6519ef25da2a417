/*
 * Maps the trdp-process XML element to four attributes, with bool views for blocking and traffic
 * shaping and value equality over those four attributes. Each attribute has a DefaultValue that
 * the constructor repeats, so an attribute left out on write because it held its default reads
 * back as that same value.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("trdp-process", Namespace = "", IsNullable = false)]
    public class TrdpProcess
    {
        [System.Xml.Serialization.XmlAttributeAttribute("cycle-time")]
        [DefaultValue(typeof(uint), "10000")]
        public uint CycleTime { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("blocking")]
        [DefaultValue(TrdpProcessBlocking.No)]
        public TrdpProcessBlocking Blocking { get; set; }


        /// <summary>
        /// Reads true only for TrdpProcessBlocking.Yes; assigning false stores No.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsBlocking
        {
            get => this.Blocking == TrdpProcessBlocking.Yes;
            set => Blocking = value ? TrdpProcessBlocking.Yes : TrdpProcessBlocking.No;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("traffic-shaping")]
        [DefaultValue(Switch.On)]
        public Switch TrafficShaping { get; set; }

        /// <summary>
        /// Same kind of bool view over TrafficShaping, which starts On.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsTrafficShaping
        {
            get => TrafficShaping == Switch.On;
            set => TrafficShaping = value ? Switch.On : Switch.Off;
        }

        /// <summary>
        /// With the default 64, a Priority of 64 produces no priority attribute, while 65 writes
        /// priority="65".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("priority")]
        [DefaultValue(typeof(uint), "64")]
        public uint Priority { get; set; }

        /// <summary>
        /// Must stay in step with the DefaultValue attributes: if CycleTime started at another
        /// value, an object holding 10000 would lose the attribute on write and read back with that
        /// other value.
        /// </summary>
        public TrdpProcess()
        {
            CycleTime = 10000;
            Blocking = TrdpProcessBlocking.No;
            TrafficShaping = Switch.On;
            Priority = 64;
        }

        public static bool operator ==(TrdpProcess a, TrdpProcess b)
        {
            if (a is null) return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(TrdpProcess a, TrdpProcess b) => !(a == b);

        /// <summary>
        /// Compares the four serialized properties; IsBlocking and IsTrafficShaping are derived
        /// from them.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (!(obj is TrdpProcess)) return false;
            if (obj is TrdpProcess t)
            {
                if (Blocking != t.Blocking) return false;
                if (CycleTime != t.CycleTime) return false;
                if (Priority != t.Priority) return false;
                if (TrafficShaping != t.TrafficShaping) return false;
            }

            return true;
        }

        public override int GetHashCode() => base.GetHashCode();

    }
}
