using Milatix.LionFramework.LionIoStationConfigurator;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.ObjectModel;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Provides an interface to the calculator viewmodel
    /// </summary>
    public interface ISafeCcuCalculatorViewModel
    {
        /// <summary>
        /// gets or sets the unique id of the document
        /// </summary>
        Guid Guid{ get;set; }
        /// <summary>
        /// returns wether the center flow doc view is selected or not
        /// </summary>
        bool IsSelected { get; set;}
        /// <summary>
        /// gets or sets the viewmodel of the toolbox
        /// </summary>
        ISafeCcuCalculatorToolboxViewModel ToolboxViewModel { get; set; }
        /// <summary>
        /// gets or sets the toolbox view
        /// </summary>
        object ToolboxView { get; set; }
        /// <summary>
        /// gets the regionmanager of the propertytabcontrol
        /// </summary>
        IRegionManager SubRegionManager { get; set; }
        /// <summary>
        /// gets if the document can be closed
        /// </summary>
        bool CanClose { get; }
        /// <summary>
        /// gets wether the document content can be Floated
        /// </summary>
        bool CanFloat { get; }
        /// <summary>
        /// gets wether the document is active
        /// </summary>
        bool IsActive { get; }
        /// <summary>
        /// gets the list of all the lineinfos
        /// </summary>
        ObservableCollection<LineInfo> LineInfos { get; }
        /// <summary>
        /// gets the total weight of the system charactaristik
        /// </summary>
        double SystemWeight { get; }
        /// <summary>
        /// gets the total powerconsumption of the system characteristik
        /// </summary>
        double SystemPowerConsumption { get; }
        /// <summary>
        /// gets or sets the filename currently used to store the plan
        /// </summary>
        string Filename { get; set; }
        /// <summary>
        /// make the viewmodel create the calculator document
        /// </summary>
        /// <returns></returns>
        bool CreateCalculator();
        /// <summary>
        /// property to get the current powerconsumption of the app
        /// </summary>
        double CurrentPowerConsumption { get; }
        /// <summary>
        /// gets or sets the id of a new file
        /// </summary>
        int NewFileId { get; set; }
        /// <summary>
        /// gets the loaded iodb data for this current document
        /// </summary>
        IodbContainer Iodb { get; }
        /// <summary>
        /// gets and sets the current zoomfactor
        /// </summary>
        float ZoomFactor { get; set; }

    }
}
