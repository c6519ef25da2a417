namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// The command ids this module's menu entries send in ModuleCommandEvent.ModuleCommandId.
    /// </summary>
    public enum ModuleCommand
    {
        CreateReport = 0,
        DeleteAll = 1
    }
}
