namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Store the view names of the module in the language of the module in a where all component viewmodels can assess. 
    /// </summary>
    public static class ViewNames
    {
        /// <summary>
        /// stores the view name of the safe ccu calculator module
        /// </summary>
        public const string SafeCcuCalculatorViewName = "SafeCcuCalculatorView";
        /// <summary>
        /// stores the SafeCcuCalculatorToolboxView toolbox document view name   
        /// </summary>
        public const string SafeCcuCalculatorToolboxViewName = "SafeCcuCalculatorToolboxView";
    }
}
