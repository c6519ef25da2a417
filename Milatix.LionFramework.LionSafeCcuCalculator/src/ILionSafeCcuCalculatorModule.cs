namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Marks the Safe CCU calculator module; the module registers itself under it.
    /// </summary>
    public interface ILionSafeCcuCalculatorModule
    {
    }
}
