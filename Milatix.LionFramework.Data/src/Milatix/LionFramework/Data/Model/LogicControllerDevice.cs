namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// A logic controller (Safe CCU); it can head the first line instead of a bus coupler.
    /// </summary>
    public class LogicControllerDevice : Device
    {
    }
}
