/*
 * Builds a PDF report of an I/O station configuration with MigraDoc and saves it to a file.
 * CreateReport first defines the named styles. It then fills three sections in order: a cover, a
 * content section, and a closing contact page. The content section carries a running header and
 * footer, general data, a power and parts summary, and a per-line device listing. The order of the
 * helper calls is the order of content in the PDF, and every helper writes only into the section
 * or table passed to it. Device positions are numbered by a counter passed by reference from line
 * to line, so numbering runs on across the lines of the station. Exceptions thrown while rendering
 * or saving go to the replaceable ShowError callback and turn into a false result.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionIoStationConfigurator;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using static MoreLinq.Extensions.DistinctByExtension;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Holds no state apart from the ShowError callback; each call builds a new Document from
    /// scratch.
    /// </summary>
    public static class SafeCcuCalculatorPdfReportGenerator
    {
        /// <summary>
        /// Returns true when the PDF was written to outputFile and false when rendering or saving
        /// threw. Exceptions while building the document model are raised before the try block and
        /// reach the caller, for example when fewer than three lines or LineInfos exist. LineInfos
        /// is read in parallel with iodb.Lines, with entry i describing line i.
        /// </summary>
        public static bool CreateReport(string outputFile, IodbContainer iodb, string iodbFilename,
            double systemWeight, double systemPowerConsumption, System.Collections.ObjectModel.ObservableCollection
                <Milatix.LionFramework.LionIoStationConfigurator.LineInfo> LineInfos)
                {

            // setup image paths
            var imageSource = Path.GetDirectoryName(Assembly.GetAssembly(typeof(SafeCcuCalculatorPdfReportGenerator)).Location);
            // All images are loaded from the Images folder shipped next to the module's assembly.
            // A missing file only fails later, during rendering.
            imageSource = Path.Combine(imageSource, "Images") + Path.DirectorySeparatorChar;


            // Create a Report Document.
            Document document = new Document();
            // The IODB file name appears in the PDF title metadata and again in the footer of
            // every content page.
            document.Info.Title = "Safe CCU Calculator Report - " + iodbFilename;
            document.Info.Subject = "Safe CCU Calculator Report";

            // Define Styles
            DefineStyles(document);

            // Add Sections to the document.
            Section sectionFirst = document.AddSection();
            // Three sections give three page setups: the cover with no top or side margins, the
            // content pages with header, footer and page count, and the closing contact page.
            Section sectionMiddleman = document.AddSection();
            Section sectionLast = document.AddSection();

            // Zero margins let the cover image start at the page corner; plain numbers are read as
            // points, so the bottom margin is 70 points.
            sectionFirst.PageSetup.LeftMargin = 0;
            sectionFirst.PageSetup.RightMargin = 0;
            sectionFirst.PageSetup.TopMargin = 0;
            sectionFirst.PageSetup.BottomMargin = 70;

            // Add a first Page to the Document.
            CreateFirstPage(imageSource, sectionFirst);

            // Add the I/O configuration pages
            InitIodbPages(iodbFilename, imageSource, sectionMiddleman);

            // Add the General Information
            CreateGeneralInformation(iodb, sectionMiddleman);

            // Add the Configuration Information
            CreateConfigurationInformation(iodb, systemWeight, systemPowerConsumption, LineInfos, sectionMiddleman);

            // Add the I/O Station Composition
            CreateIoStationComposition(iodb, LineInfos, sectionMiddleman);

            // Add a last Page to the Document.
            CreateLastPage(imageSource, sectionLast);

            // Create Document
            PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);

            // Only handing the model to the renderer, rendering and saving are guarded; every step
            // above runs outside the try.
            try
            {
                pdfRenderer.Document = document;

                pdfRenderer.RenderDocument();

                // save pdf document at any location
                pdfRenderer.PdfDocument.Save(outputFile);

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on, so the false return and this text are
                // all the caller learns about the failure.
                ShowError("Report could not be created : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Tells the user why the report failed. Kept out of CreateReport, so the report itself
        /// can be built where no message box exists.
        /// </summary>
        public static Action<string> ShowError { get; set; } = message => System.Windows.MessageBox.Show(message);


        private static void CreateImage()
        {
        }

        /// <summary>
        /// Registers every custom style name that the other methods assign by string, and reshapes
        /// the predefined Heading1 to Heading3. Each custom style is based on Normal, so anything
        /// not set here, such as spacing, comes from Normal. A style name used elsewhere but not
        /// created here is not reported at this point.
        /// </summary>
        static void DefineStyles(Document document)
        {
            // Get the predefined style Normal strings.
            Style style = document.Styles["Normal"];

            // Because all styles are derived from Normal, the next line changes the
            // font of the whole document. Or, more exactly, it changes the font of
            // all styles and paragraphs that do not redefine the font family/size.
            style.Font.Name = "Arial";
            // Numeric sizes are points, so this equals the "10pt" strings used further down.
            style.Font.Size = 10;

            // Create a new style called Table based on style Normal strings
            Style tableStyle = document.Styles.AddStyle("Table", "Normal");
            tableStyle.Font.Name = "Arial";
            tableStyle.Font.Size = 10;

            // Create a new style called NormalValue based on style Normal
            Style normalValueStyle = document.Styles.AddStyle("NormalValue", "Normal");
            normalValueStyle.Font.Name = "Arial";
            normalValueStyle.Font.Size = 10;
            normalValueStyle.Font.Color = Colors.Black;

            // Create a new style called TableHeader based on style Normal
            Style tableHeaderStyle = document.Styles.AddStyle("TableHeader", "Normal");
            tableHeaderStyle.Font.Name = "Arial";
            tableHeaderStyle.Font.Size = 10;
            tableHeaderStyle.Font.Bold = true;

            // Create a custom footer style strings.
            Style footerStyle = document.Styles.AddStyle("FooterText", "Normal");
            footerStyle.Font.Name = "Arial";
            footerStyle.Font.Size = 8;

            // Create a custom header style.
            Style headerStyle = document.Styles.AddStyle("HeaderText", "Normal");
            headerStyle.Font.Name = "Arial";
            headerStyle.Font.Size = 12;
            headerStyle.Font.Bold = false;

            // Create a custom country text style.
            Style firstPageTextStyle = document.Styles.AddStyle("CountryText", "Normal");
            firstPageTextStyle.Font.Name = "Arial";
            firstPageTextStyle.Font.Size = 10;
            firstPageTextStyle.Font.Bold = true;

            // Create a custom first page text style.
            Style secondPageTextStyle = document.Styles.AddStyle("FirstPageText", "Normal");
            secondPageTextStyle.Font.Name = "Arial";
            // The variable names do not match the styles they create; only the string passed to
            // AddStyle is what the rest of the code refers to.
            secondPageTextStyle.Font.Size = "15pt";
            secondPageTextStyle.Font.Bold = false;

            // Create a custom URL text style.
            Style thirdPageTextStyle = document.Styles.AddStyle("UrlText", "Normal");
            thirdPageTextStyle.Font.Name = "Arial";
            thirdPageTextStyle.Font.Size = "26pt";
            thirdPageTextStyle.Font.Bold = true;

            // Create a custom header mark style.
            Style headerMarkStyle = document.Styles.AddStyle("HeaderMark", "Normal");
            headerMarkStyle.Font.Name = "Arial";
            headerMarkStyle.Font.Size = "28pt";
            // The same RGB green fills the header band of the content pages in InitIodbPages.
            headerMarkStyle.Font.Color = new Color(118, 176, 67);
            headerMarkStyle.Font.Bold = true;

            // Get the predefined style strings.
            Style paragraphStyle = document.Styles["Heading1"];
            paragraphStyle.Font.Name = "Arial";
            paragraphStyle.Font.Size = "26pt";
            paragraphStyle.Font.Bold = true;

            // Get the predefined style strings.
            Style subHeaderStyle = document.Styles["Heading2"];
            subHeaderStyle.Font.Name = "Arial";
            subHeaderStyle.Font.Size = "12pt";
            subHeaderStyle.Font.Bold = true;

            // Get the predefined style strings.
            Style subHeaderStyle2 = document.Styles["Heading3"];
            subHeaderStyle2.Font.Name = "Arial";
            subHeaderStyle2.Font.Size = "10pt";
            subHeaderStyle2.Font.Bold = true;
        }

        /// <summary>
        /// Writes a line's heading, its dimension and weight rows taken from lineInfo, and a table
        /// of its parts in mounting order: start power supply, start coupler, devices, end coupler.
        /// positionNumber is shared across lines through ref and advances once per row. For
        /// example, if the previous line ended at 3, a line with a supply, a coupler, two devices
        /// and an end coupler gets positions 4 to 8. An empty line writes only one blank paragraph
        /// and leaves positionNumber unchanged.
        /// </summary>
        private static void CreateLineReport(LineContainer line, Section section, int lineNum,
            LineInfo lineInfo, ref int positionNumber)
        {
            // Fixed en-US formatting keeps a decimal point whatever the user's culture; "0.##"
            // prints at most two decimals, so 120.5 becomes "120.5" and 80 becomes "80".
            var ci = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

            // A line counts as used when any of its four kinds of parts is present.
            // CreatePowerConsumptionComposition uses the same test, so both tables skip the same
            // lines and their position numbers stay in step.
            if (line.StartPowerSupply != null || line.StartCoupler != null || line.Devices.Count > 0 || line.EndCoupler != null)
            {
                var paragraph = section.AddParagraph();
                paragraph.Style = "Heading3";
                paragraph.AddText("LINE " + lineNum.ToString());

                section.AddParagraph();

                var dimensionTable = section.AddTable();
                dimensionTable.Style = "Table";
                dimensionTable.Borders.Color = Colors.Transparent;
                dimensionTable.Borders.Width = 0;
                dimensionTable.Rows.LeftIndent = "-1.25mm";

                // The 5.8 cm label and 9 cm value columns match the two-column tables in
                // CreateGeneralInformation and CreateConfigurationInformation.
                dimensionTable.AddColumn("5.8cm").Format.Alignment = ParagraphAlignment.Left;
                dimensionTable.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

                Row row = dimensionTable.AddRow();
                row.Cells[0].AddParagraph("Dimensions (WxHxD):");
                row.Cells[1].Style = "NormalValue";
                // The sizes come from lineInfo, not from the devices; for example, 245, 130 and
                // 95.5 give "245 mm x 130 mm x 95.5 mm".
                row.Cells[1].AddParagraph(string.Format(ci, "{0:0.##} mm x {1:0.##} mm x {2:0.##} mm", lineInfo.Width, lineInfo.Height, lineInfo.Depth));

                row = dimensionTable.AddRow();
                row.Cells[0].AddParagraph("Weight:");
                row.Cells[1].Style = "NormalValue";
                row.Cells[1].AddParagraph(string.Format(ci, "{0:0.##} kg", lineInfo.Weight));

                section.AddParagraph();

                var table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Colors.Transparent;
                table.Borders.Width = 0;
                table.Rows.LeftIndent = 0;

                table.AddColumn("3.2cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("9.3cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("2.0cm").Format.Alignment = ParagraphAlignment.Left;
                table.AddColumn("2.3cm").Format.Alignment = ParagraphAlignment.Left;

                row = table.AddRow();
                row.VerticalAlignment = VerticalAlignment.Center;
                // HeadingFormat repeats this header row on every page the table spans.
                row.HeadingFormat = true;
                row.Format.Alignment = ParagraphAlignment.Left;
                row.Shading.Color = Colors.LightGray;
                row.Style = "TableHeader";
                row.Cells[0].AddParagraph("Device Type");
                row.Cells[1].AddParagraph("Function");
                row.Cells[2].AddParagraph("Part Number");
                row.Cells[3].AddParagraph("Position Number");

                // rowcount drives the stripes: even part rows are white and odd ones light grey,
                // counted from the first part row of this line.
                int rowcount = 0;

                if (line.StartPowerSupply != null)
                {
                    // A slot that exists without a device yields no row and uses no position
                    // number.
                    if (line.StartPowerSupply.Device != null)
                    {
                        var row1 = table.AddRow();
                        row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                        rowcount++;
                        positionNumber += 1;


                        // AtLeast lets the row grow past 0.65 cm when a long name wraps in its
                        // cell.
                        row1.Height = "0.65cm";
                        row1.HeightRule = RowHeightRule.AtLeast;
                        row1.VerticalAlignment = VerticalAlignment.Center;
                        row1.Cells[0].AddParagraph(line.StartPowerSupply.Device.Category);
                        row1.Cells[1].AddParagraph(line.StartPowerSupply.Device.Name);
                        row1.Cells[2].AddParagraph(line.StartPowerSupply.Device.OrderNumber);
                        row1.Cells[3].AddParagraph(positionNumber.ToString());
                    }
                }

                if (line.StartCoupler != null)
                {
                    if (line.StartCoupler.Device != null)
                    {
                        var row1 = table.AddRow();
                        row1.VerticalAlignment = VerticalAlignment.Center;
                        row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                        rowcount++;
                        positionNumber += 1;

                        row1.Height = "0.65cm";
                        row1.HeightRule = RowHeightRule.AtLeast;
                        row1.Cells[0].AddParagraph(line.StartCoupler.Device.Category);
                        row1.Cells[1].AddParagraph(line.StartCoupler.Device.Name);
                        row1.Cells[2].AddParagraph(line.StartCoupler.Device.OrderNumber);
                        row1.Cells[3].AddParagraph(positionNumber.ToString());
                    }
                }

                // Every entry of Devices produces one row and one position, in list order.
                foreach (var device in line.Devices)
                {
                    var row1 = table.AddRow();
                    row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                    rowcount++;
                    positionNumber += 1;

                    row1.Height = "0.65cm";
                    row1.HeightRule = RowHeightRule.AtLeast;
                    row1.VerticalAlignment = VerticalAlignment.Center;
                    row1.Cells[0].AddParagraph(device.Device.Category);
                    row1.Cells[1].AddParagraph(device.Device.Name);
                    row1.Cells[2].AddParagraph(device.Device.OrderNumber);
                    row1.Cells[3].AddParagraph(positionNumber.ToString());
                }

                // The end coupler is numbered last, after all devices of the line.
                if (line.EndCoupler != null)
                {
                    if (line.EndCoupler.Device != null)
                    {
                        var row1 = table.AddRow();
                        row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                        rowcount++;
                        positionNumber += 1;

                        row1.VerticalAlignment = VerticalAlignment.Center;
                        row1.Height = "0.65cm";
                        row1.HeightRule = RowHeightRule.AtLeast;
                        row1.Cells[0].AddParagraph(line.EndCoupler.Device.Category);
                        row1.Cells[1].AddParagraph(line.EndCoupler.Device.Name);
                        row1.Cells[2].AddParagraph(line.EndCoupler.Device.OrderNumber);
                        row1.Cells[3].AddParagraph(positionNumber.ToString());
                    }
                }
            }

            // Added for empty lines too, so every call leaves one blank paragraph as spacing.
            section.AddParagraph();
        }

        private static void CreateParagraph(Section section, string text)
        {
            var paragraph = section.AddParagraph();
            paragraph.Style = "Normal";
            paragraph.AddText(text);
        }

        /// <summary>
        /// Appends one label-value row to a two-column table; the value cell gets NormalValue, so
        /// labels and values can be styled apart. Empty strings give a blank row that serves as
        /// vertical spacing, as in CreateGeneralInformation.
        /// </summary>
        private static void CreateParameterEntry(Table table, string name, string value)
        {
            Row row = table.AddRow();
            row.Cells[0].AddParagraph(name);
            row.Cells[1].Style = "NormalValue";
            row.Cells[1].AddParagraph(value);
        }

        private static void CreateLastPage(string path, Section sectionLast)
        {
            sectionLast.Headers.Primary.Elements.Clear();
            sectionLast.Footers.Primary.Elements.Clear();

            sectionLast.PageSetup.LeftMargin = "2cm";
            sectionLast.PageSetup.RightMargin = "2cm";
            sectionLast.PageSetup.TopMargin = "3.8cm";
            sectionLast.PageSetup.BottomMargin = "1cm";

            // Each block is a country line in CountryText, then plain Normal paragraphs, then a
            // blank paragraph as a gap.
            sectionLast.AddParagraph("Germany").Style = "CountryText";
            sectionLast.AddParagraph("Sample Rail Systems GmbH");
            sectionLast.AddParagraph("Postfach 0000 (PLZ 00000)");
            sectionLast.AddParagraph("Musterstraße 1");
            sectionLast.AddParagraph("D-00000 Sampletown");
            sectionLast.AddParagraph("Tel.: +00 (0)000 0000-100");
            sectionLast.AddParagraph("Fax: +00 (0)000 0000-101");
            sectionLast.AddParagraph("sales@sample-rail.example");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("Switzerland").Style = "CountryText";
            sectionLast.AddParagraph("Sample AG");
            sectionLast.AddParagraph("Tel.: +00 (0) 00 000 00 10");
            sectionLast.AddParagraph("Fax: +00 (0) 00 000 00 11");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("USA").Style = "CountryText";
            sectionLast.AddParagraph("Sample Inc.");
            sectionLast.AddParagraph("Tel.: +00 (000) 000-0020");
            sectionLast.AddParagraph("Fax: +00 (000) 000-0021");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("United Kingdom").Style = "CountryText";
            sectionLast.AddParagraph("Sample Ltd.");
            sectionLast.AddParagraph("Tel.: +00 (0) 0000 00000-30");
            sectionLast.AddParagraph("Fax: +00 (0) 0000 00000-31");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("France").Style = "CountryText";
            sectionLast.AddParagraph("Sample SAS");
            sectionLast.AddParagraph("Tél: +00 (0) 0 00 00 00 40");
            sectionLast.AddParagraph("Fax: +00 (0) 0 00 00 00 41");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("Spain").Style = "CountryText";
            sectionLast.AddParagraph("Sample, S.L.");
            sectionLast.AddParagraph("Tel.: +00 00 000 0050");
            sectionLast.AddParagraph("Fax: +00 00 000 0051");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph("China").Style = "CountryText";
            sectionLast.AddParagraph("Sample Commerce Co. Ltd.");
            sectionLast.AddParagraph("Tel.: +00-00-0000 0060");
            sectionLast.AddParagraph("Fax: +00-00-0000 0061");
            sectionLast.AddParagraph();

            sectionLast.AddParagraph();

            var textFrame = sectionLast.AddTextFrame();
            // Top is measured from the page edge rather than from the end of the contact list, so
            // the URL sits at 24 cm.
            textFrame.RelativeVertical = RelativeVertical.Page;
            textFrame.Top = "24cm";
            textFrame.Left = "0cm";
            textFrame.Width = "15cm";
            textFrame.Height = "2cm";

            var paragraph1 = textFrame.AddParagraph("www.sample-rail.example");
            paragraph1.Style = "UrlText";

            // path already ends with a directory separator, so appending the file name gives the
            // full image path.
            var image = sectionLast.AddImage(path + "logo_print.png");
            image.RelativeVertical = RelativeVertical.Page;
            image.Top = "26.3 cm";
            image.Left = "11.1cm";
            image.LockAspectRatio = true;
            image.Width = "53mm";

            // next part
            var textFrame2 = sectionLast.AddTextFrame();
            textFrame2.Top = "4cm";
            textFrame2.Left = "16.3cm";
            textFrame2.Width = "0.5cm";
            textFrame2.Height = "11cm";
            textFrame2.Orientation = TextOrientation.Upward;
            textFrame2.RelativeHorizontal = RelativeHorizontal.Margin;
            textFrame2.RelativeVertical = RelativeVertical.Margin;

            var paragraph2 = textFrame2.AddParagraph();
            paragraph2.Format.Alignment = ParagraphAlignment.Left;
            paragraph2.Style = "FooterText";
            paragraph2.AddText(
                "© by Sample Rail Systems GmbH, Sampletown, Germany • Technical changes reserved");
        }

        /// <summary>
        /// Writes the composition heading and then a report for each of the first three lines.
        /// Lines[0] to Lines[2] and LineInfos[0] to LineInfos[2] are read by fixed index, so both
        /// collections need at least three entries; with fewer, an index exception stops the report
        /// before rendering. Lines beyond the third are not listed here.
        /// </summary>
        private static void CreateIoStationComposition(IodbContainer iodb, System.Collections.ObjectModel.ObservableCollection<Milatix.LionFramework.LionIoStationConfigurator.LineInfo> LineInfos, 
            Section section)
        {
            int positionNumber = 0;

            var paragraph = section.AddParagraph();
            paragraph.Style = "Heading2";
            paragraph.AddText("I/O Station Composition");

            section.AddParagraph();

            CreateLineReport(iodb.Lines[0], section, 1, LineInfos[0], ref positionNumber);
            CreateLineReport(iodb.Lines[1], section, 2, LineInfos[1], ref positionNumber);
            CreateLineReport(iodb.Lines[2], section, 3, LineInfos[2], ref positionNumber);
        }

        /// <summary>
        /// Writes the total power, the power details table and a parts list with one row per device
        /// id and a quantity. It ends with a page break, so the composition starts on a new page.
        /// </summary>
        private static void CreateConfigurationInformation(IodbContainer iodb, double systemWeight, double systemPowerConsumption, System.Collections.ObjectModel.ObservableCollection<Milatix.LionFramework.LionIoStationConfigurator.LineInfo> LineInfos,
            Section section)
        {
            var ci = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

            section.AddParagraph();

            var paragraph = section.AddParagraph();
            paragraph.Style = "Heading2";
            paragraph.AddText("Configuration Information");

            section.AddParagraph();

            var table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Transparent;
            table.Borders.Width = 0;
            table.Rows.LeftIndent = "-1mm";

            table.AddColumn("5.8cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

            // systemPowerConsumption is printed as given, not summed from the details table; for
            // example, 42.75 becomes "42.75 W".
            CreateParameterEntry(table, "Total Power Consumption:",
                string.Format(ci,"{0:0.##} W", systemPowerConsumption));

            section.AddParagraph();

            CreatePowerConsumptionComposition(iodb, LineInfos, section);

            section.AddParagraph();

            var table2 = section.AddTable();
            table2.Style = "Table";
            table2.Borders.Color = Colors.Transparent;
            table2.Borders.Width = 0;
            table2.Rows.LeftIndent = 0;

            table2.AddColumn("3cm").Format.Alignment = ParagraphAlignment.Left;
            table2.AddColumn("9.3cm").Format.Alignment = ParagraphAlignment.Left;
            table2.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;
            table2.AddColumn("2.3cm").Format.Alignment = ParagraphAlignment.Left;

            Row row = table2.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Shading.Color = Colors.LightGray;
            row.Style = "TableHeader";
            row.Cells[0].AddParagraph("Device Type");
            row.Cells[1].AddParagraph("Function");
            row.Cells[2].AddParagraph("Part Number");
            row.Cells[3].AddParagraph("Quantity");

            // One row per distinct Device.Id, in the order each id first appears in DeviceList;
            // DistinctBy keeps the first entry of each id.
            DeviceContainer<Device>[] distinctArray =
                iodb.DeviceList.DistinctBy(d => d.Device.Id).ToArray();

            int rowcount = 0;
            foreach (var device in distinctArray)
            {
                // Quantity is the number of DeviceList entries sharing this entry's order number,
                // found by a full scan of DeviceList for each row; for example, three entries with
                // the same order number give "3".
                int qty =
                    iodb.DeviceList.Where(d => d.Device.OrderNumber == device.Device.OrderNumber).Count();

                row = table2.AddRow();
                row.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                rowcount++;
                row.VerticalAlignment = VerticalAlignment.Center;
                row.Height = "0.65cm";
                row.HeightRule = RowHeightRule.AtLeast;
                row[0].AddParagraph(device.Device.Category);
                row[1].AddParagraph(device.Device.Name);
                row[2].AddParagraph(device.Device.OrderNumber);
                row[3].AddParagraph(qty.ToString());
            }

            // Ends the configuration block so that the composition heading opens a fresh page.
            section.AddPageBreak();
        }



        /// <summary>
        /// Lists the power supplies of all used lines in one five-column table. positionNumber
        /// starts at zero here, independent of the composition counter, and advances for every part
        /// whether or not it gets a row. This makes the numbers shown match the Position Number
        /// column that CreateIoStationComposition writes.
        /// </summary>
        private static void CreatePowerConsumptionComposition(IodbContainer iodb, System.Collections.ObjectModel.ObservableCollection<Milatix.LionFramework.LionIoStationConfigurator.LineInfo> LineInfos,
            Section section)
        {
            int positionNumber = 0;

            var paragraph = section.AddParagraph();
            // Heading8 is not customised in DefineStyles, so it keeps its predefined look.
            paragraph.Style = "Heading8";
            paragraph.AddText("Power consumption details");

            var table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Transparent;
            table.Borders.Width = 0;
            table.Rows.LeftIndent = 0;

            // The first four columns mirror the composition table's first four, with narrower
            // widths; the fifth holds the wattage.
            table.AddColumn("3cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("7cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("2.5cm").Format.Alignment = ParagraphAlignment.Left;

            Row row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Shading.Color = Colors.LightGray;
            row.Style = "TableHeader";
            row.Cells[0].AddParagraph("Device Type");
            row.Cells[1].AddParagraph("Function");
            row.Cells[2].AddParagraph("Part Number");
            row.Cells[3].AddParagraph("Position Number");
            row.Cells[4].AddParagraph("Power Consumption");

            // Unlike CreateIoStationComposition, this walks every line, so LineInfos[i] must exist
            // for each used line i.
            for (int i=0; i<iodb.Lines.Count; i++)
            {
                if (iodb.Lines[i].StartPowerSupply != null || iodb.Lines[i].StartCoupler != null
                   || iodb.Lines[i].Devices.Count > 0 || iodb.Lines[i].EndCoupler != null)
                {
                    CreatePowerConsumptionLine(iodb.Lines[i], section, i+1, 
                        LineInfos[i], table, ref positionNumber);
                }
            }
        }

        /// <summary>
        /// Adds rows to the shared table for the line's start power supply and for each device that
        /// is a PowerSupplyDevice, reading the wattage from lineinfo.PowerConsumptionProLine.
        /// Couplers and other devices add no row but still advance positionNumber, keeping the
        /// numbering aligned with the composition table. rowcount restarts at zero for each line,
        /// so the striping starts again with white at every line even though all lines share one
        /// table.
        /// </summary>
        private static void CreatePowerConsumptionLine(LineContainer line, Section section, int lineNum,
            LineInfo lineinfo , Table table, ref int positionNumber)
        {
            var rowcount = 0;
            // devicecount selects the PowerConsumptionProLine entry. The start supply reads entry
            // 0, and each in-line power supply increments the counter before reading, so the first
            // reads entry 1 and the second entry 2.
            var devicecount = 0;
            var ci = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

            if (line.StartPowerSupply != null)
            {
                if (line.StartPowerSupply.Device != null)
                {
                    Row row1 = table.AddRow();
                    row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                    rowcount++;
                    positionNumber += 1;


                    row1.Height = "0.65cm";
                    row1.HeightRule = RowHeightRule.AtLeast;
                    row1.VerticalAlignment = VerticalAlignment.Center;
                    row1.Cells[0].AddParagraph(line.StartPowerSupply.Device.Category);
                    row1.Cells[1].AddParagraph(line.StartPowerSupply.Device.Name);
                    row1.Cells[2].AddParagraph(line.StartPowerSupply.Device.OrderNumber);
                    row1.Cells[3].AddParagraph(positionNumber.ToString());
                    // Formatted with en-US and "0.##", so 12.5 prints "12.5 W".
                    row1.Cells[4].AddParagraph(string.Format(ci,"{0:0.##} W",
                        lineinfo.PowerConsumptionProLine[devicecount].PowerConsumption));
                }
            }

            if (line.StartCoupler != null)
            {
                if (line.StartCoupler.Device != null)
                {
                    // The start coupler gets a position but no row.
                    positionNumber += 1;
                }
            }

            foreach (var device in line.Devices)
            {
                // The type test decides the row: only PowerSupplyDevice instances are listed, and
                // a null Device fails the test and is numbered like any other device.
                if (device.Device is PowerSupplyDevice)
                {
                Row row1 = table.AddRow();
                row1.Shading.Color = rowcount%2 == 0 ? Colors.White : Colors.LightGray;
                        rowcount++;
                        positionNumber += 1;
                        devicecount++;

                        row1.Height = "0.65cm";
                        row1.HeightRule = RowHeightRule.AtLeast;
                        row1.VerticalAlignment = VerticalAlignment.Center;
                        row1.Cells[0].AddParagraph(device.Device.Category);
                        row1.Cells[1].AddParagraph(device.Device.Name);
                        row1.Cells[2].AddParagraph(device.Device.OrderNumber);
                        row1.Cells[3].AddParagraph(positionNumber.ToString());
                        // The index must exist in PowerConsumptionProLine; otherwise an exception
                        // ends report building before the try in CreateReport.
                        row1.Cells[4].AddParagraph(string.Format(ci,"{0:0.##} W",
                            lineinfo.PowerConsumptionProLine[devicecount].PowerConsumption));
                }
                else
                {
                    positionNumber += 1;
                }
            }

            if (line.EndCoupler != null)
            {
                if (line.EndCoupler.Device != null)
                {
                    positionNumber += 1;
                }
            }

            // The table was added to the section before any call, so these blank paragraphs all
            // land below the whole table, one per used line.
            section.AddParagraph();
        }

        /// <summary>
        /// Fills a two-column table with the author, today's date, the version of the executing
        /// assembly and the IODB's LDD and configuration versions; empty entries add blank rows as
        /// spacing.
        /// </summary>
        private static void CreateGeneralInformation(IodbContainer iodb, Section section)
        {
            // The creation date is the local date at report time, not a date from the IODB, and
            // ToShortDateString formats it with the current culture.
            var curday = DateTime.Now;
            
            var paragraph = section.AddParagraph();
            paragraph.Style = "Heading2";
            paragraph.AddText("General Information");

            section.AddParagraph();

            var table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Transparent;
            table.Borders.Width = 0;
            table.Rows.LeftIndent = "-1mm";

            table.AddColumn("5.8cm").Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn("9cm").Format.Alignment = ParagraphAlignment.Left;

            CreateParameterEntry(table, "Author:", iodb.Author);
            CreateParameterEntry(table, "Creation Date", curday.ToShortDateString());
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "LCF Version:", 
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString()+"."+
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString()+"."+
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() );
            CreateParameterEntry(table, "LDD Version:", iodb.LddVersion);
            CreateParameterEntry(table, "Version of I/O Configuration:", iodb.Version);
            CreateParameterEntry(table, "", "");
            CreateParameterEntry(table, "", "");
        }

        /// <summary>
        /// Sets the page setup, footer and header of the content section. The footer shows the IODB
        /// file name, a small logo and "page/pages". The page count covers only this section and
        /// restarts at 1, so the cover is not counted. The header is a green band carrying the
        /// report title.
        /// </summary>
        private static void InitIodbPages(string iodbFilename, string path, Section section)
        {
            section.PageSetup.StartingNumber = 1;

            // mid sections
            section.PageSetup.TopMargin = 80;
            // Top and bottom margins in points leave room for the header band and the footer
            // table.
            section.PageSetup.BottomMargin = 70;
            section.PageSetup.LeftMargin = "2.7cm";
            section.PageSetup.RightMargin = "2.7cm";

            // i/o configuration file information

            Table footerTable = section.Footers.Primary.AddTable();
            Table headerTable = section.Headers.Primary.AddTable();

            footerTable.Style = "Table";
            footerTable.Borders.Color = Colors.Transparent;
            footerTable.Borders.Width = 0;
            footerTable.Rows.LeftIndent = 0;

            footerTable.AddColumn("6.7cm").Format.Alignment = ParagraphAlignment.Left;
            footerTable.AddColumn("2cm").Format.Alignment = ParagraphAlignment.Center;
            footerTable.AddColumn("7cm").Format.Alignment = ParagraphAlignment.Right;

            Row row2 = footerTable.AddRow();
            row2.VerticalAlignment = VerticalAlignment.Top;
            row2.Height = "10mm";
            row2.VerticalAlignment = VerticalAlignment.Top;

            var pIodbFilename = row2[0].AddParagraph();
            pIodbFilename.Style = "FooterText";
            pIodbFilename.AddFileText(iodbFilename);

            // The logo sits in the centred 2 cm column between the file name and the page numbers.
            row2[1].AddImage(path + "logo_footer.png").LockAspectRatio = true;

            var paragraph4 = row2[2].AddParagraph();
            paragraph4.Format.Alignment = ParagraphAlignment.Right;
            paragraph4.Style = "FooterText";
            // The page field and section-pages field give, for example, "2/5" on the second of
            // five content pages.
            paragraph4.AddPageField();
            paragraph4.AddText("/");
            paragraph4.AddSectionPagesField();

            headerTable.Shading.Color = new Color(118, 176, 67);
            headerTable.Style = "Table";
            headerTable.Format.LeftIndent = 0;
            headerTable.Borders.Visible = false;
            headerTable.Borders.Color = Colors.Transparent;
            headerTable.Borders.Width = 0;
            headerTable.Borders.Distance = 0;
            // A negative indent equal to the 2.7 cm left margin pulls the band to the left page
            // edge; its two columns of 18.8 cm and 2.2 cm make it 21 cm wide.
            headerTable.Rows.LeftIndent = "-2.7cm";

            headerTable.AddColumn("18.8cm").Format.Alignment = ParagraphAlignment.Right;
            headerTable.Columns[0].Shading.Color = new Color(118, 176, 67);
            headerTable.AddColumn("2.2cm").Format.Alignment = ParagraphAlignment.Right;
            headerTable.Columns[1].Shading.Color = new Color(118, 176, 67);


            Row row1 = headerTable.AddRow();
            row1.Shading.Color = new Color(118, 176, 67);
            row1.Height = "0.9cm";
            row1.VerticalAlignment = VerticalAlignment.Center;

            var paragraph3 = row1.Cells[0].AddParagraph();

            row1.Cells[0].Shading.Color = new Color(118, 176, 67);
            row1.Cells[1].Shading.Color = new Color(118, 176, 67);

            paragraph3.Format.Alignment = ParagraphAlignment.Right;
            paragraph3.Style = "HeaderText";
            // Right alignment in the 18.8 cm cell ends the title 2.2 cm before the band's right
            // end.
            paragraph3.AddText("LION SAFE CCU ▪ Calculator Report");
        }

        /// <summary>
        /// Lays out the cover on the zero-margin section: a scaled header image at the top, two
        /// text frames for the titles, a logo placed against the page, and a single square mark in
        /// the HeaderMark green.
        /// </summary>
        private static void CreateFirstPage(string path, Section sectionFirst)
        {
            var image = sectionFirst.AddImage(path + "header_print_lion_safe_ccu.png");
            image.LockAspectRatio = true;
            // Both scales at 0.62, with the aspect ratio locked, shrink the image to 62 percent of
            // its size.
            image.ScaleHeight = 0.62;
            image.ScaleWidth = 0.62;

            // header 1
            var textFrame = sectionFirst.AddTextFrame();
            textFrame.Top = "0.7cm";
            textFrame.Left = "13.5cm";
            textFrame.Width = "5cm";
            textFrame.Height = "0.5cm";

            var paragraph = textFrame.AddParagraph("Configuration Report");
            paragraph.Format.Alignment = ParagraphAlignment.Right;
            paragraph.Style = "FirstPageText";

            // header 2       
            var textFrame2 = sectionFirst.AddTextFrame();
            textFrame2.Top = "1cm";
            textFrame2.Left = "4cm";
            textFrame2.Width = "15cm";
            textFrame2.Height = "0.8cm";

            var paragraph2 = textFrame2.AddParagraph("LION SAFE CCU - Calculator Report");
            paragraph2.Format.Alignment = ParagraphAlignment.Right;
            paragraph2.Format.Font.Name = "Arial";
            // This title sets its font directly instead of using a style from DefineStyles.
            paragraph2.Format.Font.Size = "24.928pt";
            paragraph2.Format.Font.Bold = true;

            // logo
            var image3 = sectionFirst.AddImage(path + "logo_print.png");
            // Top is taken from the page edge, so the logo sits at 26.3 cm regardless of the
            // frames above it.
            image3.RelativeVertical = RelativeVertical.Page;
            image3.Top = "26.3 cm";
            image3.Left = "13.1cm";
            image3.LockAspectRatio = true;
            image3.Width = "53mm";

            var textFrame4 = sectionFirst.AddTextFrame();
            textFrame4.Top = "11.525cm";
            textFrame4.Left = "12.7cm";
            textFrame4.Width = "1cm";
            textFrame4.Height = "0.5cm";
            // Unlike the title frames on this page, this mark is positioned relative to the
            // margins, which are zero here except for the 70-point bottom margin.
            textFrame4.RelativeHorizontal = RelativeHorizontal.Margin;
            textFrame4.RelativeVertical = RelativeVertical.Margin;

            var paragraph4 = textFrame4.AddParagraph("■");
            paragraph4.Format.Alignment = ParagraphAlignment.Left;
            paragraph4.Style = "HeaderMark";
        }
    }
}
