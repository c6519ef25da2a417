/*
 * Serializes the process and communication parameter records of a TDB, each a BaseTlvData with a
 * two-letter tag given to the base constructor. DoProvideContent lays the properties into a
 * fixed-size byte array at fixed offsets, and ReadBytes takes the same offsets from the content
 * that ContentOf extracts from the record. Numbers are written by BitConverter in the machine's
 * byte order, and booleans become 1 or 0. Positions that no property fills stay zero, because a
 * new array is zero-filled.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// Protocol of message data, written as one byte. TCP is the UDP-and-TCP choice.
    /// </summary>
    public enum Protocols : byte
    {
        /// <summary>
        /// The stored value is the byte itself, so writing any of these and reading it back gives
        /// the same member.
        /// </summary>
        UdpOnly = 0,
        UdpTcp = 1,
        /// <summary>
        /// TCP has the same value as UdpTcp, so it is written as 1 and compares equal to UdpTcp
        /// after reading.
        /// </summary>
        TCP = UdpTcp,
        HTTP = 2,
    }

    /// <summary>
    /// "PR" record: CycleTime (bytes 0-3), Blocking (4), TrafficShaping (5), Priority (6), a zero
    /// byte (7).
    /// </summary>
    public class TrdpProcess : BaseTlvData
    {
        public TrdpProcess()
            : base("PR")
        {
        }

        public uint CycleTime { get; set; }
        public bool Blocking { get; set; }
        public bool TrafficShaping { get; set; }
        public byte Priority { get; set; }

        public override byte[] DoProvideContent()
        {
            // For example, a CycleTime of 100000 (0x186A0) fills bytes 0-3 with A0 86 01 00 on a
            // little-endian machine.
            byte[] result = new byte[8];
            BitConverter.GetBytes(this.CycleTime).CopyTo(result, 0);
            result[4] = (byte)(this.Blocking ? 1 : 0);
            result[5] = (byte)(this.TrafficShaping ? 1 : 0);
            result[6] = this.Priority;
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // At least 7 content bytes are needed, because byte 7 is never read; shorter content
            // throws, and any bytes past the last offset read are ignored.
            byte[] content = ContentOf(data);
            this.CycleTime = BitConverter.ToUInt32(content, 0);
            // Any nonzero byte reads as true, so a value other than 1 comes back as 1 when the
            // record is written again.
            this.Blocking = content[4] != 0;
            this.TrafficShaping = content[5] != 0;
            this.Priority = content[6];
        }
    }

    /// <summary>
    /// "PP" record: TimeoutValue (bytes 0-3), TimeToLive (4), QualityOfService (5), Marshall (6),
    /// Callback (7), ValidityBehaviour (8), a zero byte (9), Port (10-11).
    /// </summary>
    public class PdComParameter : BaseTlvData
    {
        public PdComParameter()
            : base("PP")
        {
        }

        public uint TimeoutValue { get; set; }
        public byte TimeToLive { get; set; }
        public byte QualityOfService { get; set; }
        public bool Marshall { get; set; }
        public bool Callback { get; set; }
        public bool ValidityBehaviour { get; set; }
        public ushort Port { get; set; }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[12];
            BitConverter.GetBytes(this.TimeoutValue).CopyTo(result, 0);
            result[4] = this.TimeToLive;
            result[5] = this.QualityOfService;
            result[6] = (byte)(this.Marshall ? 1 : 0);
            result[7] = (byte)(this.Callback ? 1 : 0);
            result[8] = (byte)(this.ValidityBehaviour ? 1 : 0);
            // Byte 9 stays zero, so Port sits at bytes 10-11; for example, 0x1234 is written as 34
            // 12 on a little-endian machine.
            BitConverter.GetBytes(this.Port).CopyTo(result, 10);
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // ReadBytes needs 12 content bytes, because the final ToUInt16 at offset 10 reads
            // bytes 10 and 11.
            byte[] content = ContentOf(data);
            this.TimeoutValue = BitConverter.ToUInt32(content, 0);
            this.TimeToLive = content[4];
            this.QualityOfService = content[5];
            this.Marshall = content[6] != 0;
            this.Callback = content[7] != 0;
            this.ValidityBehaviour = content[8] != 0;
            this.Port = BitConverter.ToUInt16(content, 10);
        }
    }

    /// <summary>
    /// "MP" record: ConfirmTimeout (bytes 0-3), ReplyTimeout (4-7), ConnectTimeout (8-11),
    /// TimeToLive (12), QualityOfService (13), Marshall (14), Callback (15), Protocol (16), a zero
    /// byte (17), UdpPort (18-19), TcpPort (20-21), Retries (22), a zero byte (23), NumSessions
    /// (24-27).
    /// </summary>
    public class MdComParameter : BaseTlvData
    {
        public MdComParameter()
            : base("MP")
        {
        }

        public uint ConfirmTimeout { get; set; }
        public uint ReplyTimeout { get; set; }
        public uint ConnectTimeout { get; set; }
        public byte TimeToLive { get; set; }
        public byte QualityOfService { get; set; }
        public bool Marshall { get; set; }
        public bool Callback { get; set; }
        public Protocols Protocol { get; set; }
        public ushort UdpPort { get; set; }
        public ushort TcpPort { get; set; }
        public byte Retries { get; set; }
        public uint NumSessions { get; set; }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[28];
            BitConverter.GetBytes(this.ConfirmTimeout).CopyTo(result, 0);
            BitConverter.GetBytes(this.ReplyTimeout).CopyTo(result, 4);
            BitConverter.GetBytes(this.ConnectTimeout).CopyTo(result, 8);
            result[12] = this.TimeToLive;
            result[13] = this.QualityOfService;
            result[14] = (byte)(this.Marshall ? 1 : 0);
            result[15] = (byte)(this.Callback ? 1 : 0);
            // The protocol is truncated to its byte, the enum's underlying type, so no information
            // is lost.
            result[16] = (byte)this.Protocol;
            BitConverter.GetBytes(this.UdpPort).CopyTo(result, 18);
            BitConverter.GetBytes(this.TcpPort).CopyTo(result, 20);
            result[22] = this.Retries;
            BitConverter.GetBytes(this.NumSessions).CopyTo(result, 24);
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // All 28 content bytes are used; the zero bytes at 17 and 23 are skipped, and content
            // shorter than 28 bytes throws at the last read.
            byte[] content = ContentOf(data);
            this.ConfirmTimeout = BitConverter.ToUInt32(content, 0);
            this.ReplyTimeout = BitConverter.ToUInt32(content, 4);
            this.ConnectTimeout = BitConverter.ToUInt32(content, 8);
            this.TimeToLive = content[12];
            this.QualityOfService = content[13];
            this.Marshall = content[14] != 0;
            this.Callback = content[15] != 0;
            // A byte that matches no Protocols member is cast without error and kept as an
            // undefined enum value.
            this.Protocol = (Protocols)content[16];
            this.UdpPort = BitConverter.ToUInt16(content, 18);
            this.TcpPort = BitConverter.ToUInt16(content, 20);
            this.Retries = content[22];
            this.NumSessions = BitConverter.ToUInt32(content, 24);
        }
    }

    /// <summary>
    /// "TM" record of a telegram: ConfirmTimeout (bytes 0-3), ReplyTimeout (4-7), Marshall (8),
    /// Callback (9), Protocol (10), Retries (11).
    /// </summary>
    public class MdParameter : BaseTlvData
    {
        public MdParameter()
            : base("TM")
        {
        }

        public uint ConfirmTimeout { get; set; }
        public uint ReplyTimeout { get; set; }
        public bool Marshall { get; set; }
        public bool Callback { get; set; }
        public Protocols Protocol { get; set; }
        public byte Retries { get; set; }

        public override byte[] DoProvideContent()
        {
            // Every one of the 12 bytes is used, so this record has no padding.
            byte[] result = new byte[12];
            BitConverter.GetBytes(this.ConfirmTimeout).CopyTo(result, 0);
            BitConverter.GetBytes(this.ReplyTimeout).CopyTo(result, 4);
            result[8] = (byte)(this.Marshall ? 1 : 0);
            result[9] = (byte)(this.Callback ? 1 : 0);
            result[10] = (byte)this.Protocol;
            result[11] = this.Retries;
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.ConfirmTimeout = BitConverter.ToUInt32(content, 0);
            this.ReplyTimeout = BitConverter.ToUInt32(content, 4);
            this.Marshall = content[8] != 0;
            this.Callback = content[9] != 0;
            this.Protocol = (Protocols)content[10];
            this.Retries = content[11];
        }
    }

    /// <summary>
    /// "TP" record of a telegram: Timeout (bytes 0-3), Cycle (4-7), Redundant (8-11), Marshall
    /// (12), Callback (13), ValidityBehaviour (14), a zero byte (15), OffsetAddress (16-17), two
    /// zero bytes (18-19).
    /// </summary>
    public class PdParameter : BaseTlvData
    {
        public PdParameter()
            : base("TP")
        {
        }

        public uint Timeout { get; set; }
        public uint Cycle { get; set; }
        public uint Redundant { get; set; }
        public bool Marshall { get; set; }
        public bool Callback { get; set; }
        public bool ValidityBehaviour { get; set; }
        public ushort OffsetAddress { get; set; }

        public override byte[] DoProvideContent()
        {
            // The record is 20 bytes long, but ReadBytes reads only up to byte 17; the trailing
            // zero bytes 18-19 are neither checked nor needed.
            byte[] result = new byte[20];
            BitConverter.GetBytes(this.Timeout).CopyTo(result, 0);
            BitConverter.GetBytes(this.Cycle).CopyTo(result, 4);
            BitConverter.GetBytes(this.Redundant).CopyTo(result, 8);
            result[12] = (byte)(this.Marshall ? 1 : 0);
            result[13] = (byte)(this.Callback ? 1 : 0);
            result[14] = (byte)(this.ValidityBehaviour ? 1 : 0);
            BitConverter.GetBytes(this.OffsetAddress).CopyTo(result, 16);
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // ReadBytes needs at least 18 content bytes, for the ToUInt16 at offset 16.
            byte[] content = ContentOf(data);
            this.Timeout = BitConverter.ToUInt32(content, 0);
            this.Cycle = BitConverter.ToUInt32(content, 4);
            this.Redundant = BitConverter.ToUInt32(content, 8);
            this.Marshall = content[12] != 0;
            this.Callback = content[13] != 0;
            this.ValidityBehaviour = content[14] != 0;
            this.OffsetAddress = BitConverter.ToUInt16(content, 16);
        }
    }
}
