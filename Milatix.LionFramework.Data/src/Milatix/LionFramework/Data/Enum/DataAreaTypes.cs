namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// Kind of a data area in the process image of an I/O module.
    /// </summary>
    public enum DataAreaTypes
    {
        Input,
        Output,
        Safe,
        Status,
        InputDiag,
        OutputDiag,
    }
}
