using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TorteBex
{
    /// <summary>
    /// A sheet like the ClosedXML wrapper's that can also hold charts, for the builders that hand
    /// back the workbook's bytes instead of a Report. The ClosedXML package draws no charts, so the
    /// charts are added to the saved workbook as chart parts (DocumentFormat.OpenXml).
    /// </summary>
    public class ExcelApplication : ClosedXML
    {
        #region Constructors

        public ExcelApplication(string pTitle)
            : base(pTitle)
        {
        }

        #endregion

        #region Enums

        public enum ChartTypes
        {
            /// <summary>
            /// Lines stacked to 100%: each line shows its share of the total of its row.
            /// </summary>
            xlLineStacked100
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Adds a chart of columns pColumn1 and pColumn2 over rows pFirstRow to pLastRow, with
        /// column pXColumn as the categories, e.g. ("48", "54", "A", "B", "C"). It is placed
        /// pLeft and pTop points from the top left of the sheet, pWidth by pHeight points large.
        /// Hidden cells are plotted too.
        /// </summary>
        public void CreateChart(int pLeft, int pTop, int pWidth, int pHeight, string pFirstRow, string pLastRow, string pXColumn, string pColumn1, string pColumn2,
                                string pTitle, ChartTypes pType)
        {
            this.mCharts.Add(new chart
            {
                Left = pLeft, Top = pTop, Width = pWidth, Height = pHeight, FirstRow = int.Parse(pFirstRow), LastRow = int.Parse(pLastRow),
                XColumn = pXColumn, Columns = new[] { pColumn1, pColumn2 }, Title = pTitle
            });
        }

        /// <summary>
        /// Returns the workbook as the bytes of an .xlsx file, with its charts.
        /// </summary>
        public byte[] GetAsStreamBytes()
        {
            MemoryStream lStream = new MemoryStream();
            this.Workbook.SaveAs(lStream);
            if (this.mCharts.Count > 0)
            {
                using (SpreadsheetDocument lDocument = SpreadsheetDocument.Open(lStream, true))
                {
                    WorkbookPart lWorkbookPart = lDocument.WorkbookPart;
                    Sheet lSheet = lWorkbookPart.Workbook.Descendants<Sheet>().First(S => S.Name == this.Sheet.Name);
                    WorksheetPart lSheetPart = (WorksheetPart)lWorkbookPart.GetPartById(lSheet.Id);
                    DrawingsPart lDrawings = lSheetPart.AddNewPart<DrawingsPart>();

                    StringBuilder lAnchors = new StringBuilder();
                    for (int i = 0; i < this.mCharts.Count; i++)
                    {
                        ChartPart lChartPart = lDrawings.AddNewPart<ChartPart>();
                        feed(lChartPart, this.chartXml(this.mCharts[i]));
                        lAnchors.Append(anchorXml(this.mCharts[i], i + 2, lDrawings.GetIdOfPart(lChartPart)));
                    }
                    feed(lDrawings, "<xdr:wsDr xmlns:xdr=\"" + XdrNs + "\" xmlns:a=\"" + ANs + "\" xmlns:c=\"" + CNs + "\" xmlns:r=\"" + RNs + "\">" + lAnchors + "</xdr:wsDr>");

                    // The drawing comes before the few elements a worksheet may end with.
                    Worksheet lWorksheet = lSheetPart.Worksheet;
                    Drawing lDrawing = new Drawing { Id = lSheetPart.GetIdOfPart(lDrawings) };
                    OpenXmlElement lNext = lWorksheet.ChildElements.FirstOrDefault(E => E is LegacyDrawing || E is LegacyDrawingHeaderFooter || E is Picture || E is OleObjects
                                                                                          || E is Controls || E is WebPublishItems || E is TableParts || E is WorksheetExtensionList);
                    if (lNext != null)
                    {
                        lWorksheet.InsertBefore(lDrawing, lNext);
                    }
                    else
                    {
                        lWorksheet.AppendChild(lDrawing);
                    }
                    lWorksheet.Save();
                }
            }
            return lStream.ToArray();
        }

        #endregion

        #region Methods

        private const string XdrNs = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        private const string ANs = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string CNs = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string RNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        private static void feed(OpenXmlPart pPart, string pXml)
        {
            using (MemoryStream lXml = new MemoryStream(new UTF8Encoding(false).GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + pXml)))
            {
                pPart.FeedData(lXml);
            }
        }

        /// <summary>
        /// The chart's frame on the sheet, at the points given (12700 EMU a point).
        /// </summary>
        private static string anchorXml(chart pChart, int pId, string pRelId)
        {
            return string.Format(CultureInfo.InvariantCulture,
                                 "<xdr:absoluteAnchor><xdr:pos x=\"{0}\" y=\"{1}\"/><xdr:ext cx=\"{2}\" cy=\"{3}\"/><xdr:graphicFrame macro=\"\"><xdr:nvGraphicFramePr>"
                                 + "<xdr:cNvPr id=\"{4}\" name=\"Chart {5}\"/><xdr:cNvGraphicFramePr/></xdr:nvGraphicFramePr><xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm>"
                                 + "<a:graphic><a:graphicData uri=\"{6}\"><c:chart r:id=\"{7}\"/></a:graphicData></a:graphic></xdr:graphicFrame><xdr:clientData/></xdr:absoluteAnchor>",
                                 pChart.Left * 12700L, pChart.Top * 12700L, pChart.Width * 12700L, pChart.Height * 12700L, pId, pId - 1, CNs, pRelId);
        }

        /// <summary>
        /// The chart part: an xlLineStacked100 chart is a line chart with percentStacked grouping,
        /// one series a column, with the sheet's values as its cache.
        /// </summary>
        private string chartXml(chart pChart)
        {
            string lSheet = "'" + this.Sheet.Name.Replace("'", "''") + "'!";
            StringBuilder lSeries = new StringBuilder();
            for (int s = 0; s < pChart.Columns.Length; s++)
            {
                lSeries.AppendFormat("<c:ser><c:idx val=\"{0}\"/><c:order val=\"{0}\"/><c:marker><c:symbol val=\"none\"/></c:marker>", s);
                lSeries.Append("<c:cat><c:strRef>" + this.cache(lSheet, pChart, pChart.XColumn, "str") + "</c:strRef></c:cat>");
                lSeries.Append("<c:val><c:numRef>" + this.cache(lSheet, pChart, pChart.Columns[s], "num") + "</c:numRef></c:val><c:smooth val=\"0\"/></c:ser>");
            }
            return "<c:chartSpace xmlns:c=\"" + CNs + "\" xmlns:a=\"" + ANs + "\" xmlns:r=\"" + RNs + "\"><c:roundedCorners val=\"0\"/><c:chart>"
                   + "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>" + SecurityElement.Escape(pChart.Title) + "</a:t></a:r></a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>"
                   + "<c:autoTitleDeleted val=\"0\"/><c:plotArea><c:layout/><c:lineChart><c:grouping val=\"percentStacked\"/><c:varyColors val=\"0\"/>" + lSeries
                   + "<c:marker val=\"1\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:lineChart>"
                   + "<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"b\"/><c:tickLblPos val=\"nextTo\"/>"
                   + "<c:crossAx val=\"2\"/><c:crosses val=\"autoZero\"/><c:auto val=\"1\"/><c:lblAlgn val=\"ctr\"/><c:lblOffset val=\"100\"/></c:catAx>"
                   + "<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"l\"/><c:majorGridlines/>"
                   + "<c:numFmt formatCode=\"0%\" sourceLinked=\"0\"/><c:tickLblPos val=\"nextTo\"/><c:crossAx val=\"1\"/><c:crosses val=\"autoZero\"/><c:crossBetween val=\"between\"/></c:valAx>"
                   + "</c:plotArea><c:legend><c:legendPos val=\"r\"/><c:overlay val=\"0\"/></c:legend><c:plotVisOnly val=\"0\"/><c:dispBlanksAs val=\"gap\"/></c:chart></c:chartSpace>";
        }

        /// <summary>
        /// The reference to a column's cells over the chart's rows, with their values ("str" or
        /// "num").
        /// </summary>
        private string cache(string pSheet, chart pChart, string pColumn, string pKind)
        {
            StringBuilder lXml = new StringBuilder("<c:f>" + SecurityElement.Escape(pSheet) + "$" + pColumn + "$" + pChart.FirstRow + ":$" + pColumn + "$" + pChart.LastRow + "</c:f>");
            lXml.Append("<c:" + pKind + "Cache>" + (pKind == "num" ? "<c:formatCode>General</c:formatCode>" : ""));
            lXml.Append("<c:ptCount val=\"" + Math.Max(pChart.LastRow - pChart.FirstRow + 1, 0) + "\"/>");
            for (int lRow = pChart.FirstRow; lRow <= pChart.LastRow; lRow++)
            {
                IXLCell lCell = this.Sheet.Cell(pColumn + lRow);
                string lValue = pKind == "num" && lCell.DataType == XLDataType.Number ? lCell.GetDouble().ToString(CultureInfo.InvariantCulture) : lCell.GetString();
                lXml.Append("<c:pt idx=\"" + (lRow - pChart.FirstRow) + "\"><c:v>" + SecurityElement.Escape(lValue) + "</c:v></c:pt>");
            }
            return lXml.Append("</c:" + pKind + "Cache>").ToString();
        }

        #endregion

        #region Fields

        private readonly List<chart> mCharts = new List<chart>();

        private class chart
        {
            public int Left, Top, Width, Height, FirstRow, LastRow;
            public string XColumn, Title;
            public string[] Columns;
        }

        #endregion
    }
}
