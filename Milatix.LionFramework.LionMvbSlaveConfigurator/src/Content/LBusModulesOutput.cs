/*
 * Holds one module's id, item number and name plus its data descriptions: a single output
 * description and input descriptions keyed by an int; the constructor creates both so neither
 * starts null.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public class LBusModulesOutput
    {
        public int ModulId { get; set; }
        public int ItemNumber { get; set; }
        public string ModulName { get; set; }
        public LBusModulesBytes OutputBytes { get; set; }
        public Dictionary<int, LBusModulesBytes> InputBytes { get; set; }
        public LBusModulesOutput()
        {
            OutputBytes = new LBusModulesBytes();
            InputBytes = new Dictionary<int, LBusModulesBytes>();
        }
    }
    public class LBusModulesBytes
    {
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Offset { get; set; }

    }
}
