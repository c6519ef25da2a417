/*
 * Describes one bit field of an LBus2 device's data image by its bit offset, bit length and item
 * type, and links it back to the owning device container. Range checks use inclusive bit
 * positions. IsInNotValidRange compares against the highest start offset among the parent device's
 * inputs.
 */
#region USING

using System;
using System.Linq;

using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

#endregion // USING Directives

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	public class LBus2DeviceDataItem
	{
		private ushort _nBitOffset;
		private ushort _nBitLength;
		private LBus2DeviceItemType _ItemType;

		public bool bIsFirstOfGroup = false;
		public bool bIsLastOfGroup = false;

		private LBus2DeviceContainer _LBusParent;
		// helpers

		public LBus2DeviceDataItem(LBus2DeviceContainer LBus2Parent, ushort nBitOffset, ushort nBitLength, LBus2DeviceItemType ItemType)
		{
			// A zero length is rejected because LastBitOffset would then fall one below BitOffset.
			if (nBitLength == 0)
				throw new Exception ("EADataItem at " + nBitOffset.ToString() + " with zero length!");
			_nBitOffset = nBitOffset;
			_nBitLength = nBitLength;
			_ItemType = ItemType;
			_LBusParent = LBus2Parent;
		}

		public ushort BitOffset {
			get { return _nBitOffset; }
		}

		public ushort BitLength {
			get { return _nBitLength; }
		}

		public LBus2DeviceItemType ItemType {
			get { return _ItemType; }
		}


		public LBus2DeviceContainer ParentDevice {
			get { return _LBusParent; }
		}

		/// <summary>
		/// Offset 8 with length 4 gives 11; the result is cast back to ushort, so it wraps if the
		/// sum passes 65535.
		/// </summary>
		public ushort LastBitOffset
		{
			// inclusive
			get { return (ushort)(_nBitOffset + _nBitLength - 1); }
		}

		public bool IsInput
		{
			get { return IsTypeInput (this._ItemType); }
		}

		/// <summary>
		/// With offset 8 and length 4, bit positions 8 through 11 are in range.
		/// </summary>
		public bool IsInBitRange(ushort bitpos)
		{
			return (bitpos >= _nBitOffset) && (!(bitpos > LastBitOffset));
		}

		/// <summary>
		/// Only the four Input kinds count as inputs; every other item type gives false.
		/// </summary>
		public static bool IsTypeInput(LBus2DeviceItemType type)
		{
			bool bRes = false;

			switch (type) {
			case LBus2DeviceItemType.InputUnused:
			case LBus2DeviceItemType.InputAnalogue:
			case LBus2DeviceItemType.InputDigital:
			case LBus2DeviceItemType.InputDiag:
				bRes = true;
				break;
			default:
				bRes = false;
			break;
			}

			return bRes;
		}

		public bool IsInNotValidRange(int bitpos)
		{
			// Max throws if ListInputs is empty. Example: with a highest offset of 16, bitpos 18
			// gives 17 > 16, which is true, while bitpos 17 gives false.
			ushort nMax = ParentDevice.ListInputs.Max(item => item.BitOffset);
			return (bitpos - 1 > nMax);
		}

		public override string ToString ()
		{
			return "EADataItem[" + ItemType + "]:" + BitOffset.ToString() + ":" + BitLength.ToString();
		}
	}

}
