/*
 * Defines the reasons an NSDB file load or save can report, and a result that carries one reason
 * plus optional context (file name, a numeric value, a byte position, a record type) and turns
 * them into one readable message. The condition (success, warning, error) is kept by the base
 * Result. The reason is fixed when the result is made, and the context properties are set
 * afterwards. ResultDescription then picks the text for the reason and fills in whichever context
 * values that text uses.
 */
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Results
{
    /// <summary>
    /// Each value has its own case in ResultDescription. A value added here without a matching case
    /// falls to the default branch, which prints only the enum name.
    /// </summary>
    public enum ResultReason_NSDB_Load
    {
        CantOpenFile,
        FileSizeExceeded,
        ErrorFileRead,
        RecordLenMismatch,
        RecordInsufficientDataBytes,
        RecordBytesIgnored,
        ChecksumError,
        SafetyChecksumError,
        MissingRecord,
        UnknownDataType,
        DataItemPortAddrUnknown,
        DataItemRangeOverflow,
        SumNSDBNumberMismatch,
        SumNSDBNumberWrong,
        RecordPVNamesWrongID,
        RecordPortTypeUnknown,
        RecordSignalWrongNameRef,
        RecordSignalWrongNextDescr,
        RecordWrongPortDescriptorNumber,
        RecordWrongPortTackNumber,
        SDTv2ConfigDirty
    }

    /// <summary>A finding while reading or writing an NSDB file.</summary>
    public class Result_NSDB_Load : Result
    {
        /// <summary>
        /// Context values that the caller never sets keep their defaults (null file name, 0 for
        /// numbers, the default record type), and any message that uses them prints those defaults.
        /// </summary>
        public Result_NSDB_Load(ResultCondition condition, ResultReason_NSDB_Load reason)
            : base(condition)
        {
            Reason = reason;
        }

        public ResultReason_NSDB_Load Reason { get; private set; }
        public string Filename { get; set; }
        /// <summary>
        /// The meaning depends on the reason. It can be a byte count, a record length, a computed
        /// checksum, a bit count, an NSDB count, a section ID, a descriptor offset, or a number of
        /// descriptors or tacks read.
        /// </summary>
        public long ErrValue { get; set; }
        public long PosOffset { get; set; }
        public NSDBRecordType RecType { get; set; }

        public override string ResultDescription
        {
            get
            {
                // This suffix is built for every reason, even those whose text does not use it.
                // For example, a record type R at PosOffset 120 gives " (R, position 120)".
                string at = " (" + RecType + ", position " + PosOffset + ")";
                switch (Reason)
                {
                    case ResultReason_NSDB_Load.CantOpenFile: return "Can't open NSDB file " + Filename;
                    // The limit is fixed text in the message, and ErrValue supplies the actual
                    // file size.
                    case ResultReason_NSDB_Load.FileSizeExceeded: return "NSDB file " + Filename + " is larger than 16128 bytes: " + ErrValue;
                    case ResultReason_NSDB_Load.ErrorFileRead: return "Read past the end of the file: " + ErrValue + " bytes missing at position " + PosOffset;
                    case ResultReason_NSDB_Load.RecordLenMismatch: return "Record length " + ErrValue + " differs from the defined length at position " + PosOffset;
                    case ResultReason_NSDB_Load.RecordInsufficientDataBytes: return "Record too short for its descriptors" + at;
                    case ResultReason_NSDB_Load.RecordBytesIgnored: return ErrValue + " bytes of the record were ignored at position " + PosOffset;
                    // ToString("X") gives uppercase hex with no leading zeros, so ErrValue 48879
                    // prints as "0xBEEF". A negative value prints as its 16-digit two's-complement
                    // hex.
                    case ResultReason_NSDB_Load.ChecksumError: return "Checksum error: computed 0x" + ErrValue.ToString("X");
                    case ResultReason_NSDB_Load.SafetyChecksumError: return "Safety checksum does not match: computed 0x" + ErrValue.ToString("X");
                    case ResultReason_NSDB_Load.MissingRecord: return "Required record missing: " + RecType;
                    case ResultReason_NSDB_Load.UnknownDataType: return "Unknown data type (type << 16 + length = " + ErrValue + ")" + at;
                    case ResultReason_NSDB_Load.DataItemPortAddrUnknown: return "Item refers to an unknown port address, item dropped" + at;
                    case ResultReason_NSDB_Load.DataItemRangeOverflow: return "Item with " + ErrValue + " bits exceeds its port, item dropped" + at;
                    case ResultReason_NSDB_Load.SumNSDBNumberMismatch: return "NSDB file " + Filename + ": the two NSDB count bytes differ";
                    // The upper bound is read from NSDBCollection.SumNSDBNumberMax each time the
                    // text is built, so the message always matches that constant.
                    case ResultReason_NSDB_Load.SumNSDBNumberWrong: return "NSDB file " + Filename + ": NSDB count " + ErrValue + " is not within 1.." + NSDBCollection.SumNSDBNumberMax;
                    case ResultReason_NSDB_Load.RecordPVNamesWrongID: return "PV names record: wrong section ID 0x" + ErrValue.ToString("X") + at;
                    case ResultReason_NSDB_Load.RecordPortTypeUnknown: return "Unknown port type " + ErrValue + at;
                    case ResultReason_NSDB_Load.RecordSignalWrongNameRef: return "Signals record: a name reference is wrong" + at;
                    case ResultReason_NSDB_Load.RecordSignalWrongNextDescr: return "Signals record: wrong offset " + ErrValue + " of the next descriptor" + at;
                    case ResultReason_NSDB_Load.RecordWrongPortDescriptorNumber: return "Traffic store record: only " + ErrValue + " port descriptors read" + at;
                    case ResultReason_NSDB_Load.RecordWrongPortTackNumber: return "Sink-time supervision record: only " + ErrValue + " port tacks read" + at;
                    case ResultReason_NSDB_Load.SDTv2ConfigDirty: return "SDTv2 configuration of the ports in " + Filename + " is not consistent; the file was not saved";
                    // Reached only by a reason that has no case above.
                    default: return Reason.ToString();
                }
            }
        }
    }
}
