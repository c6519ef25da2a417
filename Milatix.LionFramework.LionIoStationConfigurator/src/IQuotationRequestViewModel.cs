using System;
using System.Collections.ObjectModel;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Contract of the quotation request dialog, read by EmailBuilder once the user confirms.
    /// </summary>
    public interface IQuotationRequestViewModel
    {
        event Action CloseWindow;

        IodbContainer Iodb { get; set; }

        bool Result { get; set; }

        ObservableCollection<EmailIodbInfoContainer> EmailIodbInfo { get; set; }

        ObservableCollection<AccessorySelection> AccessorySelections { get; set; }

        string ProjectName { get; set; }

        string UserName { get; set; }

        string UserPosition { get; set; }

        string UserCompany { get; set; }

        string UserAddress { get; set; }
    }
}
