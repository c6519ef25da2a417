/*
 * Maps TRDP dataset element type names to TDB type codes, sizes in bits and sizes in bytes, and
 * works out how many bytes a dataset takes. GetDataSetLength gets its bit sizes from
 * GetBitLengthFromType. So the report flag, which widens sub-byte types to 8 bits, also changes
 * the computed dataset length. Any unknown type name yields 0 from each of these mappings.
 */
using System;
using System.Linq;

using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Helper
{
	public class MappingInfo
	{
			public uint IOSlot { get; set; }
			public uint IOOffset { get; set; }

			public UInt32 ElementIdx { set; get; }
			public bool IsSafeMapping { set; get; }
	}

	public static class DataSetHelper
	{
		public static uint GetDataSetLength(DataSet dataset, Device device, bool report = false)
		{
			UInt32 length = 0;

			if (dataset.Elements == null)
				return length;

			// Only the element with the largest Offset counts, so other elements never change the
			// result. An empty element list gives no element here and a length of 0.
			Element last = dataset.Elements.OrderByDescending(e => e.Offset).FirstOrDefault();

			if (last != null)
			{
						// Offset is in bits. An INT16 last element at offset 40 with ArraySize 3
						// gives 40+16*3 = 88 bits, which is 11 bytes. A BOOL8 at offset 3 gives 4
						// bits, which the next lines round up to 1 byte.
						int bitlength = last.Offset + (int)(GetBitLengthFromType(last.Type, report) * last.ArraySize);
						length = (UInt32)bitlength / 8;
						if ((uint)bitlength % 8 != 0) length++;
			}


			return length;
		}

		/*
		 * Return the tdb dataset elemnent type for a given trdp dataset elemenent type
 		 */
		public static UInt32 ConvertDataSetElementType(string type)
		{
			// Codes run from 1 to 16 in the listed order. BITSET8, BOOL8 and ANTIVALENT8 all share
			// code 1. Any other string, including null, falls to 0.
			switch (type)
			{
				case "BITSET8":	// not yet supported
				case "BOOL8":
					return 1;
				case "ANTIVALENT8":
					return 1;
				case "CHAR8":
					return 2;
				case "UTF16":
					return 3;
				case "INT8":
					return 4;
				case "INT16":
					return 5;
				case "INT32":
					return 6;
				case "INT64":
					return 7;
				case "UINT8":
					return 8;
				case "UINT16":
					return 9;
				case "UINT32":
					return 10;
				case "UINT64":
					return 11;
				case "REAL32":
					return 12;
				case "REAL64":
					return 13;
				case "TIMEDATE32":
					return 14;
				case "TIMEDATE48":
					return 15;
				case "TIMEDATE64":
					return 16;

				default:
					return 0;

			}
		}

		/// <summary>
		/// Only code 1 counts as digital, so BOOL8, ANTIVALENT8 and BITSET8 are all treated as
		/// digital.
		/// </summary>
		public static bool IsDigitalType(UInt32 type)
		{
			if (type == 1) return true;
			return false;
		}

		public static UInt32 GetBitLengthFromType(string type, bool report = false)
		{
			UInt32 length = 0;

			switch (type)
			{
				case "BOOL8":
				{
					length = 1;
					break;
				}
				case "ANTIVALENT8":
				{
					length = 2;
					break;
				}
				case "BITSET8":	// not yet supported
				case "CHAR8":
				case "INT8":
				case "UINT8":
				{
					length = 8;
					break;
				}
				case "UTF16":
				case "INT16":
				case "UINT16":
				{
					length = 16;
					break;
				}
				case "INT32":
				case "UINT32":
				case "REAL32":
				case "TIMEDATE32":
				{
					length = 32;
					break;
				}
				case "INT64":
				case "UINT64":
				case "REAL64":
				case "TIMEDATE64":
				{
					length = 64;
					break;
				}
				case "TIMEDATE48":
				{
					length = 48;
					break;
				}
					
				default:
				{
					length = 0;
					break;
				}
			}

			// In report mode the 1-bit and 2-bit types are padded to a whole byte. Unknown types
			// keep length 0.
			if (report == true && length > 0 && length < 8)
				length = 8;

			return length;
		}


		/// <summary>
		/// Gives sizes in bytes. Here BOOL8 and ANTIVALENT8 each take a full byte, while
		/// GetBitLengthFromType gives them 1 and 2 bits.
		/// </summary>
		public static UInt32 GetLengthFromType(string type)
		{
			UInt32 length = 0;

			switch (type)
			{
				case "BITSET8":	// not yet supported
				case "BOOL8":
				case "ANTIVALENT8":
				case "CHAR8":
				case "INT8":
				case "UINT8":
				{
					length = 1;
					break;
				}
				case "UTF16":
				case "INT16":
				case "UINT16":
				{
					length = 2;
					break;
				}
				case "INT32":
				case "UINT32":
				case "REAL32":
				case "TIMEDATE32":
				{
					length = 4;
					break;
				}
				case "INT64":
				case "UINT64":
				case "REAL64":
				case "TIMEDATE64":
				{
					length = 8;
					break;
				}
				case "TIMEDATE48":
				{
					length = 6;
					break;
				}

				default:
				{
					length = 0;
					break;
				}
			}
			return length;
		}


	}
}
