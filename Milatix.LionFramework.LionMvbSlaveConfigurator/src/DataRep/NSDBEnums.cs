namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// Direction of a process data port as seen from the slave: a source port is sent by the
    /// slave, a sink port is received by it.
    /// </summary>
    public enum PortType
    {
        Source,
        Sink
    }

    /// <summary>
    /// Record type codes of the NSDB file (UI16 at the start of each record). The codes are
    /// numbered in the order the records are written, see the README's NSDB format note.
    /// </summary>
    public enum NSDBRecordType : ushort
    {
        HeaderRecord = 0x0001,
        SignalsRecord = 0x0002,
        TrafficStoreRecord = 0x0003,
        SinktimeSupervisionRecord = 0x0004,
        MVBControllerRecord = 0x0005,
        PVNamesRecord = 0x0006,
        VersionRecord = 0x0007,
        TrailerRecord = 0x00FF
    }

    /// <summary>
    /// Port type codes of a traffic store port descriptor. Constants, because the loader uses them
    /// as case labels of an int switch.
    /// </summary>
    public static class NSDBRecordPortType
    {
        public const int Sink = 1;
        public const int Source = 2;
    }

    /// <summary>
    /// What the slave does with a process value when its port is no longer refreshed; stored as
    /// the def bit of a PV name descriptor.
    /// </summary>
    public enum FailsafeBehavior
    {
        HoldLastValue = 0,
        SetToZero = 1
    }

    /// <summary>
    /// Kind of an L-Bus module data item, derived from the LDD data area.
    /// </summary>
    public enum EAItemType
    {
        InputByte,
        InputBit,
        OutputByte,
        OutputBit,
        InputDiag,
        OutputDiag
    }
}
