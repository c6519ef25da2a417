/*
 * Fixed caption lists for the NSDB text file layout. NsdbHeaderLabels holds the six section titles
 * and NsdbHeader holds the ten header field labels. The remaining lists give the column titles of
 * each section's table: subdevices, ports, resolver signals, resolver PV names, all modules and
 * module IO. All members are static, so every caller shares the same list instances.
 */
using System;
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    public class NsdbTextfileModuleDefinitions
    {

        /// <summary>
        /// readonly fixes only the reference. Add, Remove or index assignment still change this
        /// shared list for every user.
        /// </summary>
        public static readonly List<string> NsdbHeaderLabels  = new List<string>()
        {
            "NSDB-HEADER",
            "L-Bus Subdevices - Configuration data",
            "Source/Sink Ports",
            "Resolver: Signals  (Diagnoseport)",
            "Resolver: PVNames",
            "All LBus2-IO-Modules",
        };

        /// <summary>
        /// There are ten labels, and their order follows the list as written.
        /// </summary>
        public static readonly List<string> NsdbHeader = new List<string>()
        {
            "SafetyChecksum",
            "Checksume",
            "Length [Bytes]",
            "Version",
            "Web Server Version",
            "Date",
            "Base-Cycle",
            "Device Address",
            "Vehicle",
            "I/O Station No.",
        };

        /// <summary>
        /// There are four column titles for the L-Bus subdevice table.
        /// </summary>
        public static readonly List<string> TableHeaderSubdevices  = new List<string>()
        {
            "LBus-Slot", 
            "LBus-Modul-ID", 
            "LBus module name", 
            "Configuration data",
        };
        /// <summary>
        /// There are thirteen column titles for the source/sink port table.
        /// </summary>
        public static readonly List<string> TableHeaderPorts = new List<string>()
        {
            "Address",
            "Length",
            "Direction",
            "STS Base",
            "SDTv2",
            "Norm Conform",
            "SMI",
            "UDV",
            "TX",
            "RX",
            "Nrx_Safe",
            "Nguard",
            "CMThr",
        };

        /// <summary>
        /// There are nine column titles for the resolver signal table.
        /// </summary>
        public static readonly List<string> TableHeaderSignals  = new List<string>()
        {
            "No",
            "Port",
            "Port-Offset",
            "Data-Type",
            "Bitlength",
            "Signal-Name",
            "Signal-Group",
            "CV-Offset",
            "Cycle-Time",        
        };

        /// <summary>
        /// There are ten column titles for the PV name table. Compared with the signal table it
        /// adds failsafe and L-Bus slot and offset columns and has no signal group or cycle time.
        /// </summary>
        public static readonly List<string> TableHeaderPVNames  = new List<string>()
        {
            "No",
            "Port",
            "Name",
            "Port-Offset", 
            "Data-Type",
            "Bitlength",
            "CV-Offset", 
            "Failsafe",
            "L-Bus Slot", 
            "L-Bus Offset"
        };

        /// <summary>
        /// There are five column titles for the overview of all IO modules.
        /// </summary>
        public static readonly List<string> TableHeaderAllModules  = new List<string>()
        {
            "Modul-ID",
            "Item Nr.", 
            "LBus module name",
            "Output byte", 
            "Input byte"
        };
        /// <summary>
        /// There are three column titles for a single module's IO entries.
        /// </summary>
        public static readonly List<string> TableHeaderAllModulesIO  = new List<string>()
        {
            "Data-Type",
            "Name", 
            "Offset"
        };
    }
}
