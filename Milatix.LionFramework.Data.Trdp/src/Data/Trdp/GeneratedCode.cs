/*
 * Defines the XmlSerializer-bound data classes for a device configuration document. The root is a
 * device element holding a device configuration with memory blocks, several wrapped lists and a
 * few single child elements. Further classes cover sources, destinations, element descriptions,
 * SDT parameters, and process-data and message-data communication parameters. Each class maps its
 * properties to kebab-case XML elements or attributes and gives value equality. The == operator
 * settles null operands and then calls Equals, which checks the type and compares every serialized
 * property: nested objects go through !=, and arrays are compared element by element with
 * SequenceEqual. Where a default exists, it is kept twice: as a property initializer for reading,
 * and as a DefaultValue attribute that lets the serializer leave that value out on write.
 */
namespace Milatix.LionFramework.Data.Trdp {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Destination entry: an optional sdt-parameter child element plus name, id and uri attributes.
    /// XmlRoot gives the element name used when an instance is serialized on its own as the
    /// document root.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("destination", Namespace="", IsNullable=false)]
    public class Destination {
        
        /// <summary>
        /// Backing field for the optional sdt-parameter child. Null means no element is written,
        /// and reading a file without that element leaves it null.
        /// </summary>
        private SdtParameter sdtParameterField;
        
        private string nameField;
        
        /// <summary>
        /// The id has no DefaultValue, so the serializer always writes the id attribute, 0
        /// included; a file that lacks it reads back as 0.
        /// </summary>
        private uint idField;
        
        /// <summary>
        /// Name and uri are string attributes: a null value is not written, and an absent attribute
        /// reads back as null.
        /// </summary>
        private string uriField;
        
