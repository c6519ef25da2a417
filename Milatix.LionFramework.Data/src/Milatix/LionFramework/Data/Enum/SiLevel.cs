using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// Safety integrity level of a device. The modules spell the levels in several ways; every
    /// spelling of a level is an alias of one value. Only the first name of each level is written
    /// to or read from XML ("SiLevel0" … "SiLevel3"), the aliases are ignored there.
    /// </summary>
    public enum SiLevel
    {
        [XmlEnum("SiLevel0")]
        SIL0 = 0,
        [XmlIgnore]
        None = SIL0,
        [XmlIgnore]
        Level0 = SIL0,
        [XmlIgnore]
        SafetyLevel0 = SIL0,

        [XmlEnum("SiLevel1")]
        Level1 = 1,

        [XmlEnum("SiLevel2")]
        SIL2 = 2,
        [XmlIgnore]
        Sil2 = SIL2,
        [XmlIgnore]
        Level2 = SIL2,
        [XmlIgnore]
        SafetyLevel2 = SIL2,

        [XmlEnum("SiLevel3")]
        Sil3 = 3,
    }
}
