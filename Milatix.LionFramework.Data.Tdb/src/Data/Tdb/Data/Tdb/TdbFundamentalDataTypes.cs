namespace Milatix.LionFramework.Data.Tdb.Data.Tdb
{
  /// <summary>Type codes of data set elements in a TDB. Codes of 1000 and above name a nested data set.</summary>
  public enum TdbFundamentalDataTypes : uint
  {
    /// <summary>BOOL8, ANTIVALENT8 and BITSET8, told apart by the relevant bit length 1, 2 and 8.</summary>
    BitOrBitSetOrAntivalent = 1,
    Char8 = 2,
    Utf16 = 3,
    Int8 = 4,
    Int16 = 5,
    Int32 = 6,
    Int64 = 7,
    UInt8 = 8,
    UInt16 = 9,
    UInt32 = 10,
    UInt64 = 11,
    Real32 = 12,
    Real64 = 13,
    TimeDate32 = 14,
    TimeDate48 = 15,
    TimeDate64 = 16
  }
}
