using System;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Contract of the IODB properties dialog; the window closes itself on CloseWindow.
    /// </summary>
    public interface IIodbPropertiesViewModel
    {
        event Action CloseWindow;

        IodbContainer Iodb { get; set; }
    }
}
