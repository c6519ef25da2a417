/*
 * Builds a PDF configuration report for an I/O station with MigraDocCore and writes it to disk.
 * CreateReport is the only public entry point. It defines the named styles, then creates three
 * sections in a fixed order: a cover page, the report body and a closing contact page. Private
 * helpers fill each section by adding paragraphs, tables, text frames and images to the section
 * they receive. The body is filled in sequence with general information, configuration information
 * and station composition, and the composition threads a running position number through one table
 * per line. Images are read from a folder beside this assembly, and rendering failures are shown
 * in a message box and returned as false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Model;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Globalization;
using static MoreLinq.Extensions.DistinctByExtension;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public static class IodbPdfReportGenerator
    {
        /// <summary>
        /// Creates the report file. Returns true, if successful, returns false, if report file could not be created.
        /// </summary>
        /// <param name="outputFile">Path to output file</param>
        /// <param name="iodb">Used IO-Station</param>
        /// <param name="iodbFilename">Inital file name</param>
        /// <param name="systemWeight">Calculated total weight of the IO-Station</param>
        /// <param name="systemPowerConsumption">Calculated power consumption of the IO-Station</param>
        /// <param name="LineInfos">Calculated line infos</param>
        /// <returns></returns>
        public static bool CreateReport(string outputFile, IodbContainer iodb, string iodbFilename, double systemWeight, double systemPowerConsumption, ObservableCollection<LineInfo> LineInfos)
        {
            // The timestamp is taken once and passed down, so the creation date in the general
            // information table is the moment report building began, not the moment of rendering.
            DateTime current = DateTime.Now;
            // Images are loaded from the Images folder this module ships next to its assembly. The
            // trailing separator lets the file names be appended directly.
            Assembly thisAssembly = Assembly.GetAssembly(typeof(IodbPdfReportGenerator));
            string path = Path.GetDirectoryName(thisAssembly.Location);
            path = Path.Combine(path, "Images") + Path.DirectorySeparatorChar;

            // Styles are defined before any section is filled, because the helpers assign styles
            // such as "Heading2", "NormalValue" and "FooterText" by name only.
            Document document = new Document();
            document.Info.Title = "IODB Report - " + iodbFilename;
            document.Info.Subject = "IODB Report";
            DefineStyles(document);

            // All three sections exist before any is filled, and the order they are added in fixes
            // the page order of the PDF: cover, body, closing page. Each helper gets only its own
            // section, so page setup, headers and footers stay apart.
            Section sectionFirst = document.AddSection();
            Section sectionIodb = document.AddSection();
            Section sectionLast = document.AddSection();
            // With zero left, right and top margins, the cover image starts at the page corner.
            // The bottom margin is a plain number and is therefore in points.
            sectionFirst.PageSetup.LeftMargin = 0;
            sectionFirst.PageSetup.RightMargin = 0;
            sectionFirst.PageSetup.TopMargin = 0;
            sectionFirst.PageSetup.BottomMargin = 70;

            CreateFirstPage(path, sectionFirst);

            // The body's page layout, footer and header are set up before any body content is
            // added.
            InitIodbPages(iodbFilename, path, sectionIodb);

            // General information, configuration information and composition are appended to the
            // same section in this order. The configuration part ends with a page break, so the
            // composition always starts on a new page.
            CreateGeneralInformation(iodb, current, sectionIodb);

            CreateConfigurationInformation(iodb, systemWeight, systemPowerConsumption, sectionIodb);

            CreateIoStationComposition(iodb, LineInfos, sectionIodb);

            CreateLastPage(path, sectionLast);


            // The true argument requests Unicode text encoding, which the report needs for
            // characters such as "²", "▪", "■" and "•". Everything above runs outside the try
            // block, so an exception while building the document, such as too few lines in the
            // station, reaches the caller instead of producing a false return.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);

            try
            {
                renderer.Document = document;
                renderer.RenderDocument();
                // The rendered PDF is first written to outputFile. The next two lines write it
                // again to the same path with the extension changed to .pdf, which is the
                // identical path when outputFile already ends in .pdf.
                renderer.PdfDocument.Save(outputFile);
                string siofilename = Path.ChangeExtension(outputFile, ".pdf");
                renderer.Save(siofilename);
                
                return true;
            }
            catch (Exception e)
            {
                // Any exception from rendering or from either save, such as a target file locked
                // by another program, is shown to the user and turned into a false result. The
                // exception is not rethrown.
                ShowError("Report could not be created : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Kept apart from CreateReport so the report itself can be built where no message box
        /// exists.
        /// </summary>
        private static void ShowError(string message)
        {
            // MessageBox.Show blocks until the user dismisses it, so CreateReport returns false
            // only after that.
            System.Windows.MessageBox.Show(message);
        }

        private static void CreateImage()
        {
        }

        /// <summary>
        /// Defines the styles used in the IODB report.
        /// </summary>
        /// <param name="document">IODB report document.</param>
        static void DefineStyles(Document document)
        {
            // Style.Normal.
            Style style = document.Styles["Normal"];
            // Every style added below derives from "Normal" through the second AddStyle argument.
            // Sizes given as numbers and sizes given as "pt" strings are both in points.
            style.Font.Name = "Arial";
            style.Font.Size = 10;

            // Style.Table.
            style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 10;

            // Style.NormalValue
            style = document.Styles.AddStyle("NormalValue", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            // NormalValue goes on the value column of every two-column label/value table, in
            // CreateParameterEntry and in the line dimension table.
            style.Font.Color = Colors.Black;

            // Style.TableHeader.
            style = document.Styles.AddStyle("TableHeader", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            // TableHeader is set on the heading row of each device table.
            style.Font.Bold = true;

            // Style.Footer.
            style = document.Styles.AddStyle("FooterText", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 8;

            // Style.Header.
            style = document.Styles.AddStyle("HeaderText", "Normal");
            style.Font.Name = "Arial";
            // HeaderText styles the title in the shaded header band at the top of every body page.
            style.Font.Size = 12;
            style.Font.Bold = false;

            // Style.CountryText.
            style = document.Styles.AddStyle("CountryText", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            // CountryText marks each country heading in the contact list on the closing page.
            style.Font.Bold = true;

            // Style.FirstPageText.
            style = document.Styles.AddStyle("FirstPageText", "Normal");
            style.Font.Name = "Arial";
            // FirstPageText and Heading1 style the two title lines that overlay the cover image.
            style.Font.Size = "15pt";
            style.Font.Bold = false;

            // Style.UrlText
            style = document.Styles.AddStyle("UrlText", "Normal");
            style.Font.Name = "Arial";
            // UrlText styles the single line in the lower text frame of the closing page.
            style.Font.Size = "26pt";
            style.Font.Bold = true;

            // Style.HeaderMark.
            style = document.Styles.AddStyle("HeaderMark", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = "28pt";
            // This RGB value is the same one used to shade the body header band. HeaderMark styles
            // the single "■" mark on the cover.
            style.Font.Color = new Color(118, 176, 67);
            style.Font.Bold = true;

            // Heading1
            style = document.Styles["Heading1"];
            // Heading1, Heading2 and Heading3 are built-in MigraDoc styles, so they are fetched
            // and changed rather than added. Heading2 titles each body part, and Heading3 titles
            // each line block.
            style.Font.Name = "Arial";
            style.Font.Size = "26pt";
            style.Font.Bold = true;

            style = document.Styles["Heading2"];
            style.Font.Name = "Arial";
            style.Font.Size = "12pt";
            style.Font.Bold = true;

            // Heading3
            style = document.Styles["Heading3"];
            style.Font.Name = "Arial";
            style.Font.Size = "10pt";
            style.Font.Bold = true;
        }

        /// <summary>
        /// Create the line summary for the first section of the IODB-Report.
        /// </summary>
        /// <param name="line">Line to create summary for.</param>
        /// <param name="section">Section to add summary to.</param>
        /// <param name="lineNum">Number of the Line (1-3)</param>
        /// <param name="lineinfo">LineInfo of the line</param>
        /// <param name="positionNumber">Sums up a consecutive number for the devices (0 - x)</param>
        static void CreateLineReport(LineContainer line, Section section, int lineNum, LineInfo lineinfo, ref int positionNumber)
        {
            // A fixed en-US culture makes the decimal separator a period whatever the machine's
            // settings, so 12.5 prints as "12.5 mm" and not "12,5 mm".
            CultureInfo cultureInfo = CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

            // A line block is written only when at least one part of the line is set. The rows
            // below also require a non-null Device, so a start power supply container whose Device
            // is null still produces the heading and tables but no row of its own.
            if (line.StartPowerSupply != null || line.StartCoupler != null || line.Devices.Count > 0 || line.EndCoupler != null)
            {
                Paragraph titleLine = section.AddParagraph();
                titleLine.Style = "Heading3";
                titleLine.AddText("LINE " + lineNum);
                section.AddParagraph();

                // The first table is a borderless label/value pair holding this line's measures,
                // taken as given from lineinfo rather than computed here.
                Table tableDimens = section.AddTable();
                tableDimens.Style = "Table";
                tableDimens.Borders.Color = Colors.Transparent;
                tableDimens.Borders.Width = 0;
                tableDimens.Rows.LeftIndent = "-1.25mm";
                tableDimens.AddColumn("5,8cm").Format.Alignment = ParagraphAlignment.Left;
                tableDimens.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

                Row rowDimens = tableDimens.AddRow();
                rowDimens.Cells[0].AddParagraph("Dimensions (WxHxD):");
                rowDimens.Cells[1].Style = "NormalValue";
                // "0.##" keeps at most two decimals and drops trailing zeros. For example, width
                // 120, height 80.456 and depth 45.5 print as "120 mm x 80.46 mm x 45.5 mm".
                rowDimens.Cells[1].AddParagraph(string.Format(cultureInfo, "{0:0.##} mm x {1:0.##} mm x {2:0.##} mm", lineinfo.Width, lineinfo.Height, lineinfo.Depth));

                Row rowWeight = tableDimens.AddRow();
                rowWeight.Cells[0].AddParagraph("Weight:");
                rowWeight.Cells[1].Style = "NormalValue";
                rowWeight.Cells[1].AddParagraph(string.Format(cultureInfo, "{0:0.##} kg", lineinfo.Weight));
                section.AddParagraph();

                // The parts table lists the line's parts in physical order: start power supply,
                // start coupler, the devices in list order, then the end coupler.
                Table table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Colors.Transparent;
                table.Borders.Width = 0;
                table.Rows.LeftIndent = 0;
                table.AddColumn("3.5cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("8.5cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;

                Row header = table.AddRow();
                header.VerticalAlignment = VerticalAlignment.Center;
                // HeadingFormat makes this row repeat at the top of each page the table runs onto.
                header.HeadingFormat = true;
                header.Format.Alignment = ParagraphAlignment.Left;
                header.Shading.Color = Colors.LightGray;
                header.Style = "TableHeader";
                header.Cells[0].AddParagraph("Device Type");
                header.Cells[1].AddParagraph("Function");
                header.Cells[2].AddParagraph("Part Number");
                header.Cells[3].AddParagraph("Position Number");
                // ctr counts only this table's rows and starts again for every line, so each table
                // begins with a white row and then alternates with light gray. positionNumber, by
                // contrast, is shared by reference across all lines.
                int ctr = 0;

                if (line.StartPowerSupply != null && line.StartPowerSupply.Device != null)
                {
                    Row row = table.AddRow();
                    row.Shading.Color = ctr % 2 == 0 ? Colors.White : Colors.LightGray;
                    ctr++;

                    positionNumber++;
                    row.Height = "0.65cm";
                    row.HeightRule = RowHeightRule.AtLeast;
                    row.VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(line.StartPowerSupply.Device.Category);
                    row.Cells[1].AddParagraph(line.StartPowerSupply.Device.Name);
                    row.Cells[2].AddParagraph(line.StartPowerSupply.Device.OrderNumber);
                    row.Cells[3].AddParagraph(positionNumber.ToString());
                }

                if (line.StartCoupler != null && line.StartCoupler.Device != null)
                {
                    Row row = table.AddRow();
                    row.VerticalAlignment = VerticalAlignment.Center;
                    row.Shading.Color = ctr % 2 == 0 ? Colors.White : Colors.LightGray;
                    ctr++;

                    positionNumber++;
                    row.Height = "0.65cm";
                    row.HeightRule = RowHeightRule.AtLeast;
                    row.Cells[0].AddParagraph(line.StartCoupler.Device.Category);
                    row.Cells[1].AddParagraph(line.StartCoupler.Device.Name);
                    row.Cells[2].AddParagraph(line.StartCoupler.Device.OrderNumber);
                    row.Cells[3].AddParagraph(positionNumber.ToString());
                }

                // Every entry in Devices gets one row, in list order, between the start parts and
                // the end coupler.
                foreach (DeviceContainer<Device> dev in line.Devices)
                {
                    Row row = table.AddRow();
                    row.Shading.Color = ctr % 2 == 0 ? Colors.White : Colors.LightGray;
                    ctr++;

                    positionNumber++;
                    row.Height = "0.65cm";
                    row.HeightRule = RowHeightRule.AtLeast;
                    row.VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(dev.Device.Category);
                    row.Cells[1].AddParagraph(dev.Device.Name);
                    row.Cells[2].AddParagraph(dev.Device.OrderNumber);
                    row.Cells[3].AddParagraph(positionNumber.ToString());
                }

                // The end coupler is added last, so it carries the highest position number of this
                // line.
                if (line.EndCoupler != null && line.EndCoupler.Device != null)
                {
                    Row row = table.AddRow();
                    row.Shading.Color = ctr % 2 == 0 ? Colors.White : Colors.LightGray;
                    ctr++;

                    positionNumber++;
                    row.VerticalAlignment = VerticalAlignment.Center;
                    row.Height = "0.65cm";
                    row.HeightRule = RowHeightRule.AtLeast;
                    row.Cells[0].AddParagraph(line.EndCoupler.Device.Category);
                    row.Cells[1].AddParagraph(line.EndCoupler.Device.Name);
                    row.Cells[2].AddParagraph(line.EndCoupler.Device.OrderNumber);
                    row.Cells[3].AddParagraph(positionNumber.ToString());
                }
            }

            // This blank paragraph is added even for an empty line, so spacing follows every call.
            section.AddParagraph();
        }

        /// <summary>
        /// Create a paragraph with custom text.
        /// </summary>
        /// <param name="section">The Report section to add the paragraph to.</param>
        /// <param name="text">The text of the paragraph.</param>
        static void CreateParagraph(Section section, string text)
        {
            // Used for the caption line above the reaction time table.
            Paragraph para = section.AddParagraph();
            para.Style = "Normal";
            para.AddText(text);
        }

        /// <summary>
        /// Creates a parameter entry.
        /// </summary>
        /// <param name="table">The table to add the parameter to.</param>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        static void CreateParameterEntry(Table table, string name, string value)
        {
            // The table must have at least two columns. An empty name and value give a blank row,
            // which the general information table uses as vertical spacing.
            Row rowSysname = table.AddRow();
            rowSysname.Cells[0].AddParagraph(name);
            rowSysname.Cells[1].Style = "NormalValue";
            rowSysname.Cells[1].AddParagraph(value);
        }

        /// <summary>
        /// Creates the last page of the IODB-Report.
        /// </summary>
        /// <param name="path">Path to image folder.</param>
        /// <param name="sectionLast">Last section of the report.</param>
        private static void CreateLastPage(string path, Section sectionLast)
        {
            // Emptying both collections leaves the closing page with no header band and no footer.
            sectionLast.Headers.Primary.Elements.Clear();
            sectionLast.Footers.Primary.Elements.Clear();

            // These margins frame only the flowing contact list. The frames and the image below
            // are positioned against the page or the margins, so they stay in place however long
            // the list runs.
            sectionLast.PageSetup.LeftMargin = "2cm";
            sectionLast.PageSetup.RightMargin = "2cm";
            sectionLast.PageSetup.TopMargin = "3.8cm";
            sectionLast.PageSetup.BottomMargin = "1cm";
            
            // Each contact block follows the same pattern: a heading in CountryText, plain lines
            // in Normal, then an empty paragraph as spacing.
            sectionLast.AddParagraph("Germany").Style = "CountryText";
            sectionLast.AddParagraph("Example Company GmbH");
            sectionLast.AddParagraph("Postfach 1000 (PLZ 10000)");
            sectionLast.AddParagraph("Beispielstraße 1");
            sectionLast.AddParagraph("D-10000 Musterstadt");
            sectionLast.AddParagraph("Tel.: +49 (0)30 0000-000");
            sectionLast.AddParagraph("Fax: +49 (0)30 0000-001");
            sectionLast.AddParagraph("sales@company.example");
            sectionLast.AddParagraph();
            
            sectionLast.AddParagraph("Switzerland").Style = "CountryText";
            sectionLast.AddParagraph("Example Company AG");
            sectionLast.AddParagraph("Tel.: +41 (0) 00 000 00 00");
            sectionLast.AddParagraph("Fax: +41 (0) 00 000 00 01");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("USA").Style = "CountryText";           
            sectionLast.AddParagraph("Example Company Inc.");
            sectionLast.AddParagraph("Tel.: +1 (555) 555-0100");
            sectionLast.AddParagraph("Fax: +1 (555) 555-0101");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("United Kingdom").Style = "CountryText";
            sectionLast.AddParagraph("Example Company Ltd.");
            sectionLast.AddParagraph("Tel.: +44 (0) 0000 00000-0");
            sectionLast.AddParagraph("Fax: +44 (0) 0000 00000-1");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("France").Style = "CountryText";
            sectionLast.AddParagraph("Example Company SAS");
            sectionLast.AddParagraph("Tél: +33 (0) 0 00 00 00 00");
            sectionLast.AddParagraph("Fax: +33 (0) 0 00 00 00 01");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("Spain").Style = "CountryText";
            sectionLast.AddParagraph("Example Company, S.L.");
            sectionLast.AddParagraph("Tel.: +34 00 000 0000");
            sectionLast.AddParagraph("Fax: +34 00 000 0001");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("China").Style = "CountryText";
            sectionLast.AddParagraph("Example Company China");
            sectionLast.AddParagraph("Tel.: +86-00-0000 0000");
            sectionLast.AddParagraph("Fax: +86-00-0000 0001");
            sectionLast.AddParagraph();
            sectionLast.AddParagraph();

            // This frame is pinned 24cm below the top of the page, independent of where the
            // contact list ends.
            TextFrame frameVerticy = sectionLast.AddTextFrame();
            frameVerticy.RelativeVertical = RelativeVertical.Page;
            frameVerticy.Top = (Unit)"24cm";
            frameVerticy.Left = (Unit)"0cm";
            frameVerticy.Width = "15cm";
            frameVerticy.Height = "2cm";
            frameVerticy.AddParagraph("www.company.example").Style = "UrlText";

            // The logo is placed relative to the page, 26.3cm from the top. With LockAspectRatio
            // and a fixed 53mm width, its height follows the image proportions. The cover places
            // the same image 2cm further right.
            var img = sectionLast.AddImage(path + "logo_print.png");
            img.RelativeVertical = RelativeVertical.Page;
            img.Top = (Unit)"26.3 cm";
            img.Left = (Unit)"11.1cm";
            img.LockAspectRatio = true;
            img.Width = (Unit)"53mm";

            TextFrame frame2 = sectionLast.AddTextFrame();
            frame2.Top = "4cm";
            frame2.Left = "16.3cm";
            frame2.Width = "0.5cm";
            frame2.Height = "11cm";
            frame2.Orientation = TextOrientation.Upward;
            frame2.RelativeHorizontal = RelativeHorizontal.Margin;
            frame2.RelativeVertical = RelativeVertical.Margin;

            Paragraph footerText = frame2.AddParagraph("© by Example Company GmbH, Musterstadt, Germany • Technical changes reserved");
            footerText.Format.Alignment = ParagraphAlignment.Left;
            footerText.Style = "FooterText";
        }

        /// <summary>
        /// Creates the report of the configured IO-Station.
        /// </summary>
        /// <param name="iodb">The IO-Station container that contains all informations about the IO-Station.</param>
        /// <param name="LineInfos">Informations about the measures of each line</param>
        /// <param name="section">The section of the page to create the report at.</param>
        private static void CreateIoStationComposition(IodbContainer iodb, ObservableCollection<LineInfo> LineInfos, Section section)
        {
            // Starting at zero and passing the counter by reference numbers every part of the
            // station consecutively across all three lines.
            int positionNumber = 0;

            Paragraph heading = section.AddParagraph();
            heading.Style = "Heading2";
            heading.AddText("I/O Station Composition");
            section.AddParagraph();

            // Exactly three lines are read, so iodb.Lines and LineInfos each need at least three
            // entries, and LineInfos[i] must describe Lines[i]. Any further entries are ignored.
            // An index error here is not caught by CreateReport's try block.
            CreateLineReport(iodb.Lines[0], section, 1, LineInfos[0], ref positionNumber);
            CreateLineReport(iodb.Lines[1], section, 2, LineInfos[1], ref positionNumber);
            CreateLineReport(iodb.Lines[2], section, 3, LineInfos[2], ref positionNumber);
        }

        /// <summary>
        /// Creates the configuration information table, especially weight, power consumption and process timing.
        /// </summary>
        /// <param name="iodb">The IO-Station container that contains all the informations about the IO-Station.</param>
        /// <param name="systemWeight">Weight of the station.</param>
        /// <param name="systemPowerConsumption">Power consumption of the station.</param>
        /// <param name="section">The section of the page to create the table on.</param>
        private static void CreateConfigurationInformation(IodbContainer iodb, double systemWeight, double systemPowerConsumption, Section section)
        {
            // The same fixed en-US culture as in CreateLineReport keeps a period as the decimal
            // separator.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

            section.AddParagraph();
            Paragraph general = section.AddParagraph();
            general.Style = "Heading2";
            general.AddText("Configuration Information");
            section.AddParagraph();

            /*Table for configuration information parameters*/
            Table paramTable = section.AddTable();
            paramTable.Style = "Table";
            paramTable.Borders.Color = Colors.Transparent;
            paramTable.Borders.Width = 0;
            paramTable.Rows.LeftIndent = "-1mm";
            paramTable.AddColumn("5,8cm").Format.Alignment = ParagraphAlignment.Left;
            paramTable.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

            // The power consumption 12.345 prints as "12.35 W", and a weight of 4 prints as "4
            // kg".
            CreateParameterEntry(paramTable, "Total Power Consumption:", string.Format(cultureInfo, "{0:0.##} W", systemPowerConsumption));
            CreateParameterEntry(paramTable, "I/O Station Weight:", string.Format(cultureInfo, "{0:0.##} kg", systemWeight));
            /*End table for configuration information parameters*/

            section.AddParagraph();
            CreateParagraph(section, "L-Bus² communication: fault detection and reaction time:");

            /*Table for configuration information times*/
            Table timeTable = section.AddTable();
            timeTable.Style = "Table";
            timeTable.Borders.Color = Colors.Transparent;
            timeTable.Borders.Width = 0;
            timeTable.Rows.LeftIndent = "-1mm";
            timeTable.AddColumn("5,8cm").Format.Alignment = ParagraphAlignment.Left;
            timeTable.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

            /*Reaction time calculation*/
            int reactionTime = 0;
            int byteLengthTotal = 0;

            // Without a DeviceDataVolumeCol, both values stay 0: the byte line reads "0 Bytes",
            // and the SIL2 time, if printed, reads "0 ms". Otherwise, the SIL2 time shown is
            // whatever EAModuleHelper.CheckExpansionStage returns for the total byte length.
            if (iodb.DeviceDataVolumeCol != null)
            {
                reactionTime = EAModuleHelper.CheckExpansionStage(iodb.DeviceDataVolumeCol.ByteLengthTotal);
                byteLengthTotal = iodb.DeviceDataVolumeCol.ByteLengthTotal;
            }

            CreateParameterEntry(timeTable, "One L-Bus² cycle consists of", string.Format("{0} Bytes", byteLengthTotal.ToString()));

            /*Fault detection time calculation*/
            int io_modules_0 = 0;
            int io_modules_2 = 0;

            // Only containers whose Device is an IoDevice are counted. The counts are compared
            // only with zero below, so one module of a level is enough for its time to be printed.
            if (iodb.DeviceList.Any())
            {
                List<DeviceContainer<Device>> ioDevices = iodb.DeviceList.Where(x => x.Device is IoDevice).ToList();
                
                io_modules_0 = ioDevices.FindAll(x => x.Device.SafetyLevel == Data.Enum.SiLevel.SIL0).Count();
                io_modules_2 = ioDevices.FindAll(x => x.Device.SafetyLevel == Data.Enum.SiLevel.SIL2).Count();
            }

            // A class with no modules shows "-". Whenever at least one SIL0 IO module exists, a
            // fixed "250 ms" is printed.
            if (io_modules_0 == 0)
            {
                CreateParameterEntry(timeTable, "Class 1 (SIL0) IO-Modules:", "-");
            }
            else
            {
                CreateParameterEntry(timeTable, "Class 1 (SIL0) IO-Modules:", "250 ms");
            }

            // Unlike the fixed SIL0 value, the SIL2 row prints the reactionTime computed from the
            // station's byte total.
            if (io_modules_2 == 0)
            {
                CreateParameterEntry(timeTable, "Class 2 (SIL2) IO-Modules:", "-");
            }
            else
            {
                CreateParameterEntry(timeTable, "Class 2 (SIL2) IO-Modules:", string.Format("{0} ms", reactionTime.ToString()));
            }
            /*End table for configuration information times*/

            /*Table for device composition*/
            section.AddParagraph();
            // The composition table has one row per distinct device, with its quantity and process
            // timing.
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Transparent;
            table.Borders.Width = 0;
            table.Rows.LeftIndent = 0;
            table.AddColumn("3cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("6.7cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("1.5cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("2.8cm").Format.Alignment = ParagraphAlignment.Left;

            Row header = table.AddRow();
            header.VerticalAlignment = VerticalAlignment.Center;
            header.HeadingFormat = true;
            header.Format.Alignment = ParagraphAlignment.Left;
            header.Shading.Color = Colors.LightGray;
            header.Style = "TableHeader";
            header.Cells[0].AddParagraph("Device Type");
            header.Cells[1].AddParagraph("Function");
            header.Cells[2].AddParagraph("Part Number");
            header.Cells[3].AddParagraph("Quantity");
            header.Cells[4].AddParagraph("Process Timing*");

            // Calculate the reaction time of all the devices.
            var quantityDevices = iodb.DeviceList.DistinctBy(d => d.Device.Id);
            int ctr = 0;

            foreach (DeviceContainer<Device> device in quantityDevices)
            {
                // Quantity is counted by OrderNumber, not by Id. For example, two containers with
                // Id 1 and order X plus one with Id 2 and order Y give rows "X, 2" and "Y, 1".
                // Separate Ids that share an order number each show the combined count.
                var quantity = iodb.DeviceList.Where(d => d.Device.OrderNumber == device.Device.OrderNumber).Count();

                Row deviceRow = table.AddRow();
                deviceRow.Shading.Color = ctr % 2 == 0 ? Colors.White : Colors.LightGray;
                ctr++;

                deviceRow.VerticalAlignment = VerticalAlignment.Center;
                deviceRow.Height = "0.65cm";
                deviceRow.HeightRule = RowHeightRule.AtLeast;
                deviceRow[0].AddParagraph(device.Device.Category);
                deviceRow[1].AddParagraph(device.Device.Name);
                deviceRow[2].AddParagraph(device.Device.OrderNumber);
                deviceRow[3].AddParagraph(quantity.ToString());

                // IO devices list input and output timing as separate paragraphs in one cell, each
                // only when positive. InputTiming 2.5 and OutputTiming 3 give "In: 2.5 ms" above
                // "Out: 3 ms". An IO device with both timings at zero leaves the cell empty, while
                // other devices show "-".
                if (device.Device is IoDevice)
                {
                    if (device.InputTiming > 0)
                    {
                        deviceRow[4].AddParagraph("In: " + device.InputTiming.ToString("0.## ms", cultureInfo));
                    }
                    
                    if (device.OutputTiming > 0)
                    {
                        deviceRow[4].AddParagraph("Out: " + device.OutputTiming.ToString("0.## ms", cultureInfo));
                    }
                }
                else
                {
                    deviceRow[4].AddParagraph("-");
                }
            }

            section.AddParagraph();
            // This footnote belongs to the asterisk in the "Process Timing*" column heading.
            section.AddParagraph("* Process timing calculations are based on default filter constants");

            // The page break makes the composition written next begin on a fresh page.
            section.AddPageBreak();
        }

        /// <summary>
        /// Creates the general information table of the report.
        /// </summary>
        /// <param name="iodb">The IO-Station container that contains all the informations about the IO-Station.</param>
        /// <param name="current">The current date.</param>
        /// <param name="section">The section of the page to create the table on.</param>
        private static void CreateGeneralInformation(IodbContainer iodb, DateTime current, Section section)
        {
            Paragraph general = section.AddParagraph();
            general.Style = "Heading2";
            general.AddText("General Information");
            // The blank paragraph separates the heading from the table, matching the other body
            // parts.
            section.AddParagraph();

            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Transparent;
            table.Borders.Width = 0;
            table.Rows.LeftIndent = "-1mm";
            table.AddColumn("5,8cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

            // Pairs of blank entries split the table into visual groups. Values from iodb are
            // written as given, without formatting.
            CreateParameterEntry(table, "Project:", iodb.ProjectName);
            CreateParameterEntry(table, "Vehicle:", iodb.Vehicle);
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "Section No.:", iodb.SectionNumber);
            CreateParameterEntry(table, "I/O Station No.:", iodb.IoStationNumber);
            CreateParameterEntry(table, "I/O Station Address:", iodb.IoStationAddress);
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "Author:", iodb.Author);
            // ToShortDateString uses the current thread culture, unlike the en-US numbers
            // elsewhere, so the date format follows the machine's settings.
            CreateParameterEntry(table, "Creation Date", current.ToShortDateString());
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "LCF Version:", Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + Assembly.GetExecutingAssembly().GetName().Version.Build);
            CreateParameterEntry(table, "LDD Version:", iodb.LddVersion);
            CreateParameterEntry(table, "Version of I/O Configuration:", iodb.Version);
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "Comment:", iodb.Comment);
        }

        /// <summary>
        /// Sets the body section's margins, footer and header, which then apply to every body page.
        /// It runs before any body content is added.
        /// </summary>
        private static void InitIodbPages(string iodbFilename, string path, Section section)
        {
            // Numbering restarts at 1 here, so the cover page does not count toward the body's
            // page numbers.
            section.PageSetup.StartingNumber = 1;
            // Page Layout
            section.PageSetup.TopMargin = 80;
            // Both vertical margins are plain numbers and so are in points, leaving room for the
            // header band and the footer table.
            section.PageSetup.BottomMargin = 70;
            section.PageSetup.LeftMargin = "2.7cm";
            section.PageSetup.RightMargin = "2.7cm";

            // Create footer table.
            Table table2 = section.Footers.Primary.AddTable();
            table2.Style = "Table";
            table2.Borders.Color = Colors.Transparent;
            table2.Borders.Width = 0;
            table2.Rows.LeftIndent = 0;
            table2.AddColumn("6,7cm").Format.Alignment = ParagraphAlignment.Left;
            table2.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Center;
            table2.AddColumn("7cm").Format.Alignment = ParagraphAlignment.Right;

            Row row = table2.AddRow();
            row.VerticalAlignment = VerticalAlignment.Top;
            row.Height = "10mm";
            row.VerticalAlignment = VerticalAlignment.Top;

            Paragraph paragraph = row[0].AddParagraph();
            paragraph.Style = "FooterText";
            paragraph.AddFileText(iodbFilename);

            // Insert logo to footer.
            var footerimg = row[1].AddImage(path + "logo_footer.png");
            footerimg.LockAspectRatio = true;

            Paragraph paragraph2 = row[2].AddParagraph();
            paragraph2.Format.Alignment = ParagraphAlignment.Right;
            paragraph2.Style = "FooterText";
            // The page field and the section-pages field together give a counter such as "2/4" on
            // the second of four body pages. The total counts only this section's pages, so the
            // cover and closing page are excluded.
            paragraph2.AddPageField();
            paragraph2.AddText("/");
            paragraph2.AddSectionPagesField();

            // Create header table.
            Table headerTable = section.Headers.Primary.AddTable();
            // The same RGB value is set on the table, both columns, the row and both cells, and
            // matches the colour of the HeaderMark style.
            headerTable.Shading.Color = new Color(118, 176, 67);
            headerTable.Style = "Table";
            headerTable.Format.LeftIndent = 0;
            headerTable.Borders.Visible = false;
            headerTable.Borders.Color = Colors.Transparent;
            headerTable.Borders.Width = 0;
            headerTable.Borders.Distance = 0;

            // The negative row indent equals the 2.7cm left margin, so the band starts at the
            // page's left edge. Its two columns span 21cm together.
            headerTable.Rows.LeftIndent = "-2.7cm";
            headerTable.AddColumn("18.8cm").Format.Alignment = ParagraphAlignment.Right;
            headerTable.Columns[0].Shading.Color = new Color(118, 176, 67);
            headerTable.AddColumn("2.2cm").Format.Alignment = ParagraphAlignment.Right;
            headerTable.Columns[1].Shading.Color = new Color(118, 176, 67);

            Row rowh = headerTable.AddRow();
            rowh.Shading.Color = new Color(118, 176, 67);
            rowh.Height = "0.9cm";
            rowh.VerticalAlignment = VerticalAlignment.Center;

            Paragraph paragraph3 = rowh.Cells[0].AddParagraph();
            rowh.Cells[0].Shading.Color = new Color(118, 176, 67);
            rowh.Cells[1].Shading.Color = new Color(118, 176, 67);
            paragraph3.Format.Alignment = ParagraphAlignment.Right;
            paragraph3.Style = "HeaderText";
            // The title sits right-aligned in the wide first column, leaving the narrow second
            // column as shaded padding.
            paragraph3.AddText("LION I/O Station ▪ Configuration Report");
        }

        /// <summary>
        /// Creates the first page of the IODB-Report.
        /// </summary>
        /// <param name="path">Path to the images folder.</param>
        /// <param name="sectionFirst">The first section of the report.</param>
        private static void CreateFirstPage(string path, Section sectionFirst)
        {
            // With the cover's zero top and left margins, the header image sits at the page
            // corner, scaled to half its size in both directions.
            var img2 = sectionFirst.AddImage(path + "header_print.png");
            img2.LockAspectRatio = true;
            img2.ScaleHeight = 0.5;
            img2.ScaleWidth = 0.5;

            // Both title frames overlay the header image, with their text right-aligned inside
            // fixed boxes.
            TextFrame frame3 = sectionFirst.AddTextFrame();
            frame3.Top = "0.7cm";
            frame3.Left = "13.5cm";
            frame3.Width = "5cm";
            frame3.Height = "0.5cm";
            Paragraph paragraph4 = frame3.AddParagraph("Configuration Report");
            paragraph4.Format.Alignment = ParagraphAlignment.Right;
            paragraph4.Style = "FirstPageText";

            TextFrame frame2 = sectionFirst.AddTextFrame();
            frame2.Top = "1cm";
            frame2.Left = "8.5cm";
            frame2.Width = "10cm";
            frame2.Height = "0.8cm";
            Paragraph paragraph2 = frame2.AddParagraph("LION I/O Station");
            paragraph2.Format.Alignment = ParagraphAlignment.Right;
            paragraph2.Style = "Heading1";


            // Like the closing page, the logo is pinned 26.3cm below the top of the page, but
            // 13.1cm from the left.
            var img = sectionFirst.AddImage(path + "logo_print.png");
            img.RelativeVertical = RelativeVertical.Page;
            img.Top = (Unit)"26.3 cm";
            img.Left = (Unit)"13.1cm";
            img.LockAspectRatio = true;
            img.Width = (Unit)"53mm";

            // This frame is positioned against the margins, and because the cover's left and top
            // margins are zero, its offsets measure from the page edges.
            TextFrame frame4 = sectionFirst.AddTextFrame();
            frame4.Top = "11.375cm";
            frame4.Left = "12.7cm";
            frame4.Width = "1cm";
            frame4.Height = "0.5cm";
            frame4.RelativeHorizontal = RelativeHorizontal.Margin;
            frame4.RelativeVertical = RelativeVertical.Margin;
            Paragraph paragraph5 = frame4.AddParagraph("■");
            paragraph5.Format.Alignment = ParagraphAlignment.Left;
            paragraph5.Style = "HeaderMark";
        }
    }
}
