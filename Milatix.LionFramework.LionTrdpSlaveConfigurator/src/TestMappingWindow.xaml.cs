/*
 * Test window that loads a device description from a fixed XML file through the resolved
 * IDeviceDataProvider, builds a TreeElementContainer tree for the dataset of the first telegram
 * and binds to itself, then walks the tree to give leaf elements a repeating mix of mapped and
 * error flags.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Interaktionslogik für TestMappingWindow.xaml
    /// </summary>
    public partial class TestMappingWindow : Window
    {
        public TreeElementContainer Element { get; set; }


        public TestMappingWindow()
        {
            InitializeComponent();
            DataContext = this;

            IDeviceDataProvider deviceProvider = ServiceLocator.Instance.Resolve<IDeviceDataProvider>();
            Device trdpDevice = deviceProvider.Read("TestVerschachtelteDS.xml");

            uint elementIdx = 1;
            // Index 0 needs at least one bus interface and one telegram; if no dataset has the
            // telegram's id, dataSet is null and the constructor throws ArgumentNullException.
            var dataSet = trdpDevice.DataSets.FirstOrDefault(ds => ds.Id == trdpDevice.BusInterfaces[0].Telegrams[0].DataSetId);
            Element = new TreeElementContainer(dataSet, trdpDevice, new DeviceContainer(trdpDevice), ref elementIdx,false);

            int state = 0;
            UpdateElementTest(Element, ref state);

        }


        /// <summary>
        /// Depth-first walk in which only leaves consume a step of state; passing it by ref keeps
        /// the cycle running across arrays and nested datasets.
        /// </summary>
        private void UpdateElementTest(TreeElementContainer element, ref int state)
        {


            if (element.IsArray)
            {
                var arrayElements = element.ArrayElements;

                foreach (var subElement in arrayElements)
                {
                    UpdateElementTest(subElement, ref state);
                }
            }
            else if (element.IsDataset)
            {
                var children = element.Children;

                foreach (var child in children)
                {
                    UpdateElementTest(child, ref state);
                }
            }
            else
            {
                // state cycles 0, 1, 2, so leaves get nothing, then IsMapped, then HasError, and
                // the pattern repeats: four leaves end as plain, mapped, error, plain.
                if ((state & 0x01) != 0)
                {
                    element.IsMapped = true;
                }

                if ((state & 0x02) != 0)
                {
                    element.HasError = true;
                }

                NextState(ref state);
            }
        }

        private void NextState(ref int state)
        {
            state++;
            if (state > 2)
            {
                state = 0;
            }
        }
    }
}
