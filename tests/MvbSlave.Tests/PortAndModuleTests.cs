/*
 * Checks how a port places process variable names and signals by offset, and how it reports those
 * that do not fit. It also checks that removing a name releases its L-Bus connection to an EA
 * module, and that EA modules are built from the devices.ldd file shipped next to the tests.
 * Outcomes come back as ResultSets whose entries name the port and the items involved.
 */
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Provider.Impl;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Tests
{
    [TestClass]
    public class PortAndModuleTests
    {
        /// <summary>
        /// Looks up an MVB data type by its name.
        /// </summary>
        static MVBDataType Type(string name)
        {
            return MVBDataTypeCollection.GetByName(name);
        }

        /// <summary>
        /// A port takes PV names that fit and do not overlap; one beyond the port or overlapping
        /// another is reported and not added. Removing a PV name drops its L-Bus reference.
        /// </summary>
        [TestMethod]
        public void PortReportsRangeAndOverlapAndRemoveDisconnects()
        {
            // With a length of 4, a BOOLEAN1 at offset 16 still fits, while an UNSIGNED16 at
            // offset 24 is already beyond the port.
            var port = new Port(null, PortType.Source, 0x123, 4);
            var a = new PVName(Type("UNSIGNED16"), 0, "A");
            Assert.AreEqual(ResultCondition.Success, port.Add(a).Condition);
            Assert.AreEqual(ResultCondition.Success, port.Add(new PVName(Type("BOOLEAN1"), 16, "B")).Condition);

            // Beyond the port: the result names the port and the item, and C is not added.
            var outside = port.Add(new PVName(Type("UNSIGNED16"), 24, "C"));
            Assert.IsInstanceOfType(outside.Results.Single(), typeof(Result_Port_PortItem));
            // D at 8 falls inside A, which starts at 0 and is 16 wide; the result refers back to A
            // as its second item, and D is not added.
            var overlap = port.Add(new PVName(Type("UNSIGNED8"), 8, "D"));
            Assert.AreSame(a, ((Result_Port_ItemItem)overlap.Results.Single()).Item2_Ref);
            Assert.AreEqual(2, port.PVNames.Count);

            var sig = new Signal(Type("UNSIGNED8"), 8);
            // A signal at offset 8 is accepted even though A covers that offset.
            Assert.AreEqual(ResultCondition.Success, port.Add(sig).Condition);
            var rs = new ResultSet();
            // With the invalid-offset marker no check value is placed, so the signal keeps no
            // reference.
            sig.AddCheckValue(ref rs, CheckValue.OffsetInvalidCheckValue);
            Assert.IsNull(sig.Referenz);
            // Offset 31 yields a port range result.
            sig.AddCheckValue(ref rs, 31);
            Assert.IsInstanceOfType(rs.Results.Single(), typeof(Result_Port_PortItem));

            var module = new EAModule(13, new EALengthDescr(0, 2, 1, 0, 0, 0, false));
            Assert.AreEqual(ResultCondition.Success, a.ConnectToEAModule(module, 0).Condition);
            // Removing A also removes its reference from the module's L-Bus list and clears A's
            // own link.
            port.Remove(a);
            Assert.AreEqual(0, module.ListLBusRefs.Count);
            Assert.IsNull(a.LBusReferenz);
        }

        /// <summary>
        /// Modules are built from the shipped LDD: items per data area, filter titles per config
        /// area or the generic filter, null for an unknown ID.
        /// </summary>
        [TestMethod]
        public void NewEAModuleIsBuiltFromTheShippedLdd()
        {
            var ldd = new LddDataProvider();
            Assert.IsTrue(ldd.Read(Path.Combine(Path.GetDirectoryName(typeof(PortAndModuleTests).Assembly.Location), "devices.ldd")));
            // NewEAModule is only called after the LDD is registered with the ServiceLocator.
            ServiceLocator.Instance.RegisterInstance<ILddDataProvider>(ldd, null);

            var rs = new ResultSet();
            // ID 13 gives 17 items; the 16th is an input bit that closes its group.
            var di16 = NSDBCollection.NewEAModule(13, ref rs);
            Assert.AreEqual(ResultCondition.Success, rs.Condition);
            Assert.AreEqual(17, di16.Items.Count);
            Assert.AreEqual(EAItemType.InputBit, di16.Items[15].ItemType);
            Assert.IsTrue(di16.Items[15].bIsLastOfGroup);
            Assert.AreEqual(2, di16.FilterConstantTitle.Count);
            // The constant -1 maps to bValue 1.
            Assert.AreEqual(1, di16.FilterConstantList.Single(c => c.ConstantValue == -1).bValue);

            var relay = NSDBCollection.NewEAModule(70, ref rs);
            // Module 70 has no filter configuration area, so its single filter title is the
            // generic "Filter".
            Assert.IsFalse(relay.IsExistFilterConfigData);
            Assert.AreEqual("Filter", relay.FilterConstantTitle.Single());
            // An ID not in the LDD yields null instead of a module.
            Assert.IsNull(NSDBCollection.NewEAModule(4711, ref rs));
        }
    }
}
