/*
 * Declares a destination view model with one Uri, the values Smi1 through CmThr without Smi2 or
 * Lmi, IsSdtSelected and read-only header text.
 */
using System;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public interface IDestinationViewModel
    {
        uint Id { get; set; }
        string Name { get; set; }
        string Uri { get; set; }
        uint Smi1 { get; set; }
        ushort Udv { get; set; }
        ushort RxPeriod { get; set; }
        ushort TxPeriod { get; set; }
        byte NrxSafe { get; set; }
        ushort NGuard { get; set; }
        uint CmThr { get; set; }
        bool IsSdtSelected { get; set; }

        string HeaderIdent { get; }
    }
}
