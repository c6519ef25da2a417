/*
 * Builds a landscape PDF report with MigraDoc: a title and file name, then for each NSDB a heading
 * and five tables, rendered and saved in one step. CreateReport sets up the document, base style
 * and footer; AddNsdb fills the sections; Heading and AddTable format the parts. Any exception
 * while building, rendering or saving is logged and returned as false, so callers never see it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    /// <summary>
    /// PDF report of an NSDB file: per NSDB the header with both checksums, the L-Bus modules,
    /// the ports, the PV names and the signals.
    /// </summary>
    public static class NsdbPdfReportGenerator
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection.
        /// </summary>
        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Writes the report to outputFile; false when it could not be rendered or saved.</summary>
        public static bool CreateReport(string outputFile, NSDBCollection nsdbCollection, string nsdbFilename)
        {
            try
            {
                var document = new Document();
                document.Info.Title = "NSDB Report - " + nsdbFilename;
                document.Info.Subject = "NSDB Report";
                // Changing Normal sets the font for every paragraph and table that does not
                // override it.
                var style = document.Styles["Normal"];
                style.Font.Name = "Arial";
                style.Font.Size = 9;

                var section = document.AddSection();
                section.PageSetup.Orientation = Orientation.Landscape;
                // The primary footer repeats on every page; only the file name without its
                // directory is shown, and a null name gives an empty one.
                section.Footers.Primary.AddParagraph("NSDB Report " + Path.GetFileName(nsdbFilename ?? "") + ", " + DateTime.Now.ToString("dd.MM.yyyy HH:mm"));

                var title = section.AddParagraph("NSDB Report");
                title.Format.Font.Size = 16;
                title.Format.Font.Bold = true;
                // The body shows the full name as given, or "(unnamed)" for null or empty.
                section.AddParagraph(String.IsNullOrEmpty(nsdbFilename) ? "(unnamed)" : nsdbFilename);

                // All NSDBs share one section, so each follows the previous one without a forced
                // page break.
                foreach (var nsdb in nsdbCollection.NSDBList)
                    AddNsdb(section, nsdb);

                // The true argument asks for Unicode text encoding; RenderDocument must run before
                // PdfDocument can be saved.
                var renderer = new PdfDocumentRenderer(true) { Document = document };
                renderer.RenderDocument();
                renderer.PdfDocument.Save(outputFile);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("NSDB report could not be created", ex);
                return false;
            }
        }

        static void AddNsdb(Section section, NSDB nsdb)
        {
            Heading(section, nsdb.NSDBIdent);
            // The header table has no heading row; its first column takes labels 0 to 9 of
            // NsdbHeader, one row per header field.
            var labels = NsdbTextfileModuleDefinitions.NsdbHeader;
            AddTable(section, new[] { 5.0, 8.0 }, null, new List<string[]>
            {
                new[] { labels[0], nsdb.SafetyCSumStr }, new[] { labels[1], nsdb.CSumStr }, new[] { labels[2], nsdb.NSDBLength },
                new[] { labels[3], nsdb.Version }, new[] { labels[4], nsdb.WebServerVersion }, new[] { labels[5], nsdb.Datum },
                new[] { labels[6], nsdb.BaseCycle.ToString() }, new[] { labels[7], nsdb.DeviceAddress.ToString() },
                new[] { labels[8], nsdb.Vehicle }, new[] { labels[9], nsdb.IOStationNumber }
            });

            Heading(section, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[1]);
            // Slot is the list index plus one, the same 1-based numbering PVName.LBusSlotNr shows.
            AddTable(section, new[] { 1.5, 2.0, 6.0, 4.0, 9.0 }, new[] { "Slot", "ID", "Name", "Order number", "Configuration data" },
                nsdb.Station.ModuleList.Select((m, i) => new[] { (i + 1).ToString(), m.TypeID.ToString(), m.TypeName, m.OrderNumber, EAModuleHelper.ConvertParam2String(m.Parameters) }).ToList());

            Heading(section, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[2]);
            // One row per port in sorted order with twelve columns; the SDT column reads "yes" or
            // "no".
            AddTable(section, new[] { 2.0, 1.5, 2.0, 1.5, 1.5, 3.0, 1.5, 1.5, 1.5, 1.5, 1.5, 2.5 },
                new[] { "Address", "Bytes", "Type", "STS", "SDT", "SMI", "UDV", "Ttx", "Trx", "Nrx", "Tguard", "CMThr" },
                nsdb.PC.SortedPortList.Select(p => new[] { p.Address.ToString(), p.ByteLength.ToString(), p.Type.ToString(), p.STSBaseCycles.ToString(),
                    p.SDTv2Checked ? "yes" : "no", p.SDT_SMI.ToString(), p.SDT_UDV.ToString(), p.SDT_Ttx_period.ToString(), p.SDT_Trx_period.ToString(),
                    p.SDT_Nrx_safe.ToString(), p.SDT_Tguard.ToString(), p.SDT_CMThr.ToString() }).ToList());

            Heading(section, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[4]);
            // SelectMany flattens the PV names of all ports into one table, and the port address
            // in the first column groups them; Slot and Offset show "-" for unconnected PV names.
            AddTable(section, new[] { 1.5, 6.0, 1.8, 3.0, 1.5, 1.8, 3.0, 1.8, 1.8 },
                new[] { "Port", "PV name", "Bit", "Data type", "Bits", "CV", "Failsafe", "Slot", "Offset" },
                nsdb.PC.SortedPortList.SelectMany(p => p.SortedPVNames.Select(pv => new[] { p.Address.ToString(), pv.Name, pv.BitOffset.ToString(), pv.DataTypeName,
                    pv.BitLength.ToString(), pv.CVOffsetStr, pv.FailsafeStr, pv.LBusSlotNr, pv.LBusOffset })).ToList());

            // Signals come after PV names, although their label index is lower; rows are flattened
            // per port the same way.
            Heading(section, NsdbTextfileModuleDefinitions.NsdbHeaderLabels[3]);
            AddTable(section, new[] { 1.5, 1.8, 3.0, 1.5, 5.0, 4.0, 1.8, 2.0 },
                new[] { "Port", "Bit", "Data type", "Bits", "Signal", "Group", "CV", "Cycle" },
                nsdb.PC.SortedPortList.SelectMany(p => p.SortedSignals.Select(s => new[] { p.Address.ToString(), s.BitOffset.ToString(), s.DataTypeName,
                    s.BitLength.ToString(), s.SignalName, s.SignalGroupName, s.CVOffsetStr, s.CycleTime.ToString() })).ToList());
        }

        static void Heading(Section section, string text)
        {
            var p = section.AddParagraph(text);
            p.Format.Font.Size = 12;
            p.Format.Font.Bold = true;
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.2cm";
        }

        /// <summary>
        /// The number of widths sets the column count, so each header and row must have at most
        /// that many cells; every caller passes matching counts.
        /// </summary>
        static void AddTable(Section section, double[] widthsCm, string[] headers, IList<string[]> rows)
        {
            var table = section.AddTable();
            table.Borders.Width = 0.5;
            foreach (var w in widthsCm)
                table.AddColumn(Unit.FromCentimeter(w));
            // A null headers array omits the heading row, as for the NSDB header table.
            if (headers != null)
            {
                var hr = table.AddRow();
                // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
                // continues on.
                hr.HeadingFormat = true;
                hr.Format.Font.Bold = true;
                for (int i = 0; i < headers.Length; i++)
                    hr.Cells[i].AddParagraph(headers[i]);
            }
            // An empty row list yields a table with only the heading row.
            foreach (var r in rows)
            {
                var row = table.AddRow();
                for (int i = 0; i < r.Length; i++)
                    row.Cells[i].AddParagraph(r[i] ?? "");
            }
        }
    }
}
