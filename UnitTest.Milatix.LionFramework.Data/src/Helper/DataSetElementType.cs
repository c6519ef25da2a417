namespace UnitTest.Milatix.LionFramework.Data.Trdp.Helper
{
    /// <summary>
    /// Element types the mock draws from: the TRDP type codes, with ANTIVALENT8 and BITSET8 given
    /// codes of their own after TIMEDATE64 (in the TDB they share code 1 with BOOL8).
    /// </summary>
    public enum DataSetElementType
    {
        L_BOOL8 = 1,
        L_CHAR8 = 2,
        L_UTF16 = 3,
        L_INT8 = 4,
        L_INT16 = 5,
        L_INT32 = 6,
        L_INT64 = 7,
        L_UINT8 = 8,
        L_UINT16 = 9,
        L_UINT32 = 10,
        L_UINT64 = 11,
        L_REAL32 = 12,
        L_REAL64 = 13,
        L_TIMEDATE32 = 14,
        L_TIMEDATE48 = 15,
        TIMEDATE64 = 16,
        L_ANTIVALENT8 = 17,
        L_BITSET8 = 18,
    }
}
