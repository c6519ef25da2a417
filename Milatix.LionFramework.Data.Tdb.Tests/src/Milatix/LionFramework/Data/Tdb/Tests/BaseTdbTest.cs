using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Data.Tdb.Tests
{
    /// <summary>
    ///Basic class:
    ///Extract objects attributes into byte arrray
    ///
    ///The byte arrays are used within Tdb Drivers
    ///
    ///the "expected" parts are filled by the Target driver Test cases
    ///
    ///</summary>
    public class BaseTdbTest
    {
        /// <summary>
        /// Insert data into a byte array compatible to required flash insert buffer
        /// </summary>
        protected byte[] StructureToByteArray(object obj)
        {
            // Unmanaged marshalled size, which can differ from the managed layout.
            int len = Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            IntPtr ptr = Marshal.AllocHGlobal(len);
            // Zeroed first, so padding bytes the structure leaves out read as 0.
            Marshal.Copy(new byte[len], 0, ptr, len);

            // False because the freshly allocated memory holds no earlier structure to release.
            Marshal.StructureToPtr(obj, ptr, false);

            Marshal.Copy(ptr, arr, 0, len);

            Marshal.FreeHGlobal(ptr);

            return arr;
        }


        /// <summary>
        /// compare methodology
        /// </summary>
        protected void CompareByteData(byte[] expected, byte[] current)
        {
            bool failed = false;

            // Runs to the longer length so that every mismatch and each surplus byte is traced
            // before the single assert.
            for (int i = 0; i < Math.Max(expected.Length, current.Length); i++)
            {
                if (i >= expected.Length)
                {
                    Trace.WriteLine("Expected data is shorter than current data");
                    failed = true;
                }
                else if (i >= current.Length)
                {
                    Trace.WriteLine("Current data is shorter than expected data");
                    failed = true;
                }
                else if (expected[i] != current[i])
                {
                    failed = true;
                    Trace.WriteLine("Byte " + i + " does not match Expected " + expected[i].ToString("X") + " Actual " + current[i].ToString("X"));
                }
            }

            // Fails only after the whole report has been written.
            Assert.AreEqual<bool>(false, failed, "Comparison failed");
        }

        /// <summary>
        /// Certifies data block
        /// </summary>
        /// <param name="data"></param>
        protected void UpdateCrc32(ref byte[] data)
        {
            if (data.Length > 4)
            {
                // Checksum covers every byte except the last four, then overwrites them in machine
                // byte order; a block of four bytes or fewer stays unchanged.
                BitConverter.GetBytes(CalculateCrc32(data, 0, (uint)(data.Length - 4))).CopyTo(data, data.Length - 4);
            }
        }

        /// <summary>
        /// method for certifying data
        /// </summary>
        /// <param name="data">data to be certified</param>
        /// <param name="offset">offset to begin of data block to be certified</param>
        /// <param name="length">length of data block to be certified</param>
        /// <returns>calculated check sum</returns>
        private uint CalculateCrc32(byte[] data, uint offset, uint length)
        {
            // Starting value all ones, so leading zero bytes still change the checksum.
            uint crc = 0xFFFFFFFF;

            /* check valid block boundaries */
            if ((offset + length) > length)
            {
                return 0;
            }
            else
            {
                for (uint idx = offset; idx < (offset + length); idx++)
                {
                    int byte_sel = (int)data[idx];

                    // Folds the byte into the top eight bits so the eight shifts below consume it
                    // from bit 31 down.
                    crc = (uint)(crc ^ (byte_sel << 24));

                    for (int bit_pos = 0; bit_pos < 8; bit_pos++)
                    {
                        // Shifts left one bit per input bit with polynomial 0x04C11DB7, most
                        // significant bit first; the result is neither reflected nor inverted at
                        // the end.
                        crc = (uint)((crc << 1) ^ ((crc & 0x80000000) != 0 ? 0x04C11DB7 : 0));
                    }
                }
            }

            return crc;
        }
    }
}
