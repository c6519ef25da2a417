using System;

using Microsoft.Practices.Prism.Regions;

using Milatix.LionFramework.Infrastructure;
using System.Windows;

using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// ViewModelSchnittstelle für den TdbRootViewModel
    /// </summary> 
    public interface ITdbHeaderViewModel 
    {
        /// <summary>
        /// ProtectCheckSum als string dezimal
        /// </summary>
        string SafetyCSumStr { get; }

        /// <summary>
        /// CheckSum als string dezimal
        /// </summary>
        string CSumStr { get; }

        /// <summary>
        /// Länge der Tdb-Datei
        /// </summary>
        string TdbLength { get; }

        /// <summary>
        /// Version der TBD-Datei
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Schreibdatum der Tdb-Datei (hier nur read-only)
        /// </summary>
        string Date { get; }

        /// <summary>
        /// Beschreibung (bi zu 60 Zeichen)
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Kennung des Device/Host in dessen Kontext die TBD-Datei angelegt wurde
        /// </summary>
        string HostName { get; set; }

        /// <summary>
        /// Typ des Device/Host in decken Kontext die TDB-Datei angelegt wurde
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// Sammlung Diagnostikdaten
        /// </summary>
        DataSetContainer DiagnosticDataSet { get; }

        /// <summary>
        /// Device -oder Host-Typ 
        /// </summary>
        Milatix.LionFramework.Data.Trdp.TargetDevice TargetDeviceType { get; set; }

        /// <summary>
        /// Name der Konfiguration
        /// </summary>
        string ConfigurationName { get; set; }

    }
}
