/*
 * Defines result severities and the reasons reported when loading TRDP data. No enum value is
 * given an explicit number, so declaration order sets the integers: Success is 0, Warning 1 and
 * Error 2.
 */
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    public enum ResultCondition
    {
        Success,

        Warning,

        Error
    }


    public enum ResultReason_TRDP_Load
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

        DatasetDepth,
    }
}
