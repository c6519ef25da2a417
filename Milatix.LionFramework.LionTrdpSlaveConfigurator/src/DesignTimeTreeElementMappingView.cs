/*
 * Builds a fixed sample tree of DesignTimeTreeElement objects in the constructor. Leaves are
 * created first. Each array entry is taken from its array's GetSub, given a new ElementIdx and
 * added to ArrayElements, and each node is then attached to its parent's Children. The finished
 * root is datasetA with three direct children: a mapped BOOL8 element; dataset "1001", which holds
 * a UINT16 array, nested dataset "1002" and a UINT64 element; and an eight-entry BOOL8 array.
 * RootElement and Elements are set only in the last two steps.
 */
using System.Collections.ObjectModel;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Just for test purpose used in DeviceSetupWindow DataTemplate testing
    /// </summary>
    public class DesignTimeTreeElementMappingView
    {
        /// <summary>
        /// After construction this is the root's own Children collection, not a copy, so nodes
        /// added to RootElement.Children also appear here.
        /// </summary>
        public ObservableCollection<DesignTimeTreeElement> Elements { get; private set; }
        /// <summary>
        /// Assigning a new root later does not update Elements, which keeps pointing at the first
        /// root's children.
        /// </summary>
        public DesignTimeTreeElement RootElement { get; set; }

        public DesignTimeTreeElementMappingView()
        {
            // Dataset A for testing
            DesignTimeTreeElement datasetA = new DesignTimeTreeElement()
            {
                IsDataset = true
            };

            DesignTimeTreeElement datasetElementA_1 = new DesignTimeTreeElement()
            {
                IsDataset = false
                ,
                IsArray = false
                ,
                IsElement = true
                ,
                ElementIdx = 0
                ,
                Type = "BOOL8"
                ,
                Multiplicity = 1
                ,
                IsMapped = true
            };

            // UINT16 array with Multiplicity 2 and HasError set; its two entries below get
            // ElementIdx 1 and 2.
            DesignTimeTreeElement datasetElementA_2 = new DesignTimeTreeElement()
            {
                IsDataset = false
                ,
                IsArray = true
                ,
                IsElement = false
                ,
                ElementIdx = 0
                ,
                Type = "UINT16"
                ,
                Multiplicity = 2
                , HasError = true
            };

            // GetSub does not add the entry to the array itself; each entry is renumbered and then
            // added explicitly.
            var arrayElement = datasetElementA_2.GetSub();
            arrayElement.ElementIdx = 1;
            datasetElementA_2.ArrayElements.Add(arrayElement);

            var arrayElement2 = datasetElementA_2.GetSub();
            arrayElement2.ElementIdx = 2;
            datasetElementA_2.ArrayElements.Add(arrayElement2);

            // Only these four properties are set; every other flag keeps its default value.
            DesignTimeTreeElement datasetElementA_3 = new DesignTimeTreeElement()
            {
                IsElement = true
                ,
                ElementIdx = 5
                ,
                Type = "UINT64"
                ,
                Multiplicity = 1
            };

            // Nested datasets carry a numeric text in Type rather than an element type name.
            DesignTimeTreeElement datasetElementA_4 = new DesignTimeTreeElement()
            {
                IsDataset = true
                ,
                Type = "1002"
            };

            DesignTimeTreeElement datasetElementA_4_1 = new DesignTimeTreeElement()
            {
                IsElement = true
                ,
                ElementIdx = 3
                ,
                Type = "BOOL8"
                ,
                Multiplicity = 1
            };
            DesignTimeTreeElement datasetElementA_4_2 = new DesignTimeTreeElement()
            {
                IsElement = true
                ,
                ElementIdx = 4
                ,
                Type = "ANTIVALENT8"
                ,
                Multiplicity = 1
                ,
                IsMapped = true
            };

            // Children of dataset "1002" get indices 3 and 4, and only the second is marked as
            // mapped.
            datasetElementA_4.Children.Add(datasetElementA_4_1);
            datasetElementA_4.Children.Add(datasetElementA_4_2);

            // Despite the "A_" names, A_2, A_4 and A_3 end up under this dataset, in that order,
            // so the index 5 element comes after the nested dataset.
            DesignTimeTreeElement datasetB = new DesignTimeTreeElement()
            {
                IsDataset = true
                ,
                Type = "1001"
                ,
                HasError = true
            };
            datasetB.Children.Add(datasetElementA_2);
            datasetB.Children.Add(datasetElementA_4);
            datasetB.Children.Add(datasetElementA_3);


            // Dataset C with Array
            DesignTimeTreeElement datasetElementC = new DesignTimeTreeElement()
            {
                IsArray = true
                ,
                ElementIdx = 0
                ,
                Type = "BOOL8"
                ,
                Multiplicity = 8
            };

            // Eight entries with ElementIdx 6 to 13, one for each unit of Multiplicity 8.
            var arrayElementBool0 = datasetElementC.GetSub();
            arrayElementBool0.ElementIdx = 6;
            var arrayElementBool1 = datasetElementC.GetSub();
            arrayElementBool1.ElementIdx = 7;
            var arrayElementBool2 = datasetElementC.GetSub();
            arrayElementBool2.ElementIdx = 8;
            var arrayElementBool3 = datasetElementC.GetSub();
            arrayElementBool3.ElementIdx = 9;
            var arrayElementBool4 = datasetElementC.GetSub();
            arrayElementBool4.ElementIdx = 10;
            var arrayElementBool5 = datasetElementC.GetSub();
            arrayElementBool5.ElementIdx = 11;
            var arrayElementBool6 = datasetElementC.GetSub();
            arrayElementBool6.ElementIdx = 12;
            var arrayElementBool7 = datasetElementC.GetSub();
            arrayElementBool7.ElementIdx = 13;

            datasetElementC.ArrayElements.Add(arrayElementBool0);
            datasetElementC.ArrayElements.Add(arrayElementBool1);
            datasetElementC.ArrayElements.Add(arrayElementBool2);
            datasetElementC.ArrayElements.Add(arrayElementBool3);
            datasetElementC.ArrayElements.Add(arrayElementBool4);
            datasetElementC.ArrayElements.Add(arrayElementBool5);
            datasetElementC.ArrayElements.Add(arrayElementBool6);
            datasetElementC.ArrayElements.Add(arrayElementBool7);

            // Root children order, as a tree view would show it: the BOOL8 element, dataset
            // "1001", then the BOOL8 array.
            datasetA.Children.Add(datasetElementA_1);
            datasetA.Children.Add(datasetB);
            datasetA.Children.Add(datasetElementC);

            RootElement = datasetA;
            Elements = datasetA.Children;

        }
    }
}
