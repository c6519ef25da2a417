namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// How a data area is handled on the bus: bit by bit or as whole bytes.
    /// </summary>
    public enum DataStructureUnit
    {
        Byte,
        Bit,
    }
}
