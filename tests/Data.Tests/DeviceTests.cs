using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.Data.Tests
{
    [TestClass]
    public class DeviceTests
    {
        private static IoDevice CreateInput()
        {
            var device = new IoDevice { Id = "13", OrderNumber = "LIO-DI16-24", HwVersion = "1.0", SafetyLevel = SiLevel.SIL0 };
            device.Io.Capability.DigitalInputChannelCount = 16;
            device.Io.DataStructure.DataArea.Add(new DataArea { Type = DataAreaTypes.Input, Handling = DataStructureUnit.Bit, BitLength = 1, Multiplicity = 16 });
            return device;
        }

        [TestMethod]
        public void CloneIsDeepKeepsTheKindAndEqualsTheOriginal()
        {
            Device original = CreateInput();

            var clone = original.Clone() as IoDevice;

            Assert.IsNotNull(clone);
            Assert.AreNotSame(original, clone);
            Assert.AreEqual(original, clone);
            Assert.AreEqual(original.GetHashCode(), clone.GetHashCode());

            clone.Io.DataStructure.DataArea[0].Multiplicity = 8;
            Assert.AreEqual(16, ((IoDevice)original).Io.DataStructure.DataArea[0].Multiplicity);
            Assert.AreNotEqual(original, clone);
        }

        [TestMethod]
        public void DevicesOfAnotherKindOrWithOtherValuesDiffer()
        {
            var device = CreateInput();

            var otherKind = new Device { Id = device.Id, OrderNumber = device.OrderNumber, HwVersion = device.HwVersion };
            var otherWeight = CreateInput();
            otherWeight.General.Weight.Value = 0.1;

            Assert.AreNotEqual(device, otherKind);
            Assert.AreNotEqual(otherKind, device);
            Assert.AreNotEqual(device, otherWeight);
            Assert.IsFalse(device.Equals(null));
        }

        [TestMethod]
        public void EnumTextIgnoresAliases()
        {
            Assert.AreEqual("SiLevel0", EnumUtils.ToString(SiLevel.None));
            Assert.AreEqual("SiLevel0", EnumUtils.ToString(SiLevel.SafetyLevel0));
            Assert.AreEqual("SiLevel2", EnumUtils.ToString(SiLevel.Sil2));
            Assert.AreEqual("mA", EnumUtils.ToString(CurrentUnit.Milliampere));
            Assert.AreEqual("U", EnumUtils.ToString(AnalogType.VoltageAnalog));
            Assert.AreEqual("OutputDiag", EnumUtils.ToString(DataAreaTypes.OutputDiag));
        }
    }
}
