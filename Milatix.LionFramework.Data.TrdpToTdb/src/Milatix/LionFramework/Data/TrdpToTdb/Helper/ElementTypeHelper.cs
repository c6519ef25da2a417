/*
 * Maps element type names of the TRDP XML to TDB type codes and bit lengths, and maps them back.
 * The three one-byte bit types share one code, so the reverse mapping needs the bit length to tell
 * them apart. A name made only of digits with a value of 1000 or more passes through as its
 * number, and such a code turns back into the same digits.
 */
using Milatix.LionFramework.Data.Tdb.Data.Tdb;

namespace Milatix.LionFramework.Data.TrdpToTdb.Helper
{
    /// <summary>
    /// Element type names of the TRDP XML and their TDB type codes and relevant bit lengths, both
    /// ways.
    /// </summary>
    public static class ElementTypeHelper
    {
        /// <summary>
        /// Only the three bit types get a nonzero length. Every other name, including unknown and
        /// null names, gives 0.
        /// </summary>
        public static byte DetermineDataSetElementTypeBitLength(string type)
        {
            switch (type)
            {
                case "BOOL8":
                    return 1;
                case "ANTIVALENT8":
                    return 2;
                case "BITSET8":
                    return 8;
                default:
                    return 0x00;
            }
        }

        public static uint ConvertDataSetElementType(string type)
        {
            switch (type)
            {
                // All three names share code 1, and the bit length from
                // DetermineDataSetElementTypeBitLength is what later separates them.
                case "BITSET8":
                case "BOOL8":
                case "ANTIVALENT8":
                    return 0x00000001;
                case "CHAR8":
                    return 0x00000002;
                case "UTF16":
                    return 0x00000003;
                case "INT8":
                    return 0x00000004;
                case "INT16":
                    return 0x00000005;
                case "INT32":
                    return 0x00000006;
                case "INT64":
                    return 0x00000007;
                case "UINT8":
                    return 0x00000008;
                case "UINT16":
                    return 0x00000009;
                case "UINT32":
                    return 0x0000000a;
                case "UINT64":
                    return 0x0000000b;
                case "REAL32":
                    return 0x0000000c;
                case "REAL64":
                    return 0x0000000d;
                case "TIMEDATE32":
                    return 0x0000000e;
                case "TIMEDATE48":
                    return 0x0000000f;
                case "TIMEDATE64":
                    return 0x00000010;
                default:
                    uint length;
                    // Example: "1500" returns 1500, while "999", "-5", "abc" and null all fail the
                    // test and return 0.
                    if (uint.TryParse(type, out length) && length >= 1000)
                    {
                        return length;
                    }
                    return 0x00000000;
            }
        }

        /// <summary>
        /// A caller turning code 1 back into a name must pass the bit length: 8 gives "BITSET8", 1
        /// gives "BOOL8".
        /// </summary>
        public static string DetermineDataSetElementTypeAsString(uint type, uint relevantBitLength)
        {
            switch(type)
            {
                case (uint)TdbFundamentalDataTypes.BitOrBitSetOrAntivalent:
                    // A relevant bit length other than 1, 2 or 8 gives null.
                    return relevantBitLength switch
                    {
                        1 => "BOOL8",
                        2 => "ANTIVALENT8",
                        8 => "BITSET8",
                        _ => null
                    };

                    case (uint)TdbFundamentalDataTypes.Char8:
                    return "CHAR8";
                case (uint)TdbFundamentalDataTypes.Utf16:
                    return "UTF16";
                case (uint)TdbFundamentalDataTypes.Int8:
                    return "INT8";
                case (uint)TdbFundamentalDataTypes.Int16:
                    return "INT16";
                case (uint)TdbFundamentalDataTypes.Int32:
                    return "INT32";
                case (uint)TdbFundamentalDataTypes.Int64:
                    return "INT64";
                case (uint)TdbFundamentalDataTypes.UInt8:
                    return "UINT8";
                case (uint)TdbFundamentalDataTypes.UInt16:
                    return "UINT16";
                case (uint)TdbFundamentalDataTypes.UInt32:
                    return "UINT32";
                case (uint)TdbFundamentalDataTypes.UInt64:
                    return "UINT64";
                case (uint)TdbFundamentalDataTypes.Real32:
                    return "REAL32";
                case (uint)TdbFundamentalDataTypes.Real64:
                    return "REAL64";
                case (uint)TdbFundamentalDataTypes.TimeDate32:
                    return "TIMEDATE32";
                case (uint)TdbFundamentalDataTypes.TimeDate48:
                    return "TIMEDATE48";
                case (uint)TdbFundamentalDataTypes.TimeDate64:
                    return "TIMEDATE64";
                default:
                    // Codes from 1000 upward return their digits, so 1000 becomes "1000" and
                    // round-trips through ConvertDataSetElementType. Unlisted codes below 1000
                    // give null.
                    if (type >= 1000)
                        return type.ToString();
                    return null;
            }
        }
    }
}
