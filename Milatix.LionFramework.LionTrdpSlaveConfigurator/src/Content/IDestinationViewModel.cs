/*
 * Contract for a view model that edits one destination: Id, Name, a single Uri, the same numeric
 * fields and IsSdtSelected flag that ISourceViewModel declares, and a read-only HeaderIdent.
 * Unlike a source, a destination has only one URI.
 */
using System;


using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;


namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Einheit zur Beschreibung einer Destination
    /// </summary>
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

        string HeaderIdent { get;  }

    }
}
