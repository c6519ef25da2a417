/*
 * Helpers for module parameters and data volumes. They turn a 16-byte parameter block into a
 * spaced "0x.." hex string and back, either from space-separated decimal or hex tokens or from one
 * run of hex digits. They can also replace zero bytes in the first four-byte block, and add up
 * per-module data volumes by safety level to pick an expansion stage value. The methods share no
 * state, and only ReplaceFilterConstantBytes calls another public helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Hilfsklasse
    /// </summary>
    public static class EAModuleHelper
    {
        /// <summary>
        /// Umwandlung einer Byte-Collections in string
        /// </summary>
        /// <param name="param">param</param>
        /// <returns>string</returns>
        public static string ConvertParam2String(byte[] param)
        {
            if (param == null)
            {
                return "";
            }

            string newparam = " ";
            // Reads exactly the first 16 bytes, so {10, 27, …} gives " 0x0a 0x1b …" and the final
            // Substring drops only the trailing space.
            for (int i = 0; i < 16; i++)
            {
                newparam += "0x" + param[i].ToString("x02") + " ";
            }

            return newparam.Substring(0, newparam.Length-1);

        }

        /// <summary>
        /// Umwandlung eines Strings in eine Byte-Collection
        /// </summary>
        /// <param name="param_string"> param_string </param>
        /// <param name="newparam"> newparam </param>
        /// <returns></returns>
        public static bool ConvertString2Param(string param_string, ref byte[] newparam)
        {
            bool ret = false;
            int counter = 0;
            int basis;

            // Splits on single spaces only, so the tokens map one-to-one onto slots of newparam.
            string[] stringarray = param_string.Trim().ToLower().Split(' ');

            byte arraylenght = 0;
            for (counter = 0; counter < newparam.Length; counter++)                                 // da bei der Erstellung seit Ewigkeiten ein Bug ist kann zu lang
            {                                                                                       // einfach nichts passieren in der for-Schleife
                // Slots past the last token are set to 0, so "0x0A 12" into a four-byte array
                // gives {10, 12, 0, 0}.
                if (counter >= stringarray.Length || counter >= newparam.Length)
                {
                    newparam[counter] = 0;
                }
                else
                {

                    string s = stringarray[counter];

                    if (!s.Trim().StartsWith("0x"))
                    {
                        basis = 10;
                    }
                    else
                    {

                        basis = 16;
                        s = s.Substring(2, s.Length - 2);
                    }

                    // A token that is not a valid byte, such as "300", "-1" or an empty token from
                    // a blank string, ends the loop with false and leaves later slots unchanged.
                    try
                    {
                        newparam[counter] = Convert.ToByte(s, basis);
                        arraylenght++;
                    }
                    catch (Exception)
                    {
                        ret = false;
                        break;
                    }

                    // Zero-filled slots never reset this, so the result is true when at least one
                    // token parsed and none failed.
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// ConvertHexStringToByte
        /// </summary>
        /// <param name="hexString">string</param>
        /// <returns>Byte[]</returns>
        public static byte[] ConvertHexStringToByte(string hexString)
        {
            var returnBytes = new byte[16];
            byte c = 0;
            // Only the text after the first 'x' is used, and input with no 'x' has no s[1], so it
            // throws here before the try.
            string[] s = hexString.Split('x');
            int mode = 16;
            string strParameter = s[1];

            try
            {
                // Takes two hex digits per byte, up to 16 bytes; an odd final digit is skipped, so
                // "0x0A1B3" gives {0x0A, 0x1B, 0, …}.
                for (int i = 0; i + 1 < strParameter.Length && c < returnBytes.Length; i = i + 2)
                {
                    if (i >= strParameter.Length || c >= returnBytes.Length)
                    {
                        returnBytes[c] = 0;
                    }
                    else
                    {
                        returnBytes[c] = Convert.ToByte(strParameter.Substring(i, 2), mode);
                        c++;
                    }
                }

            }
            catch (Exception)
            {

            }

            return returnBytes;
        }


        /// <summary>
        /// Entfernung der Konstanten 0 fuer die Modulparameter
        /// </summary>
        /// <param name="parameters">uint_array</param>
        /// <returns>uint_array</returns>
        public static byte[] ReplaceFilterConstantBytes(byte[] parameters)
        {
            var firstBlock = new byte[4];

            // An empty input gives no blocks, so list[0] below throws.
            var list = new List<byte[]>(SplitByteArray(parameters, 4));

            int index = 0;
            // Zeros in the first block become 1, so {0, 2, 0, 4, 0, 0} returns {1, 2, 1, 4, 0, 0}.
            // A shorter input is padded to four bytes, so {0, 5} gives {1, 5, 0, 0}.
            foreach (var b in list[0])
            {
                if (b == 0)
                    firstBlock[index] = 1;
                else
                    firstBlock[index] = b;
                index++;
            }

            List<byte[]> serilizedList = new List<byte[]>();
            serilizedList.Add(firstBlock);

            // Blocks after the first are passed through unchanged and then flattened back into one
            // array.
            for (int i = 1; i < list.Count; i++)
            {
                serilizedList.Add(list[i]);
            }

            return serilizedList.SelectMany(item => item).ToArray();
        }

        /// <summary>
        /// SplitByteArray
        /// </summary>
        /// <param name="value">Byte[]</param>
        /// <param name="bufferLength">int</param>
        /// <returns>Byte[]</returns>
        public static IEnumerable<byte[]> SplitByteArray(byte[] value, int bufferLength)
        {
            // Rounds the count up, so 10 bytes with bufferLength 4 give blocks of 4, 4 and 2. The
            // iterator is lazy, so a zero bufferLength throws only on enumeration.
            int countOfArray = value.Length / bufferLength;
            if (value.Length % bufferLength > 0)
                countOfArray++;
            for (int i = 0; i < countOfArray; i++)
            {
                yield return value.Skip(i * bufferLength).Take(bufferLength).ToArray();
            }
        }

        /// <summary>
        ///  Datenvolumnen()
        /// </summary>
        /// <param name="safetyLevel">ist das Sicherheitslevel</param>
        /// <param name="module">das ist das Modul</param>
        /// <returns>int</returns>
        public static int CalculationDataVolume(string safetyLevel, DeviceDataVolume module)
        {
            int vol = 0;
            switch (safetyLevel)
            {
                // Both directions count 9 plus their byte length, so in=3, out=2 gives 12 + 11 =
                // 23.
                case "SiLevel0":
                    vol = GetDataVolumeSil0(module.InputByteLength);
                    vol += GetDataVolumeSil0(module.OutputByteLength);
                    break;
                // Input always counts 13 plus twice its length. Output counts the same when
                // present, or a fixed 9 when empty, so in=3, out=0 gives 19 + 9 = 28.
                case "SiLevel2":
                    vol = GetDataVolumeSil2Data(module.InputByteLength);
                    if (module.OutputByteLength > 0)
                    {
                        vol += GetDataVolumeSil2Data(module.OutputByteLength);
                    }
                    else
                    {
                        vol += GetDataVolumeSil2Empty();
                    }

                    break;
            }

            // Any other safetyLevel string returns 0.
            return vol;

        }

        /// <summary>
        /// Pruefung welche ExpansionStage im Projekt benoetigt wird
        /// </summary>
        /// <param name="byteLengthTotal">int</param>
        /// <returns>uint</returns>
        public static ushort CheckExpansionStage(int byteLengthTotal)
        {
            ushort expansionStage;

            // A total of exactly 1000 falls into the second range, and exactly 6000 into the
            // third, so it maps to 250.
            if (byteLengthTotal < 1000)
            {
                expansionStage = CheckExpansionStageValue(BC_ExpansionStage.ExpansionStageTime1);
            }
            else if (byteLengthTotal < 6000)
            {
                expansionStage = CheckExpansionStageValue(BC_ExpansionStage.ExpansionStageTime2);
            }
            else
            {
                expansionStage = CheckExpansionStageValue(BC_ExpansionStage.ExpansionStageTime3);
            }
           return expansionStage;
        }

        public static ushort CheckExpansionStageValue(BC_ExpansionStage expansionStage)
        {
            ushort expansionStageValue = 0;

            switch (expansionStage)
            {
                case BC_ExpansionStage.ExpansionStageTime1:
                    expansionStageValue = 30;//<1000
                    break;
                case BC_ExpansionStage.ExpansionStageTime2:
                    expansionStageValue = 100;//<6000
                    break;
                case BC_ExpansionStage.ExpansionStageTime3:
                    expansionStageValue = 250;//>6000
                    break;
            }

            // Any enum value not listed here returns 0.
            return expansionStageValue;
        }

        private static int GetDataVolumeSil0(ushort bytelength)
        {
            // The result is 9 plus bytelength, so 8 bytes count as 17.
            var dataVolume = 5;
            ushort projectDefinitionFile = 4;
            dataVolume += bytelength;
            dataVolume += projectDefinitionFile;
            return dataVolume;
        }

        private static int GetDataVolumeSil2Data(ushort bytelength)
        {
            var dataVolume = 5;
            ushort projectDefinitionFile = 4;
            // The length is doubled and a fixed 4 added, so 8 bytes count as 20 plus 9, which is
            // 29.
            var inputDataBlock = bytelength * 2 + 4;
            dataVolume +=   inputDataBlock;
            dataVolume  +=  projectDefinitionFile;
            return dataVolume;
        }

        private static int GetDataVolumeSil2Empty()
        {
            // This is the fixed 9-byte cost used when a level-2 module has no output bytes.
            var dataVolume = 5;
            ushort projectDefinitionFile = 4;
            dataVolume += projectDefinitionFile;
            return dataVolume;
        }
    }
}
