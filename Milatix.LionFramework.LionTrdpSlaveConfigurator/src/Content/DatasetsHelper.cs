/*
 * Checks a device configuration against its limits and analyzes references between datasets, where
 * an element whose type ID is 1000 or greater names another dataset by Id. IsChildOf searches that
 * reference graph depth-first with a visited set. DetermineDepth measures each dataset's nesting
 * depth, capped just above maxDepth. getIncludedDatasets collects the datasets that reach a given
 * dataset within maxDepth levels. checkConfigurationSettings compares counts with limits from
 * AppProperties, resolved through ServiceLocator, and returns the first violation message or an
 * empty string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content {
  public static class DatasetsHelper {
    /// <summary>
    /// Determines, if the given datasetId references a child of parentId
    /// Initial call: Start with root-datasetid as parameter for parentId
    /// Therefore, always the "complete" sub-datasets are checked (2 levels,
    /// if the dataset itself references other datasets
    /// </summary>
    /// <param name="datasets"></param>
    /// <param name="parentId"></param>
    /// <param name="datasetId"></param>
    /// <returns></returns>
    public static bool IsChildOf(List<DataSetContainer> datasets, uint parentId, uint datasetId) {
      // Each public call starts with a fresh visited set, so separate calls don't affect each
      // other.
      return IsChildOf(datasets, parentId, datasetId, new HashSet<uint>());
    }
    private static bool IsChildOf(List<DataSetContainer> datasets, uint parentId, uint datasetId, HashSet<uint> visited) {
      // A parent that was already expanded yields false, so a cycle such as A→B→A stops instead of
      // recursing forever.
      if (!visited.Add(parentId)) {
        return false;
      }
      DataSetContainer ds = datasets.FirstOrDefault(d => d.Id == parentId);
      if (ds != null) {
        bool dataSetIdFound = false;
        foreach (ElementContainer e in ds.Elements) {
          // Only type IDs of 1000 and above are followed as dataset references; elements with
          // lower IDs are skipped.
          if (e.Type.TypeID >= 1000) {
            if (e.Type.TypeID == datasetId) {
              dataSetIdFound = true;
              break;
            } else if (IsChildOf(datasets, e.Type.TypeID, datasetId, visited)) {
              dataSetIdFound = true;
              break;
            }
          }
        }
        return dataSetIdFound;
      }
      // A parentId that matches no dataset yields false.
      return false;
    }
    /// <summary>
    /// Determines the nesting depth of all datasets
    /// affectedDatasets contains all datasets, which reference recursivly other datasets whith
    /// a depth > maxdepth
    /// </summary>
    /// <param name="datasets"></param>
    /// <param name="maxDepth"></param>
    /// <param name="affectedDatasets"></param>
    /// <returns></returns>
    public static int DetermineDepth(List<DataSetContainer> datasets, int maxDepth, out string affectedDatasets) {
      int depth = 0;
      affectedDatasets = String.Empty;

      foreach (DataSetContainer dataset in datasets) {
        // Counting starts at 1, so a dataset with no dataset references has depth 1, and one that
        // references a plain dataset has depth 2.
        int currentDepth = DetermineDepth(dataset, datasets, 1, maxDepth);
        if (currentDepth > maxDepth) {
          // Names are joined with commas, for example "A, B" when two datasets exceed the limit.
          if (affectedDatasets!=String.Empty) {
            affectedDatasets = affectedDatasets + ", ";
          }
          affectedDatasets = affectedDatasets + dataset.Name;
        }
        // The result is the maximum over all datasets and can be at most maxDepth + 1, because
        // recursion stops there; an empty list returns 0.
        depth = Math.Max(currentDepth, depth);
      }
      return depth;
    }

    /// <summary>
    /// Determines recursively the depth of a dataset
    /// </summary>
    /// <param name="dataset"></param>
    /// <param name="datasets"></param>
    /// <param name="currentDepth"></param>
    /// <param name="maxDepth"></param>
    /// <returns></returns>
    private static int DetermineDepth(DataSetContainer dataset, List<DataSetContainer> datasets, int currentDepth, int maxDepth) {
      int depth = currentDepth;
      // Recursion stops once the depth passes maxDepth, which also ends cycles. With maxDepth 3,
      // the chain A→B→C→D→E reports 4 for A.
      if (depth > maxDepth) {
        return depth;
      }
      if (dataset != null && dataset.Elements.Count() > 0) {
        foreach (ElementContainer element in dataset.Elements) {
          if (element.Type.TypeID >= 1000) {
            // A reference to an Id not present in the list is ignored and doesn't raise the depth.
            DataSetContainer dscChild = datasets.FirstOrDefault(d => d.Id == element.Type.TypeID);
            if (dscChild != null) {
              depth = Math.Max(DetermineDepth(dscChild, datasets, currentDepth + 1, maxDepth), depth);
            }
          }
        }
      }
      return depth;

    }

    /// <summary>
    /// Checks, if configuration is valid, depending on target device
    /// Configurator ist limited by TRDP-Stack and Iodb
    /// </summary>
    /// <param name="DeviceContainer"></param>
    /// <returns></returns>
    public static string checkConfigurationSettings(DeviceContainer DeviceContainer) {
      AppProperties appProperties = ServiceLocator.Instance.Resolve<AppProperties>();

      TargetDeviceContainer tdContainer = DeviceContainer.TargetDevice;
      // The telegram limit is applied to each bus interface separately, not to their sum.
      foreach (BusInterfaceContainer busInterface in DeviceContainer.BusInterfaces) {
        if (busInterface.Telegrams.Count > appProperties.MaxCountTelegrams) {
          return "Too many telegramms defined. (configured: " + busInterface.Telegrams.Count + " , limit: " + appProperties.MaxCountTelegrams + ")";
        }
      }
      if (DeviceContainer.DataSets.Count > appProperties.MaxCountDatasets) {
        return "Too many datasets defined. (configured: " + DeviceContainer.DataSets.Count + " , limit: " + appProperties.MaxCountDatasets + ")";
      }
      foreach (DataSetContainer dataset in DeviceContainer.DataSets) {
        // The Sil0 target uses its own element limit; every other target type is checked against
        // the Sil2 limit.
        if (tdContainer.Type == TargetDevice.Sil0) {
          if (dataset.Elements.Count > appProperties.MaxCountDatasetsElementsSil0) {
            return "To many datasetelements defined in dataset " + dataset.Ident + ". (configured: " + dataset.Elements.Count + " , limit: " + appProperties.MaxCountDatasetsElementsSil0 + ")";
          }
        } else {
          if (dataset.Elements.Count > appProperties.MaxCountDatasetsElementsSil2) {
            return "To many datasetelements defined in dataset " + dataset.Ident + ". (configured: " + dataset.Elements.Count + " , limit: " + appProperties.MaxCountDatasetsElementsSil2 + ")";
          }
        }
      }
      if (DeviceContainer.ComParameters.Count > appProperties.MaxCountComParameters) {
        return "Too many COM-parameter defined. (configured: " + DeviceContainer.ComParameters.Count + " , limit: " + appProperties.MaxCountComParameters + ")";
      }
      // The mapping count adds element mappings from normal and safe IO mappings: two mappings of
      // 10 plus one safe mapping of 5 gives 25.
      int cmTotal = 0;
      foreach (IoMappingContainer m in DeviceContainer.LBus2Config.IoMappings) {
        cmTotal = cmTotal + m.ElementMappings.Count;
      }
      foreach (SafeIoMappingContainer m in DeviceContainer.LBus2Config.SafeIoMappings) {
        cmTotal = cmTotal + m.SafeElementMappings.Count;
      }
      if (tdContainer.Type == TargetDevice.Sil0) {
        if (cmTotal > appProperties.MaxCountMappingsSil0) {
          return "Too many mappings. (configured: " + cmTotal + " , limit: " + appProperties.MaxCountMappingsSil0 + ")";
        }
      } else {
        if (cmTotal > appProperties.MaxCountMappingsSil2) {
          return "Too many mappings. (configured: " + cmTotal + " , limit: " + appProperties.MaxCountMappingsSil2 + ")";
        }
      }
      // The checks run in a fixed order and only the first failure is reported; an empty string
      // means every check passed.
      return "";
    }

    /// <summary>
    /// Every dataset is tried as a root. Results are appended to the caller's list, which is never
    /// cleared, and the searched dataset itself is never added.
    /// </summary>
    public static void getIncludedDatasets(List<DataSetContainer> datasets, DataSetContainer gesuchtesDataset,  int maxDepth, List<int> includedDatasets) {
      foreach (DataSetContainer dataset in datasets) {
        isDatasetIncluded(dataset, datasets, 1, maxDepth, gesuchtesDataset, includedDatasets);
      }
    }
    private static bool isDatasetIncluded(DataSetContainer dataset, List<DataSetContainer> datasets, int currentDepth, int maxDepth, DataSetContainer gesuchtesDataset, List<int> includedDatasets) {
      // With maxDepth 2, only a root and its direct children are compared with the searched
      // dataset.
      if (currentDepth > maxDepth) {
        return false;
      }
      if (dataset.Id == gesuchtesDataset.Id) {
        return true;
      }
      if (dataset != null && dataset.Elements.Count() > 0) {
        foreach (ElementContainer element in dataset.Elements) {
          if (element.Type.TypeID >= 1000) {
            DataSetContainer dscChild = datasets.FirstOrDefault(d => d.Id == element.Type.TypeID);
            // When a child path reaches the target, this dataset is recorded, and as the recursion
            // unwinds each ancestor on the path is recorded once. For A→B→T, both B and A are
            // added.
            if (dscChild != null && isDatasetIncluded(dscChild, datasets, currentDepth + 1, maxDepth, gesuchtesDataset, includedDatasets)) {
              if (!includedDatasets.Contains((int)dataset.Id)) {
                includedDatasets.Add((int)dataset.Id);
              }
              // The search returns after the first element that leads to the target, so other
              // branches of this dataset are not explored in this call.
              return true;
            }
          }
        }
      }
      return false;
    }
  }
}
