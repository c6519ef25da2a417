using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// A process data type of the MVB. Instances are unique and compared by reference.
    /// TypeID and WordLength are the 6-bit codes written to the NSDB descriptors; WordLength is
    /// the number of 16-bit words (0 for types shorter than a word).
    /// </summary>
    public class MVBDataType
    {
        public MVBDataType(string name, ushort typeId, ushort wordLength, ushort bitLength)
        {
            Name = name;
            TypeID = typeId;
            WordLength = wordLength;
            BitLength = bitLength;
        }

        public string Name { get; private set; }
        public ushort TypeID { get; private set; }
        public ushort WordLength { get; private set; }
        public ushort BitLength { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The known MVB data types and the decoding of the NSDB type and length codes.
    /// </summary>
    public static class MVBDataTypeCollection
    {
        public static readonly MVBDataType Unknown = new MVBDataType("UNKNOWN", 63, 63, 0);

        public static readonly IList<MVBDataType> Types = new List<MVBDataType>
        {
            new MVBDataType("BOOLEAN1", 0, 0, 1),
            new MVBDataType("ANTIVALENT2", 1, 0, 2),
            new MVBDataType("BCD4", 2, 0, 4),
            new MVBDataType("BITSET8", 3, 0, 8),
            new MVBDataType("UNSIGNED8", 4, 0, 8),
            new MVBDataType("INTEGER8", 5, 0, 8),
            new MVBDataType("CHARACTER8", 6, 0, 8),
            new MVBDataType("BITSET16", 7, 1, 16),
            new MVBDataType("UNSIGNED16", 8, 1, 16),
            new MVBDataType("INTEGER16", 9, 1, 16),
            new MVBDataType("BITSET32", 10, 2, 32),
            new MVBDataType("UNSIGNED32", 11, 2, 32),
            new MVBDataType("INTEGER32", 12, 2, 32),
            new MVBDataType("REAL32", 13, 2, 32),
            new MVBDataType("UNSIGNED64", 14, 4, 64),
            new MVBDataType("INTEGER64", 15, 4, 64)
        };

        /// <summary>
        /// Inverse of TypeID/WordLength; null when the pair names no known type.
        /// </summary>
        public static MVBDataType DecodeNSDBType(ushort typeCode, ushort wordLength)
        {
            return Types.FirstOrDefault(t => t.TypeID == typeCode && t.WordLength == wordLength);
        }

        public static MVBDataType GetByName(string name)
        {
            return Types.FirstOrDefault(t => t.Name == name);
        }
    }
}
