/*
 * Turns one cash-up's content model into a printable Report. It writes the model row by row onto a
 * ClosedXML sheet and hands that sheet to Converter.ConvertFromExcel. CashupReportNewView drives
 * all of it: it names the workbook and subtitle using dates from the static getCashUpDate, writes
 * a fixed thirteen-column header, emits one block per heading tag in pData.HeaderRows, reads float
 * and total figures from SXCashUps into pData, and ends with a list of the non-zero totals. The
 * fields mExcel, mRow and mCol carry the sheet and the write position across all of these steps,
 * so a call on one instance must finish before another call starts on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BelraBex;

namespace TorteBex.Cashup
{
    using ReportConverter;
    using static BelraBex.Cashup;
    using System.Drawing;
    using Utils = SBase.Utils;
    using HelperClass = SBase.HelperClass;

    /// <summary>
    /// Lays a cash-up out on a ClosedXML sheet one row at a time and then turns the sheet into a
    /// printable Report. mRow and mCol are the write position. mRow only moves down, from row 1 of
    /// each call's new sheet. mCol is set back to 1 at the start of each row and
    /// advanced by post-increment as each cell is written.
    /// </summary>
    public class CashUpNewReport
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns the date a cash-up was closed. It reads SxConsCashup when consolidated is true
        /// and SdTransactions otherwise, both keyed on the integer ID. Only the first column of the
        /// first returned row counts. When no row comes back, the result is the current local time
        /// at entry. Any failure while querying or converting is rethrown wrapped in an Exception
        /// whose message is "Could not get date", with the original as InnerException.
        /// CashupReportNewView calls it once for the workbook title and once for the subtitle, and
        /// each call runs its own query.
        /// </summary>
        public static DateTime getCashUpDate(int pCashUpID, bool consolidated)
        {
            // The fallback is taken before the query runs. An ID that matches no rows therefore
            // yields the moment the method was entered, not a date from the database, and a caller
            // cannot tell the two cases apart from the value alone.
            DateTime lDate = DateTime.Now;
            // Both branches below assign the query text, so this empty value is never sent to the
            // database.
            string lSql = "";
            try
            {
                if (consolidated)
                {
                    // The ID is appended as its integer text, so an ID of 42 gives "SELECT
                    // DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=42". The float query
                    // later in this file reads SxConsCashup as holding one row per member cash-up
                    // of a consolidated number. When several rows come back here, only the first
                    // one read decides the date.
                    lSql = "SELECT DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;
                }
                else
                {
                    // DISTINCT yields one row for each different DateCashedUp value among the
                    // cash-up's transactions. The query has no ORDER BY, so when the transactions
                    // of one cash-up carry more than one date, the database decides which of them
                    // comes first and is therefore returned.
                    lSql = "SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE CashUpNumber=" +
                           pCashUpID;
                }

                // GetDataSet1 runs the query text and GetDataSetTable takes a DataTable out of the
                // returned set. Both come from HelperClass, which is imported under that alias
                // from SBase.
                DataTable dt = HelperClass.GetDataSetTable(HelperClass.GetDataSet1(lSql, ""));
                // An empty table leaves lDate at its fallback. This check also keeps Rows[0] from
                // being indexed on an empty result; that indexing would throw, and the catch below
                // would wrap the exception.
                if (dt.Rows.Count > 0)
                {
                    // ItemArray[0] is the DateCashedUp column, the only column either query
                    // selects. Utils.SQLObjectGetDateTime turns the raw database object into the
                    // DateTime that is returned.
                    lDate = Utils.SQLObjectGetDateTime(dt.Rows[0].ItemArray[0]);
                }
            }
            catch (Exception ex)
            {
                // The database or conversion exception becomes InnerException, so the caller sees
                // the fixed message together with the original cause. CashupReportNewView passes
                // this exception on through its own catch without changing it.
                throw new Exception("Could not get date", ex);
            }
            // Reached only when nothing threw. The value is either the database date or the
            // fallback time taken at entry.
            return lDate;
        }

        /// <summary>
        /// Holds the sheet currently being built. Each call to CashupReportNewView replaces it with
        /// a new ClosedXML instance before writing, and Converter.ConvertFromExcel reads it at the
        /// end. The previous call's sheet stays reachable through this field until the next call
        /// begins.
        /// </summary>
        private ClosedXML mExcel;
        /// <summary>
        /// Builds the report for one cash-up. The sheet gets a header row, then one block per entry
        /// in pData.HeaderRows, then float received and short/over read from SXCashUps, then a
        /// summary of every non-zero total, and is converted to a Report at the end.
        /// pIsConsolidated changes the subtitle wording, the date source, the form of the user's name
        /// and the cash-ups whose float is read. The section and detail rows come from pData in both
        /// cases. Each getCashUpDate call runs its own query, so building the title and subtitle reads
        /// the date more than once. Any exception is passed on to the caller.
        /// </summary>
        public Report CashupReportNewView(
            int pUserID,
            int pCashUpID,
            bool pIsConsolidated,
            BelraBex.Cashup.CashUpContentModel pData)
        {
            // The catch below rethrows whatever is raised, so this try adds no handling of its
            // own. A failed date lookup, a database error in the float query, or a null Table or
            // ProductName on an item all end the call with no Report returned.
            try
            {
                // The workbook title uses the display name in both modes; its date is looked up as
                // the subtitle's is.
                this.mExcel =
                    new ClosedXML("Cash Up " + pCashUpID + " - " +
                                  getCashUpDate(pCashUpID, pIsConsolidated).ToShortDateString() + " - " +
                                  GarletorCache.UserDisplayName(pUserID));
                // The same instance may already have built a report and left mRow past that
                // sheet's last row. Setting it back to 1 makes the new sheet's header land on its
                // first row.
                this.mRow = 1;

                // Holds the single subtitle line given to the converter at the end. Unlike the
                // workbook title, its text depends on pIsConsolidated.
                List<string> lSubTitle;
                if (!pIsConsolidated)
                {
                    // In this branch the subtitle repeats the workbook title's wording exactly.
                    // For cash-up 42 it reads "Cash Up 42 - ", then the short date in the current
                    // culture, then " - " and the user's display name. The date comes from a
                    // second getCashUpDate query, not from the value already fetched for the
                    // title.
                    lSubTitle = new List<string>
                                {
                                    "Cash Up " + pCashUpID + " - " +
                                    getCashUpDate(pCashUpID, false).ToShortDateString() + " - " +
                                    GarletorCache.UserDisplayName(pUserID)
                                };
                }
                else
                {
                    // A consolidated subtitle gets the "Consolidated" prefix, takes its date from
                    // SxConsCashup and uses GarletorCache.GetUserFirstLastName. The workbook title
                    // built above keeps the plain "Cash Up" wording and the display name in this
                    // mode.
                    lSubTitle =
                        new List<string>
                        {
                            "Consolidated Cash Up " + pCashUpID + " - " +
                            getCashUpDate(pCashUpID, true).ToShortDateString() + " - " +
                            GarletorCache.GetUserFirstLastName(pUserID)
                        };
                }

                // The sheet has thirteen columns in a fixed order: 1 Capt Date, 2 Eff Date, 3 Bank
                // Date, 4 Folio, 5 Table, 6 Invoice, 7 Name, 8 Description, 9 Amount, 10 Forex
                // Amount, 11 Guest, 12 User Name, 13 Original User. Every row below writes all
                // thirteen, padding with empty strings. Total and summary rows put their label in
                // column 8 and their value in column 9. The colour calls use 8 and 9 as literal
                // numbers, so inserting or moving a column means changing those literals as well
                // as the header, alignment and width lists. The header goes on row 1.
                this.mCol = 1;
                // Each column format is set using mCol before the header write post-increments it,
                // so a format and its header share one column. Column 1 shows date and time;
                // columns 2 and 3 show the date only. Swapping a setColFormat with the
                // setCellValue after it would shift each format one column to the right.
                this.mExcel.setColFormat(this.mCol, "dd/MM/yyyy HH:mm");
                // The post-increment writes "Capt Date" to column 1 and leaves mCol at 2, ready
                // for the next format call.
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Capt Date");
                this.mExcel.setColFormat(this.mCol, "dd/MM/yyyy");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Eff Date");
                this.mExcel.setColFormat(this.mCol, "dd/MM/yyyy");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Bank Date");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Folio");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Table");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Invoice");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Name");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Description");
                // Column 9, Amount, gets the default currency format for the whole column. Column
                // 10, Forex Amount, gets no column format, because each detail row sets a per-cell
                // currency format there from its own currency symbol.
                this.mExcel.setColFormat(this.mCol, mExcel.getCurrencyFormat());
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Amount");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Forex Amount");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Guest");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "User Name");
                this.mExcel.setCellValue(this.mRow, this.mCol++, "Original User");
                // Bold is applied only after all thirteen header cells exist. The same order,
                // cells first and then setRowFontBold, ends every section heading and summary row
                // below.
                this.mExcel.setRowFontBold(this.mRow);

                // The header pass left mCol at 14, so it is reset before the alignment pass, and
                // the width pass resets it again for the same reason. Both passes depend on the
                // same one-call-per-column order as the header list.
                this.mCol = 1;
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                // Only the two amount columns, 9 and 10, are right-aligned. Every other column is
                // left-aligned, including the three date columns.
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Right);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Right);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);
                this.mExcel.setColAlignment(this.mCol++, HorizontalAlignment.Left);

                //*******************************
                // Set column width
                //*******************************
                this.mCol = 1;
                // Widths follow header order: 16 for the date-time column, 13 for each date
                // column, then 5, 8, 6, 12 and 12 for Folio through Description, 10.25 for Amount,
                // and 10 for each of the last four. The numbers go straight to setColWidth in the
                // units it expects.
                this.mExcel.setColWidth(this.mCol++, 16);
                this.mExcel.setColWidth(this.mCol++, 13);
                this.mExcel.setColWidth(this.mCol++, 13);
                this.mExcel.setColWidth(this.mCol++, 5);
                this.mExcel.setColWidth(this.mCol++, 8);
                this.mExcel.setColWidth(this.mCol++, 6);
                this.mExcel.setColWidth(this.mCol++, 12);
                this.mExcel.setColWidth(this.mCol++, 12);
                this.mExcel.setColWidth(this.mCol++, 10.25);
                this.mExcel.setColWidth(this.mCol++, 10);
                this.mExcel.setColWidth(this.mCol++, 10);
                this.mExcel.setColWidth(this.mCol++, 10);
                this.mExcel.setColWidth(this.mCol++, 10);

                // Moves from the header row to row 2, where the first block begins. mCol is reset
                // on the next line because the width pass left it at 14.
                this.mRow++;
                this.mCol = 1;
                // Sales / Revenue

                foreach (BelraBex.Cashup.CashUpHeadingModel heading in pData.HeaderRows)
                {
                    // The blocks are separate if statements tested in turn for each heading.
                    // Output order therefore follows pData.HeaderRows, not the order of the tests.
                    // A heading whose Tag.Description matches none of the exact, case-sensitive
                    // strings adds nothing. A heading that appears twice in the list writes its
                    // block, detail rows included, each time.
                    if (heading.Tag.Description == "Sales")
                    {
                        // Unlike the other blocks, this one writes on the current row with no
                        // blank spacer row before it. heading.Header goes to column 1, and columns
                        // 2 to 8 are padded with empty strings.
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        // Column 9 receives the TotalSales decimal itself. Most other heading rows
                        // write their total as text formatted with "0.00", which turns 1234.5 into
                        // "1234.50" using the current culture's decimal separator.
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalSales);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        // Bold covers the whole heading row, including the total in column 9.
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        // With an empty Item list the block is the heading row alone. The list
                        // itself must be non-null, because Count is read from it directly.
                        if (pData.DropDownItems.Sales.Item.Count > 0)
                        {
                            foreach (TransCashupItem sale in pData.DropDownItems.Sales.Item)
                            {
                                this.mCol = 1;
                                // Each detail row restarts at column 1 and fills all thirteen
                                // columns in header order. The three date values are written as
                                // given and displayed through the column formats set with the
                                // header.
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.CaptDate);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.EffDate);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.BankDate);
                                // ReservationID is converted to text, so the Folio column holds a
                                // string rather than a number.
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.ReservationID.ToString());
                                // Table and ProductName are trimmed before writing, so both must
                                // be non-null. Invoice, DescriptionComments, Guest, UserName and
                                // OriginalUser are written unchanged.
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.Table.Trim());
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.Invoice);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.ProductName.Trim());
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.DescriptionComments);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.Amount);
                                // Only a non-zero foreign amount is shown. The currency format for
                                // the row's symbol is set at mCol before the value write moves
                                // past it, so format and value share column 10. A ForexAmount of 0
                                // leaves column 10 holding an empty string, and its format is left
                                // untouched.
                                if (sale.ForexAmount != decimal.Zero)
                                {
                                    // getCurrencyFormat is given the row's ForexCurrSymbol here,
                                    // while the column-wide Amount format above comes from the
                                    // overload without arguments.
                                    this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(sale.ForexCurrSymbol));
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, sale.ForexAmount);
                                }
                                else
                                {
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                                }
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.Guest);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.UserName);
                                this.mExcel.setCellValue(this.mRow, this.mCol++, sale.OriginalUser);
                                // The font colour is applied to the whole row after its cells
                                // exist. Dark green marks sales rows here and under Posted Sales.
                                this.mExcel.setRowFontColor(this.mRow, Color.DarkGreen);
                                this.mRow++;
                            }
                        }
                    }
                    // The Total Sales row follows one blank spacer row and does not use
                    // heading.Header. Column 1 holds the literal "Total", column 8 holds "Total
                    // Sales", and column 9 holds TotalSales formatted with "0.00". Only cells 8
                    // and 9 get the dark green fill with FloralWhite text.
                    if (heading.Tag.Description == "Total Sales")
                    {
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, "Total");
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Total Sales");
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalSales.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellColor(this.mRow, 8, Color.DarkGreen);
                        this.mExcel.setCellColor(this.mRow, 9, Color.DarkGreen);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);
                        this.mExcel.setRowFontBold(mRow);
                        this.mRow++;
                    }
                    //Expenses

                    if (heading.Tag.Description == "Expenses")
                    {
                        // Each block from here on starts with mRow++, which leaves one empty row
                        // between the previous block and its heading. It then resets mCol, because
                        // the previous row left it at 14.
                        this.mRow++;
                        this.mCol = 1;
                        // The heading text comes from the model's Header, so the wording shown can
                        // differ from the Tag.Description that selected the block.
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        // TotalExpense covers the Expenses list only. Gratuities and commissions
                        // have headings of their own, and the three totals are added together
                        // under "Expenses Total".
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalExpense.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        // As with sales, the Count check only skips the loop for an empty list.
                        // Expenses.Item must still be non-null.
                        if (pData.DropDownItems.Expenses.Item.Count > 0)
                        {
                            // Expense rows use the same thirteen-cell layout as sales rows, with
                            // the foreign amount written only when it is non-zero.
                            foreach (TransCashupItem exp in pData.DropDownItems.Expenses.Item)
                            {
                                this.mCol = 1;
                                this.mExcel.setCellValue(mRow, mCol++, exp.CaptDate);
                                this.mExcel.setCellValue(mRow, mCol++, exp.EffDate);
                                this.mExcel.setCellValue(mRow, mCol++, exp.BankDate);
                                this.mExcel.setCellValue(mRow, mCol++, exp.ReservationID.ToString());
                                this.mExcel.setCellValue(mRow, mCol++, exp.Table.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, exp.Invoice);
                                this.mExcel.setCellValue(mRow, mCol++, exp.ProductName.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, exp.DescriptionComments);
                                this.mExcel.setCellValue(mRow, mCol++, exp.Amount);
                                // A non-zero amount, such as 25 with its currency symbol, gets a
                                // per-cell currency format in column 10. Zero leaves the cell as
                                // an empty string.
                                if (exp.ForexAmount != decimal.Zero)
                                {
                                    this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(exp.ForexCurrSymbol));
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, exp.ForexAmount);
                                }
                                else
                                {
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                                }
                                this.mExcel.setCellValue(mRow, mCol++, exp.Guest);
                                this.mExcel.setCellValue(mRow, mCol++, exp.UserName);
                                this.mExcel.setCellValue(mRow, mCol++, exp.OriginalUser);
                                // Orange is shared by expense, gratuity and commission rows and by
                                // the posted expense and posted gratuity rows.
                                this.mExcel.setRowFontColor(this.mRow, Color.Orange);
                                this.mRow++;
                            }
                        }
                    }
                    //Gratuities

                    if (heading.Tag.Description == "Gratuities")
                    {
                        // Gratuities follow the expense layout: a spacer row, the heading with
                        // TotalGratuities as text in column 9, then one orange row per gratuity
                        // item.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalGratuities.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        // The guard and the non-null rule are the same as for expenses, here
                        // applied to Gratuities.Item.
                        if (pData.DropDownItems.Gratuities.Item.Count > 0)
                        {
                            foreach (TransCashupItem gra in pData.DropDownItems.Gratuities.Item)
                            {
                                this.mCol = 1;
                                this.mExcel.setCellValue(mRow, mCol++, gra.CaptDate);
                                this.mExcel.setCellValue(mRow, mCol++, gra.EffDate);
                                this.mExcel.setCellValue(mRow, mCol++, gra.BankDate);
                                this.mExcel.setCellValue(mRow, mCol++, gra.ReservationID.ToString());
                                this.mExcel.setCellValue(mRow, mCol++, gra.Table.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, gra.Invoice);
                                this.mExcel.setCellValue(mRow, mCol++, gra.ProductName.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, gra.DescriptionComments);
                                this.mExcel.setCellValue(mRow, mCol++, gra.Amount);
                                if (gra.ForexAmount != decimal.Zero)
                                {
                                    this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(gra.ForexCurrSymbol));
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, gra.ForexAmount);
                                }
                                else
                                {
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                                }
                                this.mExcel.setCellValue(mRow, mCol++, gra.Guest);
                                this.mExcel.setCellValue(mRow, mCol++, gra.UserName);
                                this.mExcel.setCellValue(mRow, mCol++, gra.OriginalUser);
                                this.mExcel.setRowFontColor(this.mRow, Color.Orange);
                                this.mRow++;
                            }
                        }
                    }
                    // Employee Commission

                    if (heading.Tag.Description == "Employee Comissions")
                    {
                        // This block matches the exact tag string above. It writes
                        // TotalEmployeeCommissions on the heading row and lists the
                        // EmployeeCommissions items in orange beneath it.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        // The commission total is written with its arguments split across lines,
                        // but it goes to column 9 like every other heading total.
                        this.mExcel.setCellValue(
                            this.mRow,
                            this.mCol++,
                            pData.ReportTotals.TotalEmployeeCommissions.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        // An empty commission list leaves the heading row alone;
                        // EmployeeCommissions.Item must be non-null.
                        if (pData.DropDownItems.EmployeeCommissions.Item.Count > 0)
                        {
                            foreach (TransCashupItem emp in pData.DropDownItems.EmployeeCommissions.Item)
                            {
                                this.mCol = 1;
                                this.mExcel.setCellValue(mRow, mCol++, emp.CaptDate);
                                this.mExcel.setCellValue(mRow, mCol++, emp.EffDate);
                                this.mExcel.setCellValue(mRow, mCol++, emp.BankDate);
                                this.mExcel.setCellValue(mRow, mCol++, emp.ReservationID.ToString());
                                this.mExcel.setCellValue(mRow, mCol++, emp.Table.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, emp.Invoice);
                                this.mExcel.setCellValue(mRow, mCol++, emp.ProductName.Trim());
                                this.mExcel.setCellValue(mRow, mCol++, emp.DescriptionComments);
                                this.mExcel.setCellValue(mRow, mCol++, emp.Amount);
                                if (emp.ForexAmount != decimal.Zero)
                                {
                                    this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(emp.ForexCurrSymbol));
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, emp.ForexAmount);
                                }
                                else
                                {
                                    this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                                }
                                this.mExcel.setCellValue(mRow, mCol++, emp.Guest);
                                this.mExcel.setCellValue(mRow, mCol++, emp.UserName);
                                this.mExcel.setCellValue(mRow, mCol++, emp.OriginalUser);
                                this.mExcel.setRowFontColor(this.mRow, Color.Orange);
                                this.mRow++;
                            }
                        }
                    }
                    // Expenses Totals
                    if (heading.Tag.Description == "Expenses Total")
                    {
                        this.mRow++;
                        // After the spacer row, amt adds three expense-type totals from
                        // ReportTotals, not the rows written above. TotalExpense 100,
                        // TotalGratuities 15.5 and TotalEmployeeCommissions 20 give 135.5, written
                        // as "135.50". Posted expenses and posted gratuities are not part of this
                        // sum.
                        decimal amt;
                        amt = new decimal();
                        amt = pData.ReportTotals.TotalExpense;
                        amt += pData.ReportTotals.TotalGratuities;
                        amt += pData.ReportTotals.TotalEmployeeCommissions;

                        this.mCol = 1;
                        // Column 1 takes heading.Header and column 8 takes the fixed label "Total
                        // Expenses", so this row carries both the heading text and a label.
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Total Expenses");
                        this.mExcel.setCellValue(mRow, mCol++, amt.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        // The orange fill with FloralWhite text on cells 8 and 9 marks this as an
                        // expense total, in the same colour as the expense detail rows.
                        this.mExcel.setCellColor(this.mRow, 8, Color.Orange);
                        this.mExcel.setCellColor(this.mRow, 9, Color.Orange);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);
                        this.mRow++;
                    }
                    //Total revunue
                    if (heading.Tag.Description == "Revenue")
                    {
                        // Revenue writes one bold row with no detail rows: heading.Header in
                        // column 1, "Total Revenue" in column 8 and TotalRevenue as text in column
                        // 9, with no fill colour.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Total Revenue");
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalRevenue.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        // Revenue has no item list, so the block ends after this single advance.
                        this.mRow++;
                    }

                    //Postings
                    if (heading.Tag.Description == "Postings")
                    {
                        // Postings, like Payments further down, is a label-only row.
                        // heading.Header goes in column 1 and empty strings fill the other twelve
                        // columns; the row is bold and has no total and no items.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);

                        this.mRow++;
                    }

                    //Posted Sales
                    if (heading.Tag.Description == "Posted Sales")
                    {
                        // In each posted group the total sits on the heading row itself, labelled
                        // in column 8 and filled in columns 8 and 9. The items follow directly,
                        // with no separate total row.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty); ;
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Posted Sales");
                        this.mExcel.setCellValue(
                            this.mRow,
                            this.mCol++,
                            pData.ReportTotals.TotalPostedSales.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mExcel.setCellColor(this.mRow, 8, Color.DarkGreen);
                        this.mExcel.setCellColor(this.mRow, 9, Color.DarkGreen);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);

                        // The first posted sale goes on the row directly under its heading.
                        this.mRow++;
                        // No Count check comes before this loop. An empty list writes nothing,
                        // while a null list would throw when enumerated.
                        foreach (TransCashupItem postedSale in pData.DropDownItems.PostedSales.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.Amount);
                            if (postedSale.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(postedSale.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, postedSale.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, postedSale.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.DarkGreen);
                            this.mRow++;
                        }
                    }

                    //Posted Expenses
                    if (heading.Tag.Description == "Posted Expenses")
                    {
                        // Posted Expenses follows the Posted Sales pattern, using
                        // TotalPostedExpenses, an orange fill and orange item rows.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Posted Expenses");
                        this.mExcel.setCellValue(
                            this.mRow,
                            this.mCol++,
                            pData.ReportTotals.TotalPostedExpenses.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mExcel.setCellColor(this.mRow, 8, Color.Orange);
                        this.mExcel.setCellColor(this.mRow, 9, Color.Orange);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);
                        this.mRow++;
                        // Items come from PostedExpenses.Item. The loop variable reuses the name
                        // exp from the Expenses block, which compiles because the two loops sit in
                        // separate scopes.
                        foreach (TransCashupItem exp in pData.DropDownItems.PostedExpenses.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, exp.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, exp.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, exp.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, exp.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, exp.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, exp.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, exp.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, exp.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, exp.Amount);
                            if (exp.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(exp.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, exp.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, exp.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, exp.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, exp.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Orange);
                            this.mRow++;
                        }
                    }

                    //Posted Payments
                    if (heading.Tag.Description == "Posted Payments")
                    {
                        // Posted Payments uses blue both for its filled total cells and for its
                        // item rows; blue is the colour of every payment-type block.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Posted Payments");
                        this.mExcel.setCellValue(
                            this.mRow,
                            this.mCol++,
                            pData.ReportTotals.TotalPostedPayments.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mExcel.setCellColor(this.mRow, 8, Color.Blue);
                        this.mExcel.setCellColor(this.mRow, 9, Color.Blue);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);
                        this.mRow++;
                        // Posted payment items are written in the order the model's list holds
                        // them.
                        foreach (TransCashupItem pay in pData.DropDownItems.PostedPayments.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, pay.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, pay.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, pay.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, pay.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, pay.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pay.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, pay.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pay.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, pay.Amount);
                            if (pay.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(pay.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, pay.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, pay.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, pay.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, pay.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    //Posted Gratuities
                    if (heading.Tag.Description == "Posted Gratuities")
                    {
                        // Posted Gratuities uses orange like the other gratuity and expense rows,
                        // with TotalPostedGratuities on the heading row.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Posted Gratuities");
                        this.mExcel.setCellValue(
                            this.mRow,
                            this.mCol++,
                            pData.ReportTotals.TotalPostedGratuities.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mExcel.setCellColor(this.mRow, 8, Color.Orange);
                        this.mExcel.setCellColor(this.mRow, 9, Color.Orange);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);

                        this.mRow++;
                        // Posted gratuity items come from PostedGratuities.Item, with no Count
                        // check, so the list must be non-null.
                        foreach (TransCashupItem pta in pData.DropDownItems.PostedGratuities.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, pta.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, pta.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pta.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, pta.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pta.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, pta.Amount);
                            if (pta.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(pta.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, pta.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, pta.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, pta.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, pta.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Orange);
                            this.mRow++;
                        }
                    }
                    // Payments
                    if (heading.Tag.Description == "Payments")
                    {
                        // Payments is a label-only heading with no total. The payment figures come
                        // from the Cash, Payout, Credit Card, Transfer and Other Total Payment
                        // blocks that follow when the model lists them.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;
                    }

                    // Cash
                    if (heading.Tag.Description == "Cash")
                    {
                        // Cash writes TotalCash as text in column 9 of the heading row and lists
                        // Cash.Item beneath it in blue, without a Count check.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalCash.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        foreach (TransCashupItem pts in pData.DropDownItems.Cash.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, pts.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, pts.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, pts.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, pts.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, pts.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pts.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, pts.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pts.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, pts.Amount);
                            if (pts.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(pts.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, pts.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, pts.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, pts.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, pts.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    // PayOut
                    if (heading.Tag.Description == "Payout")
                    {

                        // Payout writes TotalPayout on its heading row and lists Payout.Item in
                        // blue. The same TotalPayout is subtracted under Cash On Hand.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalPayout.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        foreach (TransCashupItem pta in pData.DropDownItems.Payout.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, pta.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, pta.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, pta.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pta.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, pta.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, pta.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, pta.Amount);
                            if (pta.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(pta.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, pta.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, pta.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, pta.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, pta.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    //Cash On Hand
                    if (heading.Tag.Description == "Cash On Hand")
                    {
                        this.mRow++;
                        // Cash on hand is the magnitude of TotalCash less TotalPayout, so the
                        // stored sign of cash does not matter but the sign of the payout does.
                        // TotalCash of -500 and TotalPayout of 120 give 500 - 120 = 380, written
                        // "380.00"; a payout larger than the cash gives a negative result.
                        decimal amount = Math.Abs(pData.ReportTotals.TotalCash) - pData.ReportTotals.TotalPayout;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        // Column 8 carries the fixed label "Total Cash On Hand" next to the
                        // computed amount. The row is bold and has no fill colour.
                        this.mExcel.setCellValue(mRow, mCol++, "Total Cash On Hand");
                        this.mExcel.setCellValue(mRow, mCol++, amount.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;
                    }

                    //Credit Card
                    if (heading.Tag.Description == "Credit Card")
                    {
                        // Credit Card writes TotalCreditCard on its heading row and lists
                        // CreditCard.Item in blue.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(
                            mRow,
                            mCol++,
                            pData.ReportTotals.TotalCreditCard.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        foreach (TransCashupItem ccs in pData.DropDownItems.CreditCard.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, ccs.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, ccs.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, ccs.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, ccs.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.Amount);
                            if (ccs.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(ccs.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, ccs.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, ccs.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, ccs.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    //Bank Transfer
                    if (heading.Tag.Description == "Transfer")
                    {
                        // The tag matched here is "Transfer". Its total is TotalTransfer and its
                        // items come from Transfer.Item, coloured blue.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(
                            mRow,
                            mCol++,
                            pData.ReportTotals.TotalTransfer.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        foreach (TransCashupItem tra in pData.DropDownItems.Transfer.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, tra.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, tra.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, tra.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, tra.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, tra.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, tra.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, tra.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, tra.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, tra.Amount);
                            if (tra.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(tra.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, tra.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, tra.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, tra.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, tra.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    // Other Total Payment
                    if (heading.Tag.Description == "Other Total Payment")
                    {
                        // Other Total Payment writes TotalOtherTotalPayment and lists
                        // OtherTotalPayment.Item in blue.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(
                            mRow,
                            mCol++,
                            pData.ReportTotals.TotalOtherTotalPayment.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;

                        foreach (TransCashupItem otp in pData.DropDownItems.OtherTotalPayment.Item)
                        {
                            this.mCol = 1;
                            this.mExcel.setCellValue(mRow, mCol++, otp.CaptDate);
                            this.mExcel.setCellValue(mRow, mCol++, otp.EffDate);
                            this.mExcel.setCellValue(mRow, mCol++, otp.BankDate);
                            this.mExcel.setCellValue(mRow, mCol++, otp.ReservationID.ToString());
                            this.mExcel.setCellValue(mRow, mCol++, otp.Table.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, otp.Invoice);
                            this.mExcel.setCellValue(mRow, mCol++, otp.ProductName.Trim());
                            this.mExcel.setCellValue(mRow, mCol++, otp.DescriptionComments);
                            this.mExcel.setCellValue(mRow, mCol++, otp.Amount);
                            if (otp.ForexAmount != decimal.Zero)
                            {
                                this.mExcel.setCellFormat(this.mRow, this.mCol, this.mExcel.getCurrencyFormat(otp.ForexCurrSymbol));
                                this.mExcel.setCellValue(this.mRow, this.mCol++, otp.ForexAmount);
                            }
                            else
                            {
                                this.mExcel.setCellValue(this.mRow, this.mCol++, string.Empty);
                            }
                            this.mExcel.setCellValue(mRow, mCol++, otp.Guest);
                            this.mExcel.setCellValue(mRow, mCol++, otp.UserName);
                            this.mExcel.setCellValue(mRow, mCol++, otp.OriginalUser);
                            this.mExcel.setRowFontColor(this.mRow, Color.Blue);
                            this.mRow++;
                        }
                    }

                    //Total Payments
                    if (heading.Tag.Description == "Total Payments")
                    {
                        // Total Payments reads the lower-case member totalPayment from
                        // ReportTotals and gives cells 8 and 9 a blue fill with FloralWhite text.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Total Payments");
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.totalPayment.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(mRow);
                        this.mExcel.setCellColor(this.mRow, 8, Color.Blue);
                        this.mExcel.setCellColor(this.mRow, 9, Color.Blue);
                        this.mExcel.setCellFontColor(this.mRow, 8, Color.FloralWhite);
                        this.mExcel.setCellFontColor(this.mRow, 9, Color.FloralWhite);
                        this.mRow++;
                    }
                    //Total balance
                    if (heading.Tag.Description == "Balance")
                    {
                        // Balance is the last heading type handled here: heading.Header, the label
                        // "Total Balance" and TotalBalance as text, in bold, with no detail rows.
                        this.mRow++;
                        this.mCol = 1;
                        this.mExcel.setCellValue(mRow, mCol++, heading.Header);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, "Total Balance");
                        this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalBalance.ToString("0.00"));
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                        this.mExcel.setRowFontBold(this.mRow);
                        this.mRow++;
                    }
                }
                // Float Received

                string lSql = "";
                // For a positive ID such as 42, the filter reads " T.CashUpNumber=42" and is
                // spliced into the non-consolidated query. The consolidated query passes the ID as
                // the @CashUpNumber Int32 parameter instead.
                if (pCashUpID > 0)
                {
                    // The leading space keeps the filter apart from the WHERE keyword it is
                    // appended to.
                    lSql = " T.CashUpNumber=" + pCashUpID;
                }

                // The query returns one row per CashUpNumber and UserID pair found in
                // SdTransactions. The two subqueries depend only on CashUpNumber, so every row for
                // the same cash-up carries the same float and total, and the loop ends holding the
                // last row's figures. Columns are read by position: index 2 is the summed
                // FloatReceived and index 3 the summed Total, so changing the order of the SELECT
                // list changes which figure lands in which field. NOLOCK lets the sums include
                // rows that other transactions have not yet committed. A consolidated cash-up
                // takes instead the float and total of its member cash-ups in SxConsCashup, added
                // together, in the same columns. When no rows come back, FloatReceived and
                // ShortOver keep whatever pData already held.
                foreach (DataRow dr in HelperClass.GetDataSetTable(pIsConsolidated ? HelperClass.GetDataSet2("SELECT NULL,NULL,SUM(CAST(FloatReceived AS DECIMAL(19,4))),SUM(CAST(Total AS DECIMAL(19,4))) FROM SXCashUps WHERE CashUpNumber IN (SELECT CashUpNumber FROM SxConsCashup WHERE ConsCashUpNumber=@CashUpNumber)",
                    new List<BelraBex.Structs.DBParam> { new BelraBex.Structs.DBParam { Name = "@CashUpNumber", DBType = DbType.Int32, Value = pCashUpID } }) : HelperClass.GetDataSet1("SELECT UserID,CashUpNumber,(SELECT SUM(CAST(FloatReceived AS DECIMAL(19,4))) FROM SXCashUps (NOLOCK) WHERE CashUpNumber=T.CashUpNumber),(SELECT SUM(CAST(Total AS DECIMAL(19,4))) FROM SXCashUps (NOLOCK) WHERE CashUpNumber=T.CashUpNumber) FROM SdTransactions T WHERE " + lSql + " GROUP BY CashUpNumber, UserID ORDER BY CashUpNumber", "")).Rows)
                {
                    // SQLObjectGetDecimal converts the raw column values. The consolidated query
                    // selects NULL into columns 0 and 1 so that its two sums land at the same
                    // indices, 2 and 3, as in the other query.
                    Decimal lFloatRcvd = Utils.SQLObjectGetDecimal(dr[2]);
                    Decimal lCashupTotal = Utils.SQLObjectGetDecimal(dr[3]);

                    // The consolidated query is an aggregate without GROUP BY, so it returns one
                    // row even when no member cash-up matches, and these assignments run in that
                    // case too.
                    pData.ReportTotals.FloatReceived = lFloatRcvd;
                    // Short/over is the float minus the SXCashUps total: a float of 500 with a
                    // total of 480 gives 20, and with a total of 520 gives -20. Both assignments
                    // write into the caller's pData.ReportTotals, so the model still holds these
                    // figures after the call returns.
                    pData.ReportTotals.ShortOver = lFloatRcvd - lCashupTotal;
                }
                // One blank row separates the last heading block from the summary rows that
                // follow.
                this.mRow++;

                // The summary rows below appear in this fixed order regardless of HeaderRows. Each
                // is skipped when its total is exactly zero, so a cash-up with no transfers has no
                // "Total Bank Transfer" line.
                if (pData.ReportTotals.FloatReceived != 0)
                {
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Float Received");
                    // The currency format is set on column 9 before the value write moves mCol on.
                    // The value itself is passed as a string formatted with "0.00".
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat()); 
                    this.mExcel.setCellValue(
                        this.mRow,
                        this.mCol++,
                        pData.ReportTotals.FloatReceived.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    // Each summary row moves mRow on only when it is written, so a skipped total
                    // leaves no gap.
                    this.mRow++;
                }
                // Short Or Over

                if (pData.ReportTotals.ShortOver != 0)
                {
                    // Short/over is printed with its sign, so a negative value from above appears
                    // as, for example, "-20.00" next to the label "Short/Over:".
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Short/Over:");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.ShortOver.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Sales
                if (pData.ReportTotals.TotalSales != decimal.Zero)
                {
                    // Every summary row has the same shape: columns 1 to 7 empty, the label in
                    // column 8, the formatted total in column 9 and columns 10 to 13 empty, in
                    // bold with no colour.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Sales");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalSales.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }
                // Total Posted Sales

                if (pData.ReportTotals.TotalPostedSales != decimal.Zero)
                {
                    // The posted sales total is shown negated under the label "Total Posting". A
                    // TotalPostedSales of 250 prints as "-250.00", and -250 prints as "250.00".
                    // The zero test is on the stored value, before negation.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Posting");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    // The parentheses apply the negation to the decimal before it is formatted.
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        (-pData.ReportTotals.TotalPostedSales).ToString("0.00"));
                    // These four cells are addressed by the fixed column numbers 10 to 13 instead
                    // of mCol, so mCol stays at 10 after this row. The next row resets it, so the
                    // layout matches the other summary rows.
                    this.mExcel.setCellValue(mRow, 10, string.Empty);
                    this.mExcel.setCellValue(mRow, 11, string.Empty);
                    this.mExcel.setCellValue(mRow, 12, string.Empty);
                    this.mExcel.setCellValue(mRow, 13, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }


                // Total Expenses
                if (pData.ReportTotals.TotalExpense != decimal.Zero)
                {
                    // Only TotalExpense is shown here. Gratuities and commissions get summary rows
                    // of their own further down, and the combined figure written under "Expenses
                    // Total" has no summary row.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Expenses");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalExpense.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Posted Expenses
                if (pData.ReportTotals.TotalPostedExpenses != decimal.Zero)
                {
                    // Posted expenses are printed as stored, without the negation applied to
                    // posted sales above.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Posted Expenses");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalPostedExpenses.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Revenue
                if (pData.ReportTotals.TotalRevenue != decimal.Zero)
                {
                    // When the Revenue heading is present, TotalRevenue appears twice, once in its
                    // heading block and once here.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Revenue");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalRevenue.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    // Two of the four trailing blank writes share one line; together they still
                    // fill columns 10 to 13.
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total cash
                if (pData.ReportTotals.TotalCash != decimal.Zero)
                {
                    // Total Cash prints TotalCash with its stored sign, while the Cash On Hand
                    // block used its absolute value.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Cash");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalCash.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Credit card
                if (pData.ReportTotals.TotalCreditCard != decimal.Zero)
                {
                    // The credit card summary shows TotalCreditCard, the value also written on the
                    // Credit Card heading row.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Credit Card");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalCreditCard.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);

                    this.mRow++;
                }

                // Other Total Payment
                if (pData.ReportTotals.TotalOtherTotalPayment != decimal.Zero)
                {
                    // The label here is the fixed "Other Total Payments", while the heading block
                    // shows heading.Header from the model.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Other Total Payments");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalOtherTotalPayment.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Bank Transfer
                if (pData.ReportTotals.TotalTransfer != decimal.Zero)
                {
                    // The label "Total Bank Transfer" goes with TotalTransfer, the same value
                    // shown on the Transfer heading row.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Bank Transfer");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalTransfer.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Payments
                if (pData.ReportTotals.totalPayment != decimal.Zero)
                {
                    // totalPayment is shown here as well as on the Total Payments heading row;
                    // unlike there, this row has no fill colour.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Payments");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.totalPayment.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Posted Payments
                if (pData.ReportTotals.TotalPostedPayments != decimal.Zero)
                {
                    // Posted payments are printed as stored, with no change of sign.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Posted Payments");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalPostedPayments.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Payout
                if (pData.ReportTotals.TotalPayout != decimal.Zero)
                {
                    // "Total Payouts" shows TotalPayout, the same value subtracted for cash on
                    // hand above.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Payouts");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(mRow, mCol++, pData.ReportTotals.TotalPayout.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Gratuities
                if (pData.ReportTotals.TotalGratuities != decimal.Zero)
                {
                    // TotalGratuities appears here on its own, apart from the combined expense
                    // figure.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Gratuities");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalGratuities.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Posted Gratuities

                if (pData.ReportTotals.TotalPostedGratuities != decimal.Zero)
                {
                    // Posted gratuities are printed as stored.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Posted Gratuities");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalPostedGratuities.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Total Employee Commissions
                if (pData.ReportTotals.TotalEmployeeCommissions != decimal.Zero)
                {
                    // TotalEmployeeCommissions appears under the label "Total Commission Due",
                    // wording that differs from the heading block's.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Total Commission Due");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.TotalEmployeeCommissions.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    this.mRow++;
                }

                // Grand Total
                if (pData.ReportTotals.GrandTotal != decimal.Zero)
                {
                    // GrandTotal is read from pData as supplied; nothing in this method computes
                    // or changes it, and a grand total of exactly zero adds no row.
                    this.mCol = 1;
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, "Grand Total");
                    this.mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat());
                    this.mExcel.setCellValue(
                        mRow,
                        mCol++,
                        pData.ReportTotals.GrandTotal.ToString("0.00"));
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setCellValue(mRow, mCol++, string.Empty);
                    this.mExcel.setRowFontBold(this.mRow);
                    // After this row mRow points just past the last row written, and nothing else
                    // is added to the sheet.
                    this.mRow++;
                }

                // The sheet is complete at this point. The converter receives the filled mExcel,
                // the fixed title "Cash Up", the one-line subtitle, an empty list, DateTime.Now
                // twice and false, and the Report it returns is the method's result.
                return Converter.ConvertFromExcel(
                    this.mExcel,
                    "Cash Up",
                    lSubTitle,
                    new List<string>(),
                    DateTime.Now,
                    DateTime.Now,
                    false);
            }
            catch (Exception ex)
            {
                // The exception reaches the caller with no Report produced. mExcel still refers to
                // the partly written sheet until the next call replaces it.
                throw ex;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// mRow starts at 1 on each new sheet, so the header fills row 1 and the first section
        /// begins on row 2.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// mCol is reset to 1 before every row and every formatting pass, so this starting value
        /// serves only as a default.
        /// </summary>
        private int mCol = 1;

        /// <summary>
        /// A bold, 9-point font in the generic monospace family, created for each instance when the
        /// instance is constructed.
        /// </summary>
        private Font mFontBold = new Font(FontFamily.GenericMonospace, 9, FontStyle.Bold);
        #endregion
    }
}
