namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// Ends a line and starts the next one.
    /// </summary>
    public class LineCouplerDevice : Device
    {
    }
}
