using System;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Contract of one open IODB file as the file view handler sees it.
    /// </summary>
    public interface IIoStationConfigFileViewModel
    {
        object ToolboxView { get; set; }

        IIoStationConfiguratorToolboxViewModel ToolboxViewModel { get; set; }

        Guid Guid { get; set; }

        int NewFileId { get; set; }

        string Filename { get; set; }

        IRegionManager SubRegionManager { get; set; }

        bool IsSelected { get; set; }

        bool OpenFile();
    }
}
