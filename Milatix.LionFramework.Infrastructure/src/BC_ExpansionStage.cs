namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Reaction-time class of an L-Bus² station (EAModuleHelper.CheckExpansionStageValue: 30, 100, 250 ms).
    /// </summary>
    public enum BC_ExpansionStage
    {
        ExpansionStageTime1,
        ExpansionStageTime2,
        ExpansionStageTime3,
    }
}