        [System.Xml.Serialization.XmlElementAttribute("sdt-parameter")]
        public SdtParameter SdtParameter {
            get {
                return this.sdtParameterField;
            }
            set {
                this.sdtParameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public uint Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("uri")]
        public string Uri {
            get {
                return this.uriField;
            }
            set {
                this.uriField = value;
            }
        }


        /// <summary>
        /// Casting to object makes the null tests plain reference comparisons instead of calling
        /// this operator again. When a is null, the result is true only if b is also null;
        /// otherwise the work goes to Equals.
        /// </summary>
        public static bool operator ==(Destination a, Destination b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        /// <summary>
        /// Defined as the negation of ==, so both operators agree in every case, including when
        /// either side is null.
        /// </summary>
        public static bool operator !=(Destination a, Destination b) {
            return !(a == b);
        }
        /// <summary>
        /// Value equality: a null argument or a non-Destination gives false, the same instance
        /// gives true, and otherwise Id, Name, SdtParameter and Uri must all match. Strings compare
        /// by content through string's ==. SdtParameter goes through its own operator, so two
        /// distinct parameter objects with equal fields count as equal, while null against non-null
        /// does not.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            // The is test also accepts subclasses, so a derived object with matching properties
            // equals a plain Destination. The pattern match below then always binds, because this
            // check has already passed.
            if (!(obj is Destination)) {
                return false;
            }

            if (obj is Destination e) {
                if (this.Id != e.Id) {
                    return false;
                }
                if (this.Name != e.Name) {
                    return false;
                }
                if (this.SdtParameter != e.SdtParameter) {
                    return false;
                }
                if (this.Uri != e.Uri) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

    /// <summary>
    /// Root device element: single child elements for target device type, device configuration,
    /// debug and lbus2 configuration, four wrapped lists, and type, host-name and leader-name
    /// attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("device", Namespace="", IsNullable=false)]
    public class Device {
        
        private TargetDeviceType targetDeviceTypeField;
        
        private DeviceConfiguration deviceConfigurationField;
        
        private Debug debugField;
        
        /// <summary>
        /// Each of the four array fields is serialized as a wrapper element, such as
        /// bus-interface-list, holding one child per entry. A null array writes no wrapper at all.
        /// </summary>
        private BusInterface[] busInterfacesField;
        
        private MappedDevice[] mappedDevicesField;
        
        private DataSet[] dataSetsField;
        
        private ComParameter[] comParametersField;
        
        private LBus2Config lBus2ConfigField;
        
        /// <summary>
        /// Type, HostName and LeaderName are string attributes; null values are not written, and an
        /// absent attribute reads back as null.
        /// </summary>
        private string typeField;
        
        private string hostNameField;
        
        private string leaderNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("target-device-type")]
        public TargetDeviceType TargetDeviceType {
            get {
                return this.targetDeviceTypeField;
            }
            set {
                this.targetDeviceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("device-configuration")]
        public DeviceConfiguration DeviceConfiguration {
            get {
                return this.deviceConfigurationField;
            }
            set {
                this.deviceConfigurationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("debug")]
        public Debug Debug {
            get {
                return this.debugField;
            }
            set {
                this.debugField = value;
            }
        }
        
        /// <summary>
        /// XmlArray names the wrapper and XmlArrayItem names each entry. For example, two
        /// interfaces give one bus-interface-list element containing two bus-interface elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("bus-interface-list")]
        [System.Xml.Serialization.XmlArrayItemAttribute("bus-interface", IsNullable=false)]
        public BusInterface[] BusInterfaces {
            get {
                return this.busInterfacesField;
            }
            set {
                this.busInterfacesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute("mapped-device-list")]
        [System.Xml.Serialization.XmlArrayItemAttribute("mapped-device", IsNullable=false)]
        public MappedDevice[] MappedDevices {
            get {
                return this.mappedDevicesField;
            }
            set {
                this.mappedDevicesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute("data-set-list")]
        [System.Xml.Serialization.XmlArrayItemAttribute("data-set", IsNullable=false)]
        public DataSet[] DataSets {
            get {
                return this.dataSetsField;
            }
            set {
                this.dataSetsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute("com-parameter-list")]
        [System.Xml.Serialization.XmlArrayItemAttribute("com-parameter", IsNullable=false)]
        public ComParameter[] ComParameters {
            get {
                return this.comParametersField;
            }
            set {
                this.comParametersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("lbus2-config")]
        public LBus2Config LBus2Config {
            get {
                return this.lBus2ConfigField;
            }
            set {
                this.lBus2ConfigField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("host-name")]
        public string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("leader-name")]
        public string LeaderName {
            get {
                return this.leaderNameField;
            }
            set {
                this.leaderNameField = value;
            }
        }

        /// <summary>
        /// Same null handling as the other classes: a null left operand is equal only to a null
        /// right operand, and anything else is decided by Device.Equals.
        /// </summary>
        public static bool operator ==(Device a, Device b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(Device a, Device b) {
            return !(a == b);
        }

        /// <summary>
        /// Compares the single-valued members first, then the four arrays, and returns false at the
        /// first mismatch; reaching the end means all eleven serialized members matched.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is Device)) {
                return false;
            }

            if (obj is Device e) {
                // TargetDeviceType, Debug and LBus2Config are compared with the != their own types
                // provide. DeviceConfiguration uses its overloaded operator, so it compares memory
                // size and memory blocks by value rather than by reference.
                if (this.TargetDeviceType != e.TargetDeviceType) {
                    return false;
                }
                if (this.DeviceConfiguration != e.DeviceConfiguration) {
                    return false;
                }
                if (this.Debug != e.Debug) {
                    return false;
                }
                if (this.HostName != e.HostName) {
                    return false;
                }
                if (this.LeaderName != e.LeaderName) {
                    return false;
                }
                if (this.LBus2Config != e.LBus2Config) {
                    return false;
                }
                if (this.Type != e.Type) {
                    return false;
                }
                // Arrays are first compared by reference, which also covers both being null. If
                // the references differ, a null on either side means unequal, so a null list never
                // equals an empty one.
                if (this.BusInterfaces != e.BusInterfaces) {
                    #pragma warning disable CA1062
                    if ((this.BusInterfaces == null) || (e.BusInterfaces == null)) {
                        #pragma warning restore CA1062
                        return false;
                    }
                    #pragma warning restore CA1062
                    // SequenceEqual needs the same length and pairwise equal entries in the same
                    // order, using the default equality comparer and therefore each entry's Equals
                    // override. For example, [A, B] against [B, A] is unequal even though the same
                    // entries appear.
                    if (!System.Linq.Enumerable.SequenceEqual(this.BusInterfaces, e.BusInterfaces)) {
                        return false;
                    }
                }
                // Same null-then-sequence rule as for the bus interfaces, repeated for com
                // parameters, data sets and mapped devices in turn.
                if (this.ComParameters != e.ComParameters) {
                    if ((this.ComParameters == null) || (e.ComParameters == null)) {
                        return false;
                    }
                    if (!System.Linq.Enumerable.SequenceEqual(this.ComParameters, e.ComParameters)) {
                        return false;
                    }
                }
                if (this.DataSets != e.DataSets) {
                    if ((this.DataSets == null) || (e.DataSets == null)) {
                        return false;
                    }
                    if (!System.Linq.Enumerable.SequenceEqual(this.DataSets, e.DataSets)) {
                        return false;
                    }
                }
                if (this.MappedDevices != e.MappedDevices) {
                    if ((this.MappedDevices == null) || (e.MappedDevices == null)) {
                        return false;
                    }
                    if (!System.Linq.Enumerable.SequenceEqual(this.MappedDevices, e.MappedDevices)) {
                        return false;
                    }
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

    /// <summary>
    /// Device configuration element: a wrapped list of memory blocks plus a memory-size attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("device-configuration", Namespace="", IsNullable=false)]
    public class DeviceConfiguration {
        /// <summary>
        /// Serialized as a mem-block-list wrapper with one mem-block child per entry; left null
        /// when the wrapper is absent from the file.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("mem-block-list")]
        [System.Xml.Serialization.XmlArrayItemAttribute("mem-block", IsNullable=false)]
        public MemBlock[] MemBlockList {
            get;
            set;
        }
        
        /// <summary>
        /// The initializer and DefaultValue agree on 0, so a size of 0 is left out when written and
        /// an absent attribute reads back as 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("memory-size")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MemorySize {
            get;
            set;
        } = 0;

        public static bool operator ==(DeviceConfiguration a, DeviceConfiguration b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(DeviceConfiguration a, DeviceConfiguration b) {
            return !(a == b);
        }
        /// <summary>
        /// Equal when both memory size and the block list match; the same-reference check
        /// short-circuits before any field is read.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is DeviceConfiguration)) {
                return false;
            }

            if (obj is DeviceConfiguration e) {
                if (this.MemorySize != e.MemorySize) {
                    return false;
                }
                // Block order matters: SequenceEqual compares blocks position by position using
                // MemBlock.Equals, so the same blocks in another order are unequal. A null list
                // and an empty list are also unequal.
                if (this.MemBlockList != e.MemBlockList) {
                    if ((this.MemBlockList == null) || (e.MemBlockList == null)) {
                        return false;
                    }
                    if (!System.Linq.Enumerable.SequenceEqual(this.MemBlockList, e.MemBlockList)) {
                        return false;
                    }
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }
    
    /// <summary>
    /// One named, typed element with optional array-size, unit, scale and offset attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("element", Namespace="", IsNullable=false)]
    public class Element {
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string Type {
            get;
            set;
        }
        
        /// <summary>
        /// The array size defaults to 1 in both the initializer and for the serializer. A
        /// single-valued element therefore omits the attribute, and a file without it reads as 1,
        /// not 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("array-size")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "1")]
        public uint ArraySize {
            get;
            set;
        } = 1;

        [System.Xml.Serialization.XmlAttributeAttribute("unit")]
        public string Unit {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("scale")]
        public float Scale {
            get;
            set;
        }
        
        /// <summary>
        /// XmlSerializer's Specified pattern: when this returns false, the scale attribute is not
        /// written. Because it is computed from Scale, a scale of 0 is never emitted and an absent
        /// attribute leaves Scale at 0. For example, 0.5 writes scale="0.5" while 0 writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleSpecified {
            get {
                return (Scale != 0);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("offset")]
        public int Offset {
            get;
            set;
        }
        
        /// <summary>
        /// Same pattern for offset: any nonzero value, positive or negative, is written, and 0 is
        /// left out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OffsetSpecified {
            get {
                return (Offset != 0);
            }
        }
        

        public static bool operator ==(Element a, Element b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(Element a, Element b) {
            return !(a == b);
        }
        /// <summary>
        /// Compares all six attributes. Scale is a float compared with !=, so two separate
        /// instances whose Scale is NaN are unequal even when everything else matches. A single
        /// instance still equals itself through the reference check above.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is Element)) {
                return false;
            }

            if (obj is Element e) {
                if (this.ArraySize != e.ArraySize) {
                    return false;
                }
                if (this.Name != e.Name) {
                    return false;
                }
                if (this.Offset != e.Offset) {
                    return false;
                }
                if (this.Scale != e.Scale) {
                    return false;
                }
                if (this.Type != e.Type) {
                    return false;
                }
                if (this.Unit != e.Unit) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// Message-data communication settings. Every serialized attribute has an initializer matched
    /// by a DefaultValue, so values left at their defaults are omitted on write and restored on
    /// read.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("md-com-parameter", Namespace="", IsNullable=false)]
    public class MDComParameter {
        /// <summary>
        /// Changing a default means editing both the initializer and the DefaultValue string. If
        /// they differ, a value equal to the DefaultValue is dropped on write but reads back as the
        /// initializer. For example, initializer 2000000 with DefaultValue 1000000 turns a saved
        /// 1000000 into 2000000.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("confirm-timeout")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "1000000")]
        public uint ConfirmTimeout {
            get;
            set;
        } = 1000000;
        
        [System.Xml.Serialization.XmlAttributeAttribute("reply-timeout")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "5000000")]
        public uint ReplyTimeout {
            get;
            set;
        } = 5000000;
        
        [System.Xml.Serialization.XmlAttributeAttribute("connect-timeout")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "60000000")]
        public uint ConnectTimeout {
            get;
            set;
        } = 60000000;
        
        /// <summary>
        /// DefaultValue leaves out 64; a file without ttl reads back as 64.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ttl")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "64")]
        public uint TimeToLive {
            get;
            set;
        } = 64;
        
        [System.Xml.Serialization.XmlAttributeAttribute("qos")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "3")]
        public uint QualityOfService {
            get;
            set;
        } = 3;

        [System.Xml.Serialization.XmlAttributeAttribute("retries")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "2")]
        public uint Retries {
            get;
            set;
        } = 2;

        /// <summary>
        /// Protocol and the two Switch attributes take named constants as defaults, so they are
        /// written by name only when changed from UDP and Off.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("protocol")]
        [System.ComponentModel.DefaultValueAttribute(Protocol.UDP)]
        public Protocol Protocol {
            get;
            set;
        } = Protocol.UDP;
        
        [System.Xml.Serialization.XmlAttributeAttribute("marshall")]
        [System.ComponentModel.DefaultValueAttribute(Switch.Off)]
        public Switch Marshall {
            get;
            set;
        } = Switch.Off;
        
        /// <summary>
        /// Boolean view of Marshall that the serializer ignores. It reads true only for Switch.On,
        /// and setting false stores Switch.Off. Equals compares Marshall itself, so this property
        /// holds no separate state.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsMarshall {
            get {
                return (this.Marshall == Switch.On);
            }
            set {
                this.Marshall = (value ? Switch.On : Switch.Off);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("callback")]
        [System.ComponentModel.DefaultValueAttribute(Switch.Off)]
        public Switch Callback {
            get;
            set;
        } = Switch.Off;
        
        /// <summary>
        /// Same bool view for Callback: true maps to Switch.On and false to Switch.Off.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCallback {
            get {
                return (this.Callback == Switch.On);
            }
            set {
                this.Callback = (value ? Switch.On : Switch.Off);
            }
        }
        
        /// <summary>
        /// The UDP and TCP ports default to the same number but are separate attributes; each is
        /// written only when it differs from 17225.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("udp-port")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "17225")]
        public uint UdpPort {
            get;
            set;
        } = 17225;
        
        [System.Xml.Serialization.XmlAttributeAttribute("tcp-port")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "17225")]
        public uint TcpPort {
            get;
            set;
        } = 17225;
        
        /// <summary>
        /// The session count defaults to 1000 and is written only when changed.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("num-sessions")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "1000")]
        public uint NumberOfSessions {
            get;
            set;
        } = 1000;

        public static bool operator ==(MDComParameter a, MDComParameter b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(MDComParameter a, MDComParameter b) {
            return !(a == b);
        }
        /// <summary>
        /// Compares all twelve serialized attributes. The two bool views are derived from Marshall
        /// and Callback, so they need no check of their own.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is MDComParameter)) {
                return false;
            }

            if (obj is MDComParameter e) {
                if (this.Callback != e.Callback) {
                    return false;
                }
                if (this.ConfirmTimeout != e.ConfirmTimeout) {
                    return false;
                }
                if (this.ConnectTimeout != e.ConnectTimeout) {
                    return false;
                }
                if (this.Marshall != e.Marshall) {
                    return false;
                }
                if (this.NumberOfSessions != e.NumberOfSessions) {
                    return false;
                }
                if (this.Protocol != e.Protocol) {
                    return false;
                }
                if (this.QualityOfService != e.QualityOfService) {
                    return false;
                }
                if (this.ReplyTimeout != e.ReplyTimeout) {
                    return false;
                }
                if (this.Retries != e.Retries) {
                    return false;
                }
                if (this.TcpPort != e.TcpPort) {
                    return false;
                }
                if (this.TimeToLive != e.TimeToLive) {
                    return false;
                }
                if (this.UdpPort != e.UdpPort) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }
    
    /// <summary>
    /// Per-item message-data settings with the same marshall, callback and protocol attributes as
    /// MDComParameter. The two timeouts have no initializer default, so 0 there means the attribute
    /// is not written.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("md-parameter", Namespace="", IsNullable=false)]
    public class MDParameter {
        [System.Xml.Serialization.XmlAttributeAttribute("confirm-timeout")]
        public uint ConfirmTimeout {
            get;
            set;
        }
        
        /// <summary>
        /// Specified pattern: confirm-timeout is emitted only when nonzero, and a missing attribute
        /// reads back as 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConfirmTimeoutSpecified {
            get {
                return (ConfirmTimeout != 0);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("reply-timeout")]
        public uint ReplyTimeout {
            get;
            set;
        }
        
        /// <summary>
        /// Same rule for reply-timeout: a value of 0 is not written, and 0 is what an absent
        /// attribute reads back as.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplyTimeoutSpecified {
            get {
                return (ReplyTimeout != 0);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("marshall")]
        [System.ComponentModel.DefaultValueAttribute(Switch.Off)]
        public Switch Marshall {
            get;
            set;
        } = Switch.Off;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsMarshall {
            get {
                return (this.Marshall == Switch.On);
            }
            set {
                this.Marshall = (value ? Switch.On : Switch.Off);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("callback")]
        [System.ComponentModel.DefaultValueAttribute(Switch.Off)]
        public Switch Callback {
            get;
            set;
        } = Switch.Off;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCallback {
            get {
                return (this.Callback == Switch.On);
            }
            set {
                this.Callback = (value ? Switch.On : Switch.Off);
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("protocol")]
        [System.ComponentModel.DefaultValueAttribute(Protocol.UDP)]
        public Protocol Protocol {
            get;
            set;
        } = Protocol.UDP;

        public static bool operator ==(MDParameter a, MDParameter b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(MDParameter a, MDParameter b) {
            return !(a == b);
        }
        /// <summary>
        /// Compares the five serialized attributes. A timeout left at 0 in memory equals one read
        /// from a file that omitted it.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is MDParameter)) {
                return false;
            }

            if (obj is MDParameter e) {
                if (this.Callback != e.Callback) {
                    return false;
                }
                if (this.ConfirmTimeout != e.ConfirmTimeout) {
                    return false;
                }
                if (this.Marshall != e.Marshall) {
                    return false;
                }
                if (this.Protocol != e.Protocol) {
                    return false;
                }
                if (this.ReplyTimeout != e.ReplyTimeout) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// One memory block entry, with a size attribute and an optional preallocate count.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("mem-block", Namespace="", IsNullable=false)]
    public class MemBlock {
        /// <summary>
        /// Size has no DefaultValue, so it is always written, even at its type's default value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("size")]
        public MemBlockSize Size {
            get;
            set;
        }
        
        /// <summary>
        /// A preallocate value of 0 is omitted on write and restored as 0 on read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("preallocate")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint Preallocate {
            get;
            set;
        } = 0;

        public static bool operator ==(MemBlock a, MemBlock b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(MemBlock a, MemBlock b) {
            return !(a == b);
        }
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is MemBlock)) {
                return false;
            }

            // Both attributes must match. DeviceConfiguration relies on this when it compares its
            // block lists entry by entry.
            if (obj is MemBlock e) {
                if (this.Preallocate != e.Preallocate) {
                    return false;
                }
                if (this.Size != e.Size) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// Process-data communication settings; every serialized attribute has an initializer mirrored
    /// in a DefaultValue attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("pd-com-parameter", Namespace="", IsNullable=false)]
    public class PDComParameter {
        [System.Xml.Serialization.XmlAttributeAttribute("timeout-value")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100000")]
        public uint TimeoutValue {
            get;
            set;
        } = 100000;

        [System.Xml.Serialization.XmlAttributeAttribute("validity-behavior")]
        [System.ComponentModel.DefaultValueAttribute(ValidityBehavior.Zero)]
        public ValidityBehavior ValidityBehavior {
            get;
            set;
        } = ValidityBehavior.Zero;

        [System.Xml.Serialization.XmlAttributeAttribute("ttl")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "64")]
        public uint TimeToLive {
            get;
            set;
        } = 64;

        /// <summary>
        /// Process data defaults to qos 5 and port 17224, while the message-data parameters use qos
        /// 3 and port 17225. Copying a value between the two classes can therefore change whether
        /// it is omitted on write.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("qos")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "5")]
        public uint QualityOfService {
            get;
            set;
        } = 5;
        
        [System.Xml.Serialization.XmlAttributeAttribute("marshall")]
        [System.ComponentModel.DefaultValueAttribute(Switch.Off)]
        public Switch Marshall {
            get;
            set;
        } = Switch.Off;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsMarshall {
            get {
                return (this.Marshall == Switch.On);
            }
            set {
                this.Marshall = (value ? Switch.On : Switch.Off);
            }
        }

        /// <summary>
        /// Callback uses SwitchTriState and has no bool view, unlike Marshall, so it is read,
        /// written and compared only in that form.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("callback")]
        [System.ComponentModel.DefaultValueAttribute(SwitchTriState.Off)]
        public SwitchTriState Callback {
            get;
            set;
        } = SwitchTriState.Off;
        
        [System.Xml.Serialization.XmlAttributeAttribute("port")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "17224")]
        public uint Port {
            get;
            set;
        } = 17224;

        public static bool operator ==(PDComParameter a, PDComParameter b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(PDComParameter a, PDComParameter b) {
            return !(a == b);
        }
        /// <summary>
        /// Compares all seven serialized attributes, with Callback in its SwitchTriState form.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is PDComParameter)) {
                return false;
            }

            if (obj is PDComParameter e) {
                if (this.Callback != e.Callback) {
                    return false;
                }
                if (this.Marshall != e.Marshall) {
                    return false;
                }
                if (this.Port != e.Port) {
                    return false;
                }
                if (this.QualityOfService != e.QualityOfService) {
                    return false;
                }
                if (this.TimeoutValue != e.TimeoutValue) {
                    return false;
                }
                if (this.TimeToLive != e.TimeToLive) {
                    return false;
                }
                if (this.ValidityBehavior != e.ValidityBehavior) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// SDT parameter set carried inside a source or destination: nine numeric attributes, four of
    /// which have defaults.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("sdt-parameter", Namespace="", IsNullable=false)]
    public class SdtParameter {
        
        /// <summary>
        /// Fields without an initializer (smi1, udv, the two periods and lmi) start at 0 and have
        /// no DefaultValue, so they are always written, 0 included.
        /// </summary>
        private uint smi1Field;
        
        /// <summary>
        /// Each initializer here must match the DefaultValue on its property: smi2 0, n-rxsafe 3,
        /// n-guard 30, cm-thr 10. A file that omits them reads back exactly those values.
        /// </summary>
        private uint smi2Field = 0;
        
        private ushort udvField;
        
        private ushort rxPeriodField;
        
        private ushort txPeriodField;
        
        private byte nRxsafeField = 3;
        
        private ushort nGuardField = 30;
        
        private uint cmThrField = 10;
        
        private ushort lmiField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("smi1")]
        public uint Smi1 {
            get {
                return this.smi1Field;
            }
            set {
                this.smi1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("smi2")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint Smi2 {
            get {
                return this.smi2Field;
            }
            set {
                this.smi2Field = value;
            }
        }
        
        /// <summary>
        /// The attributes differ in width: udv, the periods, n-guard and lmi are ushort (0 to
        /// 65535), n-rxsafe is byte (0 to 255), and smi1, smi2 and cm-thr are uint. An XML value
        /// outside the range fails when the file is read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("udv")]
        public ushort Udv {
            get {
                return this.udvField;
            }
            set {
                this.udvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("rx-period")]
        public ushort RxPeriod {
            get {
                return this.rxPeriodField;
            }
            set {
                this.rxPeriodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("tx-period")]
        public ushort TxPeriod {
            get {
                return this.txPeriodField;
            }
            set {
                this.txPeriodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("n-rxsafe")]
        [System.ComponentModel.DefaultValueAttribute(typeof(byte), "3")]
        public byte NRxsafe {
            get {
                return this.nRxsafeField;
            }
            set {
                this.nRxsafeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("n-guard")]
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "30")]
        public ushort NGuard {
            get {
                return this.nGuardField;
            }
            set {
                this.nGuardField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("cm-thr")]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "10")]
        public uint CmThr {
            get {
                return this.cmThrField;
            }
            set {
                this.cmThrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("lmi")]
        public ushort Lmi {
            get {
                return this.lmiField;
            }
            set {
                this.lmiField = value;
            }
        }

        public static bool operator ==(SdtParameter a, SdtParameter b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(SdtParameter a, SdtParameter b) {
            return !(a == b);
        }
        /// <summary>
        /// Compares all nine attributes. Source and Destination depend on this through their
        /// SdtParameter != checks, so a field added here must also be compared here to affect their
        /// equality.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is SdtParameter)) {
                return false;
            }

            if (obj is SdtParameter e) {
                if (this.CmThr != e.CmThr) {
                    return false;
                }
                if (this.NGuard != e.NGuard) {
                    return false;
                }
                if (this.NRxsafe != e.NRxsafe) {
                    return false;
                }
                if (this.RxPeriod != e.RxPeriod) {
                    return false;
                }
                if (this.Smi1 != e.Smi1) {
                    return false;
                }
                if (this.Smi2 != e.Smi2) {
                    return false;
                }
                if (this.TxPeriod != e.TxPeriod) {
                    return false;
                }
                if (this.Udv != e.Udv) {
                    return false;
                }
                if (this.Lmi != e.Lmi) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// Source entry: an optional sdt-parameter child plus id, name and two URI attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("source", Namespace="", IsNullable=false)]
    public class Source {
        
        private SdtParameter sdtParameterField;
        
        private uint idField;
        
        /// <summary>
        /// uri1 and uri2 are independent strings, each omitted on write when null. Equals compares
        /// them position by position, so swapping the two makes otherwise identical sources
        /// unequal.
        /// </summary>
        private string uri1Field;
        
        private string uri2Field;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute("sdt-parameter")]
        public SdtParameter SdtParameter {
            get {
                return this.sdtParameterField;
            }
            set {
                this.sdtParameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public uint Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("uri1")]
        public string Uri1 {
            get {
                return this.uri1Field;
            }
            set {
                this.uri1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("uri2")]
        public string Uri2 {
            get {
                return this.uri2Field;
            }
            set {
                this.uri2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Null handling matches the other classes: a null left side is equal only to a null right
        /// side.
        /// </summary>
        public static bool operator ==(Source a, Source b) {
            #pragma warning disable CA1062
            if ((object)a == null) return (object)a == (object)b;
            #pragma warning restore CA1062
            return a.Equals(b);
        }
        public static bool operator !=(Source a, Source b) {
            return !(a == b);
        }
        /// <summary>
        /// Same steps as Destination.Equals, with Uri1 and Uri2 in place of Uri. A null
        /// SdtParameter matches only another null one.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (obj == (object)this) {
                return true;
            }

            if (!(obj is Source)) {
                return false;
            }

            if (obj is Source e) {
                if (this.Id != e.Id) {
                    return false;
                }
                if (this.Name != e.Name) {
                    return false;
                }
                if (this.SdtParameter != e.SdtParameter) {
                    return false;
                }
                if (this.Uri1 != e.Uri1) {
                    return false;
                }
                if (this.Uri2 != e.Uri2) {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
