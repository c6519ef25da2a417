using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    /// <summary>
    /// Reads the L-Bus I/O module table (Settings.ProcessDataText). Semicolon separated, '#'
    /// starts a comment line; columns: ModulId;ItemNumber;ModulName;Direction (O or I);
    /// DataType;Name;Offset. Rows of one module (same ModulId and ItemNumber) follow each other;
    /// its O row is the output description, its I rows the inputs in order.
    /// </summary>
    public static class CurrTextFieldParser
    {
        /// <summary>The modules keyed 1..Count in file order; input descriptions keyed 1..n.</summary>
        public static Dictionary<int, LBusModulesOutput> CreateModuleStruct(string path)
        {
            var modules = new Dictionary<int, LBusModulesOutput>();
            using (var parser = new TextFieldParser(path))
            {
                parser.SetDelimiters(";");
                parser.CommentTokens = new[] { "#" };
                parser.TrimWhiteSpace = true;
                LBusModulesOutput current = null;
                while (!parser.EndOfData)
                {
                    var f = parser.ReadFields();
                    if (f == null || f.Length < 7)
                        continue;
                    int id = int.Parse(f[0]);
                    int item = int.Parse(f[1]);
                    if (current == null || current.ModulId != id || current.ItemNumber != item)
                    {
                        current = new LBusModulesOutput { ModulId = id, ItemNumber = item, ModulName = f[2] };
                        modules.Add(modules.Count + 1, current);
                    }
                    var bytes = new LBusModulesBytes { DataType = f[4], Name = f[5], Offset = f[6] };
                    if (String.Equals(f[3], "O", StringComparison.OrdinalIgnoreCase))
                        current.OutputBytes = bytes;
                    else
                        current.InputBytes.Add(current.InputBytes.Count + 1, bytes);
                }
            }
            return modules;
        }
    }
}
