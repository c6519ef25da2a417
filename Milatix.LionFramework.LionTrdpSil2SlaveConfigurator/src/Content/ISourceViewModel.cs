/*
 * Declares the view-model contract for one source: an identifier, a name, two URI strings, numeric
 * timing and threshold values, and a flag for SDT selection.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ISourceViewModel
  {
    /// <summary>
    /// The only read-only member here; every other property can be set by consumers.
    /// </summary>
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
