/*
 * Declares the TDB header as view-model properties: checksums, length, date and diagnostic data
 * set are read-only strings, while the descriptive fields, target device and memory size are
 * settable.
 */
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ITdbHeaderViewModel
  {
    string SafetyCSumStr { get; }
    string CSumStr { get; }
    string TdbLength { get; }
    string Version { get; set; }
    string Date { get; }
    string Description { get; set; }
    string HostName { get; set; }
    string Type { get; set; }
    string DiagnosticDataSetStr { get; }
    /// <summary>
    /// Typed with the TargetDevice enum from the imported TRDP data namespace.
    /// </summary>
    TargetDevice TargetDeviceType { get; set; }
    uint TrdpMemorySize { get; set; }
    string ConfigurationName { get; set; }
  }
}
