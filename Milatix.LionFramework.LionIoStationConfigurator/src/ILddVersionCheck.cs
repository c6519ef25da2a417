namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Compares an IODB with the loaded LDD catalogue and applies the catalogue's changes.
    /// </summary>
    public interface ILddVersionCheck
    {
        LddCheckResult CheckVersion(IodbContainer iodb);

        void ApplyIodbChanges(IodbContainer iodb);
    }

    /// <summary>
    /// Result of an LDD version check, in rising severity. Minor changes are applied silently,
    /// critical ones only after the user agrees; the Safe CCU calculator names the same results
    /// OldVersionButNotUsed and OldVersionAndUsed.
    /// </summary>
    public enum LddCheckResult
    {
        Unchanged = 0,
        MinorChanges = 1,
        OldVersionButNotUsed = MinorChanges,
        CriticalChanges = 2,
        OldVersionAndUsed = CriticalChanges
    }

    /// <summary>
    /// Result of comparing one placed device with its catalogue entry.
    /// </summary>
    public enum DeviceCheckResult
    {
        NoDevice,
        DeviceNotFound,
        VersionChanged,
        ContentChanged,
        ContentUnchanged
    }
}
