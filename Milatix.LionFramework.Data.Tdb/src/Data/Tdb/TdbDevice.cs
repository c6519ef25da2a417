/*
 * Builds and parses the device section of a TDB file as a flat run of tagged records.
 * DoProvideContent collects the bytes of each part into a list in a fixed order and lets Concat
 * join them, with null entries for optional parts that are absent. ReadBytes splits the data into
 * records and dispatches on each tag, creating optional parts only when their records appear. The
 * diagnostics list is held inside LBus2Config but written as its own record before the LBus2
 * records, and TargetDeviceKey is passed on only to LBus2Config.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// The device part of a TDB file, a headerless sequence of records in this order: "HN" host
    /// name, "LN" leader name, "TY" type, "TT" target device type, "DM" memory size, "CP" com
    /// parameters, "DS" data sets, "E&lt;n&gt;" bus interfaces, "DI" diagnostics, then the LBus2
    /// configuration ("VE", "MI", "MA", "CS"). Null parts are left out.
    /// </summary>
    public class TdbDevice : BaseTlvData
    {
        public TdbDevice()
            : base(string.Empty)
        {
            // HostName and TargetDeviceType have private setters and are never nulled, so
            // DoProvideContent calls them without a null check; LeaderName, Type,
            // DeviceConfiguration and ComParameterList can become null.
            this.HostName = new GenericTlvData<string>("HN");
            this.LeaderName = new GenericTlvData<string>("LN");
            this.Type = new GenericTlvData<string>("TY");
            this.TargetDeviceType = new TargetDeviceType();
            this.DeviceConfiguration = new DeviceConfiguration();
            this.ComParameterList = new ComParameterList();
            this.DataSetList = new List<DataSet>();
            this.BusInterfaceList = new List<BusInterface>();
            this.LBus2Config = new LBus2Config();
        }

        public GenericTlvData<string> HostName { get; private set; }
        public GenericTlvData<string> LeaderName { get; set; }
        public GenericTlvData<string> Type { get; set; }
        public TargetDeviceType TargetDeviceType { get; private set; }
        public DeviceConfiguration DeviceConfiguration { get; set; }
        public ComParameterList ComParameterList { get; set; }
        public List<DataSet> DataSetList { get; private set; }
        public List<BusInterface> BusInterfaceList { get; private set; }
        public LBus2Config LBus2Config { get; private set; }
        public int TargetDeviceKey { get; set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        /// <summary>
        /// The key is stored because DoProvideContent takes no parameters and reads it from
        /// TargetDeviceKey when it writes the LBus2 configuration.
        /// </summary>
        public override byte[] GetBytes(int targetDeviceKey)
        {
            TargetDeviceKey = targetDeviceKey;
            return DoProvideContent();
        }

        public override byte[] DoProvideContent()
        {
            // Optional parts use ?. so an absent part adds a null entry to the list instead of
            // throwing.
            var parts = new List<byte[]>
            {
                this.HostName.GetBytes(),
                this.LeaderName?.GetBytes(),
                this.Type?.GetBytes(),
                this.TargetDeviceType.GetBytes(),
                this.DeviceConfiguration?.GetBytes(),
                this.ComParameterList?.GetBytes()
            };
            // Each data set and then each bus interface adds one record, in list order; empty
            // lists add nothing.
            this.DataSetList.ForEach(x => parts.Add(x.GetBytes()));
            this.BusInterfaceList.ForEach(x => parts.Add(x.GetBytes()));
            parts.Add(this.LBus2Config.DiagnosticsList?.GetBytes());
            // Only the LBus2 configuration receives the key; every other part is written with the
            // keyless GetBytes.
            parts.Add(this.LBus2Config.GetBytes(TargetDeviceKey));
            return Concat(parts);
        }

        /// <summary>
        /// Reads the sequence DoProvideContent writes; optional parts missing from it become null.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            // Optional parts are reset first so that one missing from the data ends up null
            // instead of keeping an earlier value. DataSetList and BusInterfaceList are not
            // cleared, so their records are appended to whatever the lists already hold.
            this.LeaderName = null;
            this.Type = null;
            this.DeviceConfiguration = null;
            this.ComParameterList = null;
            this.LBus2Config.DiagnosticsList = null;
            // The offset is 0 because the device section has no header of its own.
            foreach (byte[] record in SplitRecords(data, 0))
            {
                string tag = TagOf(record);
                switch (tag)
                {
                    // HostName and TargetDeviceType are read into the existing objects, while the
                    // optional parts get fresh instances.
                    case "HN":
                        this.HostName.ReadBytes(record);
                        break;
                    case "LN":
                        this.LeaderName = new GenericTlvData<string>("LN");
                        this.LeaderName.ReadBytes(record);
                        break;
                    case "TY":
                        this.Type = new GenericTlvData<string>("TY");
                        this.Type.ReadBytes(record);
                        break;
                    case "TT":
                        this.TargetDeviceType.ReadBytes(record);
                        break;
                    case "DM":
                        this.DeviceConfiguration = new DeviceConfiguration();
                        this.DeviceConfiguration.ReadBytes(record);
                        break;
                    case "CP":
                        this.ComParameterList = new ComParameterList();
                        this.ComParameterList.ReadBytes(record);
                        break;
                    case "DS":
                        DataSet dataSet = new DataSet();
                        dataSet.ReadBytes(record);
                        this.DataSetList.Add(dataSet);
                        break;
                    default:
                        // Any tag starting with 'E' is a bus interface, and the full tag is passed
                        // to the BusInterface constructor because the interface number is part of
                        // it.
                        if (tag[0] == 'E')
                        {
                            BusInterface busInterface = new BusInterface(tag);
                            busInterface.ReadBytes(record);
                            this.BusInterfaceList.Add(busInterface);
                        }
                        else
                        {
                            // Every other tag, including "DI" and the "VE", "MI", "MA" and "CS"
                            // records, is handed to LBus2Config, which must recognise it.
                            this.LBus2Config.ReadBytes(record);
                        }
                        break;
                }
            }
        }
    }
}
