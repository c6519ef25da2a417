namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Reason codes to distinguish the ResultCondition values.
    /// </summary>
    public enum ResultReason_TRDP_Load
    {
        /// <summary>
        /// Cannot open the specified TDB file.
        /// </summary>
        CantOpenFile = 0,

        /// <summary>
        /// The file size exceeds the limit of 0xFFFF bytes(65535).
        /// </summary>
        FileSizeExceeded,
            
        /// <summary>
        /// Read operation failed.
        /// </summary>
        ErrorFileRead,

        /// <summary>
        /// An unknown record type was encountered.
        /// </summary>
	    RecordLenMismatch,

        /// <summary>
        /// Not enough data bytes left to be able
        /// to read the record type indicator.
        /// Or: type 0xFF was encountered but the
        /// minimum size for this record is not
        /// provided.
        /// </summary>
        RecordInsufficientDataBytes,

	    /// <summary>
	    /// We have skipped bytes, because the
        /// given record size exceeded the actual
        /// read data.
	    /// </summary>
        RecordBytesIgnored,

        /// <summary>
        /// The checksum of the file header is broken.
        /// </summary>
        ChecksumError,

        /// <summary>
        /// The safety checksum of the file header is broken.
        /// </summary>
	    SafetyChecksumError,

        /// <summary>
        /// We have encountered the end of file, but the
        /// minimum required data was not loaded yet.
        /// </summary>
	    MissingRecord,

	    /// <summary>
	    /// The data type of TDB type 1, TRDP type 1, or
        /// STP data type 1 could not be determined.
        /// The given data type value is out of range
        /// and not BOOL8, which would have to be handled
        /// explicitly by the user.
	    /// </summary>
        UnknownDataType,

	    /// <summary>
	    /// Encountered a port address in a datapoint that could not be resolved
	    /// to a data type.
	    /// </summary>
	    DataItemPortAddrUnknown,
	    /// <summary>
	    /// A reserved word was used as name, or the name exceeded the maximum allowed length.
	    /// </summary>
	    DataItemRangeOverflow,

	    /// <summary>
	    /// Dataset nesting exceeds maximum.
	    /// </summary>
	    DatasetDepth
    }
}
