/*
 * Validates and looks up bit-level mappings of dataset elements onto the input or output data of
 * LBus2 devices. CheckMappingConditions tests a proposed mapping against the device's data items
 * for range, direction, type and byte alignment, and reports the first failure through
 * InformCritical or Inform. CheckMappedData groups plain and safe IO mappings by ComId and keeps
 * the ComIds that also appear on sink telegrams of the bus interfaces. It then has
 * SearchMatchingData ask whether any of those mappings starts at, or spans, the given slot and bit
 * offset. The span test uses GetElementBitLength, which finds an element by its dataset index and
 * adds its type's bit length to the mapping's offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.Tdb;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// defines basic methodes for all mappingviewmodels
	/// </summary>
	public class BaseMappingViewModel : TdbBaseViewModel
	{
		public override string MenuEntryName
		{
			// Always returns an empty string.
			get { return String.Empty; }
		}

		#region Validity Tests

		/// <summary>
		/// test if the overgiven element can be mapped to the overgiven lb2device
		/// </summary>
		/// <param name="telegramContainer"></param>
		/// <param name="device"></param>
		/// <param name="elementContainer"></param>
		/// <param name="ioOffset"></param>
		/// <returns></returns>
		public bool CheckMappingConditions(Container.TelegramContainer telegramContainer, Container.LBus2DeviceContainer device, Container.ElementContainer elementContainer, UInt16 ioOffset, bool update = false)
		{
			// Holds the device's data items on the side that matches the telegram direction:
			// inputs for a source telegram, outputs for any other direction.
			LBus2DeviceDataItem[] ldv;

			#region get list of io-data from device

			if (telegramContainer.Direction == Container.Directions.Source)
			{
				UInt16 dataLength = device.InputByteLength;
				ldv = device.ListInputs.ToArray();
			}
			else
			{
				UInt16 dataLength = device.OutputByteLength;
				ldv = device.ListOutputs.ToArray();
			}

			#endregion

			#region check if it's possible to add to overgiven mapping

			//list all overlapping io-data
			List<LBus2DeviceDataItem> luds = ldv.Where(x => x.IsInBitRange(ioOffset)).ToList();

			//test if the whole range of the type-bitlength is inside the port
			for (UInt16 i = ioOffset; i < ioOffset + elementContainer.Type.RelevantBitLength; i++)
			{
				// Every bit from ioOffset up to ioOffset + RelevantBitLength - 1 must fall inside
				// some data item. For example, a 16-bit element at offset 8 needs bits 8 to 23
				// covered; the check fails at the first bit that no item covers.
				if (ldv.FirstOrDefault(d => d.IsInBitRange(i)) == null)
				{
					string errMessage = string.Format("Can't connect element {0} ", elementContainer.Name);
					errMessage += string.Format("({0}) to ", elementContainer.Type.Ident);
					errMessage += string.Format("{0}: overflows port-boundary.", device.SlotIdent);
					InformCritical(Container.ResultCondition.Error, errMessage, false);
					return false;
				}
			}

			//test if it's possible to replace io-data
			if (luds.Count > 0)
			{
				// Only the items that cover the starting bit (collected in luds) are checked for
				// direction, type and alignment. An empty list means no item covers ioOffset, and
				// the else branch rejects the mapping.
				foreach (LBus2DeviceDataItem lud in luds)
				{
					//test if the new direction is the same as the old
					if (lud.IsInput !=
						(telegramContainer.Direction == Container.Directions.Source))
					{
						// An input item accepts only a source-telegram mapping, and an output item
						// accepts only a non-source one.
						string errMessage = string.Format("Can't connect element {0} ", elementContainer.Name);
						errMessage += string.Format("({0}) to ", elementContainer.Type.Ident);
						errMessage += string.Format("{0}: wrong direction", device.SlotIdent);
						InformCritical(Container.ResultCondition.Error, errMessage, false);
						return false;
					}

					// Set when the item's kind rejects the element: analogue items reject digital
					// types, digital and diag items reject non-digital types, and unused items
					// reject everything. Any other item type leaves it false.
					bool isInCompatibleIo = false;
					//test if there is enough
					switch (lud.ItemType)
					{
						case LBus2DeviceItemType.OutputAnalogue:
						case LBus2DeviceItemType.InputAnalogue:
							{
								if (Helper.DataSetHelper.IsDigitalType(elementContainer.Type.TypeID) == true)
								{
									isInCompatibleIo = true;
								}
								break;
							}
						case LBus2DeviceItemType.OutputDigital:
						case LBus2DeviceItemType.OutputDiag:
						case LBus2DeviceItemType.InputDigital:
						case LBus2DeviceItemType.InputDiag:
							{
								if (Helper.DataSetHelper.IsDigitalType(elementContainer.Type.TypeID) == false)
								{
									isInCompatibleIo = true;
								}
								break;
							}
						case LBus2DeviceItemType.OutputUnused:
						case LBus2DeviceItemType.InputUnused:
							{
								isInCompatibleIo = true;
								break;
							}
					}
					if (isInCompatibleIo == true)
					{
						string errMessage = string.Format("Can't connect element {0} ", elementContainer.Name);
						errMessage += string.Format("({0}) to ", elementContainer.Type.Ident);
						errMessage += string.Format("{0}: not enough IO-data of required type", device.SlotIdent);
						InformCritical(Container.ResultCondition.Error, errMessage, false);
						return false;
					}

					//test if mapping has a valid alignment if the elements length is at least one byte long
					if (Helper.DataSetHelper.GetBitLengthFromType(elementContainer.Type.Ident, false) >= 8)
					{
						// Elements of 8 bits or more must start on a byte boundary. Offset 16
						// passes, while offset 12 gives 12 % 8 = 4 and fails.
						if (ioOffset % 8 > 0)
						{
							string errMessage = string.Format("Can't connect element {0} ", elementContainer.Name);
							errMessage += string.Format("({0}) to ", elementContainer.Type.Ident);
							errMessage += string.Format("{0}: must be on a 8bit-aligned position", device.SlotIdent);
							InformCritical(Container.ResultCondition.Error, errMessage, false);
							return false;
						}
					}
				}
			}
			else
			{
				// No data item covers ioOffset. Unlike the other failures, this one is reported
				// through Inform rather than InformCritical.
				string errMessage = string.Format("Can't connect element {0} ", elementContainer.Name);
				errMessage += string.Format("({0}) to ", elementContainer.Type.Ident);
				errMessage += string.Format("{0}: cannot map here", device.SlotIdent);
				Inform(Container.ResultCondition.Error, errMessage, false);
				return false;
			}

			#endregion

			return true;
		}



		/// <summary>
		/// test if an element mapping on the overgiven slot covers the overgiven io-offset
		/// </summary>
		/// <param name="slot"></param>
		/// <param name="ioOffset"></param>
		/// <param name="elements"></param>
		/// <param name="iomc"></param>
		/// <param name="siomc"></param>
		/// <returns>returns true if an element mapping covers the io-offset</returns>
		public bool IsExistElementMapping(byte slot, UInt16 ioOffset, ObservableCollection<Container.ElementContainer> elements, Container.IoMappingContainer iomc = null, Container.SafeIoMappingContainer siomc = null)
		{
			// Only mappings on the given slot are scanned, and the first whose range [IoOffset,
			// end bit) contains ioOffset sets the result. When iomc is given, its plain element
			// mappings are used and siomc is ignored; otherwise siomc's safe mappings are scanned.
			bool retValue = false;

			if (iomc != null)
			{
				foreach (Container.ElementMappingContainer emc in iomc.ElementMappings.Where(em => em.IoSlot == slot))
				{
					// GetElementBitLength returns the end bit, not a length. A mapping at offset 8
					// of a 16-bit element ends at 24, so it covers offsets 8 to 23.
					if (emc.IoOffset <= ioOffset && ioOffset < GetElementBitLength(emc, elements))
					{
						retValue = true;
						break;
					}
				}
			}
			else
			{
				foreach (Container.SafeElementMappingContainer emc in siomc.SafeElementMappings.Where(em => em.IoSlot == slot))
				{
					if (emc.IoOffset <= ioOffset && ioOffset < GetElementBitLength(emc, elements))
					{
						retValue = true;
						break;
					}
				}
			}

			return retValue;
		}

		/// <summary>
		/// gets the end-bit-Position of the mapped signal
		/// </summary>
		/// <param name="item"></param>
		/// <param name="elements"></param>
		/// <returns></returns>
		private UInt32 GetElementBitLength(object item, ObservableCollection<Container.ElementContainer> elements)
		{
			// The result is an end position: the mapping's IoOffset plus the bit length of the
			// element type, e.g. 8 + 16 = 24.
			UInt32 elementBitLength = 0;

			Container.ElementContainer tmpEc = null;
			// Any item that is not a SafeElementMappingContainer is cast to
			// ElementMappingContainer.
			if (item is Container.SafeElementMappingContainer)
			{
				// The element is looked up by DatasetElementIdx. If the list is empty or holds no
				// element at that index, tmpEc stays null.
				tmpEc = elements.Count > 0 && elements.ElementAtOrDefault((int)((Container.SafeElementMappingContainer)item).DatasetElementIdx) != null ? elements.ElementAt((int)((Container.SafeElementMappingContainer)item).DatasetElementIdx) : null;
				elementBitLength = ((Container.SafeElementMappingContainer)item).IoOffset;
			}
			else
			{
				tmpEc = elements.Count > 0 && elements.ElementAtOrDefault((int)((Container.ElementMappingContainer)item).DatasetElementIdx) != null ? elements.ElementAt((int)((Container.ElementMappingContainer)item).DatasetElementIdx) : null;
				elementBitLength = ((Container.ElementMappingContainer)item).IoOffset;
			}

			// Without a resolved element nothing is added, so the end equals the offset. The range
			// [offset, offset) is then empty, and the mapping covers no bit.
			elementBitLength += (UInt32)(tmpEc != null ? Helper.DataSetHelper.GetBitLengthFromType(tmpEc.Type.Ident, false) : 0);

			return elementBitLength;
		}


		#endregion Validity Tests



		#region Helpers

		/// <summary>
		///     test if the io-offset of the device is already used by a mapping of a sink-telegram
		/// </summary>
		/// <param name="device"></param>
		/// <param name="ElementsList"></param>
		/// <param name="ioMappings"></param>
		/// <returns></returns>
		public bool CheckMappedData(Container.LBus2DeviceContainer device, ObservableCollection<Container.ElementContainer> ElementsList, ObservableCollection<Container.IoMappingContainer> ioMappings, ObservableCollection<Container.SafeIoMappingContainer> safeIomappings, ObservableCollection<Container.BusInterfaceContainer> busInterfaces, UInt16 ioOffset)
		{
			// Both mapping collections are optional. When neither has entries, the list stays null
			// and the method returns false.
			List<ComIdMatch> telegramDatasetMatches = null;
			if (ioMappings != null && ioMappings.Any())
			{
				telegramDatasetMatches = FindComIdSinkTelegramMatches(ioMappings, null, busInterfaces);
			}

			// When both collections are non-empty, the safe result is appended to the one computed
			// from ioMappings.
			if (safeIomappings != null && safeIomappings.Any())
			{
				// Concat keeps the plain-mapping matches first. A ComId present in both
				// collections yields two separate ComIdMatch entries, one holding plain mappings
				// and one holding safe mappings.
				telegramDatasetMatches = (telegramDatasetMatches ?? new List<ComIdMatch>()).Concat(FindComIdSinkTelegramMatches(null, safeIomappings, busInterfaces)).ToList();
			}


			bool match = false;
			if (telegramDatasetMatches != null && telegramDatasetMatches.Any())
			{
				// Within each ComId match, safe mappings are searched before plain ones, and the
				// loop stops at the first hit.
				foreach (var telegramMatch in telegramDatasetMatches)
				{
					if (telegramMatch.SafeIoMappings != null && telegramMatch.SafeIoMappings.Any())
					{
						match = SearchMatchingData(telegramMatch.SafeIoMappings, device, ElementsList, ioOffset);
					}

					if (match == true)
					{
						break;
					}

					if (telegramMatch.IoMappings!=null&&telegramMatch.IoMappings.Any())
					{
						match = SearchMatchingData(telegramMatch.IoMappings, device, ElementsList, ioOffset); 
					}

					if (match == true)
					{
						break;
					}
				}
			}

			return match;
		}

		private List<ComIdMatch> FindComIdSinkTelegramMatches(ObservableCollection<Container.IoMappingContainer> ioMappings, ObservableCollection<Container.SafeIoMappingContainer> safeIomappings, ObservableCollection<Container.BusInterfaceContainer> busInterfaces)
		{
			// Safe mappings are grouped when they are non-empty; otherwise plain ones are. The
			// result is typed as object so one variable can carry either dictionary type, and the
			// type test below picks the matching branch.
			var mappingGroups = safeIomappings==null || !safeIomappings.Any()
				? ioMappings.GroupBy(io => io.ComId).ToDictionary(g => g.Key, g => g.ToList())
				: (object)safeIomappings.GroupBy(io => io.ComId).ToDictionary(g => g.Key, g => g.ToList());

			// Sink telegrams from all bus interfaces are gathered and grouped by ComId.
			var telegramGroups = busInterfaces
				.SelectMany(bi => bi.Telegrams)
				.Where(t => t.Direction == Container.Directions.Sink)
				.GroupBy(t => t.ComId)
				.ToDictionary(g => g.Key, g => g.ToList());

			// Intersecting the keys keeps only ComIds present both in the mappings and among the
			// sink telegrams. For example, mappings for ComIds 100 and 200 and sink telegrams of
			// 200 and 300 yield a single match for 200.
			var matches = mappingGroups is Dictionary<uint, List<Container.SafeIoMappingContainer>>
				? (from comId in ((Dictionary<uint, List<Container.SafeIoMappingContainer>>)mappingGroups).Keys.Intersect(telegramGroups.Keys)
						select new ComIdMatch
						{
							ComId = comId,
							SafeIoMappings = ((Dictionary<uint, List<Container.SafeIoMappingContainer>>)mappingGroups)[comId],
							Telegrams = telegramGroups[comId]
						}).ToList()
				: (from comId in ((Dictionary<uint, List<Container.IoMappingContainer>>)mappingGroups).Keys.Intersect(telegramGroups.Keys)
						select new ComIdMatch
						{
							ComId = comId,
							IoMappings = ((Dictionary<uint, List<Container.IoMappingContainer>>)mappingGroups)[comId],
							Telegrams = telegramGroups[comId]
						}).ToList();

			return matches;
		}

		/// <summary>
		///     test if one of the mappings uses the io-offset of the device
		/// </summary>
		/// <param name="ioMappings"></param>
		/// <param name="device"></param>
		/// <param name="ElementsList"></param>
		/// <param name="ioOffset"></param>
		/// <returns></returns>
		private bool SearchMatchingData(object ioMappings, Container.LBus2DeviceContainer device, ObservableCollection<Container.ElementContainer> ElementsList, UInt16 ioOffset)
		{
			// The list's runtime type decides which mapping kind is scanned, and any other object
			// yields false. A mapping counts if an element mapping starts exactly at the device
			// slot and ioOffset, or if IsExistElementMapping finds one whose range spans that
			// offset.
			if (ioMappings is List<Container.SafeIoMappingContainer>)
			{
				foreach (Container.SafeIoMappingContainer iom in (List<Container.SafeIoMappingContainer>)ioMappings)
				{
					bool isMatch = iom.SafeElementMappings.FirstOrDefault(em =>
																em.IoSlot == device.Slot &&
																em.IoOffset == ioOffset) != null;
					if (isMatch == true)
					{
						return true;
					}

					// The safe container is passed as siomc, so IsExistElementMapping scans its
					// safe element mappings.
					if (IsExistElementMapping(device.Slot, ioOffset, ElementsList, null, iom) == true)
					{
						return true;
					}
				}
			}
			else if (ioMappings is List<Container.IoMappingContainer>)
			{
				foreach (Container.IoMappingContainer iom in (List<Container.IoMappingContainer>)ioMappings)
				{
					bool isMatch = iom.ElementMappings.FirstOrDefault(em =>
														em.IoSlot == device.Slot &&
														em.IoOffset == ioOffset) != null;
					if (isMatch == true)
					{
						//port is already mapped with a matching element
						return true;
					}

					// The plain container is passed as iomc, so IsExistElementMapping scans its
					// plain element mappings.
					if (IsExistElementMapping(device.Slot, ioOffset, ElementsList, iom, null) == true)
					{
						//an element mapping overlaps the io-offset
						return true;
					}
				}
			}

			return false;
		}
		#endregion
	}

	/// <summary>
	/// Pairs one ComId with its mappings and the sink telegrams that carry it.
	/// FindComIdSinkTelegramMatches fills either IoMappings or SafeIoMappings and leaves the other
	/// null.
	/// </summary>
	public class ComIdMatch
	{
		public uint ComId { get; set; }
		public List<Container.IoMappingContainer> IoMappings { get; set; }
		public List<Container.SafeIoMappingContainer> SafeIoMappings { get; set; }
		public List<Container.TelegramContainer> Telegrams { get; set; }
	}

}
