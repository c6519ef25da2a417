/*
 * Writes a text file of structured type declarations for a device's datasets, and separately a
 * node properties file holding one Guid. GreateTYBFileStructure first gathers the constant type
 * names the datasets use and fills the shared SubTypeColl with one entry per array element. It
 * then appends constant type blocks, and for each dataset its array sub types followed by the
 * dataset type with one struct line per element. The struct and sub type writers depend on
 * SubTypeColl and on the element order being the same as when it was filled. Element types map to
 * output names through TypeNameList, and element names have some characters replaced. A
 * replaceable callback reports the written file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Properties;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public static class TrdpDataIdTypeTextGenerator
    {
        #region private fields

        #region TYB file definitions

        /// <summary>
        /// Read once when the class is first used and shared by every call. Each entry links a
        /// configuration type name to its MWTTypeName and NewTypeMask.
        /// </summary>
        private static List<TypeDescription.TypeNameTranslateType> TypeNameList = TypeDescription.TypeNameList();

        /// <summary>
        /// Rebuilt on each GreateTYBFileStructure call before anything is written, and read by the
        /// struct and sub type writers, so those are valid only after that rebuild. Keys look like
        /// "7_01_16" (dataset Id, array index, array size), and each value maps one element name to
        /// its sub type name.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> SubTypeColl;

        #endregion

        #endregion

        #region public methods

        // Create TY file for the tdb plugin to MultiProgCodeSys object.
        public static void GreateTYBFileStructure(string filename, DeviceContainer device)
        {
            // Holds each constant type name once, in the order first seen across datasets.
            List<string> conSubTypesList = new List<string>();

            try
            {
                // Removing the old file matters because the writer below opens in append mode.
                // Without this step a second run would add a second copy of every type.
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    File.Delete(filename);
                }

                // Check the types for the constants types and create the soll types.
                if (device != null  &&
                    device.DataSets != null &&
                    device.DataSets.Count > 0)
                {
                    List<string> TypeName = new List<string>();

                    foreach (var ds in device.DataSets)
                    {
                        // Every constant type name the dataset uses is collected once.
                        TypeName = TypeNameList.Select(cn => EnumUtils.ToString(cn.NewTypeMask)).Intersect(ds.Elements.Select(el => el.Type.Name)).ToList();
                        foreach (var name in TypeName)
                        {
                            // A name is skipped when an entry already collected starts with it,
                            // which drops repeats of the same name across datasets.
                            if (!conSubTypesList.Any(x => x.StartsWith(name)))
                            {
                                conSubTypesList.Add(name);
                            }
                        }
                    }

                    // Replaced on every call, so sub types from an earlier device never reach this
                    // file. Two datasets with the same Id would give the same key, and
                    // Dictionary.Add then throws ArgumentException, which the IOException handler
                    // below does not catch.
                    SubTypeColl = new Dictionary<string, Dictionary<string, string>>();

                    foreach (var ds in device.DataSets)
                    {
                        CreateSubTypeColl(ds);
                    }
                
                    // Opens in append mode with ASCII encoding, so any non-ASCII character in a
                    // name or comment is written as '?'.
                    StreamWriter sw = new StreamWriter(filename, true, Encoding.ASCII);

                    // Sub types for the constants types.
                    if (conSubTypesList.Any())
                    {
                        // Constant type blocks are written once, ahead of every dataset block.
                        AddConstantType(ref sw, conSubTypesList);
                    }

                    foreach (var item in device.DataSets)
                    {
                        // Check if the key of SubTypeColl exsits in the current dataset otherwise skip this block.
                        List<KeyValuePair<string, Dictionary<string, string>>> SubTypeCollList = SubTypeColl.Where(x => x.Key.StartsWith(Convert.ToString(item.Id) + "_")).ToList();
                        // Create the sub types
                        if (SubTypeCollList.Any())
                        {
                            // The prefix test includes the underscore, so dataset 1 does not pick
                            // up keys of dataset 12. Sub type blocks come out in the order
                            // CreateSubTypeColl added them, before the dataset's own type.
                            foreach (var element in SubTypeCollList)
                            {
                                CreateDataSubTypeline(ref sw, item, element);
                            }
                        }

                        CreateDataTypeline(ref sw, item);
                    }

                    // Close flushes the buffered writer, so the file is complete only after this
                    // line.
                    sw.Close();
                    // Reached only when datasets exist. With a null device or no datasets the old
                    // file is just deleted and no message appears.
                    FileCreatedMessage(filename);
                }

                Trace.WriteLine("TRDPDataIdType.TYB created");

            }
            catch (IOException e)
            {
                // The error goes to the console and the trace, and the method returns normally.
                // Other exception types propagate to the caller.
                Console.WriteLine("Exception: " + e.Message);
                Trace.WriteLine("TrdpDataIdTypeTextGenerator: TRDPDataIdType.TYB" + " not created");
                return;
            }
            finally
            {
                Trace.WriteLine("File TYB: Executing finally block.");
            }
        }

        /// <summary>
        /// Tells the user that the type file was written. Replaceable, because the message box
        /// needs WPF, which the unit tests do not have.
        /// </summary>
        public static Action<string> FileCreatedMessage = filename => ShowFileCreatedMessage(filename);

        private static void ShowFileCreatedMessage(string filename)
        {
            // The message text comes from settings, with {0} replaced by the file name.
            MessageBox.Show(string.Format(Settings.Default.MultiProgProjectTybFileCreatedMessage, filename), "File created", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // Create node properties file for the tdb plugin to MultiProgCodeSys object.
        public static void GreateNodePropsFileStructure(string path, Guid Guid)
        {
            NodeProperties nodePropColl = new NodeProperties();
            NodeProperty nodeProperty = new NodeProperty();

            // One node entry carries the given Guid, with Created and LastChange both set to the
            // local time of this call.
            nodeProperty.GUID = Guid;
            nodeProperty.Timestamp.Created = DateTime.Now;
            nodeProperty.Timestamp.LastChange = DateTime.Now;

            nodePropColl.Nodes.Add(nodeProperty);

            TrdpDataProvider tdbDataProvider = new TrdpDataProvider();

            try
            {
                // Write to the TDE-file.
                if (tdbDataProvider != null)
                {
                    // TrdpDataProvider decides the file format. Only an IOException from it is
                    // caught and logged, and the method then returns normally.
                    tdbDataProvider.Write(nodePropColl, path);
                }
            }
            catch (IOException e)
            {
                Console.WriteLine("Exception: " + e.Message);
                Trace.WriteLine("TrdpDataIdTypeTextGenerator: NodeProperties.xml" + " not created");
                return;
            }
            finally
            {
                Trace.WriteLine("Executing finally block.");
            }

        }

        #endregion public methods


        #region private methods

        private static void CreateSubTypeColl(DataSetContainer dataSet)
        {
            if (dataSet.Elements.Any())
            {
                // i counts only elements with ArraySize above 1. For dataset 7 whose second array
                // element has size 16, the key is "7_01_16" and the sub type is
                // "DataId7_SubType01". The struct and sub type writers rebuild the same index with
                // the same filter, so Elements must keep its order between these calls.
                int i = 0;
                foreach (var element in dataSet.Elements)
                {
                    // Look for Elemnts with an Array Size bigger then 1
                    if (element.ArraySize > 1)
                    {
                        Dictionary<string, string> subDictionary = new Dictionary<string, string>();
                        // PadLeft only ensures at least two digits, so index 100 stays "100".
                        string typeName = string.Format("DataId{0}_SubType{1}", Convert.ToString(dataSet.Id), i.ToString().PadLeft(2, '0'));
                        string key = string.Format("{0}_{1}_{2}", Convert.ToString(dataSet.Id), i.ToString().PadLeft(2, '0'), element.ArraySize);
                        // The inner dictionary holds a single entry, and readers take its first
                        // value as the sub type name.
                        subDictionary.Add(element.Name, typeName);
                        SubTypeColl.Add(key, subDictionary);
                        i++;
                    }
                }
            }
        }

        private static void CreateDataTypeline(ref StreamWriter sw, DataSetContainer dataSet)
        {
            
            sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);

            // For dataset 7 named "Door", this writes "DataId7_Type" followed by the comment (*
            // Door  *).
            string line = string.Format("DataId{0}_Type", Convert.ToString(dataSet.Id));
            string comment = string.Format("(*  {0}  *)", dataSet.Name);

            sw.WriteLine("    {0}                      : {1}", line, comment);

            //Structure
            CreateDataSetStructlines(ref sw, dataSet);

            sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[1]);
        }

        private static void CreateDataSetStructlines(ref StreamWriter sw, DataSetContainer dataSet)
        {
            // Numbers SPARE elements within this dataset only, from 00 upward.
            int spare = 0;
            // Check if the key of SubTypeColl exsits in the current dataset otherwise skip this block.
            List<KeyValuePair<string, Dictionary<string, string>>> SubTypeCollList = SubTypeColl.Where(x => x.Key.StartsWith(Convert.ToString(dataSet.Id) + "_")).ToList();

            sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
            if (dataSet.Elements.Any())
            {
                string line = string.Empty;

                foreach (var item in dataSet.Elements)
                {
                    line = string.Empty;
                    string item_Name = null;

                    // Check if the variable name = SPARE and add a progressive index for the compilation.
                    if (item.Name.ToUpper().Equals("SPARE"))
                    {
                        // The test ignores case but keeps the original spelling, so two elements
                        // named "Spare" become "Spare00" and "Spare01".
                        item_Name = string.Format("{0}{1:D2}", item.Name, spare);
                        spare++;
                    }
                    else
                    {
                        item_Name = ReplaceInvalidCharacter(item.Name);
                    }

                    // Left-aligns the name in 37 columns; a longer name is not cut.
                    line = string.Format("    {0,-37}", item_Name);
                    // The first translation whose ConfigName contains the element's type name as a
                    // substring wins. With no MWT name, the element refers to a type named
                    // "DataId" plus its type name plus "_Type".
                    string MWTTypeName = TypeNameList.FirstOrDefault(x => x.ConfigName.Contains(item.Type.Name)).MWTTypeName;
                    string ElementType = string.IsNullOrEmpty(MWTTypeName) ? string.Format("DataId{0}_Type", item.Type.Name) : MWTTypeName;
                    if (SubTypeCollList.Any())
                    {
                        // An array element is matched by its place among the dataset's array
                        // elements, so two elements with the same name each take their own sub
                        // type.
                        string subKey = string.Format("{0}_{1}_", dataSet.Id, dataSet.Elements.Where(x => x.ArraySize > 1).ToList().IndexOf(item).ToString().PadLeft(2, '0'));
                        // For an element that is not an array, IndexOf returns -1 and gives the
                        // prefix "7_-1_". That matches no key, so the element keeps its plain
                        // type.
                        KeyValuePair<string, Dictionary<string, string>> subSelect = SubTypeCollList.FirstOrDefault(x => x.Key.StartsWith(subKey));
                        // KeyValuePair is a struct, so a miss gives the default pair, whose Key is
                        // null.
                        if (subSelect.Key != null)
                            line = line + string.Format(": {0};", subSelect.Value.Values.First());
                        else
                            line = line + string.Format(": {0};", ElementType);
                    }
                    else
                    {
                        line = line + string.Format(": {0};", ElementType);
                    }

                    sw.WriteLine("{0}", line);
                }

            }
            // The closing struct label is written even for a dataset with no elements, so an empty
            // struct still appears.
            sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
        }

        private static void CreateDataSubTypeline(ref StreamWriter sw, DataSetContainer dataSet, KeyValuePair<string, Dictionary<string, string>> element)
        {
            string subType = null;
            
            sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);

            // Takes the text after the last underscore, which is the array size: "7_01_16" gives
            // "16".
            var tempStr = element.Key.Remove(0, element.Key.LastIndexOf('_') + 1);
            // The sub type name, e.g. "DataId7_SubType01", becomes the name on the type line
            // written below.
            var key = element.Value.Values.FirstOrDefault();

            // The middle segment of the key counts the dataset's array elements, so "7_01_16" is
            // its second one, whatever its name.
            ElementContainer tempElem = dataSet.Elements.Where(x => x.ArraySize > 1).ElementAt(Convert.ToInt32(element.Key.Split('_')[1]));

            if (tempElem != null)
            {
                string MWTTypeName = TypeNameList.FirstOrDefault(x => x.ConfigName.Contains(tempElem.Type.Name)).MWTTypeName;
                // An array of a nested dataset falls back to its type, as the struct lines do.
                subType = string.IsNullOrEmpty(MWTTypeName) ? string.Format("DataId{0}_Type", tempElem.Type.Name) : MWTTypeName;
            }

            // Arrays are written zero-based, so size 16 gives "ARRAY [ 0..15 ] of ...". Keys exist
            // only for sizes above 1, so the upper bound is at least 1.
            uint size = Convert.ToUInt32(tempStr) -1;

            string val = string.Format("ARRAY [ 0..{0} ] of {1}", Convert.ToString(size), subType );
            sw.WriteLine("    {0}                 : {1};", key, val);


            sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[1]);
        }

        /// <summary>
        /// Constant Sub types.
        /// => ConstantTypeMask { INT64 = 1, UINT64 = 2, REAL64 = 3, DATETIME32 = 4, DATETIME48 = 5, DATETIME64 = 6 }
        /// </summary>
        /// <param name="sw">Stream writer of the actual open TYB file.</param>
        /// <param name="coll">Before detectet All sub types ass a List of strings.</param>
        private static void AddConstantType(ref StreamWriter sw, List<string> coll)
        {
            // One collected name may match several blocks below, and each match writes its own
            // header and struct. The closing type label is written once per name, even when no
            // block matched.
            foreach (var item in coll)
            {
                // INT64 and UINT64 need an exact match, while the later checks accept any name
                // that contains the enum text.
                if (item.Equals(EnumUtils.ToString(TypeDescription.ConstantTypeMask.INT64)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for INT64 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    {0}                                :", item);
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    LowDINT                              : DINT;");
                    sw.WriteLine("    HighDINT                             : DINT;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                if (item.Equals(EnumUtils.ToString(TypeDescription.ConstantTypeMask.UINT64)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for UINT64 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    {0}                               :", item);
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    LowUDINT                             : UDINT;");
                    sw.WriteLine("    HighUDINT                            : UDINT;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                if (item.Contains(EnumUtils.ToString(TypeDescription.ConstantTypeMask.REAL64)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for REAL64 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    {0}                                  :", item);
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    LowReal                              : DWORD;");
                    sw.WriteLine("    HighReal                             : DWORD;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                // The time-date blocks write fixed type names rather than the collected name.
                if (item.Contains(EnumUtils.ToString(TypeDescription.ConstantTypeMask.TIMEDATE32)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for TimeDate32 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    DATETIME32                           :");
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    UNIXTime                             : UDINT;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                if (item.Contains(EnumUtils.ToString(TypeDescription.ConstantTypeMask.TIMEDATE48)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for TimeDate48 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    DATETIME48                           :");
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    UNIXTime                             : UDINT;");
                    sw.WriteLine("    Tick                                 : UINT;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                if (item.Contains(EnumUtils.ToString(TypeDescription.ConstantTypeMask.TIMEDATE64)))
                {
                    sw.WriteLine("{0}                                      (* ProConOS type for TimeDate64 *)", TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[0]);
                    sw.WriteLine("    DATETIME64                           :");
                    sw.WriteLine("    {0}", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[0]);
                    sw.WriteLine("    UNIXTime                             : UDINT;");
                    sw.WriteLine("    MicroSecond                          : DINT;");
                    sw.WriteLine("    {0};", TrdpDataIdTypeTextDefinitions.HeaderStructLabels[1]);
                }
                sw.WriteLine(TrdpDataIdTypeTextDefinitions.HeaderTypeLabels[1]);
            }
        }

        private static string ReplaceInvalidCharacter(string item)
        {
            string result = null;
            char[] corChars = new char[] { '(', '_' };

            // Only the first rule that applies is used: spaces, else hyphens, else the names BOOL
            // and TYPE. For example, "Door state (" becomes "Door_state_(" and then "Door_state"
            // after trimming. "Bool" becomes "BoolMWT", and "A-B C" keeps its hyphen and becomes
            // "A-B_C".
            if (item.Contains(" "))
            {
                result = item.Replace(" ", "_");
            }
            else if (item.Contains("-"))
            {
                result = item.Replace("-", "_");
            }
            else if (item.ToUpper().Equals("BOOL") || item.ToUpper().Equals("TYPE"))
            {
                result = item + "MWT";
            }

            if (!string.IsNullOrEmpty(result))
            {
                // TrimEnd removes any trailing run of '(' and '_' characters, in any mix.
                return result.TrimEnd(corChars);
            }

            return item.TrimEnd(corChars);
        }

        #endregion
    }
}
