/*
 * Checks how datasets nest inside each other. An element whose type id is 1000 or more is read as
 * a reference to the dataset with that Id; lower ids are not followed. IsChildOf, DetermineDepth
 * and getIncludedDatasets walk this reference graph recursively, looking datasets up by Id in the
 * list passed in and skipping references to Ids that are not found. checkConfigurationSettings
 * compares the counts of telegrams, datasets, elements and com-parameters in a DeviceContainer
 * against configured limits.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Milatix.LionFramework.Data.Trdp;
    using Milatix.LionFramework.Infrastructure;
    using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

    public static class DatasetsHelper
    {
        /// <summary>
        /// This returns true when datasetId appears anywhere below parentId. Each dataset is
        /// visited at most once, so a cyclic reference terminates.
        /// </summary>
        public static bool IsChildOf(List<DataSetContainer> datasets, uint parentId, uint datasetId)
        {
            return IsChildOf(datasets, parentId, datasetId, new HashSet<uint>());
        }

        private static bool IsChildOf(List<DataSetContainer> datasets, uint parentId, uint datasetId, HashSet<uint> visited)
        {
            // The visited set is shared across all branches, so a dataset already expanded on one
            // path returns false on every later path.
            if (!visited.Add(parentId))
            {
                return false;
            }

            DataSetContainer parentDataset = datasets.FirstOrDefault(ds => ds.Id == parentId);
            if (parentDataset != null)
            {
                bool childFound = false;
                foreach (ElementContainer element in parentDataset.Elements)
                {
                    // A direct match is tried before recursing, and the first element that matches
                    // ends the loop.
                    if (element.Type.TypeID >= 1000)
                    {
                        if (element.Type.TypeID == datasetId)
                        {
                            childFound = true;
                            break;
                        }
                        else if (IsChildOf(datasets, element.Type.TypeID, datasetId, visited))
                        {
                            childFound = true;
                            break;
                        }
                    }
                }
                return childFound;
            }
            return false;
        }

        /// <summary>
        /// Each dataset is taken as a root at depth 1. Those whose depth exceeds maxDepth are
        /// listed by name, separated by commas, and the largest depth found is returned. Example
        /// with maxDepth 2 where A contains B and B contains C: A gives 3 and is listed, B gives 2,
        /// C gives 1, and the result is 3.
        /// </summary>
        public static int DetermineDepth(List<DataSetContainer> datasets, int maxDepth, out string affectedDatasets)
        {
            int depth = 0;
            affectedDatasets = string.Empty;
            foreach (DataSetContainer dataset in datasets)
            {
                int tempDepth = DetermineDepth(dataset, datasets, 1, maxDepth);
                if (tempDepth > maxDepth)
                {
                    if (affectedDatasets != string.Empty)
                    {
                        affectedDatasets = affectedDatasets + ", ";
                    }
                    affectedDatasets = affectedDatasets + dataset.Name;
                }
                depth = Math.Max(tempDepth, depth);
            }

            return depth;
        }

        private static int DetermineDepth(DataSetContainer dataset, List<DataSetContainer> datasets, int currentDepth, int maxDepth)
        {
            int depth = currentDepth;
            // Descent stops once the depth passes maxDepth and returns that depth. A cyclic
            // reference therefore ends at maxDepth + 1 and is reported as too deep instead of
            // looping.
            if (depth > maxDepth)
            {
                return depth;
            }

            if (dataset != null && dataset.Elements.Count() > 0)
            {
                foreach (ElementContainer element in dataset.Elements)
                {
                    if (element.Type.TypeID >= 1000)
                    {
                        DataSetContainer childDataset = datasets.FirstOrDefault(d => d.Id == element.Type.TypeID);
                        if (childDataset != null)
                        {
                            depth = Math.Max(DetermineDepth(childDataset, datasets, currentDepth + 1, maxDepth), depth);
                        }
                    }
                }
            }

            return depth;
        }

        /// <summary>
        /// Returns the message for the first limit that is exceeded, or an empty string when all
        /// pass. The order is telegrams per bus interface, dataset count, elements per dataset,
        /// then com-parameter count. The element limit comes from the application settings; the
        /// other limits come from AppProperties.
        /// </summary>
        public static string checkConfigurationSettings(DeviceContainer DeviceContainer)
        {
            var props = ServiceLocator.Instance.Resolve<AppProperties>();
            foreach (BusInterfaceContainer busif in DeviceContainer.BusInterfaces)
            {
                if (busif.Telegrams.Count > props.MaxCountTelegrams)
                {
                    return "Too many telegramms defined. (configured: " + busif.Telegrams.Count + " , limit: " + props.MaxCountTelegrams + ")";
                }
            }


            if (DeviceContainer.DataSets.Count > props.MaxCountDatasets)
            {

                return "Too many datasets defined. (configured: " + DeviceContainer.DataSets.Count + " , limit: " + props.MaxCountDatasets + ")";
            }

            foreach (DataSetContainer dataset in DeviceContainer.DataSets)
            {
                int maxDatasetsElements = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Properties.Settings.Default.MaxCountDatasetsElements;
                if (dataset.Elements.Count > maxDatasetsElements)
                {
                    return "To many datasetelements defined in dataset " + dataset.Ident + ". (configured: " + dataset.Elements.Count + " , limit: " + maxDatasetsElements + ")"; ;
                }


            }

            if (DeviceContainer.ComParameters.Count > props.MaxCountComParameters)
            {
                return "Too many COM-parameter defined. (configured: " + DeviceContainer.ComParameters.Count + " , limit: " + props.MaxCountComParameters + ")";
            }
            return "";
        }

        /// <summary>
        /// Adds to includedDatasets the Id of every dataset that contains gesuchtesDataset directly
        /// or through nested references. The searched dataset itself is not added, and an Id
        /// already in the list is not added twice.
        /// </summary>
        public static void getIncludedDatasets(List<DataSetContainer> datasets, DataSetContainer gesuchtesDataset, int maxDepth, List<int> includedDatasets)
        {
            foreach (DataSetContainer dataset in datasets)
            {
                isDatasetIncluded(dataset, datasets, 1, maxDepth, gesuchtesDataset, includedDatasets);
            }

        }

        private static bool isDatasetIncluded(DataSetContainer dataset, List<DataSetContainer> datasets, int currentDepth, int maxDepth, DataSetContainer gesuchtesDataset, List<int> includedDatasets)
        {

            // Depth counts from each root. With maxDepth 2, where A contains B and B contains the
            // target, the search from A stops at depth 3 and fails, while the search from B
            // succeeds and adds only B.
            if (currentDepth > maxDepth)
            {
                return false;
            }

            if (dataset.Id == gesuchtesDataset.Id)
            {
                return true;
            }

            if (dataset != null && dataset.Elements.Count() > 0)
            {
                foreach (ElementContainer element in dataset.Elements)
                {
                    if (element.Type.TypeID >= 1000)
                    {
                        DataSetContainer childDataset = datasets.FirstOrDefault(d => d.Id == element.Type.TypeID);
                        if (childDataset != null && isDatasetIncluded(childDataset, datasets, currentDepth + 1, maxDepth, gesuchtesDataset, includedDatasets))
                        {
                            // A dataset is added on the way back up, once a nested path has
                            // reached the target. The first such element returns, and the Ids are
                            // stored cast to int.
                            if (!includedDatasets.Contains((int)dataset.Id))
                            {
                                includedDatasets.Add((int)dataset.Id);

                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

    }
}
