/*
 * Builds the PDF report with MigraDoc from one TRDP device. CreateReport defines the named styles,
 * sets up one section with a green header band and a page-numbered footer, then appends the
 * chapters in a fixed order and renders and saves the file. Each chapter writes a Heading1
 * paragraph and passes string rows to AddTable, which owns all table layout and shading. Missing
 * arrays and null entries in the device are read as empty, so a chapter then shows a notice, shows
 * a header-only table or is left out, depending on the chapter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Builds the PDF report of a TRDP slave device: header data, data sets with their elements,
    /// com parameters, bus interfaces with their telegrams and parameters, L-Bus devices and the
    /// I/O mappings. It reads only the device entity and uses no WPF types, so it also runs where
    /// no WPF exists. Layout and colours follow the I/O station report.
    /// </summary>
    public static class TrdpPdfReportGenerator
    {
        /// <summary>
        /// Shared green, used both as the header band's shading and as the Heading1 text colour, so
        /// changing it recolours both.
        /// </summary>
        private static readonly Color BandColor = new Color(118, 176, 67);

        /// <summary>
        /// Writes the report of device to outputPdf; sourceName is shown as the report's origin.
        /// </summary>
        public static bool CreateReport(string outputPdf, Device device, string sourceName)
        {
            // One document with a single section: every chapter below is appended to that same
            // section, and the footer's page count relies on there being only this one section.
            var document = new Document();
            document.Info.Title = "TRDP Report - " + sourceName;
            document.Info.Subject = "TRDP Report";
            DefineStyles(document);

            Section section = document.AddSection();
            InitPages(section, sourceName);

            // The chapters appear in the report in the order of these calls, each opening with its
            // own Heading1, so reordering the calls reorders the report.
            CreateGeneralInformation(section, device, sourceName);
            CreateDataSets(section, device);
            CreateComParameters(section, device);
            CreateBusInterfaces(section, device);
            CreateLBus2Devices(section, device);
            CreateMappings(section, device);

            // The true argument makes PdfSharp's renderer write Unicode text, which the header's ▪
            // sign and non-Latin names in the device need. RenderDocument has to run before
            // PdfDocument holds any pages to save.
            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(outputPdf);
            // True is the only value returned: a failure to render or to write outputPdf leaves
            // this method as an exception, since nothing here catches it.
            return true;
        }

        private static void DefineStyles(Document document)
        {
            // Normal is MigraDoc's base style, so the Arial 9 pt set here is inherited by every
            // style added below unless that style overrides size or weight.
            Style style = document.Styles["Normal"];
            style.Font.Name = "Arial";
            style.Font.Size = 9;

            style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Size = 8;

            // TableHeader derives from Table, so header cells get 8 pt Arial in bold.
            style = document.Styles.AddStyle("TableHeader", "Table");
            style.Font.Bold = true;

            style = document.Styles.AddStyle("FooterText", "Normal");
            style.Font.Size = 8;

            style = document.Styles.AddStyle("HeaderText", "Normal");
            style.Font.Size = 12;

            // Heading1 and Heading2 are MigraDoc's built-in styles and are changed in place rather
            // than added.
            style = document.Styles["Heading1"];
            style.Font.Size = 16;
            style.Font.Bold = true;
            style.Font.Color = BandColor;
            style.ParagraphFormat.SpaceBefore = "6mm";
            style.ParagraphFormat.SpaceAfter = "3mm";

            style = document.Styles["Heading2"];
            style.Font.Size = 11;
            style.Font.Bold = true;
            style.ParagraphFormat.SpaceBefore = "4mm";
            style.ParagraphFormat.SpaceAfter = "2mm";
        }

        /// <summary>
        /// Green header band with the report title, footer with the source name and page numbers.
        /// </summary>
        private static void InitPages(Section section, string sourceName)
        {
            // A bare number is a size in points, so the top and bottom margins are 80 pt and 70
            // pt, while the side margins are given as strings with their unit.
            section.PageSetup.TopMargin = 80;
            section.PageSetup.BottomMargin = 70;
            section.PageSetup.LeftMargin = "2cm";
            section.PageSetup.RightMargin = "2cm";

            // Primary header and footer are the ones shown on every page, since no separate
            // first-page or even-page header is set.
            Paragraph header = section.Headers.Primary.AddParagraph();
            header.Style = "HeaderText";
            header.Format.Alignment = ParagraphAlignment.Right;
            header.Format.Shading.Color = BandColor;
            header.Format.Font.Color = Colors.White;
            header.AddText("LION TRDP Slave ▪ Configuration Report");

            Paragraph footer = section.Footers.Primary.AddParagraph();
            footer.Style = "FooterText";
            // A null source name leaves only the page numbers; with "plant.xml" on page 3 of 12
            // the footer reads "plant.xml    3/12".
            footer.AddText((sourceName ?? string.Empty) + "    ");
            footer.AddPageField();
            footer.AddText("/");
            // SectionPagesField counts the pages of this section, which is the whole report
            // because the document has just one section.
            footer.AddSectionPagesField();
        }

        private static void CreateGeneralInformation(Section section, Device device, string sourceName)
        {
            section.AddParagraph("TRDP Slave Configuration", "Heading1");
            // Two-column label and value rows; a null value from the device still gives an empty
            // cell, because AddTable writes null as empty text.
            var rows = new List<string[]>
            {
                new[] { "Source", sourceName ?? string.Empty },
                new[] { "Report created", DateTime.Now.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) },
                new[] { "Type", device.Type },
                new[] { "Host name", device.HostName },
                new[] { "Leader name", device.LeaderName },
            };
            // Printed as type and major.minor, so type "X" with versions 2 and 1 shows as "X 2.1".
            if (device.TargetDeviceType != null)
                rows.Add(new[] { "Target device", string.Format("{0} {1}.{2}", device.TargetDeviceType.Type, device.TargetDeviceType.MajorVersion, device.TargetDeviceType.MinorVersion) });
            var config = device.LBus2Config;
            // The configuration and each of its optional parts may be null; each part adds its
            // rows only when present.
            if (config?.TdbVersion != null)
            {
                var v = config.TdbVersion;
                rows.Add(new[] { "TDB version", string.Format("{0}.{1}", v.MajorVersion, v.MinorVersion) });
                rows.Add(new[] { "Configuration name", v.ConfigurationName });
                rows.Add(new[] { "Description", v.Description });
                // Day, month, hour and minute are padded to two digits and the year to four, so
                // single digits such as 5 show as "05".
                rows.Add(new[] { "Date", string.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}", v.Day, v.Month, v.Year, v.Hour, v.Minute) });
            }
            if (config?.FileProtection != null)
            {
                // Both checksums are printed as eight upper-case hex digits, so 255 shows as
                // 0x000000FF.
                rows.Add(new[] { "Safety checksum", string.Format("0x{0:X8}", config.FileProtection.SafetyChecksum) });
                rows.Add(new[] { "Checksum", string.Format("0x{0:X8}", config.FileProtection.Sil0Checksum) });
            }
            // Only the first diagnostics entry is reported, and a data set id of 0 is read as no
            // diagnostic data set at all.
            var diagnostic = config?.Diagnostics?.FirstOrDefault();
            if (diagnostic != null && diagnostic.DatasetId != 0)
                rows.Add(new[] { "Diagnostic data set", diagnostic.DatasetId.ToString() });
            // Passing null as the header gives a plain label/value list without a grey header row.
            AddTable(section, new[] { "4cm", "13cm" }, null, rows);
        }

        private static void CreateDataSets(Section section, Device device)
        {
            section.AddParagraph("Data Sets", "Heading1");
            // A null or empty array prints a notice instead of any table; null entries inside a
            // non-empty array are simply skipped.
            if (device.DataSets == null || device.DataSets.Length == 0)
            {
                section.AddParagraph("No data sets defined.");
                return;
            }
            foreach (var ds in device.DataSets.Where(d => d != null))
            {
                section.AddParagraph(string.Format("[{0}] {1}", ds.Id, ds.Name), "Heading2");
                // The number column counts from 1 in array order, and Scale uses the invariant
                // culture so 0.5 prints with a dot on any system. A data set with null Elements
                // still gets its heading and a header-only table.
                var rows = (ds.Elements ?? new Element[0]).Select((e, i) => new[]
                {
                    (i + 1).ToString(), e.Name, e.Type, e.ArraySize.ToString(), e.Offset.ToString(), e.Unit, e.Scale.ToString(CultureInfo.InvariantCulture)
                });
                // Seven widths for the seven values of each row; AddTable drops any value beyond
                // the number of widths.
                AddTable(section, new[] { "1cm", "4.5cm", "2.5cm", "1.8cm", "1.8cm", "2.2cm", "2.2cm" },
                    new[] { "No.", "Element", "Type", "Array", "Offset", "Unit", "Scale" }, rows);
            }
        }

        private static void CreateComParameters(Section section, Device device)
        {
            section.AddParagraph("Com Parameters", "Heading1");
            // Unlike data sets, a missing or empty array here gives a header-only table rather
            // than a notice.
            var rows = (device.ComParameters ?? new ComParameter[0]).Where(c => c != null).Select(c => new[]
            {
                c.Id.ToString(), c.QualityOfService.ToString(), c.TimeToLive.ToString(), c.Retries.ToString()
            });
            AddTable(section, new[] { "3cm", "3cm", "3cm", "3cm" }, new[] { "Id", "QoS", "TTL", "Retries" }, rows);
        }

        private static void CreateBusInterfaces(Section section, Device device)
        {
            section.AddParagraph("Bus Interfaces", "Heading1");
            if (device.BusInterfaces == null || device.BusInterfaces.Length == 0)
            {
                section.AddParagraph("No bus interfaces defined.");
                return;
            }
            foreach (var bi in device.BusInterfaces.Where(b => b != null))
            {
                section.AddParagraph(string.Format("{0} (network {1})", bi.Name, bi.NetworkId), "Heading2");
                var rows = new List<string[]>
                {
                    new[] { "Host IP", bi.HostIP },
                    new[] { "Leader IP", bi.LeaderIP },
                };
                // The process and the two com parameter rows are added only for the parts the
                // interface has, so the table can have just the two IP rows.
                if (bi.TrdpProcess != null)
                    rows.Add(new[] { "Process", string.Format("cycle {0}, priority {1}, traffic shaping {2}, blocking {3}", bi.TrdpProcess.CycleTime, bi.TrdpProcess.Priority, bi.TrdpProcess.TrafficShaping, bi.TrdpProcess.Blocking) });
                if (bi.PDComParameter != null)
                {
                    var pd = bi.PDComParameter;
                    rows.Add(new[] { "PD com parameter", string.Format("timeout {0}, validity {1}, TTL {2}, QoS {3}, marshall {4}, port {5}", pd.TimeoutValue, pd.ValidityBehavior, pd.TimeToLive, pd.QualityOfService, pd.Marshall, pd.Port) });
                }
                if (bi.MDComParameter != null)
                {
                    var md = bi.MDComParameter;
                    rows.Add(new[] { "MD com parameter", string.Format("confirm {0}, reply {1}, connect {2}, TTL {3}, QoS {4}, retries {5}, {6}, marshall {7}, UDP {8}, TCP {9}, sessions {10}", md.ConfirmTimeout, md.ReplyTimeout, md.ConnectTimeout, md.TimeToLive, md.QualityOfService, md.Retries, md.Protocol, md.Marshall, md.UdpPort, md.TcpPort, md.NumberOfSessions) });
                }
                AddTable(section, new[] { "3.5cm", "13.5cm" }, null, rows);

                // An interface without telegrams gets no telegram table, and the loop goes on to
                // the next interface.
                var telegrams = (bi.Telegrams ?? new Telegram[0]).Where(t => t != null).ToList();
                if (telegrams.Count == 0)
                    continue;
                var telegramRows = telegrams.Select(t => new[]
                {
                    t.Name, t.ComId.ToString(), t.DataSetId.ToString(), t.ComParameterId.ToString(), t.Type.ToString(), TelegramParameters(t), SdtParameters(t)
                });
                AddTable(section, new[] { "2.6cm", "1.6cm", "1.6cm", "1.3cm", "1.5cm", "4.4cm", "4cm" },
                    new[] { "Telegram", "Com-ID", "Data set", "Com par.", "Type", "Parameters", "Sources / destinations" }, telegramRows);
            }
        }

        /// <summary>
        /// When a telegram has both, the PD parameters are shown and the MD ones are not; with
        /// neither, the cell is empty.
        /// </summary>
        private static string TelegramParameters(Telegram t)
        {
            if (t.PDParameter != null)
                return string.Format("PD: cycle {0}, timeout {1}, validity {2}, redundant {3}, marshall {4}", t.PDParameter.Cycle, t.PDParameter.Timeout, t.PDParameter.ValidityBehavior, t.PDParameter.Redundant, t.PDParameter.Marshall);
            if (t.MDParameter != null)
                return string.Format("MD: confirm {0}, reply {1}, {2}, marshall {3}", t.MDParameter.ConfirmTimeout, t.MDParameter.ReplyTimeout, t.MDParameter.Protocol, t.MDParameter.Marshall);
            return string.Empty;
        }

        private static string SdtParameters(Telegram t)
        {
            var parts = new List<string>();
            // Each source and then each destination becomes one part, joined by newlines into a
            // single cell; sources print Uri1, destinations Uri.
            foreach (var s in t.Sources ?? new Source[0])
                parts.Add(string.Format("source {0} {1} {2}{3}", s.Id, s.Name, s.Uri1, Sdt(s.SdtParameter)));
            foreach (var d in t.Destinations ?? new Destination[0])
                parts.Add(string.Format("destination {0} {1} {2}{3}", d.Id, d.Name, d.Uri, Sdt(d.SdtParameter)));
            return string.Join("\n", parts);
        }

        private static string Sdt(SdtParameter sdt)
        {
            // An SMI of 0 is read as no SDT, so nothing is appended; otherwise the text starts
            // with a space so that it follows the URI in the same line.
            if (sdt == null || sdt.Smi1 == 0)
                return string.Empty;
            return string.Format(" SDT: SMI {0}, SMI2 {1}, UDV {2}, rx {3}, tx {4}, nrx {5}, guard {6}, cmthr {7}", sdt.Smi1, sdt.Smi2, sdt.Udv, sdt.RxPeriod, sdt.TxPeriod, sdt.NRxsafe, sdt.NGuard, sdt.CmThr);
        }

        private static void CreateLBus2Devices(Section section, Device device)
        {
            var config = device.LBus2Config;
            section.AddParagraph("L-Bus Devices", "Heading1");
            // The device table is written even when there are no devices, and then shows only its
            // header row.
            var devices = (config?.LBus2Devices ?? new LBus2Device[0]).Where(d => d != null);
            AddTable(section, new[] { "2cm", "3cm", "12cm" }, new[] { "Slot", "Device", "Parameter" },
                devices.Select(d => new[] { d.Slot.ToString(), d.DeviceID.ToString(), d.Parameter }));

            // The module list is a Heading2 subsection written only when at least one non-null
            // entry exists.
            var modules = (config?.ModuleInformations ?? new ModuleInformation[0]).Where(m => m != null).ToList();
            if (modules.Count > 0)
            {
                section.AddParagraph("Module Information", "Heading2");
                AddTable(section, new[] { "2cm", "4cm", "11cm" }, new[] { "Module", "Article", "Description" },
                    modules.Select(m => new[] { m.ModuleId.ToString(), m.ArticleNumber, m.Description }));
            }
        }

        private static void CreateMappings(Section section, Device device)
        {
            var config = device.LBus2Config;
            section.AddParagraph("I/O Mappings", "Heading1");
            var rows = new List<string[]>();
            // Plain and safe mappings share one table, told apart by the Kind column: plain ones
            // come first, and each element mapping is one row under its mapping's Com-ID. A
            // mapping whose element list is null adds no rows.
            foreach (var iom in (config?.IoMappings ?? new IoMapping[0]).Where(m => m != null))
                foreach (var em in iom.ElementMappings ?? new ElementMapping[0])
                    rows.Add(new[] { iom.ComID.ToString(), "I/O", em.DatasetElementIdx.ToString(), em.IoSlot.ToString(), em.IoOffset.ToString() });
            foreach (var siom in (config?.SafeIoMappings ?? new SafeIoMapping[0]).Where(m => m != null))
                foreach (var em in siom.SafeElementMappings ?? new SafeElementMapping[0])
                    rows.Add(new[] { siom.ComID.ToString(), "Safe I/O", em.DatasetElementIdx.ToString(), em.IoSlot.ToString(), em.IoOffset.ToString() });
            // With no rows from either kind the chapter ends with a notice instead of an empty
            // table.
            if (rows.Count == 0)
            {
                section.AddParagraph("No mappings defined.");
                return;
            }
            AddTable(section, new[] { "3cm", "3cm", "3cm", "3cm", "3cm" }, new[] { "Com-ID", "Kind", "Element", "Slot", "Bit offset" }, rows);
        }

        /// <summary>
        /// A table with the given column widths, an optional grey header row and rows shaded in
        /// turn.
        /// </summary>
        private static void AddTable(Section section, string[] widths, string[] header, IEnumerable<string[]> rows)
        {
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Width = 0.25;
            table.Borders.Color = Colors.LightGray;
            // One column per width; header and row values are placed by index, so the widths
            // decide how many cells a row can fill.
            foreach (var width in widths)
                table.AddColumn(width).Format.Alignment = ParagraphAlignment.Left;

            if (header != null)
            {
                Row head = table.AddRow();
                // HeadingFormat makes MigraDoc repeat this row at the top of every page a long
                // table runs onto.
                head.HeadingFormat = true;
                head.Shading.Color = Colors.LightGray;
                // The header must have no more entries than widths, because the row has one cell
                // per column.
                for (int i = 0; i < header.Length; i++)
                    head.Cells[i].AddParagraph(header[i]).Style = "TableHeader";
            }

            int ctr = 0;
            foreach (var values in rows)
            {
                Row row = table.AddRow();
                // Data rows alternate white and light grey (240, 240, 240), beginning with white;
                // the counter covers data rows only, so the header does not shift the pattern.
                row.Shading.Color = ctr++ % 2 == 0 ? Colors.White : new Color(240, 240, 240);
                // Values beyond the column count are dropped, fewer values leave the trailing
                // cells empty, and null values become empty text.
                for (int i = 0; i < values.Length && i < widths.Length; i++)
                    row.Cells[i].AddParagraph(values[i] ?? string.Empty);
            }
            // An empty paragraph after each table keeps it apart from the next heading or table.
            section.AddParagraph();
        }
    }
}
