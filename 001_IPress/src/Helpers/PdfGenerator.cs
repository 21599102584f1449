/*
 * Builds a service report PDF for a closed project and returns it as an in-memory PdfSharpCore
 * document. CreateServiceReport checks that the project is closed, picks fonts for the current
 * culture, and flattens the project DTO into private report structures. CreatePdfDocument then
 * lays out the pages in order: summary pages holding the header, the totals box, one box per tool,
 * the comment box and a signature strip, then attachment pages that list every operation in four
 * 55-line columns, and finally a footer on every page. The static font fields are shared by all
 * draw methods and are set again on each CreateServiceReport call. Each draw method takes the
 * current vertical position and returns the position below what it drew.
 */
using IPress.Resources;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;
using PdfSharpCore.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IPress.Helpers
{
    public static class PdfGenerator
    {
        /// <summary>
        /// Flattened, null-free copy of the project that the layout code reads instead of the DTO.
        /// </summary>
        private class DataStructPDF
        {
            public string projectName;
            public string companyName;
            public string creatorName;
            public string comment;
            public DateTime creationDate;
            public DateTime closingDate;
            /// <summary>
            /// Materialized array built in CreateServiceReport, so repeated Count() and
            /// ElementAt(i) calls in the layout loops do not re-run the projection.
            /// </summary>
            public IEnumerable<StructProjectStep> projectSteps;
            public DataStructPDF() { }
        }
        /// <summary>
        /// Per-tool summary values; the pressure counts are derived from each operation's
        /// OperationResult.
        /// </summary>
        private class StructProjectStep
        {
            public string serialDevice;
            public string articleNumber;
            public DateTime serviceDate;
            /// <summary>
            /// Number of operations whose OperationResult is 0.
            /// </summary>
            public int NumberPressuresReached;
            /// <summary>
            /// Number of operations whose OperationResult is non-zero, so reached plus not reached
            /// equals the operation count.
            /// </summary>
            public int NumberPressuresNotReached;
            /// <summary>
            /// Holds the same value as toolOperationCount; the totals box sums this field, and each
            /// tool box shows both fields.
            /// </summary>
            public int totalOperatons;
            public int toolOperationCount;
            /// <summary>
            /// Operation detail rows with null entries removed; the counts above come from the
            /// unfiltered list.
            /// </summary>
            public IEnumerable<StructProjectStepData> structProjectStepDatas;
            public StructProjectStep() { }
        }
        private class StructProjectStepData
        {
            public double? buttonpressure;
            public DateTime? buttonpresstime;
            public string comment;
            public StructProjectStepData() { }
        }
        /// <summary>
        /// One attachment table line; DrawTableTool picks the layout from the number of cells (3,
        /// 2, 1 or none).
        /// </summary>
        private class TableRow
        {
            public IEnumerable<string> cell;
            public TableRow()
            {
                cell = new List<string>();
            }
        }
        /// <summary>
        /// Ordered list of all attachment lines for every tool, later cut into pages of 220 lines.
        /// </summary>
        private class Table
        {
            public List<TableRow> row;
            public Table()
            {
                row = new List<TableRow>();
            }
        }
        /// <summary>
        /// The XFont fields below are null until CreateServiceReport assigns them, so every draw
        /// method depends on that call running first.
        /// </summary>
        private static XFont fontTitle;
        private static XFont fontPadding;
        private static XFont fontCell;
        private static XFont fontCellTitle;
        private static XFont fontCellTitleTable;
        private static XFont fontCellTable;
        private static XFont fontFooter;
        private static XFont fontPageNumber;
        private static XFont fontCellColumn;
        private static XFont fontHeaderSubtitle;
        /// <summary>
        /// Default font family, used for every culture except Japanese.
        /// </summary>
        private static readonly string robotoFont = "Roboto";
        /// <summary>
        /// Font family used when the current UI culture's two-letter language is "ja".
        /// </summary>
        private static readonly string meiryoFont = "Meiryo";
        public static PdfDocument CreateServiceReport(FullProjectDto projectData)
        {
            // Only closed projects can be reported; any other state throws before any font or
            // document work starts.
            if (projectData.ProjectState != ProjectState.Closed)
                throw new Exception(ProjectProtocolResources.ExceptionIncompleteProject);
            var culture = App.GetCurrentCulture();
            // Culture chooses the font family for the whole document, e.g. "ja" gives Meiryo and
            // any other language gives Roboto.
            var fontFamilyOfRequestedCulture = culture.TwoLetterISOLanguageName == "ja" ? PdfGenerator.meiryoFont : PdfGenerator.robotoFont;
            PdfGenerator.fontTitle = new XFont(fontFamilyOfRequestedCulture, 18);
            PdfGenerator.fontPadding = new XFont(fontFamilyOfRequestedCulture, 10);
            PdfGenerator.fontCell = new XFont(fontFamilyOfRequestedCulture, 9);
            PdfGenerator.fontCellTitle = new XFont(fontFamilyOfRequestedCulture, 23);
            PdfGenerator.fontCellTitleTable = new XFont(fontFamilyOfRequestedCulture, 11, XFontStyle.Regular);
            PdfGenerator.fontCellTable = new XFont(fontFamilyOfRequestedCulture, 11, XFontStyle.Bold);
            PdfGenerator.fontFooter = new XFont(fontFamilyOfRequestedCulture, 7);
            // Page number font is 7 pt for Japanese and 8 pt otherwise; DrawTableTool also uses it
            // for attachment rows and row spacing.
            PdfGenerator.fontPageNumber = new XFont(fontFamilyOfRequestedCulture, culture.TwoLetterISOLanguageName == "ja" ? 7 : 8);
            PdfGenerator.fontCellColumn = new XFont(fontFamilyOfRequestedCulture, 8, XFontStyle.Bold);
            PdfGenerator.fontHeaderSubtitle = new XFont(fontFamilyOfRequestedCulture, 12, XFontStyle.Regular);

            // Copies the DTO into report structures, turning null strings into empty strings and a
            // missing LastServiceDate into default(DateTime), so the draw code needs no null
            // checks on those values.
            var reportData = new DataStructPDF()
            {
                projectName = projectData.ProjectName ?? string.Empty,
                creatorName = projectData.UserName ?? string.Empty,
                companyName = projectData.CompanyName ?? string.Empty,
                comment = projectData.Comment ?? string.Empty,
                creationDate = projectData.CreationDate.Value,
                closingDate = projectData.ClosingDate.Value,
                projectSteps = projectData
                                .ProjectSteps
                                .Select(step => new StructProjectStep()
                                {
                                    serialDevice = step.ToolSerialNumber ?? string.Empty,
                                    articleNumber = step.ToolCategory ?? string.Empty,
                                    serviceDate = step.LastServiceDate ?? default(DateTime),
                                    NumberPressuresReached = step.Operations.Count(o => o.OperationResult == 0),
                                    toolOperationCount = step.Operations.Count,
                                    NumberPressuresNotReached = step.Operations.Count(o => o.OperationResult != 0),
                                    totalOperatons = step.Operations.Count,

                                    structProjectStepDatas = step.Operations
                                                            .Where(t => t != null)
                                                            .Select(tod => new StructProjectStepData()
                                                            {
                                                                buttonpressure = tod.Pressure,
                                                                buttonpresstime = tod.OperationDate,
                                                                comment = tod.ToolOperationComment
                                                            }).ToArray()
                                }).ToArray()
            };
            // All layout work happens on the flattened data; the DTO is not used after this point.
            return CreatePdfDocument(reportData);
        }
        /// <summary>
        /// Lays out every page of the report and returns the finished document. The logo resource
        /// stream stays open for the whole method because each DrawHeader call reads the logo from
        /// it again.
        /// </summary>
        private static PdfDocument CreatePdfDocument(DataStructPDF projectData)
        {
            using (var stream = Assembly
                    .GetExecutingAssembly()
                    .GetManifestResourceStream(
                                        "IPress.Resources.ReportLogo.png"))
            {
                var document = new PdfDocument();
                // Keeps the graphics object of every page in creation order, so footers with "page
                // X of Y" can be drawn once the total page count is known.
                var pageGraphics = new List<XGraphics>();
                document.Info.Title = ProjectProtocolResources.ServiceReport;
                PdfPage page = document.AddPage();
                page.Size = PageSize.A4;

                // Taken once, so every header and footer shows the same capture time.
                var currentDateTime = DateTime.Now;

                XGraphics gfx = XGraphics.FromPdfPage(page);
                pageGraphics.Add(gfx);

                // Proportions of the page size; on an A4 page of about 595 x 842 points this gives
                // side margins of about 41.6, a content width of about 512 and a bottom limit of
                // about 711.
                double paddingRight = gfx.PageSize.Width * 0.06988;
                double paddingLeft = gfx.PageSize.Width * 0.06988;
                // Same 0.1595 page-height factor as the tool and comment box heights, so it serves
                // as the room one more box needs.
                double paddingTop = gfx.PageSize.Height * 0.1595;
                double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
                double padding = gfx.PageSize.Height * 0.008718395;
                // Top of the signature strip, about 15.5 % of the page height above the bottom
                // edge; summary content must end above it.
                double endReportHight = gfx.PageSize.Height - gfx.PageSize.Height * 0.155138339;
                double posY;

                // Builds the attachment table line by line. For each tool: a heading row (1 cell),
                // serial and article rows (2 cells each), one 3-cell row per operation, then an
                // empty separator row unless it is the last tool. Example: tools with 3 and 1
                // operations give 6 + 1 + 4 = 11 rows.
                Table projectStepTable = new Table();
                for (int i = 0; i < projectData.projectSteps.Count(); i++)
                {
                    TableRow row = new TableRow();
                    row.cell = new List<string>
                        {
                           string.Format("{0} ({1})", ProjectProtocolResources.Tool, i + 1)
                        };
                    projectStepTable.row.Add(row);

                    row = new TableRow();
                    row.cell = new List<string>
                        {
                           ProjectProtocolResources.SerialNumber,
                           projectData.projectSteps.ElementAt(i).serialDevice
                        };
                    projectStepTable.row.Add(row);

                    row = new TableRow();
                    row.cell = new List<string>
                        {
                           ProjectProtocolResources.ArticleNumberShort,
                           projectData.projectSteps.ElementAt(i).articleNumber
                        };
                    projectStepTable.row.Add(row);

                    // Operations are numbered downward, so the first listed operation gets the
                    // highest number, e.g. 3, 2, 1 for three operations.
                    int operationNumber = projectData
                             .projectSteps
                             .ElementAt(i)
                             .structProjectStepDatas
                             .Count();

                    foreach (var data in projectData.projectSteps.ElementAt(i).structProjectStepDatas)
                    {
                        // "F" gives fixed-point text with the culture's default decimals, e.g. 3.5
                        // becomes "3.50" in most cultures; a missing pressure gives an empty cell.
                        string stringbuttonpress = data.buttonpressure.HasValue ? data.buttonpressure.Value.ToString("F") : string.Empty;
                        // Japanese culture shows only a yyyy/MM/dd date; other cultures use
                        // DateTime.ToString() with the current culture, which includes the time.
                        string stringbuttonpresstime = data.buttonpresstime.HasValue ?  (App.GetCurrentCulture().TwoLetterISOLanguageName == "ja" ? data.buttonpresstime.Value.ToString("yyyy'/'MM'/'dd") : data.buttonpresstime.Value.ToString()) : string.Empty;

                        row = new TableRow();
                        row.cell = new List<string>
                        {
                           operationNumber.ToString() ,
                           stringbuttonpress,
                           stringbuttonpresstime
                        };
                        projectStepTable.row.Add(row);
                        operationNumber--;
                    }
                    // Separator rows go only between tools, never after the last one.
                    if (i != projectData.projectSteps.Count() - 1)
                    {
                        row = new TableRow();
                        row.cell = new List<string>();
                        projectStepTable.row.Add(row);
                    }
                }
                if (projectStepTable.row.Count % 220 != 0)
                {
                    for (int i = 0; i < projectStepTable.row.Count % 220; i++)
                    {
                        TableRow row = new TableRow();
                        row.cell = new List<string>
                        {
                           "\n", "\n","\n"
                        };
                        projectStepTable.row.Add(row);
                    }
                }

                // First summary page: a header with the project time row, then the totals box
                // directly below it.
                posY = DrawHeader(gfx, projectData, false, currentDateTime, document, stream);
                posY = DrawTotalReport(gfx, projectData, posY);

                // One summary box per tool. After each box, a new page with a fresh header starts
                // when another box-height (paddingTop) would run past the signature strip.
                for (int i = 0; i < projectData.projectSteps.Count(); i++)
                {
                    posY = DrawToolTableHeader(gfx, projectData.projectSteps.ElementAt(i), posY, i);
                    if (posY + paddingTop > endReportHight)
                    {
                        PdfPage pagenew = document.AddPage();
                        pagenew.Size = PageSize.A4;
                        gfx = XGraphics.FromPdfPage(pagenew);
                        pageGraphics.Add(gfx);
                        posY = DrawHeader(gfx, projectData, false, currentDateTime, document, stream);
                    }
                }

                // The comment box follows the last tool box. If it ends below the top of the
                // signature strip, a new page is started so the strip can be drawn clear of it.
                posY = DrawComment(gfx, projectData, posY);
                if (posY > endReportHight)
                {
                    PdfPage pageTotal = document.AddPage();
                    pageTotal.Size = PageSize.A4;
                    gfx = XGraphics.FromPdfPage(pageTotal);
                    pageGraphics.Add(gfx);
                    posY = DrawHeader(gfx, projectData, false, currentDateTime, document, stream);
                }

                // Signature strip at the fixed bottom position of the current page: a grey band
                // with the place/date label at the left edge and the employee signature label a
                // quarter of the content width in, plus a line along its lower edge.
                double x = paddingLeft;
                double y = endReportHight;
                double width = contentWidth;
                double height = gfx.PageSize.Height * 0.06027667;
                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(x, y, width, height));
                // The baseline is pushed down by one measured line height of the test string, so
                // the text sits inside the band rather than above it.
                gfx.DrawString(
                    ProjectProtocolResources.PlaceDate,
                    PdfGenerator.fontHeaderSubtitle,
                    XBrushes.Black,
                    x + padding,
                    y + (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontHeaderSubtitle).Height));

                gfx.DrawString(
                    ProjectProtocolResources.SignatureEmployee,
                    PdfGenerator.fontHeaderSubtitle,
                    XBrushes.Black,
                    x + width / 4,
                    y + (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontHeaderSubtitle).Height));

                gfx.DrawLine(XPens.Black, paddingLeft, endReportHight + height, paddingLeft + contentWidth, endReportHight + height);

                // Attachment pages: one page per 220 table rows, rounded up, e.g. 230 rows give 2
                // pages. Each page gets an attachment header, a column header and that page's
                // 220-row slice.
                for (int i = 0; i < Math.Ceiling(projectStepTable.row.LongCount() / 220d); i++)
                {
                    page = document.AddPage();
                    page.Size = PageSize.A4;
                    gfx = XGraphics.FromPdfPage(page);
                    pageGraphics.Add(gfx);

                    posY = DrawHeader(gfx, projectData, true, currentDateTime, document, stream);
                    posY = DrawTableToolHeader(gfx, posY);
                    DrawTableTool(gfx, projectStepTable.row.Skip(i * 220).Take(220), posY);
                }

                // Footers are drawn last because "page X of Y" needs the final page count; i + 1
                // gives 1-based page numbers.
                for (int i = 0; i < pageGraphics.Count; i++)
                {
                    DrawFooter(pageGraphics[i], projectData, (i + 1), currentDateTime, pageGraphics.Count);
                }

                // The graphics objects are released only after every page, including its footer,
                // has been drawn.
                foreach (var item in pageGraphics)
                {
                    item.Dispose();
                }

                return document;
            }
        }

        /// <summary>
        /// Draws the grey column-header strip over the four attachment columns. Each strip holds a
        /// three-line operation label, a pressure label and a time label. Returns the y position
        /// below the strip plus a small gap, which is where DrawTableTool starts.
        /// </summary>
        private static double DrawTableToolHeader(XGraphics gfx, double posY)
        {
            // These margins and widths match the ones in DrawTableTool, so the headers line up
            // over the four row columns.
            double paddingLeft = gfx.PageSize.Width * 0.0646817248;
            double paddingTable = gfx.PageSize.Width * 0.01026694045;
            double height = gfx.PageSize.Height * 0.0348148148148;
            double tableWidth = gfx.PageSize.Width * 0.21252566735;
            // Each column block is split into quarters: the number sits in the first, the pressure
            // in the second, and the time in the remaining half.
            double width = tableWidth / 4;

            double widthHalf = tableWidth / 2;
            double paddingPad = gfx.PageSize.Height * 0.00178148148148148;

            var tableTextFormatter = new XTextFormatterEx(gfx);

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft, posY, tableWidth, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.OperationTotalFirstRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalSecondRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalThirdRow,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + paddingPad, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Pressure,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + width, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Time,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + width * 2, posY, widthHalf, height));

            // Column blocks are offset by tableWidth + paddingTable times the column index (1, 2,
            // 3), the same step DrawTableTool uses.
            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft + (tableWidth + paddingTable) * 1, posY, tableWidth, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.OperationTotalFirstRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalSecondRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalThirdRow,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + paddingPad + (tableWidth + paddingTable) * 1, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Pressure,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 1 + width, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Time,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 1 + width * 2, posY, widthHalf, height));

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft + (tableWidth + paddingTable) * 2, posY, tableWidth, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.OperationTotalFirstRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalSecondRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalThirdRow,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + paddingPad + (tableWidth + paddingTable) * 2, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Pressure,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 2 + width, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Time,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 2 + width * 2, posY, widthHalf, height));

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft + (tableWidth + paddingTable) * 3, posY, tableWidth, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.OperationTotalFirstRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalSecondRow + Environment.NewLine
                + ProjectProtocolResources.OperationTotalThirdRow,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + paddingPad + (tableWidth + paddingTable) * 3, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Pressure,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 3 + width, posY, width, height));
            tableTextFormatter.DrawString(
                ProjectProtocolResources.Time,
                PdfGenerator.fontCellColumn,
                XBrushes.Black,
                new XRect(paddingLeft + (tableWidth + paddingTable) * 3 + width * 2, posY, widthHalf, height));

            // Advances past the strip height plus a small gap so the rows start just below it.
            posY = posY + height + paddingPad;

            return posY;
        }

        /// <summary>
        /// Draws a page header and returns the y position where the page content starts.
        /// isAttachment picks the title and leaves out the start/end time row, which appears only
        /// on summary pages.
        /// </summary>
        private static double DrawHeader(XGraphics gfx, DataStructPDF projectData, bool isAttachment, DateTime dateTime, PdfDocument document, Stream stream)
        {
            // Title top, at about 5.8 % of the page height.
            double posY = gfx.PageSize.Height * 0.0584;
            double paddingHeader = gfx.PageSize.Width * 0.07188;
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            double padding = gfx.PageSize.Height * 0.008718395;

            var headerTextFormatter = new XTextFormatterEx(gfx);

            if (isAttachment)
            {
                gfx.DrawString(
                    ProjectProtocolResources.TitleAttachment.ToUpper(),
                    PdfGenerator.fontTitle,
                    XBrushes.Black,
                    new XRect(paddingHeader, posY, gfx.PageSize.Width / 2, gfx.PageSize.Height),
                    XStringFormats.TopLeft);
            }
            else
            {
                gfx.DrawString(
                    ProjectProtocolResources.TitleProjectLog,
                    PdfGenerator.fontTitle,
                    XBrushes.Black,
                    new XRect(paddingHeader, posY, gfx.PageSize.Width / 2, gfx.PageSize.Height),
                    XStringFormats.TopLeft);
            }

            // XImage.FromStream gets a factory that rewinds the shared resource stream and copies
            // it into a new MemoryStream, so the logo can be loaded again on every page from the
            // same open stream.
            XImage logo = XImage.FromStream(() => { var copy = new MemoryStream(); stream.Position = 0; stream.CopyTo(copy); copy.Position = 0; return copy; });
            gfx.DrawImage(logo, new XPoint(gfx.PageSize.Width * 0.69, posY));

            // Capture timestamp and company name, drawn as two lines.
            headerTextFormatter.DrawString(
                ProjectProtocolResources.DataCaptured + ": " + dateTime.ToString("yyyy'/'MM'/'dd', 'HH':'mm") + " " + ProjectProtocolResources.Hrs + Environment.NewLine
                + ProjectProtocolResources.Company + ": " + projectData.companyName,
                PdfGenerator.fontPadding,
                XBrushes.Black,
                new XRect(paddingHeader, gfx.PageSize.Height * 0.08969, gfx.PageSize.Width / 2, gfx.PageSize.Height),
                XStringFormats.TopLeft);

            // Project name and editor in the large 23 pt font, spanning the width between the
            // header margins.
            headerTextFormatter.DrawString(
                ProjectProtocolResources.ProjectName + ": " + projectData.projectName + Environment.NewLine
                + ProjectProtocolResources.EditedBy + ": " + projectData.creatorName,
                PdfGenerator.fontCellTitle,
                XBrushes.Black,
                new XRect(paddingHeader, gfx.PageSize.Height * 0.18918, gfx.PageSize.Width - paddingHeader * 2, gfx.PageSize.Height),
                XStringFormats.TopLeft);

            // Content start is the name block top plus two measured lines of the 23 pt font plus a
            // gap of about 1 % of the page height.
            posY = GetHeightLineText(gfx.PageSize.Height * 0.18918, PdfGenerator.fontCellTitle, 2) + gfx.PageSize.Height * 0.00969;

            if (!isAttachment)
            {
                // Four column units in total; the start-time cell takes 2.1 units and the end-time
                // cell 1.9 units, so together they fill the row.
                double columnWidth = (contentWidth - padding * 2) / 4;
                double rowHeight = gfx.PageSize.Height * 0.0278988;

                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft, posY, contentWidth, rowHeight));
                gfx.DrawString(
                    ProjectProtocolResources.StartTime + ": " + projectData.creationDate.ToString("yyyy'/'MM'/'dd', 'HH':'mm") + " " + ProjectProtocolResources.Hrs,
                    PdfGenerator.fontCellTable,
                    XBrushes.Black,
                    new XRect(paddingLeft + padding, posY, columnWidth * 1.1 + columnWidth, rowHeight),
                    XStringFormats.CenterLeft);
                gfx.DrawString(
                    ProjectProtocolResources.EndTime + ": " + projectData.closingDate.ToString("yyyy'/'MM'/'dd', 'HH':'mm") + " " + ProjectProtocolResources.Hrs,
                    PdfGenerator.fontCellTable,
                    XBrushes.Black,
                    new XRect(paddingLeft + padding + columnWidth * 1.1 + columnWidth, posY, columnWidth + columnWidth * 0.9, rowHeight),
                    XStringFormats.CenterLeft);

                // Summary pages start their content below the time row plus padding; attachment
                // pages keep the y from the name block.
                posY = posY + rowHeight + padding;
            }

            return posY;
        }

        /// <summary>
        /// Draws one page of attachment rows in four grey column blocks of 55 lines each. It reads
        /// exactly 220 rows by index, so rows must hold at least 220 entries.
        /// </summary>
        private static void DrawTableTool(XGraphics gfx, IEnumerable<TableRow> rows, double posY)
        {
            double paddingLeft = gfx.PageSize.Width * 0.0646817248;
            double paddingTable = gfx.PageSize.Width * 0.01026694045;
            double tableWidth = gfx.PageSize.Width * 0.21252566735;
            double paddingPad = gfx.PageSize.Height * 0.00178148148148148;
            // All row spacing is based on the line height of the page-number font; each block is
            // 55.5 lines tall, giving half a line of space below the last row.
            double lineHeight = gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontPageNumber).Height;
            double tableHeight = lineHeight * 55 + lineHeight / 2;
            double columnWidth = tableWidth / 4;

            var tables = new XRect[4];
            for (int column = 0; column < tables.Length; column++)
            {
                tables[column] = new XRect(paddingLeft + (tableWidth + paddingTable) * column, posY, tableWidth, tableHeight);
            }
            foreach (var table in tables)
            {
                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), table);
            }

            for (int index = 0; index < 220; index++)
            {
                XRect table = tables[index / 55];
                int line = index % 55;
                TableRow row = rows.ElementAt(index);
                switch (row.cell.Count())
                {
                    // Operation row: number, pressure and time at the quarter, half and start
                    // positions of the block, matching DrawTableToolHeader.
                    case 3:
                        gfx.DrawString(row.cell.ElementAt(0), PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + paddingPad, GetToolTableEndPosition(table, gfx, line));
                        gfx.DrawString(row.cell.ElementAt(1), PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + columnWidth, GetToolTableEndPosition(table, gfx, line));
                        gfx.DrawString(row.cell.ElementAt(2), PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + columnWidth * 2, GetToolTableEndPosition(table, gfx, line));
                        break;
                    // Label/value row (serial or article number): the value goes in the time
                    // column position.
                    case 2:
                        gfx.DrawString(row.cell.ElementAt(0), PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + paddingPad, GetToolTableEndPosition(table, gfx, line));
                        gfx.DrawString(row.cell.ElementAt(1), PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + columnWidth * 2, GetToolTableEndPosition(table, gfx, line));
                        break;
                    // Tool heading row, drawn in the bold column font.
                    case 1:
                        gfx.DrawString(row.cell.ElementAt(0), PdfGenerator.fontCellColumn, XBrushes.Black, table.Left + paddingPad, GetToolTableEndPosition(table, gfx, line));
                        break;
                    // Separator and other rows with no cells draw an empty string and so leave the
                    // line blank.
                    default:
                        gfx.DrawString(string.Empty, PdfGenerator.fontPageNumber, XBrushes.Black, table.Left + paddingPad, GetToolTableEndPosition(table, gfx, line));
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the project totals box: a title, the list of serial numbers of all used tools, and
        /// the summed operation, reached and not-reached counts. Returns the y position below the
        /// box.
        /// </summary>
        private static double DrawTotalReport(XGraphics gfx, DataStructPDF projectData, double posY)
        {
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            // Room is made for tool serials beyond the third, e.g. 5 tools add 2 extra lines of
            // 1.4 line heights each to the box height; 3 tools or fewer add none.
            int extraSteps = projectData.projectSteps.Count() - 3 < 0 ? 0 : projectData.projectSteps.Count() - 3;
            double height = gfx.PageSize.Height * 0.113339 + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4 * extraSteps;
            double paddingBottom = gfx.PageSize.Height * 0.008718395;
            double paddingSub = gfx.PageSize.Height * 0.0067902;
            double padding = gfx.PageSize.Height * 0.008718395;
            double rowHeight = height / 3 * 2;

            // Four text columns of 1.1, 1, 1 and 0.9 quarter widths, which add up to the inner
            // content width.
            double[] widthRowTextData =
            {
                (contentWidth - padding * 2) / 4 * 1.1,
                (contentWidth - padding * 2) / 4,
                (contentWidth - padding * 2) / 4,
                (contentWidth - padding * 2) / 4 * 0.90
            };

            // Each column starts where the previous one ends, measured from the left inner
            // padding.
            double[] rowTableStartPosition =
            {
                paddingLeft + padding,
                paddingLeft + padding + widthRowTextData[0],
                paddingLeft + padding + widthRowTextData[0] + widthRowTextData[1],
                paddingLeft + padding + widthRowTextData[0] + widthRowTextData[1] + widthRowTextData[2]
            };

            var tableTextFormatter = new XTextFormatterEx(gfx);

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft, posY, contentWidth, height));
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.OverviewDataProject,
                    PdfGenerator.fontCellTable,
                    XBrushes.Black,
                    new XRect(paddingLeft + padding, posY + paddingSub, contentWidth - padding * 2, height / 2)
                );

            // The first data row starts two line heights below the box top, leaving room for the
            // box title.
            double rowY = posY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 2;

            tableTextFormatter.DrawString(
                    ProjectProtocolResources.AllUsedTools,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[0], rowY, widthRowTextData[0], rowHeight));
            // Serials are stacked in the second column, one per 1.4 line heights, in tool order.
            for (int i = 0; i < projectData.projectSteps.Count(); i++)
            {
                tableTextFormatter.DrawString(
                            projectData.projectSteps.ElementAt(i).serialDevice,
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[1], rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4 * i, widthRowTextData[1], rowHeight));
            }
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.NumberOfOperations,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            // Project totals are sums over the per-tool counts, e.g. tools with 4 and 6 operations
            // show 10.
            tableTextFormatter.DrawString(
                            projectData.projectSteps.Sum(p => p.totalOperatons).ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));
            rowY = rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.PressureReached,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            tableTextFormatter.DrawString(
                            projectData.projectSteps.Sum(p => p.NumberPressuresReached).ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));
            rowY = rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.PressureNotReached,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            tableTextFormatter.DrawString(
                            projectData.projectSteps.Sum(p => p.NumberPressuresNotReached).ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));

            posY = posY + height + paddingBottom;

            return posY;
        }

        /// <summary>
        /// Draws the summary box for one tool: a numbered heading, a note pointing to the
        /// attachment, and label/value pairs for device, serial number, last service and the
        /// operation counts. index is 0-based and shown as index + 1. Returns the y position below
        /// the box.
        /// </summary>
        private static double DrawToolTableHeader(XGraphics gfx, StructProjectStep projectStep, double posY, int index)
        {
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            double paddingBottom = gfx.PageSize.Height * 0.008718395;
            double paddingSub = gfx.PageSize.Height * 0.0067902;
            double padding = gfx.PageSize.Height * 0.008718395;

            // Fixed box height (0.1595 of the page) regardless of content; CreatePdfDocument uses
            // the same amount to decide page breaks.
            double height = gfx.PageSize.Height * 0.1595;
            double rowHeight = height / 3 * 2;

            double[] widthRowTextData =
            {
                (contentWidth - padding * 2) / 4 * 1.1,
                (contentWidth - padding * 2) / 4,
                (contentWidth - padding * 2) / 4,
                (contentWidth - padding * 2) / 4 * 0.90
            };

            double[] rowTableStartPosition =
            {
                    paddingLeft + padding,
                    paddingLeft + padding + widthRowTextData[0],
                    paddingLeft + padding + widthRowTextData[0] + widthRowTextData[1],
                    paddingLeft + padding + widthRowTextData[0] + widthRowTextData[1] + widthRowTextData[2]
            };

            var tableTextFormatter = new XTextFormatterEx(gfx);

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft, posY, contentWidth, height));
            tableTextFormatter.DrawString(
                    string.Format(
                    "{0} ({1})",
                    ProjectProtocolResources.DataCapturedTool,
                    index + 1),
                PdfGenerator.fontCellTable,
                XBrushes.Black,
                new XRect(paddingLeft + padding, posY + paddingSub, contentWidth - padding * 2, height / 2));
            // Bottom-aligned inside the box, so the attachment note sits at its lower edge under
            // the data rows.
            gfx.DrawString(
                ProjectProtocolResources.TextForDetailsSeeAttachment,
                PdfGenerator.fontCell,
                XBrushes.Black,
                new XRect(paddingLeft + padding, posY, contentWidth, height - paddingSub),
                XStringFormats.BottomLeft);
            double rowY = posY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 2;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.DeviceUsed,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[0], rowY, widthRowTextData[0], rowHeight));
            tableTextFormatter.DrawString(
                            projectStep.articleNumber,
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[1], rowY, widthRowTextData[1], rowHeight));
            tableTextFormatter.DrawString(
                            ProjectProtocolResources.NumberOfOperations,
                            PdfGenerator.fontCellTitleTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            tableTextFormatter.DrawString(
                            projectStep.totalOperatons.ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));

            rowY = rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.SerialNumberOfDevice,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[0], rowY, widthRowTextData[0], rowHeight));
            tableTextFormatter.DrawString(
                            projectStep.serialDevice,
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[1], rowY, widthRowTextData[1], rowHeight));
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.PressureReached,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            tableTextFormatter.DrawString(
                            projectStep.NumberPressuresReached.ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));

            rowY = rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.LastService,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[0], rowY, widthRowTextData[0], rowHeight));
            // Written with a fixed dd.MM.yyyy pattern regardless of culture; a missing service
            // date was mapped to default(DateTime) and shows as 01.01.0001.
            tableTextFormatter.DrawString(
                            projectStep.serviceDate.ToString("dd'.'MM'.'yyyy"),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[1], rowY, widthRowTextData[1], rowHeight));
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.PressureNotReached,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            tableTextFormatter.DrawString(
                            projectStep.NumberPressuresNotReached.ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));

            rowY = rowY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4;
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.TotalOperationsTool,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(rowTableStartPosition[2], rowY, widthRowTextData[2], rowHeight));
            // toolOperationCount holds the same count as totalOperatons, so both rows show the
            // same number.
            tableTextFormatter.DrawString(
                            projectStep.toolOperationCount.ToString(),
                            PdfGenerator.fontCellTable,
                            XBrushes.Black,
                            new XRect(rowTableStartPosition[3], rowY, widthRowTextData[3], rowHeight));

            posY = posY + height + paddingBottom;

            return posY;
        }

        /// <summary>
        /// Draws the fixed-height comment box with its title and the project comment wrapped inside
        /// it. Returns the y position below the box.
        /// </summary>
        private static double DrawComment(XGraphics gfx, DataStructPDF projectData, double posY)
        {
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            double paddingBottom = gfx.PageSize.Height * 0.008718395;
            double paddingSub = gfx.PageSize.Height * 0.0067902;
            double padding = gfx.PageSize.Height * 0.008718395;
            double height = gfx.PageSize.Height * 0.1595;

            var tableTextFormatter = new XTextFormatterEx(gfx);

            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(paddingLeft, posY, contentWidth, height));
            tableTextFormatter.DrawString(
                    ProjectProtocolResources.Comment,
                    PdfGenerator.fontCellTable,
                    XBrushes.Black,
                    new XRect(paddingLeft + padding, posY + paddingSub, contentWidth - padding * 2, height / 2));

            double textY = posY + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 2;
            // Comment text starts two line heights down and its layout height is the box height
            // minus 1.4 line heights; the fixed box height does not grow with the text.
            tableTextFormatter.DrawString(
                    projectData.comment,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(paddingLeft + padding, textY, contentWidth - padding * 2, height - gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height * 1.4));

            posY = posY + height + paddingBottom;

            return posY;
        }

        /// <summary>
        /// Draws the footer band at the bottom of one page: the report date on the left, the
        /// project name in the center and "page X of Y" on the right, all in one rectangle with
        /// different alignments.
        /// </summary>
        private static void DrawFooter(XGraphics gfx, DataStructPDF projectData, int page, DateTime dateTime, int totalPages)
        {
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            double padding = gfx.PageSize.Height * 0.008718395;
            double height = gfx.PageSize.Height * 0.0584;
            double startPosX = paddingLeft + padding;

            // The footer rectangle covers the bottom 5.84 % of the page, inset by the content
            // margins and padding.
            var footerRect = new XRect(
                    startPosX,
                    gfx.PageSize.Height - height,
                    contentWidth - padding * 2,
                    height);
            gfx.DrawString(
                ProjectProtocolResources.ProjectProtocolFrom.ToUpper() + ": " + dateTime.ToString("yyyy'/'MM'/'dd"),
                PdfGenerator.fontFooter,
                XBrushes.Black,
                footerRect,
                XStringFormats.TopLeft);
            gfx.DrawString(
                ProjectProtocolResources.ProjectName + ": " + projectData.projectName,
                PdfGenerator.fontFooter,
                XBrushes.Black,
                footerRect,
                XStringFormats.TopCenter);
            gfx.DrawString(
                string.Format(
                "{0} {1} {2} {3}",
                ProjectProtocolResources.Page,
                page,
                ProjectProtocolResources.PageOf,
                totalPages),
                PdfGenerator.fontFooter,
                XBrushes.Black,
                footerRect,
                XStringFormats.TopRight);
        }

        private static double GetToolTableEndPosition(XRect rect, XGraphics gfx, int row)
        {
            double lineHeight = gfx.MeasureString("F", PdfGenerator.fontPageNumber).Height;
            return rect.Y + (row + 1) * lineHeight;
        }

        /// <summary>
        /// Returns pos plus count line heights of the given font. It makes a throwaway A4 document
        /// only to get a graphics context for measuring, so it needs no existing page.
        /// </summary>
        private static double GetHeightLineText(double pos, XFont font, int count)
        {
            using (PdfDocument document = new PdfDocument())
            {
                PdfPage page = document.AddPage();
                page.Size = PageSize.A4;
                XGraphics gfx = XGraphics.FromPdfPage(page);
                return pos + gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, font).Height * (count);
            }
        }

        /// <summary>
        /// Draws a tool's operation details starting at operation startAt and stops before any row
        /// that would pass endPosition. Operations with a null comment are skipped. Returns the y
        /// position below the last row and the index to resume from on the next page, or null when
        /// every operation was handled.
        /// </summary>
        private static Tuple<double, int?> DrawToolTable(this XGraphics gfx, StructProjectStep source, int startAt, double posY, double endPosition)
        {
            string datacapturedString = ProjectProtocolResources.TotalOperations;
            double datacapturedWidth = gfx.MeasureString(datacapturedString, PdfGenerator.fontCellTitleTable).Width;
            string buttonPressString = ProjectProtocolResources.Pressure;
            double buttonPressStringWidth = gfx.MeasureString(buttonPressString, PdfGenerator.fontCellTitleTable).Width;
            string commentString = ProjectProtocolResources.Comment;
            double paddingLeft = gfx.PageSize.Width * 0.06988;
            double contentWidth = gfx.PageSize.Width - paddingLeft * 2;
            double paddingBottom = gfx.PageSize.Height * 0.008718395;
            double padding = gfx.PageSize.Height * 0.008718395;
            double x = paddingLeft;
            double width = contentWidth;
            double height = (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height) * 4;
            double columnWidth = (width - padding * 2) / 4;
            // Right edges used to right-align numbers and pressures under their header labels:
            // text x = right edge minus the measured text width.
            double numberRight = x + padding + datacapturedWidth;
            double pressureRight = numberRight + padding * 3 + buttonPressStringWidth;

            var tableTextFormatter = new XTextFormatterEx(gfx);
            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(236, 236, 236)), new XRect(x, posY, width, height));
            // Content starts 0.2 line heights below the box top.
            posY = posY + (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height) * 0.2;
            tableTextFormatter.DrawString(
                ProjectProtocolResources.DeviceUsed,
                PdfGenerator.fontCellTitleTable,
                XBrushes.Black,
                new XRect(x + padding, posY, columnWidth, height / 3 * 2));

            tableTextFormatter.DrawString(
                source.articleNumber,
                PdfGenerator.fontCellTable,
                XBrushes.Black,
                new XRect(x + padding + columnWidth, posY, columnWidth, height / 3 * 2));

            tableTextFormatter.DrawString(
                    ProjectProtocolResources.SerialNumber,
                    PdfGenerator.fontCellTitleTable,
                    XBrushes.Black,
                    new XRect(gfx.PageSize.Width / 2, posY, columnWidth, height / 3 * 2));

            tableTextFormatter.DrawString(
            source.serialDevice,
            PdfGenerator.fontCellTable,
            XBrushes.Black,
            new XRect(gfx.PageSize.Width / 2 + columnWidth, posY, columnWidth, height / 3 * 2));

            // The header row of the list sits 2.4 line heights below the device row.
            posY = posY + (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height) * 2.4;
            tableTextFormatter.DrawString(
            datacapturedString,
            PdfGenerator.fontCellTitleTable,
            XBrushes.Black,
            new XRect(x + padding, posY, columnWidth, height / 3 * 2));
            tableTextFormatter.DrawString(
            buttonPressString,
            PdfGenerator.fontCellTitleTable,
            XBrushes.Black,
            new XRect(pressureRight - buttonPressStringWidth, posY, columnWidth, height / 3 * 2));
            tableTextFormatter.DrawString(
            commentString,
            PdfGenerator.fontCellTitleTable,
            XBrushes.Black,
            new XRect(x + padding + columnWidth, posY, columnWidth, height / 3 * 2));

            posY = posY + (gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height) * 1.4;
            XPen pen = new XPen(XColors.White);
            pen.Width = 0.7;
            int i = startAt;
            // i is declared outside the loop so its value after a break is the resume index
            // returned to the caller.
            for (; i < source.structProjectStepDatas.Count(); i++)
            {
                StructProjectStepData element = source.structProjectStepDatas.ElementAt(i);

                if (element.comment != null)
                {
                    string pressString = (element.buttonpressure.HasValue ? element.buttonpressure.Value.ToString() : "");
                    double lineHeight = gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height;

                    // First line estimate: the comment's single-line width divided by the
                    // three-column width, rounded up, e.g. a width of 700 in a 360 wide area gives
                    // 2 lines; MeasureStringExact then grows this until the whole text fits.
                    int lineCount = Convert.ToInt32(Math.Ceiling(gfx.MeasureString(element.comment, PdfGenerator.fontCellTable).Width / (columnWidth * 3)));
                    var commentHeight = gfx.MeasureStringExact(element.comment, PdfGenerator.fontCellTable, columnWidth * 3, lineCount, x + padding + columnWidth, posY).Height;
                    // Stops before drawing a comment that would run past endPosition, leaving i on
                    // it so the next call starts with that operation.
                    if (endPosition < commentHeight + posY)
                        break;
                    // The row's grey background is the comment height plus 0.4 line heights,
                    // matching the step to the next row below.
                    gfx.DrawRectangle(
                        new XSolidBrush(XColor.FromArgb(236, 236, 236)),
                        new XRect(x, posY, width, commentHeight - lineHeight + lineHeight * 1.4));
                    // Operation numbers are 1-based positions in the full list, so skipped entries
                    // still use up their number.
                    string numberString = (i + 1).ToString();
                    tableTextFormatter.DrawString(
                        numberString,
                        PdfGenerator.fontCellTable,
                        XBrushes.Black,
                        new XRect(numberRight - gfx.MeasureString(numberString, PdfGenerator.fontCellTable).Width, posY, columnWidth, height / 3 * 2));
                    tableTextFormatter.DrawString(
                        pressString,
                        PdfGenerator.fontCellTable,
                        XBrushes.Black,
                        new XRect(pressureRight - gfx.MeasureString(pressString, PdfGenerator.fontCellTable).Width, posY, columnWidth, height / 3 * 2));
                    tableTextFormatter.DrawString(
                        element.comment,
                        PdfGenerator.fontCellTable,
                        XBrushes.Black,
                        new XRect(x + padding + columnWidth, posY, columnWidth * 3, lineHeight * 8));

                    // Next row starts 0.4 line heights below the bottom of this comment.
                    double height2 = posY + commentHeight;
                    posY = height2 - lineHeight + lineHeight * 1.4;
                }
            }
            double y = posY + paddingBottom;
            // A null second value tells the caller that every operation was handled; otherwise it
            // holds the index where drawing stopped.
            return new Tuple<double, int?>(y, i == source.structProjectStepDatas.Count() ? (int?)null : i);
        }

        /// <summary>
        /// Measures how tall wrapped text is at a given width. It starts with calculatedLineCount
        /// lines and enlarges the layout rectangle by one line per pass until PrepareDrawString
        /// reports that all characters fit, or that none fit. Returns maxWidth and the last line
        /// position reported by PrepareDrawString.
        /// </summary>
        public static XSize MeasureStringExact(
            this XGraphics gfx,
            string content,
            XFont font,
            double maxWidth,
            int calculatedLineCount,
            double x,
            double y)
        {
            var textFormatter = new XTextFormatterEx(gfx);
            int charFitted = 0;
            double lastLinePosY = 0;

            do
            {
                // Postfix increment: the first pass uses the given line count and each later pass
                // adds one line, measured with the cell table font rather than the font argument.
                var layoutRectangle = new XRect(x, y, maxWidth, (calculatedLineCount++) * gfx.MeasureString(ProjectProtocolResources.TestPlaceDate, PdfGenerator.fontCellTable).Height);
                textFormatter.PrepareDrawString(content, font, layoutRectangle, out charFitted, out lastLinePosY);
            }
            while (charFitted > 0 && content.Length > charFitted);

            // The height is the y of the last laid-out line as reported by the formatter, so
            // callers add their own spacing below it.
            return new XSize(maxWidth, lastLinePosY);
        }
    }
}
