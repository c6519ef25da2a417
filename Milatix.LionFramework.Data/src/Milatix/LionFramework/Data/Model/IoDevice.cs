using System.Collections.Generic;
using System.Xml.Serialization;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// An I/O module on the L-Bus.
    /// </summary>
    public class IoDevice : Device
    {
        public IoDevice()
        {
            Io = new Io();
        }

        public Io Io { get; set; }
    }

    public class Io
    {
        public Io()
        {
            Direction = "0";
            Capability = new Capability();
            Configuration = new Configuration();
            IoTiming = new IoTiming();
            DataStructure = new DataStructure();
        }

        /// <summary> "0" input, "1" output, "2" SIL2 input and output. </summary>
        [XmlAttribute]
        public string Direction { get; set; }

        public Capability Capability { get; set; }

        public Configuration Configuration { get; set; }

        public IoTiming IoTiming { get; set; }

        public DataStructure DataStructure { get; set; }
    }

    /// <summary> Channel counts. </summary>
    public class Capability
    {
        [XmlAttribute]
        public int DigitalInputChannelCount { get; set; }

        [XmlAttribute]
        public int DigitalOutputChannelCount { get; set; }

        [XmlAttribute]
        public int RelaisOutputCount { get; set; }

        [XmlAttribute]
        public int AnalogInputChannelCount { get; set; }

        [XmlAttribute]
        public int AnalogOutputChannelCount { get; set; }
    }

    /// <summary> Channel voltages in V and the analog range. </summary>
    public class Configuration
    {
        [XmlAttribute]
        public double DigitalInputChannelVoltageMinimum { get; set; }

        [XmlAttribute]
        public double DigitalInputChannelVoltageMaximum { get; set; }

        [XmlAttribute]
        public double DigitalOutputChannelVoltageMinimum { get; set; }

        [XmlAttribute]
        public double DigitalOutputChannelVoltageMaximum { get; set; }

        [XmlAttribute]
        public AnalogType VoltageAnalogType { get; set; }
    }

    /// <summary>
    /// Lengths of the process data (PED in, PAD out) and diagnostic data (DED in, DAD out) in
    /// bytes, and the module's own cycle times.
    /// </summary>
    public class IoTiming
    {
        [XmlAttribute]
        public int PEDLength { get; set; }

        [XmlAttribute]
        public int PADLength { get; set; }

        [XmlAttribute]
        public int DEDLength { get; set; }

        [XmlAttribute]
        public int DADLength { get; set; }

        [XmlAttribute]
        public double IoCycleTimeInput { get; set; }

        [XmlAttribute]
        public double IoCycleTimeOutput { get; set; }

        [XmlAttribute]
        public TimingUnit Unit { get; set; }
    }

    /// <summary> Layout of the process image and of the configuration parameters. </summary>
    public class DataStructure
    {
        public DataStructure()
        {
            DataArea = new List<DataArea>();
            ConfigData = new ConfigData();
        }

        [XmlElement("DataArea")]
        public List<DataArea> DataArea { get; set; }

        public ConfigData ConfigData { get; set; }
    }

    /// <summary>
    /// A run of Multiplicity items of BitLength bits each, starting at BitOffset.
    /// </summary>
    public class DataArea
    {
        [XmlAttribute]
        public DataAreaTypes Type { get; set; }

        [XmlAttribute]
        public DataStructureUnit Handling { get; set; }

        [XmlAttribute]
        public int BitOffset { get; set; }

        [XmlAttribute]
        public int BitLength { get; set; }

        [XmlAttribute]
        public int Multiplicity { get; set; }
    }

    /// <summary> Configuration parameters (filters) of a module. </summary>
    public class ConfigData
    {
        public ConfigData()
        {
            Unit = string.Empty;
            ConfigArea = new List<ConfigArea>();
        }

        /// <summary> Unit of the filter values, e.g. "ms". </summary>
        [XmlAttribute]
        public string Unit { get; set; }

        [XmlElement("ConfigArea")]
        public List<ConfigArea> ConfigArea { get; set; }
    }

    public class ConfigArea
    {
        [XmlAttribute]
        public int BitOffset { get; set; }

        [XmlAttribute]
        public int BitLength { get; set; }

        /// <summary> Name of the filter set in this area. </summary>
        [XmlAttribute]
        public string Filter { get; set; }
    }
}
