using System;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Trdp
{
    [System.SerializableAttribute()]
    public enum TargetDevice
    {
        [System.Xml.Serialization.XmlEnumAttribute("LION-SIL0-BC")]
        LionSil0_BC,
        [System.Xml.Serialization.XmlEnumAttribute("LION-SIL2-BC")]
        LionSil2_BC,
        [System.Xml.Serialization.XmlEnumAttribute("DIOLINE-PLC")]
        DiolinePlc,
        [System.Xml.Serialization.XmlEnumAttribute("LION-SAFE-CCU")]
        LionSafeCcu,
        [System.Xml.Serialization.XmlEnumAttribute("LUNA-SIL0-BC")]
        LunaSil0_BC,
        /// <summary>
        /// Has no XmlEnum name; it serializes as "None", which is not one of the device names
        /// above.
        /// </summary>
        None = -1,

        // Other names the modules and converters use for the same devices. [XmlIgnore] keeps them
        // out of the XML: a value is always written under its first name above.
        // SIL0 bus coupler: the basic TRDP slave (TDB type code 2 "Slave").
        [XmlIgnore] SIL0 = LionSil0_BC, [XmlIgnore] Sil0 = LionSil0_BC, [XmlIgnore] Basic = LionSil0_BC,
        [XmlIgnore] Slave = LionSil0_BC, [XmlIgnore] TCNTG = LionSil0_BC,
        // SIL2 bus coupler: the slave with safe data transmission (TDB type code 1 "Master").
        [XmlIgnore] SIL2 = LionSil2_BC, [XmlIgnore] SlaveA = LionSil2_BC, [XmlIgnore] Master = LionSil2_BC,
        [XmlIgnore] T155 = LionSil2_BC,
        // Second SIL0 bus coupler family (TDB type code 3 "Extended").
        [XmlIgnore] Extended = LunaSil0_BC, [XmlIgnore] TCNLR = LunaSil0_BC,
        [XmlIgnore] NotSet = None,
    }

    [System.SerializableAttribute()]
    public enum PortType
    {
        /// <summary>
        /// Has no XmlEnum name and is the default value 0, so an unset port writes "None".
        /// </summary>
        None,
        [XmlEnum("sink")]
        Sink,
        [XmlEnum("source")]
        Source,
        [XmlEnum("source-sink")]
        SourceSink,

        /// <summary>Another name of Sink, not written to the XML.</summary>
        [XmlIgnore] Destination = Sink,
    }

    [System.SerializableAttribute()]
    public enum SwitchTriState
    {
        [System.Xml.Serialization.XmlEnumAttribute("off")]
        Off,

        [System.Xml.Serialization.XmlEnumAttribute("on")]
        On,

        [System.Xml.Serialization.XmlEnumAttribute("always")]
        Always,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] off = Off, [XmlIgnore] on = On, [XmlIgnore] Item1 = On,
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum TrdpProcessBlocking
    {
        [System.Xml.Serialization.XmlEnumAttribute("yes")]
        Yes,

        [System.Xml.Serialization.XmlEnumAttribute("no")]
        No,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] Blocking = Yes, [XmlIgnore] NotBlocking = No, [XmlIgnore] Item1 = No,
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum ValidityBehavior
    {
        [System.Xml.Serialization.XmlEnumAttribute("zero")]
        Zero,

        [System.Xml.Serialization.XmlEnumAttribute("keep")]
        Keep,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] ZeroData = Zero, [XmlIgnore] ZeroOnTimeoutAndError = Zero,
        [XmlIgnore] useZeroValueAndSetToInvalid = Zero,
        [XmlIgnore] keepValueAndSetToInvalid = Keep, [XmlIgnore] Item1 = Keep,
    }

    [System.SerializableAttribute()]
    public enum Switch
    {
        [System.Xml.Serialization.XmlEnumAttribute("off")]
        Off,

        [System.Xml.Serialization.XmlEnumAttribute("on")]
        On,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] off = Off, [XmlIgnore] on = On, [XmlIgnore] Item0 = Off, [XmlIgnore] Item1 = On,
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum Protocol
    {
        /// <summary>
        /// No XmlEnum names, so XML must hold exactly "TCP" or "UDP", case included.
        /// </summary>
        TCP, UDP,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] tcp = TCP, [XmlIgnore] Tcp = TCP, [XmlIgnore] Item0 = TCP,
        [XmlIgnore] udp = UDP, [XmlIgnore] UdpOnly = UDP,
    }

    /// <summary>
    /// Members name byte counts and their numeric values match the XML text; 1480 and 11520 are not
    /// powers of two.
    /// </summary>
    [System.SerializableAttribute()]
    public enum MemBlockSize
    {
        [System.Xml.Serialization.XmlEnumAttribute("32")]
        Size32 = 32,

        [System.Xml.Serialization.XmlEnumAttribute("72")]
        Size72 = 72,

        [System.Xml.Serialization.XmlEnumAttribute("128")]
        Size128 = 128,

        [System.Xml.Serialization.XmlEnumAttribute("256")]
        Size256 = 256,

        [System.Xml.Serialization.XmlEnumAttribute("512")]
        Size512 = 512,

        [System.Xml.Serialization.XmlEnumAttribute("1024")]
        Size1024 = 1024,

        [System.Xml.Serialization.XmlEnumAttribute("1480")]
        Size1480 = 1480,

        [System.Xml.Serialization.XmlEnumAttribute("2048")]
        Size2048 = 2048,

        [System.Xml.Serialization.XmlEnumAttribute("4096")]
        Size4096 = 4096,

        [System.Xml.Serialization.XmlEnumAttribute("11520")]
        Size11520 = 11520,

        [System.Xml.Serialization.XmlEnumAttribute("16384")]
        Size16384 = 16384,

        [System.Xml.Serialization.XmlEnumAttribute("32768")]
        Size32768 = 32768,

        [System.Xml.Serialization.XmlEnumAttribute("65536")]
        Size65536 = 65536,

        [System.Xml.Serialization.XmlEnumAttribute("131072")]
        Size131072 = 131072,

        // Other names of the same values, not written to the XML.
        [XmlIgnore] Item512 = Size512, [XmlIgnore] Item1024 = Size1024,
    }

    /// <summary>
    /// The root name lets this type also be serialized on its own as a standalone element.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("mapped-sdt-parameter", Namespace = "", IsNullable = false)]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MappedSdtParameter
    {
        [XmlAttribute("smi1")]
        public uint Smi1 { get; set; }

        [XmlAttribute("smi2")]
        public uint Smi2 { get; set; }

        /// <summary>
        /// XmlSerializer reads the "Specified" suffix: smi2 is written only when nonzero, so 0 is
        /// never emitted. With no setter, reading XML leaves this as computed from Smi2.
        /// </summary>
        [XmlIgnore()]
        public bool Smi2Specified { get { return Smi2 != 0; } }

    }

    /// <summary>
    /// Unlike the other enums this has no XmlEnum names and no Serializable attribute. Old is the
    /// diagnostic port of a SIL0 target (also named Sil0, TCNornmalDesign), New that of every other
    /// target (also named Sil2, TCEnsReady).
    /// </summary>
    public enum DiagnosticPortType : uint
    {
        None = 0,
        Old,
        New,
        Sil0 = Old, TCNornmalDesign = Old,
        Sil2 = New, TCEnsReady = New,
    }
}
