/*
 * Writes an NSDB collection to an ASCII text report. It opens the report with a title headline,
 * then a header block for each NSDB, then tables for subdevices, ports, signals, PV names and all
 * I/O modules. CreateTextFile opens the one StreamWriter and passes it by ref to every helper, so
 * the order of the calls is the order of the lines in the file. CreateTableHeaderline and
 * CreateTableRowline both dispatch on the same index 1–5, which matches the NsdbHeaderLabels entry
 * used for that section's headline. The all-modules rows come from a separate process-data text
 * file named in the application settings, not from the NSDB collection.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
   public static class NsdbTextGenerator
   {
      /// <summary>
      /// The class is static and has no instance, so the logger is keyed on the declaring type
      /// found by reflection.
      /// </summary>
      private static readonly ILogger log = LoggerProvider.LoggerFor(MethodInfo.GetCurrentMethod().DeclaringType);
      /// <summary>
      /// Fallback report path: Output.txt in the working directory. It is fixed once when the type
      /// initialises, so a later change of the working directory does not move it.
      /// </summary>
      private static string emptyTxt = String.Format("{0}\\{1}", Directory.GetCurrentDirectory(), "Output.txt");

      /// <param name="nsdbCollection">file content</param>
      /// <param name="nsdbFilename">new create ascii filename</param>
      public static void CreateTextFile(NSDBCollection nsdbCollection, string nsdbFilename = null)
      {
         try
         {
            // delete empty txt file if exist
            if (File.Exists(emptyTxt)) { File.Delete(emptyTxt); }

            // create new txt file
            if (!String.IsNullOrEmpty(nsdbFilename))
            {
               // delete old ascii file if exist.
               if (File.Exists(nsdbFilename)) { File.Delete(nsdbFilename); }
            }
            else
            {
               // emptyTxt was already deleted above, so the target file starts out absent on both
               // branches.
               nsdbFilename = emptyTxt;
            }

            // A null collection or list writes nothing. The earlier deletions have still happened,
            // and the trace after this block still runs.
            if ((nsdbCollection != null) && (nsdbCollection.NSDBList != null))
            {
               // Create a new file     
               StreamWriter sw = new StreamWriter(nsdbFilename, true, System.Text.Encoding.ASCII);
               // The writer was opened in append mode, so only the deletions above make each run
               // produce a fresh file instead of extending an old one.
               try
               {
               // The title headline shows only the file name, without its directory.
               String nsdbFilenameShort = Path.GetFileName(nsdbFilename);
               CreateDefaultHeadline(ref sw, nsdbFilenameShort);
               sw.WriteLine();


               /////////////////////////////////////////////////////////////
               // Create Header
               /////////////////////////////////////////////////////////////
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[0]);
               CreateDefaultSeparatorline(ref sw);   // 0
               // Writes one header block for each NSDB in the list, one after another, under this
               // single headline.
               CreateNsdbHeaderline(ref sw, nsdbCollection.NSDBList);
               CreateDefaultSeparatorline(ref sw);   // 1

               sw.WriteLine();
               /////////////////////////////////////////////////////////////
               // Create Table Subdevices
               /////////////////////////////////////////////////////////////
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[1]);
               CreateDefaultSeparatorline(ref sw);    // 0
               // Index 1 picks the subdevice variant in both the header and row dispatchers. The
               // two indices must stay equal, or the columns and rows will not belong together.
               CreateTableHeaderline(ref sw, 1);      // 1, because we need a Table Subdevice
               CreateDefaultSeparatorline(ref sw);    // 2
               CreateTableRowline(ref sw, nsdbCollection.NSDBList, 1); // 3
               
               CreateDefaultSeparatorline(ref sw);    // 4

               /////////////////////////////////////////////////////////////
               // Create Table Ports
               /////////////////////////////////////////////////////////////
               sw.WriteLine();
               // From this section on, no separator is written between the headline and the column
               // header line, unlike the subdevice table above.
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[2]);
               CreateTableHeaderline(ref sw, 2);      // 1, because we need a Table Port
               CreateDefaultSeparatorline(ref sw);    // 2
               CreateTableRowline(ref sw, nsdbCollection.NSDBList, 2);
               CreateDefaultSeparatorline(ref sw);    // 4

               /////////////////////////////////////////////////////////////
               // Create Table Signals
               /////////////////////////////////////////////////////////////
               sw.WriteLine();
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[3]);
               CreateTableHeaderline(ref sw, 3);      // 1, because we need a Table Signals
               CreateDefaultSeparatorline(ref sw);    // 2
               CreateTableRowline(ref sw, nsdbCollection.NSDBList, 3);
               CreateDefaultSeparatorline(ref sw);    // 4

               /////////////////////////////////////////////////////////////
               // Create Table PV-N
               /////////////////////////////////////////////////////////////
               sw.WriteLine();
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[4]);
               CreateTableHeaderline(ref sw, 4);      // 1, because we need a Table PV-N
               CreateDefaultSeparatorline(ref sw);    // 2
               CreateTableRowline(ref sw, nsdbCollection.NSDBList, 4);
               CreateDefaultSeparatorline(ref sw);    // 4

               /////////////////////////////////////////////////////////////
               // Create Table All Moduls
               /////////////////////////////////////////////////////////////
               sw.WriteLine();
               CreateDefaultHeadline(ref sw, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[5]);
               // Header index 5 writes two header lines: the column names, then the output and
               // input sub-columns.
               CreateTableHeaderline(ref sw, 5);      // 1, because we need a Table All Moduls
               CreateDefaultSeparatorline(ref sw);    // 2
               // No closing separator follows this table, because CreateTableRowAllModules already
               // writes one after every module row.
               CreateTableRowline(ref sw, nsdbCollection.NSDBList, 5);
               
               }
               finally
               {
                  // The writer is closed and flushed on every path, including when an exception
                  // is thrown mid-report.
                  sw.Close();
               }
            }
            // This is also reached when nothing was written because the collection was null.
            System.Diagnostics.Trace.WriteLine("NSDB Text-File created");
         }
         catch (IOException e)
         {
            // Only IOException is handled here. The message goes to the console, the log and the
            // trace. Other exception types leave the method after the writer's finally has closed
            // it.
            Console.WriteLine("Exception: " + e.Message);
            log.Error("NSDB Text-File not created", e);
            System.Diagnostics.Trace.WriteLine("NSDB Text-File not created");
         }
         finally
         {
            Trace.WriteLine("Executing finally block.");
         }

         return;
      }

      /// <summary>
      /// Each bar is '|' followed by 80 '=' characters ("=".PadRight(80) gives 80 characters in
      /// total). The text line is indented by one space.
      /// </summary>
      private static void CreateDefaultHeadline(ref StreamWriter sw, String text)
      {
         sw.WriteLine("|{0}", "=".PadRight(80, '='));
         sw.WriteLine("| {0}", text);
         sw.WriteLine("|{0}", "=".PadRight(80, '='));
      }

      /// <summary>
      /// A dash line is 121 characters ('|' plus 120 dashes), wider than the 81-character headline
      /// bars.
      /// </summary>
      private static void CreateDefaultSeparatorline(ref StreamWriter sw)
      {
         sw.WriteLine("|{0}", "-".PadRight(120, '-'));
      }

      /// <summary>
      /// Writes ten "label : value" lines per NSDB, with a blank line after the first six. The
      /// spaces before each colon are hard-coded per label index, not computed from the label
      /// length, so changing a label text moves its colon.
      /// </summary>
      private static void CreateNsdbHeaderline(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList)
      {
         foreach (var nsdb in nsdbList)
         {
            sw.WriteLine("{0}    : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[0], nsdb.SafetyCSumStr);
            sw.WriteLine("{0}         : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[1], nsdb.CSumStr);
            sw.WriteLine("{0}    : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[2], nsdb.NSDBLength);
            sw.WriteLine("{0}           : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[3], nsdb.Version);
            sw.WriteLine("{0}: {1}", NsdbTextfileModuleDefinitions.NsdbHeader[4], nsdb.WebServerVersion);
            sw.WriteLine("{0}              : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[5], nsdb.Datum);
            sw.WriteLine("");
            sw.WriteLine("{0}        : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[6], nsdb.BaseCycle.ToString());
            sw.WriteLine("{0}    : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[7], nsdb.DeviceAddress.ToString());
            sw.WriteLine("{0}           : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[8], nsdb.Vehicle);
            sw.WriteLine("{0}   : {1}", NsdbTextfileModuleDefinitions.NsdbHeader[9], nsdb.IOStationNumber);
         }
      }

      /// <summary>
      /// Index 0 and any value outside 1–5 write nothing. The numbering mirrors CreateTableRowline.
      /// </summary>
      private static void CreateTableHeaderline(ref StreamWriter sw, int index=0)
      {
         switch(index)
         {
            case 0: 
               break;            
            case 1: 
               CreateTableHeaderSubdevices(ref sw); 
               break;
            case 2: 
               CreateTableHeaderPorts(ref sw);
               break;
            case 3: 
               CreateTableHeaderSignals(ref sw);
               break;
            case 4:
               CreateTableHeaderPVNames(ref sw);
               break;
            case 5:
               CreateTableHeaderAllModules(ref sw);
               break;
         }
      }

      /// <summary>
      /// Column widths 15, 15 and 26 match those in CreateTableRowSubdevices. The last column, the
      /// parameter string, is not padded.
      /// </summary>
      private static void CreateTableHeaderSubdevices(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format ("|{0,-15}", NsdbTextfileModuleDefinitions.TableHeaderSubdevices[0]);
         TextBuffer += String.Format("|{0,-15}", NsdbTextfileModuleDefinitions.TableHeaderSubdevices[1]);
         TextBuffer += String.Format("|{0,-26}", NsdbTextfileModuleDefinitions.TableHeaderSubdevices[2]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderSubdevices[3]);

         sw.WriteLine("{0}", TextBuffer);
      }

      /// <summary>
      /// Thirteen columns, one for each field CreatePort writes. Only columns 6, 8 and 9 are padded
      /// here (to 10, 6 and 6). The others take the label's own width, so whether they line up with
      /// the row widths in CreatePort depends on the label texts.
      /// </summary>
      private static void CreateTableHeaderPorts(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[0]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[1]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[2]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[3]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[4]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[5]);
         TextBuffer += String.Format("|{0, -10}", NsdbTextfileModuleDefinitions.TableHeaderPorts[6]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[7]);
         TextBuffer += String.Format("|{0, -6}", NsdbTextfileModuleDefinitions.TableHeaderPorts[8]);
         TextBuffer += String.Format("|{0, -6}", NsdbTextfileModuleDefinitions.TableHeaderPorts[9]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[10]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[11]);
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderPorts[12]);

         sw.WriteLine("{0}", TextBuffer);
      }

      /// <summary>
      /// Nine columns, padded to 3, 6, 11, 11, 9, 18, 12, 9 and 10. These are the widths
      /// CreateTableRowSignals uses, except that the rows leave the last column unpadded.
      /// </summary>
      private static void CreateTableHeaderSignals(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format("|{0, -3}", NsdbTextfileModuleDefinitions.TableHeaderSignals[0]);
         TextBuffer += String.Format("|{0, -6}", NsdbTextfileModuleDefinitions.TableHeaderSignals[1]);
         TextBuffer += String.Format("|{0, -11}", NsdbTextfileModuleDefinitions.TableHeaderSignals[2]);
         TextBuffer += String.Format("|{0, -11}", NsdbTextfileModuleDefinitions.TableHeaderSignals[3]);
         TextBuffer += String.Format("|{0, -9}", NsdbTextfileModuleDefinitions.TableHeaderSignals[4]);
         TextBuffer += String.Format("|{0, -18}", NsdbTextfileModuleDefinitions.TableHeaderSignals[5]);
         TextBuffer += String.Format("|{0, -12}", NsdbTextfileModuleDefinitions.TableHeaderSignals[6]);
         TextBuffer += String.Format("|{0, -9}", NsdbTextfileModuleDefinitions.TableHeaderSignals[7]);
         TextBuffer += String.Format("|{0, -10}", NsdbTextfileModuleDefinitions.TableHeaderSignals[8]);
         
         sw.WriteLine("{0}", TextBuffer);
      }

      /// <summary>
      /// Ten columns. The first nine widths match CreateTableRowPVNames, which leaves its last
      /// column unpadded while the header pads it to 12.
      /// </summary>
      private static void CreateTableHeaderPVNames(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format("|{0, -3}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[0]);
         TextBuffer += String.Format("|{0, -6}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[1]);
         TextBuffer += String.Format("|{0, -18}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[2]);
         TextBuffer += String.Format("|{0, -11}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[3]);
         TextBuffer += String.Format("|{0, -11}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[4]);
         TextBuffer += String.Format("|{0, -9}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[5]);
         TextBuffer += String.Format("|{0, -9}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[6]);
         TextBuffer += String.Format("|{0, -12}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[7]);
         TextBuffer += String.Format("|{0, -10}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[8]);
         TextBuffer += String.Format("|{0, -12}", NsdbTextfileModuleDefinitions.TableHeaderPVNames[9]);

         sw.WriteLine("{0}", TextBuffer);
      }

      /// <summary>
      /// Builds a two-line header. The first line names the module columns and the two IO groups.
      /// The second places the IO sub-labels under both groups.
      /// </summary>
      private static void CreateTableHeaderAllModules(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;

         // 1.Line
         TextBuffer = String.Format("|{0, -8}", NsdbTextfileModuleDefinitions.TableHeaderAllModules[0]);
         // The three leading columns take 9 + 9 + 26 = 44 characters, counting each '|'.
         TextBuffer += String.Format("|{0, -8}", NsdbTextfileModuleDefinitions.TableHeaderAllModules[1]);
         TextBuffer += String.Format("|{0, -25}", NsdbTextfileModuleDefinitions.TableHeaderAllModules[2]);
                
         // "|" plus 47 gives 48 characters, exactly the width of one IO sub-header block (10 + 15
         // + 23). The input label therefore starts where the second block starts on the next line.
         TextBuffer += String.Format("|{0, -47}", NsdbTextfileModuleDefinitions.TableHeaderAllModules[3]);
         
         TextBuffer += String.Format("|{0}", NsdbTextfileModuleDefinitions.TableHeaderAllModules[4]);
         sw.WriteLine("{0}", TextBuffer);

         // 2.Line
         string name = String.Format("|{0, -43}", "");          // 43
         // The blank cell is 44 characters ('|' plus 43 spaces), the width of the three leading
         // columns, so the first IO block sits under the output group.
         TextBuffer = String.Format("{0}{1}", name, CreateTableHeaderAllModulesIO(ref sw));
         // A second identical block goes under the input group.
         TextBuffer += CreateTableHeaderAllModulesIO(ref sw);
         sw.WriteLine("{0}", TextBuffer);
      }

      /// <summary>
      /// Returns one 48-character IO sub-header made of 10, 15 and 23 characters, the same widths
      /// CreateTableRowAllModules uses for output and input data.
      /// </summary>
      private static string CreateTableHeaderAllModulesIO(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format("|{0, -9}", NsdbTextfileModuleDefinitions.TableHeaderAllModulesIO[0]);    // 9 
         TextBuffer += String.Format("|{0, -14}", NsdbTextfileModuleDefinitions.TableHeaderAllModulesIO[1]);    // 14
         TextBuffer += String.Format("|{0, -22}", NsdbTextfileModuleDefinitions.TableHeaderAllModulesIO[2]);    // 22

         return TextBuffer;
      }

      /// <summary>
      /// Case 5 ignores nsdbList, because its rows come from the settings file instead.
      /// </summary>
      private static void CreateTableRowline(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList, int index = 0)
      {
         switch (index)
         {
            case 0:
               break;
            case 1:
               CreateTableRowSubdevices(ref sw, nsdbList);
               break;
            case 2:
               CreateTableRowPorts(ref sw, nsdbList);
               break;
            case 3:
               CreateTableRowSignals(ref sw, nsdbList);
               break;
            case 4:
               CreateTableRowPVNames(ref sw, nsdbList);
               break;
            case 5:
               CreateTableRowAllModules(ref sw);
               break;
         }
      }

      /// <summary>
      /// One row per module of each NSDB's station. The module number is the 1-based list position
      /// and starts again at 1 for each NSDB. The parameters are turned into a single unpadded
      /// string by EAModuleHelper.
      /// </summary>
      private static void CreateTableRowSubdevices(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList)
      {
         foreach (var nsdb in nsdbList)
         {
            for(int modulNr = 0; modulNr < nsdb.Station.ModuleList.Count; modulNr++)
            {
               EAModule module = nsdb.Station.ModuleList[modulNr];
               String TextBuffer = String.Empty;
               TextBuffer = String.Format("|{0, -15}", (modulNr + 1).ToString());
               TextBuffer += String.Format("|{0, -15}", module.TypeID.ToString());
               TextBuffer += String.Format("|{0, -26}", module.TypeName);

               string paramStr = EAModuleHelper.ConvertParam2String(module.Parameters);
               TextBuffer += String.Format("|{0}", paramStr);
               
               sw.WriteLine("{0}", TextBuffer);
            }   // For-Modul-Loop
         }      // For-Nsdb-Loop
      }

      /// <summary>
      /// Writes all Source ports of an NSDB, then all its Sink ports, each group in SortedPortList
      /// order. A port whose Type is neither value is not written.
      /// </summary>
      private static void CreateTableRowPorts(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList)
      {
         String TextBuffer = String.Empty;
         foreach (var nsdb in nsdbList)
         {
            // Sort for port source and after that for port sink
            foreach (var port in nsdb.PC.SortedPortList.Where(x => x.Type == PortType.Source))
            {
               TextBuffer = CreatePort(port);
               sw.WriteLine("{0}", TextBuffer);
            }
            foreach (var port in nsdb.PC.SortedPortList.Where(x => x.Type == PortType.Sink))
            {
               TextBuffer = CreatePort(port);
               sw.WriteLine("{0}", TextBuffer);
            }
         }
      }

      /// <summary>
      /// Formats one port as 13 columns, in the same order as CreateTableHeaderPorts.
      /// </summary>
      private static string CreatePort(Port port)
      {
         String TextBuffer = String.Empty;
         TextBuffer = String.Format("|{0, -7}", port.Address.ToString());
         TextBuffer += String.Format("|{0, -6}", port.ByteLength.ToString());

         String type = String.Empty;
         // Any type other than Source is written as "Sink".
         if (port.Type == PortType.Source)
         {
            type = "Source";
         }
         else
         {
            type = "Sink";
         }
         TextBuffer += String.Format("|{0, -9}", type);

         TextBuffer += String.Format("|{0, -8}", port.STSBaseCycles.ToString());
         // Boolean flags are written as "yes" or "no" instead of True/False.
         TextBuffer += String.Format("|{0, -5}", port.SDTv2Checked?"yes":"no");         // IPD2 SDT-Flags
         TextBuffer += String.Format("|{0, -12}", port.SDT_NormConformance ? "yes" : "no");
         TextBuffer += String.Format("|{0, -10}", port.SDT_SMI);
         TextBuffer += String.Format("|{0, -3}", port.SDT_UDV);
         TextBuffer += String.Format("|{0, -6}", port.SDT_Ttx_period);
         TextBuffer += String.Format("|{0, -6}", port.SDT_Trx_period);
         TextBuffer += String.Format("|{0, -8}", port.SDT_Nrx_safe);
         TextBuffer += String.Format("|{0, -6}", port.SDT_Tguard);
         TextBuffer += String.Format("|{0}", port.SDT_CMThr);

         return TextBuffer;
      }

      /// <summary>
      /// One row per signal of every port in SortedPortList order, with no Source/Sink split. The
      /// signal number is the 1-based position within its port and starts again for each port. The
      /// port address is repeated on each row.
      /// </summary>
      private static void CreateTableRowSignals(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList)
      {
         String TextBuffer = String.Empty;
         foreach (var nsdb in nsdbList)
         {
            foreach (var port in nsdb.PC.SortedPortList)
            {
               for (int signalNr = 0; signalNr < port.SortedSignals.Count; signalNr++)
               {
                  Signal signal = port.SortedSignals[signalNr];
                  TextBuffer = String.Format("|{0, -3}", (signalNr+1).ToString());
                  TextBuffer += String.Format("|{0, -6}", port.Address.ToString());
                  TextBuffer += String.Format("|{0, -11}", signal.BitOffset.ToString());
                  TextBuffer += String.Format("|{0, -11}", signal.DataTypeName.ToString());
                  TextBuffer += String.Format("|{0, -9}", signal.BitLength.ToString());
                  TextBuffer += String.Format("|{0, -18}", signal.SignalName);
                  TextBuffer += String.Format("|{0, -12}", signal.SignalGroupName);
                  TextBuffer += String.Format("|{0, -9}", signal.CVOffsetStr);

                  // The last column, the cycle time, is not padded.
                  TextBuffer += String.Format("|{0}", signal.CycleTime.ToString());

                  sw.WriteLine("{0}", TextBuffer);
               }
            }
         }
      }

      /// <summary>
      /// Same layout as the signal table: rows per port in SortedPortList order, numbered from 1
      /// within each port and tagged with the port address.
      /// </summary>
      private static void CreateTableRowPVNames(ref StreamWriter sw, ObservableCollection<NSDB> nsdbList)
      {
         String TextBuffer = String.Empty;
         foreach (var nsdb in nsdbList)
         {
            foreach (var port in nsdb.PC.SortedPortList)
            {
               for(int pvnameNr=0; pvnameNr <port.SortedPVNames.Count; pvnameNr++)
               {
                  PVName pvname = port.SortedPVNames[pvnameNr];
                  TextBuffer = String.Format("|{0, -3}", (pvnameNr+1).ToString());
                  TextBuffer += String.Format("|{0, -6}", port.Address.ToString());
                  TextBuffer += String.Format("|{0, -18}", pvname.Name);
                  TextBuffer += String.Format("|{0, -11}", pvname.BitOffset.ToString());
                  TextBuffer += String.Format("|{0, -11}", pvname.DataTypeName);
                  TextBuffer += String.Format("|{0, -9}", pvname.BitLength.ToString());
                  TextBuffer += String.Format("|{0, -9}", pvname.CVOffsetStr);
                  TextBuffer += String.Format("|{0, -12}", pvname.FailsafeStr);
                  TextBuffer += String.Format("|{0, -10}", pvname.LBusSlotNr.ToString());
                  TextBuffer += String.Format("|{0}", pvname.LBusOffset.ToString());

                  sw.WriteLine("{0}", TextBuffer);
               }
            }
         }
      }

      /// <summary>
      /// Finds the process-data text file named in the settings. A rooted path is used as given; a
      /// relative one is joined to the directory of the assembly that contains NsdbFileViewModel,
      /// not to the working directory. The file is parsed into modules, and each module gets a row
      /// followed by a separator line.
      /// </summary>
      private static void CreateTableRowAllModules(ref StreamWriter sw)
      {
         String TextBuffer = String.Empty;
         string directory = Path.GetDirectoryName(Assembly.GetAssembly(typeof(NsdbFileViewModel)).Location);

         try
         {
            if (Path.IsPathRooted(Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessDataText))
            {
               TextBuffer = Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessDataText;
            }
            else
            {
               TextBuffer = directory + "\\" + Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessDataText;
            }
            // When the file is missing, the error is traced and logged, then a plain Exception is
            // thrown. The IOException handler below does not catch it, nor does the one in
            // CreateTextFile, so it reaches the caller after the writer is closed.
            if (!File.Exists(TextBuffer))
            {
               string errmsg = string.Format("NSDB - Textfile {0} is not exist.",
                  Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessDataText);
               Trace.WriteLine(errmsg);
               log.Error(string.Format("NsdbTextGenerator: {0}", errmsg));

               // Signalisiert wird der IO-Modul-File nicht Vorhanden.
               throw new Exception(errmsg);
            }
            // The modules dictionary is keyed by number. The loop below reads it with keys 1 to
            // Count.
            Dictionary<int, LBusModulesOutput> modulesInOutdata = CurrTextFieldParser.CreateModuleStruct(TextBuffer);


            // All IOModules
            TextBuffer = String.Empty;
            // A key in 1..Count that is missing makes the indexer throw KeyNotFoundException. For
            // example, keys {1, 2, 4} with Count 3 fail on key 3.
            for(int ioModulesNr=1; ioModulesNr <= modulesInOutdata.Count; ioModulesNr++)
            {
               TextBuffer = String.Format("|{0, -8}", modulesInOutdata[ioModulesNr].ModulId.ToString());
               TextBuffer += String.Format("|{0, -8}", modulesInOutdata[ioModulesNr].ItemNumber.ToString());

               // 1. Line IO-Module general parameters
               TextBuffer += String.Format("|{0, -25}", modulesInOutdata[ioModulesNr].ModulName);

               // 1. Line OutputBytes
               String textBufOut = String.Empty;
               // A module without an output data type gets a blank 48-character block, so its
               // input data still starts at column 92 like the others.
               if (!String.IsNullOrEmpty(modulesInOutdata[ioModulesNr].OutputBytes.DataType))
               {
                  textBufOut = String.Format("|{0, -9}", modulesInOutdata[ioModulesNr].OutputBytes.DataType);
                  textBufOut += String.Format("|{0, -14}", modulesInOutdata[ioModulesNr].OutputBytes.Name);
                  textBufOut += String.Format("|{0, -22}", modulesInOutdata[ioModulesNr].OutputBytes.Offset);
               }
               else
               {
                  textBufOut = String.Format("|{0, -47}",""); 
               }
               TextBuffer += String.Format("{0}", textBufOut);

               // 1. Line InputBytes
               for (int index = 1; index <= modulesInOutdata[ioModulesNr].InputBytes.Count; index++)
               {
                  // Input bytes are also read with keys 1 to Count. A module with no input bytes
                  // ends its row after the output block.
                  textBufOut = String.Empty;
                  // Each input after the first starts a new physical line inside the same
                  // WriteLine. It is indented by '|' plus 91 spaces, which is 92 = 44 + 48
                  // characters, so it lands under the input column.
                  if (index > 1) 
                  { 
                     TextBuffer += String.Format("\r\n|{0, -91}", textBufOut);
                  }

                  // 2. Line IO-Module general parameters
                  textBufOut = String.Format("|{0,-9}", modulesInOutdata[ioModulesNr].InputBytes[index].DataType);
                  textBufOut += String.Format("|{0,-14}", modulesInOutdata[ioModulesNr].InputBytes[index].Name);
                  // The offset is the last field on the line, so it is not padded.
                  textBufOut += String.Format("|{0}", modulesInOutdata[ioModulesNr].InputBytes[index].Offset);
                  
                  // write result
                  TextBuffer += String.Format("{0}", textBufOut);
               }
               // Writes the module's row, including any embedded line breaks, and then its own
               // separator.
               sw.WriteLine("{0}", TextBuffer);
               CreateDefaultSeparatorline(ref sw);
            }
         }
         catch(IOException e)
         {
            // An IOException while reading the module file is logged and not rethrown. The report
            // keeps whatever rows were already written.
            Trace.WriteLine(">>>>>>NsdbTextGenerator terminated.");
            log.Error("NsdbTextGenerator: Nsdb-Textfile opening failed.", e);
         }
      }
   }
}
