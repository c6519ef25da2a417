
/*
 * Contract for a view model that edits one source: a read-only HeaderIdent, Id, Name and two URIs,
 * followed by the numeric fields and IsSdtSelected flag also declared by IDestinationViewModel. It
 * differs from a destination only in having Uri1 and Uri2.
 */
using Milatix.LionFramework.Infrastructure;

using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;


namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Einheit zur Beschreibung einer Source.
    /// </summary>
    public interface ISourceViewModel 
    {

        string HeaderIdent { get; }

        uint Id { get; set; }

        string Name { get; set; }

        string Uri1 { get; set; }

        string Uri2 { get; set; }

        uint Smi1 { get; set; }

        ushort Udv { get; set; }

        ushort RxPeriod { get; set; }

        ushort TxPeriod { get; set; }

        byte NrxSafe { get; set; }

        ushort NGuard { get; set; }

        uint CmThr { get; set; }

        bool IsSdtSelected { get; set; }

    }
}
