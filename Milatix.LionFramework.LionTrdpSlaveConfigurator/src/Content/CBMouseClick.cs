namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Rückruf bei einem Mausklick mit der Id des angeklickten Elements
    /// </summary>
    public delegate void CBMouseClick(int id);
}
