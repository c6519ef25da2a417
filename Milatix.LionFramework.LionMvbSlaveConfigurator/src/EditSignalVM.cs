/*
 * Holds an editable copy of one signal's fields and the original signal it came from. The Signal
 * constructor copies the values. The check value counts as enabled when the signal has a Referenz,
 * and CVOffset then takes that reference's bit offset; otherwise it takes the invalid-offset
 * sentinel. IsModified compares the fields one by one with the original. An instance built without
 * a signal always reports itself as modified.
 */
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
   public class EditSignalVM
   {
      public EditSignalVM()
      {
         origSignal = null;
      }

      public EditSignalVM(Signal signal)
      {
         origSignal = signal;

         DataType = signal.ItemType;
         BitOffset = signal.BitOffset;

         bCVEnable = signal.Referenz != null;
         CVOffset = (signal.Referenz != null) ? signal.Referenz.BitOffset : CheckValue.OffsetInvalidCheckValue;

         SignalName = signal.SignalName;
         SignalGroupName = signal.SignalGroupName;
         CycleTime = signal.CycleTime;
      }

      public EditSignalVM ShallowCopy()
      {
         // The memberwise copy shares the same origSignal and DataType references with this
         // instance.
         return (EditSignalVM)MemberwiseClone();
      }

      public ushort LastBitOffset
      {
         get
         {
            // The last bit is inclusive: BitOffset 8 with a 16-bit type gives 8 + 15 = 23. A type
            // of length 0 yields 0, not BitOffset.
            return (ushort)((DataType.BitLength > 0) ? BitOffset + (DataType.BitLength - 1) : 0);
         }
      }

      public bool IsBitposIncluded(int bitpos)
      {
         // Both ends of the range are inclusive, following LastBitOffset.
         return (bitpos >= this.BitOffset) && (bitpos <= this.LastBitOffset);
      }

      public bool IsModified()
      {
         // With no original to compare against, the signal counts as new and therefore modified.
         if (origSignal == null)
            return true;

         // Originales Signal ungleich geändertem Signal?
         if (this.DataType != origSignal.ItemType)
            return true;

         // Bit-Adresse des Signals festgelegt?
         if (this.BitOffset != origSignal.BitOffset)
            return true;

         // Prüfwerte im Signal festgelegt?
         if (this.bCVEnable)
         {
            // Enabling a check value on a signal that had no reference counts as a change.
            if (origSignal.Referenz == null)
               return true;

            if (this.CVOffset != origSignal.Referenz.BitOffset)
               return true;
         }
         else
         {
            // Turning the check value off on a signal that had a reference counts as a change.
            if (origSignal.Referenz != null)
               return true;
         }

         if (this.SignalName != origSignal.SignalName)
            return true;

         if (this.SignalGroupName != origSignal.SignalGroupName)
            return true;

         if (this.CycleTime != origSignal.CycleTime)
            return true;

         // Alle Werte vom editierten Signal enthalten die gleichen Werte.
         // Das heisst die Werte sind gleich. Dieses Signal ist also nicht Modifiziert.
         return false;
      }


      public MVBDataType DataType = MVBDataTypeCollection.Unknown;
      public ushort BitOffset;
      public bool bCVEnable;
      public ushort CVOffset = CheckValue.OffsetInvalidCheckValue;
      public string SignalName = "SignalName";
      public string SignalGroupName = "GroupName";
      public Signal origSignal;
      public ushort CycleTime;
   }
}
