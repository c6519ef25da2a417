namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// What a process value does when communication fails.
    /// </summary>
    public enum FailsafeBehavior
    {
        /// <summary> The last received value is kept. </summary>
        HoldLastValue = 0,

        /// <summary> The value is set to its default. </summary>
        SetDefaultValue = 1,
    }
}
