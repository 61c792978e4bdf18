using System;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace TorteBex.ReportConverter
{
    /// <summary>
    /// Turns a laid-out sheet into a Report. The heading goes in rows above the sheet's own rows,
    /// which move down: row 1 holds the title in bold, then one row per subtitle and information
    /// line, then the period as "Period: dd/MM/yyyy - dd/MM/yyyy", then an empty row. The heading
    /// is written in the first column that is not hidden.
    /// </summary>
    public static class Converter
    {
        #region Public Methods and Operators

        public static Report ConvertFromExcel(
            ClosedXML pSheet,
            string pTitle,
            List<string> pInformation,
            DateTime pFrom,
            DateTime pTo)
        {
            return ConvertFromExcel(pSheet, pTitle, pInformation, new List<string>(), pFrom, pTo, false);
        }

        /// <summary>
        /// pSubTitles and then pInformation are written under the title, one line a row. Every
        /// caller passes false for pFlag; it changes nothing.
        /// </summary>
        public static Report ConvertFromExcel(
            ClosedXML pSheet,
            string pTitle,
            List<string> pSubTitles,
            List<string> pInformation,
            DateTime pFrom,
            DateTime pTo,
            bool pFlag)
        {
            List<string> lLines = new List<string> { pTitle };
            lLines.AddRange(pSubTitles);
            lLines.AddRange(pInformation);
            lLines.Add("Period: " + pFrom.ToString("dd/MM/yyyy") + " - " + pTo.ToString("dd/MM/yyyy"));

            IXLWorksheet lSheet = pSheet.Sheet;
            lSheet.Row(1).InsertRowsAbove(lLines.Count + 1);
            int lCol = 1;
            while (lSheet.Column(lCol).IsHidden)
            {
                lCol++;
            }
            for (int i = 0; i < lLines.Count; i++)
            {
                IXLCell lCell = lSheet.Cell(i + 1, lCol);
                lCell.SetValue(lLines[i]);
                lCell.Style.Font.Bold = i == 0;
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            return new Report(pSheet);
        }

        #endregion
    }

    /// <summary>
    /// The same conversion as Converter.ConvertFromExcel with seven arguments, as an object;
    /// GetReportViewer returns the Report.
    /// </summary>
    public class FromExcelReport
    {
        #region Constructors

        public FromExcelReport(
            ClosedXML pSheet,
            string pTitle,
            List<string> pSubTitles,
            List<string> pInformation,
            DateTime pFrom,
            DateTime pTo,
            bool pFlag)
        {
            this.mReport = Converter.ConvertFromExcel(pSheet, pTitle, pSubTitles, pInformation, pFrom, pTo, pFlag);
        }

        #endregion

        #region Public Methods and Operators

        public Report GetReportViewer()
        {
            return this.mReport;
        }

        #endregion

        #region Fields

        private readonly Report mReport;

        #endregion
    }
}
