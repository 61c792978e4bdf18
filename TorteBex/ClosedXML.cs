using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace TorteBex
{
    /// <summary>
    /// The sheet the report builders lay their rows on: one worksheet of a workbook of the
    /// ClosedXML package. Rows and columns are numbered from 1, as in Excel. Formats, fonts and
    /// alignments set on a whole row or column also apply to cells written there later. A string is
    /// stored as text, as given; numbers and dates are stored as values, so the formats apply to
    /// them. A position before row 1 or column 1 is not on the sheet, and calls on it change
    /// nothing (a loop from column 0, a total column that was never set).
    /// </summary>
    public class ClosedXML
    {
        #region Constructors

        /// <summary>
        /// Starts a new workbook with one empty sheet. pTitle is the workbook's title and names the
        /// sheet. A sheet name is at most 31 characters and holds none of : \ / ? * [ ], so the
        /// sheet name is the title with those characters made "-" and cut to 31 characters.
        /// </summary>
        public ClosedXML(string pTitle)
        {
            string lName = pTitle;
            foreach (char c in ":\\/?*[]")
            {
                lName = lName.Replace(c, '-');
            }
            if (lName.Length > 31)
            {
                lName = lName.Substring(0, 31);
            }

            this.Workbook = new XLWorkbook();
            this.Workbook.Properties.Title = pTitle;
            this.Sheet = this.Workbook.Worksheets.Add(lName);
        }

        #endregion

        #region Public Methods and Operators

        public void setCellValue(int pRow, int pCol, string pValue)
        {
            this.cell(pRow, pCol).SetValue(pValue);
        }

        public void setCellValue(int pRow, int pCol, int pValue)
        {
            this.cell(pRow, pCol).SetValue(pValue);
        }

        public void setCellValue(int pRow, int pCol, decimal pValue)
        {
            this.cell(pRow, pCol).SetValue(pValue);
        }

        public void setCellValue(int pRow, int pCol, DateTime pValue)
        {
            this.cell(pRow, pCol).SetValue(pValue);
        }

        /// <summary>
        /// Puts a formula such as "=Sum(L5:L6)" in the cell, so the cell follows later edits of the
        /// cells it names.
        /// </summary>
        public void setCellSumFormula1(int pRow, int pCol, string pFormula)
        {
            this.cell(pRow, pCol).FormulaA1 = pFormula;
        }

        /// <summary>
        /// Returns the cell's A1 name, e.g. "L5" for row 5, column 12.
        /// </summary>
        public string getCellName(int pRow, int pCol)
        {
            return XLHelper.GetColumnLetterFromNumber(pCol) + pRow;
        }

        /// <summary>
        /// Returns the number format of an amount in the currency of this machine's culture.
        /// </summary>
        public string getCurrencyFormat()
        {
            return this.getCurrencyFormat(NumberFormatInfo.CurrentInfo.CurrencySymbol);
        }

        /// <summary>
        /// Returns the number format of an amount with two decimals behind pSymbol, e.g. "$" gives
        /// "$"#,##0.00. An empty symbol gives #,##0.00.
        /// </summary>
        public string getCurrencyFormat(string pSymbol)
        {
            return string.IsNullOrEmpty(pSymbol) ? "#,##0.00" : "\"" + pSymbol + "\"#,##0.00";
        }

        /// <summary>
        /// Sets the number format of the whole column, e.g. "dd/MM/yyyy", "@" (text) or a currency
        /// format.
        /// </summary>
        public void setColFormat(int pCol, string pFormat)
        {
            this.column(pCol).Style.NumberFormat.Format = pFormat;
        }

        public void setColFormatText(int pCol)
        {
            this.setColFormat(pCol, "@");
        }

        public void setCellFormat(int pRow, int pCol, string pFormat)
        {
            this.cell(pRow, pCol).Style.NumberFormat.Format = pFormat;
        }

        public void setCellFormatText(int pRow, int pCol)
        {
            this.setCellFormat(pRow, pCol, "@");
        }

        /// <summary>
        /// Sets the column's width in Excel's column-width units (characters).
        /// </summary>
        public void setColWidth(int pCol, double pWidth)
        {
            this.column(pCol).Width = pWidth;
        }

        public void setColWidthHidden(int pCol)
        {
            this.column(pCol).Hide();
        }

        public void setColFontSize(int pCol, int pSize)
        {
            this.column(pCol).Style.Font.FontSize = pSize;
        }

        public void setColAlignment(int pCol, HorizontalAlignment pAlignment)
        {
            this.column(pCol).Style.Alignment.Horizontal = horizontal(pAlignment);
        }

        public void setCellAlignment(int pRow, int pCol, HorizontalAlignment pAlignment)
        {
            this.cell(pRow, pCol).Style.Alignment.Horizontal = horizontal(pAlignment);
        }

        public void setRowFontBold(int pRow)
        {
            this.row(pRow).Style.Font.Bold = true;
        }

        public void setRowFontColor(int pRow, Color pColor)
        {
            this.row(pRow).Style.Font.FontColor = XLColor.FromColor(pColor);
        }

        public void setRowWrapText(int pRow)
        {
            this.row(pRow).Style.Alignment.WrapText = true;
        }

        /// <summary>
        /// Aligns the row's cells as pAlignment says, e.g. TopLeft puts them at the top and left.
        /// </summary>
        public void setRowContentAlignment(int pRow, ContentAlignment pAlignment)
        {
            string lName = pAlignment.ToString();
            IXLAlignment lAlignment = this.row(pRow).Style.Alignment;
            lAlignment.Vertical = lName.StartsWith("Top") ? XLAlignmentVerticalValues.Top
                                  : lName.StartsWith("Middle") ? XLAlignmentVerticalValues.Center
                                  : XLAlignmentVerticalValues.Bottom;
            lAlignment.Horizontal = lName.EndsWith("Left") ? XLAlignmentHorizontalValues.Left
                                    : lName.EndsWith("Center") ? XLAlignmentHorizontalValues.Center
                                    : XLAlignmentHorizontalValues.Right;
        }

        /// <summary>
        /// Sets the fill of the cell.
        /// </summary>
        public void setCellColor(int pRow, int pCol, Color pColor)
        {
            this.cell(pRow, pCol).Style.Fill.BackgroundColor = XLColor.FromColor(pColor);
        }

        public void setCellFontColor(int pRow, int pCol, Color pColor)
        {
            this.cell(pRow, pCol).Style.Font.FontColor = XLColor.FromColor(pColor);
        }

        /// <summary>
        /// True prints the sheet in landscape, false in portrait.
        /// </summary>
        public void setPageOrientation(bool pLandscape)
        {
            this.Sheet.PageSetup.PageOrientation =
                pLandscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
        }

        /// <summary>
        /// Puts rows pFromRow to pToRow in an outline group that can be collapsed. Rows before row 1
        /// are left out; when pToRow is above pFromRow no row is grouped.
        /// </summary>
        public void group(int pFromRow, int pToRow)
        {
            pFromRow = Math.Max(pFromRow, 1);
            if (pToRow >= pFromRow)
            {
                this.Sheet.Rows(pFromRow, pToRow).Group();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The workbook, which the Report saves.
        /// </summary>
        internal XLWorkbook Workbook { get; }

        internal IXLWorksheet Sheet { get; }

        #endregion

        #region Methods

        private static XLAlignmentHorizontalValues horizontal(HorizontalAlignment pAlignment)
        {
            switch (pAlignment)
            {
                case HorizontalAlignment.Right:
                    return XLAlignmentHorizontalValues.Right;
                case HorizontalAlignment.Center:
                    return XLAlignmentHorizontalValues.Center;
                default:
                    return XLAlignmentHorizontalValues.Left;
            }
        }

        /// <summary>
        /// The cell, row or column at a position on the sheet; for a position before row 1 or
        /// column 1, one on a spare sheet that is never saved.
        /// </summary>
        private IXLCell cell(int pRow, int pCol)
        {
            return pRow < 1 || pCol < 1 ? this.spare().Cell(1, 1) : this.Sheet.Cell(pRow, pCol);
        }

        private IXLRow row(int pRow)
        {
            return pRow < 1 ? this.spare().Row(1) : this.Sheet.Row(pRow);
        }

        private IXLColumn column(int pCol)
        {
            return pCol < 1 ? this.spare().Column(1) : this.Sheet.Column(pCol);
        }

        private IXLWorksheet spare()
        {
            if (this.mSpare == null)
            {
                this.mSpare = new XLWorkbook().Worksheets.Add("Spare");
            }
            return this.mSpare;
        }

        #endregion

        #region Fields

        private IXLWorksheet mSpare;

        #endregion
    }
}
