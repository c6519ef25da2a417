/*
 * Checks two round trips between a parameter byte array and its text form, plus the data volume
 * and expansion stage derived from device I/O sizes.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Infrastructure.Tests
{
    [TestClass]
    public class EAModuleHelperTests
    {
        [TestMethod]
        public void ParameterTextRoundTrips()
        {
            byte[] param = new byte[16];
            param[0] = 0x01;
            param[15] = 0xff;
            string text = EAModuleHelper.ConvertParam2String(param);
            // Each byte becomes a space followed by "0x" and two lowercase hex digits, so 16 bytes
            // give 16 tokens and the text starts with a space.
            Assert.AreEqual(" 0x01 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0xff", text);

            byte[] back = new byte[16];
            Assert.IsTrue(EAModuleHelper.ConvertString2Param(text, ref back));
            CollectionAssert.AreEqual(param, back);
        }

        [TestMethod]
        public void ParameterTextStopsAtFirstBadToken()
        {
            byte[] back = new byte[16];
            // Tokens may be hex with "0x" or plain decimal. Parsing stops at "zz" and returns
            // false; bytes already written are kept and the rest are left as they were, so back[3]
            // stays 0.
            Assert.IsFalse(EAModuleHelper.ConvertString2Param("0x02 7 zz 0x04", ref back));
            Assert.AreEqual(2, back[0]);
            Assert.AreEqual(7, back[1]);
            Assert.AreEqual(0, back[3]);
        }

        [TestMethod]
        public void DataVolumeDecidesExpansionStage()
        {
            // 8 input bytes (64 bits incl. DED), 2 output bytes.
            var sil0 = new DeviceDataVolume(0, 0, 56, 0, 16, 0, 8, 0) { SafetyLevel = "SiLevel0" };
            var sil2 = new DeviceDataVolume(64, 0, 0, 0, 0, 0, 0, 0) { SafetyLevel = "SiLevel2" };
            Assert.AreEqual(17 + 11, EAModuleHelper.CalculationDataVolume(sil0.SafetyLevel, sil0));
            Assert.AreEqual(29 + 9, EAModuleHelper.CalculationDataVolume(sil2.SafetyLevel, sil2));
            // The safety level is matched by its exact spelling; "SIL2" is not recognized and
            // yields 0.
            Assert.AreEqual(0, EAModuleHelper.CalculationDataVolume("SIL2", sil2));

            var station = new DeviceDataVolumeContainer(new List<DeviceDataVolume> { sil0, sil2 });
            // 28 + 38 = 66: the container total is the sum of the two device volumes computed
            // above.
            Assert.AreEqual(66, station.ByteLengthTotal);
            // A total of 66 bytes gives stage 30, 1000 gives 100 and 6000 gives 250.
            Assert.AreEqual(30, EAModuleHelper.CheckExpansionStage(station.ByteLengthTotal));
            Assert.AreEqual(100, EAModuleHelper.CheckExpansionStage(1000));
            Assert.AreEqual(250, EAModuleHelper.CheckExpansionStage(6000));
        }
    }
}
