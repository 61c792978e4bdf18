/*
 * Builds the day-end report for one sales recon as a spreadsheet and returns it converted to a
 * Report. doDayEnd first zeroes duplicated cancel links through CheckReversals and reads the recon
 * date. It then builds a GarletorPastelExport, whose SQL WHERE clauses select the charges, levies,
 * expenses, payments and reversals of that recon. Each section method queries SdTransactions and
 * writes its rows at the shared mRow/mCol cursor. Every section except the summarised payments
 * pass adds its figures to the mTotal fields, which doDayEnd writes as the closing "Day End Total"
 * row. The detailed payment passes also fill mCashTotal and mPayoutsTotal, so
 * printCashAndPayoutTotal must run after them.
 */
using ClosedXML;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using TorteBex.ReportConverter;
using BelraBex;
using BelraBex.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace TorteBex.Day_End
{
    /// <summary>
    /// One instance holds the write cursor and all running totals in fields shared by every section
    /// method, so the methods depend on being called in the order doDayEnd uses and calls must not
    /// overlap. doDayEnd resets the cursor and totals at its start, so an instance can be reused
    /// for another recon.
    /// </summary>
    public class DayEnd
    {
        /// <summary>
        /// Read from the cache once, when the instance is created; its YearEnd month is the base
        /// from which doDayEnd counts the accounting period.
        /// </summary>
        GarletorVenueInfo mActiveVenue = GarletorCache.ActiveVenue;
        DateTime mReconDate;
        /// <summary>
        /// Accounting period of mReconDate, counted in months from the one after the venue's
        /// year-end month. It holds 1 until doDayEnd recomputes it.
        /// </summary>
        int mPeriod = 1;

        /// <summary>
        /// Grand totals across all sections, reset at each run. The excl, tax and incl totals are
        /// written as the Day End Total row. Detailed branches never raise their iQty, so they add
        /// 0 to the quantity.
        /// </summary>
        decimal mTotalQty = 0;
        decimal mTotalExcl = 0;
        decimal mTotalTax = 0;
        decimal mTotal = 0;

        /// <summary>
        /// Rebuilt for each run from the recon id and date. It supplies the WHERE clause of every
        /// section query and the RecondID that getPayments compares with Reversed_SalesReconID to
        /// flip signs.
        /// </summary>
        BelraBex.GarletorPastelExport mExport;
        /// <summary>
        /// The sheet builder that the whole report is written into. The cursor starts at row 1,
        /// column 1, and the finished sheet is handed to the converter.
        /// </summary>
        ClosedXML mExcelView;
        /// <summary>
        /// Shared write cursor. Each section method begins by advancing mRow before its title,
        /// leaves mRow on its own total row, and resets mCol to 1 before each data row.
        /// </summary>
        int mCol, mRow;
        /// <summary>
        /// Cash from receipt sections and payouts from supplier-payment sections. Only the detailed
        /// getPayments pass adds to them, one user group at a time, and printCashAndPayoutTotal
        /// prints them.
        /// </summary>
        decimal mPayoutsTotal = 0, mCashTotal = 0;

        /// <summary>
        /// Builds the whole report for one recon. pSummarised picks the layout: one row per
        /// product, levy, expense or payment type with five columns, or one row per transaction
        /// with up to eighteen columns. Any failure, including the wrapped messages of the section
        /// methods, is rethrown as "Could not run Day End" with the original kept as the inner
        /// exception.
        /// </summary>
        public Report doDayEnd(int pReconID, bool pSummarised)
        {
            // Reset before the try because only the detailed payment passes add to these two and
            // printCashAndPayoutTotal prints them. Without the reset, a reused instance would
            // carry the previous recon's cash figures.
            mPayoutsTotal = 0; mCashTotal = 0;

            try
            {
                //Check the reversals on last Day End
                CheckReversals();
                // CheckReversals has already zeroed duplicate cancel rows, so every section query
                // below reads the adjusted amounts. The date is read next because both the export
                // object and the period need it.
                mReconDate = getDayEndDate(pReconID);

                // Both layouts start writing in the top-left cell.
                mRow = 1;
                mCol = 1;

                // Cleared for each run so that a reused instance does not add this recon's
                // sections to the last one's totals.
                mTotalQty = 0;
                mTotalExcl = mTotalTax = mTotal = 0;

                // A new export object for each run, so that its WHERE clauses match this recon id
                // and date. Every later section query depends on it.
                mExport = new BelraBex.GarletorPastelExport(pReconID, mReconDate, true);

                // The sheet title uses the same text that is later passed to the converter as the
                // report title.
                mExcelView = new ClosedXML("Day End No: " + pReconID);

                //Period for Pastel and GL
                if (mReconDate.Month <= mActiveVenue.YearEnd)
                    mPeriod = mReconDate.Month + 12 - mActiveVenue.YearEnd;
                else mPeriod = mReconDate.Month - mActiveVenue.YearEnd;

                // The period computed just above counts months after the year-end month. With
                // YearEnd 2, a March date gives 3 - 2 = 1, February gives 2 + 12 - 2 = 12 and
                // January gives 11. The summarised layout then writes a five-column header: Code,
                // Qty, Excl, Tax and Incl. Each numeric column is sized, right-aligned and given
                // the currency format before its label is written.
                if (pSummarised == true)
                {
                    mExcelView.setColWidth(mCol, 20);
                    mExcelView.setCellValue(mRow, mCol++, "Code");
                    mExcelView.setColWidth(mCol, 15);
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mExcelView.setCellValue(mRow, mCol++, "Qty");
                    mExcelView.setColWidth(mCol, 19);
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, "Amount (excluding Tax)");
                    mExcelView.setColWidth(mCol, 15);
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, "Tax");
                    mExcelView.setColWidth(mCol, 19);
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, "Amount (including Tax)");

                    // Back to column 1 on the row below the header. The next section advances mRow
                    // again before its title, which leaves one blank row.
                    mCol = 1;
                    mRow++;

                    // Each sales kind is followed at once by its own reversals. The reversal
                    // amounts are negated in SQL, so their totals reduce the day-end totals. The
                    // mRow++ after each pair leaves a blank row before the next kind.
                    getCharges(pSummarised);
                    getReversals(pSummarised, BelraBex.Enums.ReversalTypes.Products);
                    mRow++;

                    getLevies(pSummarised);
                    getReversals(pSummarised, BelraBex.Enums.ReversalTypes.Levies);
                    mRow++;

                    getExpenses(pSummarised);
                    getReversals(pSummarised, BelraBex.Enums.ReversalTypes.Expenses);
                    mRow++;
                    mRow++;

                    // Column headings for the summarised payment rows, written in columns 2 to 5.
                    // The last write moves mRow back one row. Because getPayments begins with
                    // mRow++, its section title then lands in column 1 of this same row, beside
                    // these headings.
                    mCol = 2;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, mCol++, "Qty");
                    mExcelView.setCellValue(mRow, mCol++, "Amount");
                    mExcelView.setCellValue(mRow, mCol++, "Adjustment");
                    mExcelView.setCellValue(mRow--, mCol++, "Total");

                    // Summarised receipts, one row per payment type. This pass only writes rows
                    // and adds nothing to the class totals, so the receipts are counted once,
                    // through the detailed pass below.
                    getPayments(pSummarised, false);
                    mRow++;
                    mCol = 1;

                    // Detailed receipts with payment reversals included. In this layout it is the
                    // pass that adds the receipts to mTotalExcl, mTotalTax, mTotal and mCashTotal.
                    getPayments(false, false, true);
                    mRow++;
                    mRow++;

                    // The same heading placement as above, this time for the supplier-payment
                    // summary.
                    mCol = 2;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, mCol++, "Qty");
                    mExcelView.setCellValue(mRow, mCol++, "Amount");
                    mExcelView.setCellValue(mRow, mCol++, "Adjustment");
                    mExcelView.setCellValue(mRow--, mCol++, "Total");

                    // Summary of AccountsTransfer rows that have no invoice link, which form the
                    // supplier-payment side of the split in getPayments.
                    getPayments(pSummarised, true);
                    mRow++;
                    mCol = 1;

                    // Detailed supplier payments with reversals included. This pass adds to
                    // mPayoutsTotal and to the day-end totals.
                    getPayments(false, true, true);

                    // Runs after both detailed payment passes, so the cash and payout totals it
                    // prints are complete.
                    printCashAndPayoutTotal();
                }
                else
                {
                    // The detailed layout sets the widths of columns 1 to 18 in order. getPayments
                    // later overrides the widths of columns 9 to 12.
                    mExcelView.setColWidth(mCol++, 13);
                    mExcelView.setColWidth(mCol++, 20);
                    mExcelView.setColWidth(mCol++, 10);
                    mExcelView.setColWidth(mCol++, 10);
                    mExcelView.setColWidth(mCol++, 10);
                    mExcelView.setColWidth(mCol++, 8);
                    mExcelView.setColWidth(mCol++, 20);
                    mExcelView.setColWidth(mCol++, 20);
                    mExcelView.setColWidth(mCol++, 20);
                    mExcelView.setColWidth(mCol++, 10);
                    mExcelView.setColWidth(mCol++, 10);
                    mExcelView.setColWidth(mCol++, 15);
                    mExcelView.setColWidth(mCol++, 15);
                    mExcelView.setColWidth(mCol++, 18);
                    mExcelView.setColWidth(mCol++, 14);
                    mExcelView.setColWidth(mCol++, 14);
                    mExcelView.setColWidth(mCol++, 14);
                    mExcelView.setColWidth(mCol++, 20);

                    // Each section leaves mRow on its total row. The extra increment here,
                    // together with the next section's own increment, leaves exactly one blank row
                    // before the next title.
                    getCharges(pSummarised); mRow++;
                    getLevies(pSummarised); mRow++;
                    getExpenses(pSummarised); mRow++;
                    // Receipts first, then supplier payments, both without reversals. In this
                    // layout the payment reversals appear in the single reversal block at the end.
                    getPayments(pSummarised, false); mRow++;
                    getPayments(pSummarised, true);

                    // Printed between the payment sections and the reversal block. The cash
                    // balance therefore covers only the payment passes.
                    printCashAndPayoutTotal();

                    mRow++;
                    // Every reversal kind, payments included, in one detailed block under the
                    // heading for corrections of earlier day-ends.
                    getReversals(pSummarised);
                }
                // Written three rows below the last section. The total goes in columns 9 to 12,
                // matching the detailed total rows. In the summarised layout these columns lie to
                // the right of the five data columns.
                mRow++; mRow++; mRow++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, 9, "Day End Total");
                mExcelView.setCellValue(mRow, 10, mTotalExcl);
                mExcelView.setCellValue(mRow, 11, mTotalTax);
                mExcelView.setCellValue(mRow, 12, mTotal);

                mExcelView.setPageOrientation(true);
                // The finished sheet is converted into the returned Report, with an empty list and
                // the current time for both date arguments.
                return ReportConverter.Converter.ConvertFromExcel(mExcelView, "Day End No: " + pReconID, new List<string>(), DateTime.Now, DateTime.Now);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not run Day End", ex);
            }
        }

        /// <summary>
        /// Writes three bold rows, with the label in column 10 and the value in column 12: the cash
        /// total, the payout total and a Cash Balance. The balance is a Sum formula over the two
        /// value cells above it, not a computed number. For example, a cash total of 800 and
        /// payouts of -300 show a balance of 500, and the balance follows if either cell is edited
        /// later.
        /// </summary>
        private void printCashAndPayoutTotal()
        {
            int iFrom = 0, iTo = 0;
            // Column 12 is the Amount column of the detailed layout, so these figures line up
            // under the total rows of the sections.
            int clmName = 10, clmTotal = 12;

            // The two increments leave one blank row after whatever the previous section wrote
            // last.
            mRow++;
            mRow++;

            //Cash Total
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, clmName, "Cash Total");
            mExcelView.setCellValue(mRow, clmTotal, mCashTotal);
            // The rows of the two totals are kept so that the balance formula can name both cells
            // as a range.
            iFrom = mRow;
            mRow++;

            //Payout Total
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, clmName, "Payout Total");
            mExcelView.setCellValue(mRow, clmTotal, mPayoutsTotal);
            iTo = mRow;
            mRow++;

            //Cash Balance
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, clmName, "Cash Balance");
            mExcelView.setCellSumFormula1(mRow, clmTotal, "=Sum(" + mExcelView.getCellName(iFrom, clmTotal) + ":" + mExcelView.getCellName(iTo, clmTotal) + ")");
            mRow++;
        }

        /// <summary>
        /// Static, and not limited to the current recon: the UPDATE covers all of SdTransactions.
        /// Within each group of rows that share a Cancel_TransactionID, every row has its Amount
        /// and tax columns set to 0 and ExcludeMonthEnds set, except the row whose TransactionID
        /// equals the Cancel_TransactionID stored on the cancelled transaction itself. The
        /// statement runs through SetDataSet1 on the default database name.
        /// </summary>
        public static void CheckReversals()
        {
            // Example: rows 7 and 9 both carry Cancel_TransactionID 5, and row 5 carries
            // Cancel_TransactionID 9. Row 7 is zeroed and row 9 is kept. If row 5's own
            // Cancel_TransactionID is NULL, the <> comparison is unknown and no row of that group
            // changes. Running the statement again changes nothing new.
            try
            {
                //Set All Cancel_Transactions of more than 1 Cancel_TransactionID EXCEPT the ORG
                SetDataSet1("UPDATE SdTransactions SET Amount=0,Tax=0,Tax1=0,Tax2=0,Tax3=0,Tax4=0,Tax5=0,ExcludeMonthEnds=" + DatabaseHandler.SQLBoolean(true) + " WHERE Cancel_TransactionID IN (SELECT x.Cancel_TransactionID FROM SdTransactions x WHERE x.Cancel_TransactionID IS NOT NULL GROUP BY x.Cancel_TransactionID HAVING (count(*)>1)) AND TransactionID <> (SELECT t.Cancel_TransactionID FROM SdTransactions t WHERE t.TransactionID = SdTransactions.Cancel_TransactionID)", "");
            }
            catch (Exception ex)
            {
                // Any database error surfaces with this message and the original as inner
                // exception. doDayEnd then wraps it once more.
                throw new Exception("Could not verify Month End reversals", ex);
            }
        }

        /// <summary>
        /// Returns the SalesReconDate of the given recon. With no matching row, the current time is
        /// returned. With several rows, the last one read wins.
        /// </summary>
        private DateTime getDayEndDate(int pReconID)
        {
            DateTime dReconDate = DateTime.Now;

            try
            {
                foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1("SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID=" + pReconID, "")).Rows)
                {
                    dReconDate = Utils.SQLObjectGetDateTime(dr[0]);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get Day End Date", ex);
            }

            return dReconDate;
        }

        /// <summary>
        /// Runs a statement that returns no rows and passes back the count reported by
        /// ExecuteNonQuery. A null or empty pSharedDBName becomes an empty name for
        /// GetDatabaseHandler. The using block disposes the handler even when the command throws.
        /// </summary>
        public static Int32 SetDataSet1(string pSQLstr, string pSharedDBName)
        {
            int retVal = 0;
            try
            {
                string pSQLDBName = "";
                if (!string.IsNullOrEmpty(pSharedDBName)) { pSQLDBName = pSharedDBName; }
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(pSQLDBName))
                {
                    db.CreateCommand(pSQLstr, null);
                    // The command timeout is set to 0 before it runs. The CheckReversals update
                    // spans the whole table.
                    db.SetCommandTimeout(0);
                    retVal = db.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // Rethrown with the same message and the original exception kept inside.
                throw new Exception(e.Message, e);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the levy section. Summarised: one row per LevyID with the name, quantity, Amount
        /// - Tax1, Tax1 and Amount in columns 1 to 5, then a bold total row. Detailed: a heading, a
        /// header row and one row per levy transaction, with the totals in columns 9 to 12. Both
        /// branches add their sums to the day-end totals.
        /// </summary>
        private void getLevies(bool pSummarised)
        {
            int iQty = 0;
            decimal dAmtExcl = 0, dTax = 0, dAmtIncl = 0;

            try
            {
                if (pSummarised == true)
                {
                    string sSQL = "SELECT ";

                    sSQL += " (SELECT GarletorLevies.Name FROM GarletorLevies WHERE GarletorLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL) AS Levy, ";
                    // Excl is Amount - Tax1, so only Tax1 counts as tax. A row with Amount 115 and
                    // Tax1 15 gives 100, 15 and 115. SUM skips NULL quantities, and ISNULL turns a
                    // group whose quantities are all NULL into 0.
                    sSQL += " ISNULL(SUM(SdTransactions.Quantity), 0), SUM(SdTransactions.Amount - SdTransactions.Tax1), SUM(SdTransactions.Tax1), SUM(SdTransactions.Amount) ";

                    sSQL += "FROM SdTransactions";
                    // The export object's clause is appended straight after the table name, so it
                    // must begin with whitespace and its own WHERE keyword.
                    sSQL += mExport.GetLeviesSQLWhere();
                    // Grouping is by id, not by name, so two levies with the same name give two
                    // rows. The name subquery is allowed in the select list because it depends
                    // only on the grouped LevyID.
                    sSQL += " GROUP BY SdTransactions.LevyID ORDER BY SdTransactions.LevyID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Levies");

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[0]).Trim());
                        // The quantity is read with SQLObjectGetId into an int, so it is summed as
                        // an int here.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[1]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[2]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[3]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[4]));

                        // The section totals are summed from the same values written to each row,
                        // so the total row equals the sum of the rows above it.
                        iQty += Utils.SQLObjectGetId(dr[1]);
                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[2]);
                        dTax += Utils.SQLObjectGetDecimal(dr[3]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[4]);
                    }

                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Total Levies");
                    mExcelView.setCellValue(mRow, 2, iQty);
                    mExcelView.setCellValue(mRow, 3, dAmtExcl);
                    mExcelView.setCellValue(mRow, 4, dTax);
                    mExcelView.setCellValue(mRow, 5, dAmtIncl);

                    // The section sums join the class totals, which doDayEnd writes as the Day End
                    // Total row.
                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
                else
                {
                    // The loop reads the result by index, so the column order below matters: 0
                    // TransactionID, 1 DateCreated, 2 DateEffective, 3 levy name, 4 Comments, 5
                    // ReservationID, 6 guest, 7 group, 8 account, 9 Tax1, 10 Amount, 11 creator,
                    // 12 editor, 13 ChangeReason, 14 Cancel_TransactionID, 15 Amount - Tax1. A
                    // column inserted anywhere but at the end shifts every later index.
                    string sSQL = "SELECT ";

                    sSQL += "SdTransactions.TransactionID, ";
                    sSQL += "SdTransactions.DateCreated, ";
                    sSQL += "SdTransactions.DateEffective, ";
                    sSQL += "(SELECT GarletorLevies.Name FROM GarletorLevies WHERE GarletorLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL) AS Levy, ";
                    sSQL += "SdTransactions.Comments, ";
                    sSQL += "SdTransactions.ReservationID, ";
                    // Contacts and accounts are read from the table names that GetSharedTableName
                    // returns. The guest is Lastname then Firstname, and the subquery yields NULL
                    // when the transaction has no reservation.
                    sSQL += "(SELECT (" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " INNER JOIN SdReservations ON " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Guest, ";
                    sSQL += "(SELECT GroupName FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Grp, ";
                    sSQL += "(SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account, ";
                    sSQL += "(SdTransactions.Tax1),  SdTransactions.Amount, ";
                    // The creator subquery has no NULL guard. The editor subquery returns NULL
                    // unless Change_UserID is set.
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName, ";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser, ";
                    sSQL += "SdTransactions.ChangeReason, SdTransactions.Cancel_TransactionID, ";
                    sSQL += "(SdTransactions.Amount - SdTransactions.Tax1) ";

                    sSQL += "FROM SdTransactions";
                    sSQL += mExport.GetLeviesSQLWhere();
                    // Ordered by LevyID, so the transactions of each levy stay together.
                    sSQL += " ORDER BY SdTransactions.LevyID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    // The title is written and the cursor moved on, so createHeader writes the
                    // column names on the next row and the data rows start just below it.
                    mExcelView.setCellValue(mRow++, 1, "Levies");

                    createHeader(false);

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[0]));
                        // The dates are written as dd/MM/yyyy text, and the cell format is set to
                        // the same pattern before each write.
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                        // Column 4 shows the levy name under the "Code" header.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[3]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]).Trim());
                        // A ReservationID read as -1 shows as an empty Folio cell. Any other value
                        // is written as its text.
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[5]) != -1) ? Utils.SQLObjectGetId(dr[5]).ToString() : "");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[6]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[7]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[8]).Trim());
                        // Columns 10, 11 and 12 take Amount - Tax1, Tax1 and Amount, in the order
                        // of the Amount Excl, Tax and Amount headers.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[15]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[9]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[10]));
                        // The creator, editor, change reason and cancel link follow in columns 13
                        // to 16.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[11]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[12]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[13]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[14]) != -1) ? Utils.SQLObjectGetId(dr[14]).ToString() : "");

                        // Any row that carries a positive cancel link is shown in red. A value of
                        // 0 or -1 leaves the row's colour unchanged.
                        if (Utils.SQLObjectGetId(dr[14]) > 0) { mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red); } //Cancel_TransactionID

                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[15]); //Amount - Tax
                        dTax += Utils.SQLObjectGetDecimal(dr[9]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[10]);
                    }

                    // The section total sits in columns 9 to 12, under the amount columns. iQty is
                    // never raised in this branch, so 0 is added to mTotalQty.
                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 9, "Total Levies");
                    mExcelView.setCellValue(mRow, 10, dAmtExcl);
                    mExcelView.setCellValue(mRow, 11, dTax);
                    mExcelView.setCellValue(mRow, 12, dAmtIncl);

                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get transactions", ex);
            }
        }

        /// <summary>
        /// Writes the expense section in the same two layouts as the levy section, keyed by
        /// ExpenseTypeID and filtered by the export object's expense clause. Both branches add to
        /// the day-end totals.
        /// </summary>
        private void getExpenses(bool pSummarised)
        {
            int iQty = 0;
            decimal dAmtExcl = 0, dTax = 0, dAmtIncl = 0;

            try
            {
                if (pSummarised == true)
                {
                    string sSQL = "SELECT ";

                    // Rows whose ExpenseTypeID is NULL still form one group, and the name subquery
                    // gives NULL for that group.
                    sSQL += " (SELECT GarletorExpenseTypes.Name FROM GarletorExpenseTypes WHERE GarletorExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID AND SdTransactions.ExpenseTypeID IS NOT NULL) AS Expense, ";
                    sSQL += " ISNULL(SUM(SdTransactions.Quantity), 0), SUM(SdTransactions.Amount - SdTransactions.Tax1), SUM(SdTransactions.Tax1), SUM(SdTransactions.Amount) ";

                    sSQL += "FROM SdTransactions";
                    // The clause is appended directly after the table name, as in the other
                    // sections.
                    sSQL += mExport.GetExpensesSQLWhere();
                    sSQL += " GROUP BY SdTransactions.ExpenseTypeID ORDER BY SdTransactions.ExpenseTypeID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Cost of Sales (Expenses)");

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[0]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[1]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[2]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[3]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[4]));

                        iQty += Utils.SQLObjectGetId(dr[1]);
                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[2]);
                        dTax += Utils.SQLObjectGetDecimal(dr[3]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[4]);
                    }

                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Total Cost of Sales (Expenses)");
                    mExcelView.setCellValue(mRow, 2, iQty);
                    mExcelView.setCellValue(mRow, 3, dAmtExcl);
                    mExcelView.setCellValue(mRow, 4, dTax);
                    mExcelView.setCellValue(mRow, 5, dAmtIncl);

                    // Summarised expense sums join the class totals, in the same way as levies and
                    // charges.
                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
                else
                {
                    // Same index order as the levy query, with the expense type name at index 3
                    // and Amount - Tax1 last, at index 15.
                    string sSQL = "SELECT ";

                    sSQL += "SdTransactions.TransactionID, ";
                    sSQL += "SdTransactions.DateCreated, ";
                    sSQL += "SdTransactions.DateEffective, ";
                    sSQL += "(SELECT GarletorExpenseTypes.Name FROM GarletorExpenseTypes WHERE GarletorExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID AND SdTransactions.ExpenseTypeID IS NOT NULL) AS Expense, ";
                    sSQL += "SdTransactions.Comments, ";
                    sSQL += "SdTransactions.ReservationID, ";
                    sSQL += "(SELECT (" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " INNER JOIN SdReservations ON " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Guest, ";
                    sSQL += "(SELECT GroupName FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Grp, ";
                    sSQL += "(SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account, ";
                    sSQL += "(SdTransactions.Tax1),  SdTransactions.Amount, ";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName, ";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser, ";
                    sSQL += "SdTransactions.ChangeReason, SdTransactions.Cancel_TransactionID, ";
                    sSQL += "(SdTransactions.Amount - SdTransactions.Tax1) ";

                    sSQL += "FROM SdTransactions";
                    sSQL += mExport.GetExpensesSQLWhere();
                    // Ordered by expense type, so the transactions of each type stay together.
                    sSQL += " ORDER BY SdTransactions.ExpenseTypeID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    // The title row is written and the cursor moved on, so the header goes on the
                    // following row.
                    mExcelView.setCellValue(mRow++, 1, "Cost of Sales (Expenses)");

                    createHeader(false);

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[0]));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[3]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]).Trim());
                        // A ReservationID of -1 gives an empty Folio cell.
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[5]) != -1) ? Utils.SQLObjectGetId(dr[5]).ToString() : "");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[6]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[7]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[8]).Trim());
                        // Excl, tax and amount go in columns 10 to 12, under the
                        // currency-formatted header columns.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[15]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[9]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[10]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[11]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[12]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[13]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[14]) != -1) ? Utils.SQLObjectGetId(dr[14]).ToString() : "");

                        // A positive cancel link turns the row red.
                        if (Utils.SQLObjectGetId(dr[14]) > 0) { mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red); } //Cancel_TransactionID

                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[15]); //Amount - Tax
                        dTax += Utils.SQLObjectGetDecimal(dr[9]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[10]);
                    }

                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    // The section total sits in columns 9 to 12. The detailed quantity stays 0.
                    mExcelView.setCellValue(mRow, 9, "Total Cost of Sales (Expenses)");
                    mExcelView.setCellValue(mRow, 10, dAmtExcl);
                    mExcelView.setCellValue(mRow, 11, dTax);
                    mExcelView.setCellValue(mRow, 12, dAmtIncl);

                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get transactions", ex);
            }
        }

        /// <summary>
        /// The two-argument form leaves payment reversals out of the detailed query.
        /// </summary>
        private void getPayments(bool pSummarised, bool pIsSupplierPayment)
        { getPayments(pSummarised, pIsSupplierPayment, false); }
        /// <summary>
        /// Writes a receipts section (pIsSupplierPayment false) or a supplier-payments section
        /// (true). Summarised: one row per payment type, with the amount, a reversal adjustment and
        /// their sum. Detailed: one row per transaction, with rows grouped by creating user, and
        /// each group closed by a subtotal and a cash or payout total. Only the detailed branch
        /// adds to the day-end totals, mCashTotal and mPayoutsTotal.
        /// </summary>
        private void getPayments(bool pSummarised, bool pIsSupplierPayment, bool pInclReversals)
        {
            string sForex = "";
            // The summarised branch sums row totals into dTotalAmtIncl and running cash and payout
            // into dCashTotal and dPayoutTotal. dAmtExcl, dTax and dAmtIncl are used only by the
            // detailed branch.
            decimal dAmount; int iQty = 0; decimal dAmtExcl = 0, dTax = 0, dAmtIncl = 0, dTotalAmtIncl = 0, dCashTotal = 0, dPayoutTotal = 0;
            string userName = "";
            bool cashTotalWritten = false;

            try
            {
                if (pSummarised == true)
                {
                    string sSQL = "SELECT ";

                    sSQL += " (SELECT GarletorPaymentTypes.Name FROM GarletorPaymentTypes WHERE GarletorPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID AND SdTransactions.PaymentTypeID IS NOT NULL) AS Payment,";
                    sSQL += "ISNULL(SUM(SdTransactions.Quantity), 0),SUM(SdTransactions.Amount), ";
                    // Adjustment column: the negated sum of the reversal rows with the same
                    // payment type, found by rewriting the reversal clause for alias T. Replace
                    // swaps every occurrence of the table name in that clause. For example,
                    // reversals of 40 and 10 on one payment type give -50. SUM over no rows gives
                    // NULL.
                    sSQL += "(SELECT (SUM(T.Amount) * -1) FROM SdTransactions T" + mExport.GetReversalsSQLWhere().Replace("SdTransactions", "T") + " AND T.PaymentTypeID IS NOT NULL AND T.PaymentTypeID=SdTransactions.PaymentTypeID),";
                    sSQL += "SdTransactions.PaymentTypeID ";

                    // Receipts keep every payment type except AccountsTransfer, plus
                    // AccountsTransfer rows linked to an invoice in SxInvoiceTransaction. Supplier
                    // payments keep only AccountsTransfer rows with no such link, so each
                    // AccountsTransfer row falls in exactly one of the two sections. The ORDER BY
                    // puts Cash and AccountsTransfer first, then the other types by id.
                    sSQL += " FROM SdTransactions" + mExport.GetPaymentsSQLWhere() +
                        (!pIsSupplierPayment ? " AND  ((SdTransactions.PaymentTypeID <> " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") OR ((SdTransactions.PaymentTypeID = " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NOT NULL)))" :
                        " AND  ((SdTransactions.PaymentTypeID = " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NULL))")

                     + " GROUP BY SdTransactions.PaymentTypeID " + " ORDER BY  CASE WHEN (SdTransactions.PaymentTypeID=" + ((int)BelraBex.Enums.PaymentTypes.Cash) + " OR SdTransactions.PaymentTypeID=" + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") THEN 0 ELSE 1 END,SdTransactions.PaymentTypeID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, pIsSupplierPayment ? "Receipts & Supplier Payments" : "Receipts & Payments");

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        // The row total is the amount plus the adjustment, so 1000 and -50 give
                        // 950. The same sum is written to column 5 and added to the cash or payout
                        // total.
                        dAmount = Utils.SQLObjectGetDecimal(dr[2]) + Utils.SQLObjectGetDecimal(dr[3]);

                        //Cash Total
                        // Cash rows go to the cash total and transfers to the payout total, as in the
                        // detailed pass. Receipts are negative, so any cash taken shows the balance.
                        if (Utils.SQLObjectGetId(dr[4]) == (int)BelraBex.Enums.PaymentTypes.AccountsTransfer)
                            dPayoutTotal += dAmount;
                        else if (Utils.SQLObjectGetId(dr[4]) == (int)BelraBex.Enums.PaymentTypes.Cash)
                            dCashTotal += dAmount;
                        else if (cashTotalWritten == false && dCashTotal != 0)
                        {
                            // The Cash Balance row is written once, before the first payment type
                            // that is neither cash nor transfer, and only if the cash sum is not
                            // 0. Because those two types sort first, both sums are complete by
                            // then. With cash 950 and transfers -200, it shows 750. When every row
                            // is cash or transfer, no balance row is written.
                            cashTotalWritten = true;

                            mRow++;
                            mExcelView.setRowFontBold(mRow);
                            mExcelView.setCellValue(mRow, 3, "Cash Balance");
                            mExcelView.setCellValue(mRow, 5, (dCashTotal + dPayoutTotal));
                        }

                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[0]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[1]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[2]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[3]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[2]) + Utils.SQLObjectGetDecimal(dr[3]));

                        iQty += Utils.SQLObjectGetId(dr[1]);
                        dTotalAmtIncl += Utils.SQLObjectGetDecimal(dr[2]) + Utils.SQLObjectGetDecimal(dr[3]);
                    }

                    // The total row shows the summed quantity in column 2 and the summed row
                    // totals in column 5. Nothing is added to the class totals here.
                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Total Receipts");
                    mExcelView.setCellValue(mRow, 2, iQty);
                    mExcelView.setCellValue(mRow, 5, dTotalAmtIncl);
                }
                else
                {
                    // Read by index: 0 TransactionID, 1 DateCreated, 2 BankDate, 3 payment type, 4
                    // PayoutReason for transfers or Comments otherwise, 5 ReservationID, 6 guest,
                    // 7 group, 8 account, 9 Tax1, 10 Amount, 11 ForexAmount, 12 ForexSymbol, 13
                    // creator, 14 editor, 15 ChangeReason, 16 Cancel_TransactionID, 17
                    // PaymentTypeID, 18 Reversed_SalesReconID, 19 Amount - Tax1.
                    string sSQL = "SELECT ";

                    sSQL += "SdTransactions.TransactionID,";
                    sSQL += "SdTransactions.DateCreated,";
                    sSQL += "SdTransactions.BankDate,";
                    sSQL += "(SELECT GarletorPaymentTypes.Name FROM GarletorPaymentTypes WHERE GarletorPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID AND SdTransactions.PaymentTypeID IS NOT NULL) AS Payment,";
                    sSQL += "CASE WHEN (SdTransactions.PaymentTypeID=" + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") THEN SdTransactions.PayoutReason ELSE SdTransactions.Comments END,";
                    sSQL += "SdTransactions.ReservationID,";
                    sSQL += "(SELECT (C.Lastname + ' ' + C.Firstname) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " C INNER JOIN SdReservations ON C.ContactID = SdReservations.ContactID WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Guest,";
                    sSQL += "(SELECT GroupName FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Grp,";
                    sSQL += "(SELECT A.Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account,";
                    sSQL += "SdTransactions.Tax1,SdTransactions.Amount,SdTransactions.ForexAmount,SdTransactions.ForexSymbol,";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName,";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser,";
                    sSQL += "SdTransactions.ChangeReason,SdTransactions.Cancel_TransactionID,SdTransactions.PaymentTypeID,SdTransactions.Reversed_SalesReconID,";
                    sSQL += "(SdTransactions.Amount - SdTransactions.Tax1) ";

                    sSQL += "FROM SdTransactions";
                    // With reversals, the WHERE keyword is removed from each export clause and the
                    // two are joined with OR. The reversal side is limited to rows with a payment
                    // type. Replace drops every "WHERE" in the text, so each clause may contain
                    // the word only as its leading keyword.
                    if (pInclReversals == true)
                    { sSQL += " WHERE ((" + mExport.GetPaymentsSQLWhere().Replace("WHERE", "") + ") OR (SdTransactions.PaymentTypeID IS NOT NULL AND " + mExport.GetReversalsSQLWhere().Replace("WHERE", "") + "))"; }
                    else { sSQL += mExport.GetPaymentsSQLWhere(); }

                    // The supplier split is joined with AND after the whole condition, so with
                    // reversals it filters both sides. Ordering by UserID first keeps each
                    // creator's rows together for the grouping below.
                    sSQL +=
                        (!pIsSupplierPayment ? " AND  ((SdTransactions.PaymentTypeID <> " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") OR ((SdTransactions.PaymentTypeID = " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NOT NULL)))" :
                        " AND  ((SdTransactions.PaymentTypeID = " + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NULL))")
                        + " ORDER BY SdTransactions.UserID, SdTransactions.ReservationID, SdTransactions.PaymentTypeID";

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow++, 1, pIsSupplierPayment ? "Receipts & Supplier Payments" : "Receipts & Payments");

                    createHeader(true);

                    // dCash and dPayout, and the three subtotals after them, belong to one user
                    // group and are reset at each change of user.
                    decimal dCash = 0, dPayout = 0;
                    decimal TotalExcl = 0, TotalTax = 0, TotalIncl = 0;
                    decimal incl = 0, excl = 0, tax = 0;

                    string tmpUserName = "";
                    // groupFrom is overwritten on the first record with that record's own row.
                    bool firstRecord = true;
                    // The first group starts on the first data row, the row below the header.
                    int groupFrom = mRow + 1;

                    // Widens the three amount columns, overriding any widths set earlier in either
                    // layout.
                    mExcelView.setColWidth(10, 12);
                    mExcelView.setColWidth(11, 12);
                    mExcelView.setColWidth(12, 12);

                    foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, "")).Rows)
                    {
                        mRow++;

                        mCol = 1;
                        // Index 13 is UserName. The group key is the creator's name.
                        tmpUserName = Utils.SQLObjectGetString(dr[13]).Trim();
                        // The first record opens the first group at its own row and fixes the user
                        // name it is compared against.
                        if (firstRecord == true)
                        {
                            groupFrom = mRow;
                            userName = tmpUserName;
                            firstRecord = false;
                        }
                        else
                        {
                            // On a change of creator, the group is closed before the current
                            // record is written. With the record's row at 50, the subtotal goes in
                            // row 50 and the cash or payout total in row 52. Rows from the group
                            // start through 52 are grouped, row 53 stays blank and the record goes
                            // to row 54, which opens the next group.
                            if (userName != tmpUserName)
                            {
                                mExcelView.setRowFontBold(mRow);
                                mExcelView.setCellValue(mRow, 10, TotalExcl);
                                mExcelView.setCellValue(mRow, 11, TotalTax);
                                mExcelView.setCellValue(mRow, 12, TotalIncl);
                                mExcelView.setCellValue(mRow, 14, userName);

                                // Receipt sections print a cash total per user and add it to
                                // mCashTotal. Supplier sections print a payout total and add it to
                                // mPayoutsTotal. The other figure is summed per group but not
                                // printed.
                                if (!pIsSupplierPayment) //Payments
                                {
                                    mRow++; mRow++;

                                    //Cash Total
                                    mExcelView.setRowFontBold(mRow);
                                    mExcelView.setCellValue(mRow, 10, "Cash Total");
                                    mExcelView.setCellValue(mRow++, 12, dCash);
                                    mCashTotal += dCash;
                                }
                                else
                                {
                                    mRow++; mRow++;

                                    //Payout Total
                                    mExcelView.setRowFontBold(mRow);
                                    mExcelView.setCellValue(mRow, 10, "Payout Total");
                                    mExcelView.setCellValue(mRow++, 12, dPayout);
                                    mPayoutsTotal += dPayout;
                                }

                                // The group spans the user's data rows, the subtotal and the cash
                                // or payout row. groupFrom is set to the row the current record
                                // will take after the next increment.
                                mExcelView.group(groupFrom, mRow - 1);
                                groupFrom = mRow + 1;

                                mRow++;

                                TotalTax = 0;
                                TotalExcl = 0;
                                TotalIncl = 0;
                                dCash = 0;
                                dPayout = 0;
                                userName = tmpUserName;
                            }
                        }

                        // excl holds Amount - Tax1, tax holds Tax1 and incl holds Amount. They are
                        // written to columns 10 (Amount Excl), 11 (Tax) and 12 (Amount) in that
                        // order, and the running totals follow the same contents.
                        tax = Utils.SQLObjectGetDecimal(dr[9]);
                        incl = Utils.SQLObjectGetDecimal(dr[10]);
                        excl = Utils.SQLObjectGetDecimal(dr[19]);

                        // Rows whose Reversed_SalesReconID equals this recon have all three
                        // amounts negated. A 100 Amount reversed in this day-end therefore shows
                        // as -100 and reduces every subtotal and total it feeds.
                        if (Utils.SQLObjectGetId(dr[18]) == mExport.RecondID)
                        {
                            excl *= -1;
                            tax *= -1;
                            incl *= -1;
                        }

                        // By content, TotalIncl accumulates Amount, TotalTax accumulates Tax1 and
                        // TotalExcl accumulates Amount - Tax1. They are written to columns 12, 11
                        // and 10 respectively.
                        TotalIncl += incl;
                        TotalTax += tax;
                        TotalExcl += excl;

                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[0]));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[3]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[5]) != -1) ? Utils.SQLObjectGetId(dr[5]).ToString() : "");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[6]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[7]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[8]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, excl);
                        mExcelView.setCellValue(mRow, mCol++, tax);
                        mExcelView.setCellValue(mRow, mCol++, incl);
                        sForex = Utils.SQLObjectGetString(dr[12]);
                        // The forex amount is written as text, with the symbol as a literal prefix
                        // of the format, so the symbol USD and 12.5 give USD 12.50.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[11]).ToString(sForex + " 0.00"));
                        // The creator goes in column 14, under Created By, the same column where
                        // each subtotal row names its group's user.
                        mExcelView.setCellValue(mRow, mCol++, tmpUserName);
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[14]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[15]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[16]) != -1) ? Utils.SQLObjectGetId(dr[16]).ToString() : "");

                        // A positive cancel link turns the row red.
                        if (Utils.SQLObjectGetId(dr[16]) > 0) { mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red); } //Cancel_TransactionID

                        // dPayout sums the Amount of AccountsTransfer rows, which is the payout
                        // figure. dCash sums the Amount of Cash rows.
                        if (Utils.SQLObjectGetId(dr[17]) == (int)BelraBex.Enums.PaymentTypes.AccountsTransfer) dPayout += incl; //PaymentTypeID
                        if (Utils.SQLObjectGetId(dr[17]) == (int)BelraBex.Enums.PaymentTypes.Cash) dCash += incl; //PaymentTypeID

                        // These accumulate over the whole section, across user groups, for the
                        // "Total Receipts" row. dAmtExcl holds Amount - Tax1, dTax holds Tax1
                        // and dAmtIncl holds Amount.
                        dAmtExcl += excl;
                        dTax += tax;
                        dAmtIncl += incl;
                    }

                    // The last group's subtotal is written after the loop, because no change of
                    // user follows it. If the query returned no rows, this writes a zero subtotal
                    // and the group holds only the subtotal and the total row.
                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 10, TotalExcl);
                    mExcelView.setCellValue(mRow, 11, TotalTax);
                    mExcelView.setCellValue(mRow, 12, TotalIncl);
                    mExcelView.setCellValue(mRow, 14, userName);

                    if (!pIsSupplierPayment) //Receipts and Payments
                    {
                        mRow++; mRow++;
                        //Cash Total
                        mExcelView.setRowFontBold(mRow);
                        mExcelView.setCellValue(mRow, 10, "Cash Total");
                        mExcelView.setCellValue(mRow++, 12, dCash);
                        mCashTotal += dCash;
                    }
                    else
                    {
                        mRow++; mRow++;
                        //Payout Total
                        mExcelView.setRowFontBold(mRow);
                        mExcelView.setCellValue(mRow, 10, "Payout Total");
                        mExcelView.setCellValue(mRow++, 12, dPayout);
                        mPayoutsTotal += dPayout;
                    }
                    // Closes the last group. groupFrom is not moved because no group follows.
                    mExcelView.group(groupFrom, mRow - 1);

                    // A blank row, then the section's overall total across all users in columns 9
                    // to 12.
                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(9, 15);
                    mExcelView.setCellValue(mRow, 9, "Total Receipts");
                    mExcelView.setCellValue(mRow, 10, dAmtExcl);
                    mExcelView.setCellValue(mRow, 11, dTax);
                    mExcelView.setCellValue(mRow, 12, dAmtIncl);

                    // Only the detailed branch adds to the class totals. iQty stays 0 here.
                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get transactions", ex);
            }
        }

        /// <summary>
        /// Writes the sales section from product rows, in the same two layouts as the levy section.
        /// The product label is Name and Description joined by a space.
        /// </summary>
        private void getCharges(bool pSummarised)
        {
            int iQty = 0;
            decimal dAmtExcl = 0, dTax = 0, dAmtIncl = 0;

            try
            {
                if (pSummarised == true)
                {
                    string sSQL = "SELECT ";

                    sSQL += " (SELECT (GarletorProducts.Name + ' ' + GarletorProducts.Description) FROM GarletorProducts WHERE GarletorProducts.ProductID = SdTransactions.ProductID AND SdTransactions.ProductID IS NOT NULL) AS Product, ";
                    // Sums are the same as for levies: Amount - Tax1, Tax1 and Amount per product,
                    // with a quantity of 0 when every Quantity is NULL.
                    sSQL += " ISNULL(SUM(SdTransactions.Quantity), 0), SUM(SdTransactions.Amount - SdTransactions.Tax1), SUM(SdTransactions.Tax1), SUM(SdTransactions.Amount) ";

                    sSQL += "FROM SdTransactions";
                    sSQL += mExport.GetChargesSQLWhere();
                    sSQL += " GROUP BY SdTransactions.ProductID ORDER BY SdTransactions.ProductID";

                    // The table is read before the title is written, so a query failure leaves the
                    // sheet without this section's title.
                    DataTable dtMain = HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, ""));

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Sales (Charges)");

                    foreach (DataRow dr in dtMain.Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[0]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[1]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[2]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[3]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[4]));

                        iQty += Utils.SQLObjectGetId(dr[1]);
                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[2]);
                        dTax += Utils.SQLObjectGetDecimal(dr[3]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[4]);
                    }

                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Total Sales (Charges)");
                    mExcelView.setCellValue(mRow, 2, iQty);
                    mExcelView.setCellValue(mRow, 3, dAmtExcl);
                    mExcelView.setCellValue(mRow, 4, dTax);
                    mExcelView.setCellValue(mRow, 5, dAmtIncl);

                    // Summarised charge sums join the class totals.
                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
                else
                {
                    DataTable dtMain;

                    #region SQL_String
                    string sSQL = "SELECT ";

                    sSQL += "SdTransactions.TransactionID, ";
                    sSQL += "SdTransactions.DateCreated, ";
                    // DateCreated is selected twice, so the Effective column of this section shows
                    // the creation date.
                    sSQL += "SdTransactions.DateCreated, ";
                    sSQL += "(SELECT (GarletorProducts.Name + ' ' + GarletorProducts.Description) FROM GarletorProducts WHERE GarletorProducts.ProductID = SdTransactions.ProductID AND SdTransactions.ProductID IS NOT NULL) AS Product, ";
                    sSQL += "SdTransactions.Comments, ";
                    sSQL += "SdTransactions.ReservationID, ";
                    sSQL += "(SELECT (" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " INNER JOIN SdReservations ON " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Guest, ";
                    sSQL += "(SELECT GroupName FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Grp, ";
                    sSQL += "(SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account, ";
                    sSQL += "(SdTransactions.Tax1),  SdTransactions.Amount, ";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName, ";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser, ";
                    sSQL += "SdTransactions.ChangeReason, SdTransactions.Cancel_TransactionID, ";
                    // The index order is the same as in the levy query, with the product label at
                    // 3 and Amount - Tax1 at 15.
                    sSQL += "(SdTransactions.Amount - SdTransactions.Tax1) ";

                    sSQL += "FROM SdTransactions";
                    sSQL += mExport.GetChargesSQLWhere();
                    // Ordered by creation time, while the levy and expense sections are ordered by
                    // type id.
                    sSQL += " ORDER BY SdTransactions.DateCreated";
                    #endregion

                    dtMain = HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, ""));

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    // The title row is written and the cursor moved on, so the header takes the
                    // next row.
                    mExcelView.setCellValue(mRow++, 1, "Sales (Charges)");

                    createHeader(false);

                    foreach (DataRow dr in dtMain.Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[0]));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[3]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[5]) != -1) ? Utils.SQLObjectGetId(dr[5]).ToString() : "");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[6]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[7]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[8]).Trim());
                        // Columns 10 to 12 take Amount - Tax1, Tax1 and Amount.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[15]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[9]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[10]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[11]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[12]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[13]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[14]) != -1) ? Utils.SQLObjectGetId(dr[14]).ToString() : "");

                        // A positive cancel link turns the row red.
                        if (Utils.SQLObjectGetId(dr[14]) > 0) { mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red); } //Cancel_TransactionID

                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[15]); //Amount - Tax
                        dTax += Utils.SQLObjectGetDecimal(dr[9]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[10]);
                    }

                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    // The section total sits in columns 9 to 12, and its sums join the class
                    // totals below.
                    mExcelView.setCellValue(mRow, 9, "Total Sales (Charges)");
                    mExcelView.setCellValue(mRow, 10, dAmtExcl);
                    mExcelView.setCellValue(mRow, 11, dTax);
                    mExcelView.setCellValue(mRow, 12, dAmtIncl);

                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get transactions", ex);
            }
        }

        /// <summary>
        /// The one-argument form takes every reversal kind. doDayEnd uses it only in the detailed
        /// layout.
        /// </summary>
        private void getReversals(bool pSummarised) { getReversals(pSummarised, BelraBex.Enums.ReversalTypes.All); }
        /// <summary>
        /// Writes the reversals selected by the export object's reversal clause, optionally
        /// narrowed to products, levies or expenses. Amounts are negated in SQL, so a reversed sale
        /// with Amount 115 and Tax1 15 shows -100, -15 and -115. The section total therefore
        /// reduces the day-end totals.
        /// </summary>
        private void getReversals(bool pSummarised, BelraBex.Enums.ReversalTypes pReversalTypes)
        {
            int iQty = 0;
            decimal dAmtExcl = 0, dTax = 0, dAmtIncl = 0;

            try
            {
                if (pSummarised == true)
                {
                    // Two increments leave a blank row after the previous section's total. The
                    // title is then written on the current row, not on a further one.
                    mRow++;
                    mRow++;

                    // Index order: 0 product label, 1 levy name, 2 expense name, 3 quantity, 4
                    // negated Amount - Tax1, 5 negated Tax1, 6 negated Amount.
                    string sSQL = "SELECT  (SELECT (GarletorProducts.Name + ' ' + GarletorProducts.Description) FROM GarletorProducts WHERE GarletorProducts.ProductID = SdTransactions.ProductID AND SdTransactions.ProductID IS NOT NULL) AS Product,(SELECT GarletorLevies.Name FROM GarletorLevies WHERE GarletorLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL) AS Levy,(SELECT GarletorExpenseTypes.Name FROM GarletorExpenseTypes WHERE GarletorExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID AND SdTransactions.ExpenseTypeID IS NOT NULL) AS Expense,ISNULL(SUM(SdTransactions.Quantity), 0),(SUM(SdTransactions.Amount - SdTransactions.Tax1) * -1),(SUM(SdTransactions.Tax1) * -1),(SUM(SdTransactions.Amount) * -1) FROM SdTransactions" + mExport.GetReversalsSQLWhere();

                    if (pReversalTypes == BelraBex.Enums.ReversalTypes.Products)
                    {
                        sSQL += " AND SdTransactions.ProductID IS NOT NULL";
                        mExcelView.setCellValue(mRow, 1, "Reversals - Sales (Charges)");
                    }
                    else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Levies)
                    {
                        sSQL += " AND SdTransactions.LevyID IS NOT NULL";
                        mExcelView.setCellValue(mRow, 1, "Reversals - Levies");
                    }
                    else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Expenses)
                    {
                        sSQL += " AND SdTransactions.ExpenseTypeID IS NOT NULL";
                        mExcelView.setCellValue(mRow, 1, "Reversals - Cost of Sales (Expenses)");
                    }

                    // Grouping on all three ids gives one row per distinct product, levy or
                    // expense, and the kind filter above keeps the rows to one kind.
                    sSQL += " GROUP BY SdTransactions.ProductID,SdTransactions.LevyID,SdTransactions.ExpenseTypeID ORDER BY SdTransactions.ProductID,SdTransactions.LevyID,SdTransactions.ExpenseTypeID";

                    DataTable dtMain = HelperClass.GetDataSetTable(HelperClass.GetDataSet1(sSQL, ""));

                    // The title row is made bold after the query has run. The title text was set
                    // above.
                    mExcelView.setRowFontBold(mRow);

                    foreach (DataRow dr in dtMain.Rows)
                    {
                        mRow++;

                        mCol = 1;
                        // The label is taken from the index that matches the requested kind.
                        if (pReversalTypes == BelraBex.Enums.ReversalTypes.Products) mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[0]).Trim());
                        else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Levies) mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[1]).Trim());
                        else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Expenses) mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[2]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[3]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[4]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[5]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[6]));

                        iQty += Utils.SQLObjectGetId(dr[3]);
                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[4]);
                        dTax += Utils.SQLObjectGetDecimal(dr[5]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[6]);
                    }

                    // The total row uses columns 1 to 5, like the summarised sections, and its
                    // sums join the class totals.
                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 1, "Total Corrections/Reversals");
                    mExcelView.setCellValue(mRow, 2, iQty);
                    mExcelView.setCellValue(mRow, 3, dAmtExcl);
                    mExcelView.setCellValue(mRow, 4, dTax);
                    mExcelView.setCellValue(mRow, 5, dAmtIncl);

                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
                else
                {
                    DataTable dtMain;

                    #region SQL_String and Parameters
                    // Read by index: 0 TransactionID, 1 DateCreated, 2 DateEffective, 3 product, 4
                    // levy, 5 payment type, 6 expense, 7 Comments, 8 ReservationID, 9 guest, 10
                    // group, 11 account, 12 negated Tax1, 13 negated Amount, 14 creator, 15
                    // editor, 16 ChangeReason, 17 Cancel_TransactionID, 18 the cancelled
                    // transaction's SalesReconID, 19 DateChanged, 20 negated Amount - Tax1.
                    string sSQL = "SELECT ";

                    sSQL += "SdTransactions.TransactionID,";
                    sSQL += "SdTransactions.DateCreated,";
                    sSQL += "SdTransactions.DateEffective,";
                    sSQL += "(SELECT (GarletorProducts.Name + ' ' + GarletorProducts.Description) FROM GarletorProducts WHERE GarletorProducts.ProductID = SdTransactions.ProductID AND SdTransactions.ProductID IS NOT NULL) AS Product,";
                    sSQL += "(SELECT GarletorLevies.Name FROM GarletorLevies WHERE GarletorLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL) AS Levy,";
                    sSQL += "(SELECT GarletorPaymentTypes.Name FROM GarletorPaymentTypes WHERE GarletorPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID AND SdTransactions.PaymentTypeID IS NOT NULL) AS Payment,";
                    sSQL += "(SELECT GarletorExpenseTypes.Name FROM GarletorExpenseTypes WHERE GarletorExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID AND SdTransactions.ExpenseTypeID IS NOT NULL) AS Expense,";
                    sSQL += "SdTransactions.Comments,";
                    sSQL += "SdTransactions.ReservationID,";
                    sSQL += "(SELECT (C.Lastname + ' ' + C.Firstname) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " C INNER JOIN SdReservations ON C.ContactID = SdReservations.ContactID WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Guest,";
                    sSQL += "(SELECT GroupName FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID AND SdTransactions.ReservationID IS NOT NULL) AS Grp,";
                    sSQL += "(SELECT A.Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account,";
                    sSQL += "(SdTransactions.Tax1 * -1),(SdTransactions.Amount * -1),";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName,";
                    sSQL += "(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser,";
                    sSQL += "SdTransactions.ChangeReason,SdTransactions.Cancel_TransactionID,";
                    // Finds the sales recon of the cancelled transaction for the Day End No
                    // column. The result is NULL when the row has no cancel link.
                    sSQL += "(SELECT R.SalesReconID FROM SdTransactions R WHERE R.TransactionID = SdTransactions.Cancel_TransactionID),DateChanged,";
                    sSQL += "((SdTransactions.Amount - SdTransactions.Tax1) * -1) ";

                    sSQL += "FROM SdTransactions" + mExport.GetReversalsSQLWhere();

                    if (pReversalTypes == BelraBex.Enums.ReversalTypes.Products)
                        sSQL += " AND SdTransactions.ProductID IS NOT NULL";
                    else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Levies)
                        sSQL += " AND SdTransactions.LevyID IS NOT NULL";
                    else if (pReversalTypes == BelraBex.Enums.ReversalTypes.Expenses)
                        sSQL += " AND SdTransactions.ExpenseTypeID IS NOT NULL";

                    // Ordering by the four id columns keeps the rows of one kind together.
                    sSQL += " ORDER BY SdTransactions.ProductID,SdTransactions.LevyID,SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID";

                    // The recon date is passed as a DateTime parameter named @DateChanged, and the
                    // query runs through GetDataSet2, which takes the parameter list.
                    List<DBParam> pParameters = new List<DBParam>();
                    DBParam pParam;

                    pParam = new DBParam();
                    pParam.Name = "@DateChanged";
                    pParam.DBType = DbType.DateTime;
                    pParam.Value = mReconDate;
                    pParameters.Add(pParam);
                    #endregion

                    dtMain = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sSQL, pParameters));

                    mRow++;

                    mExcelView.setRowFontBold(mRow);
                    // With All, the title names earlier day-ends and the accounting export. A
                    // single kind gets the plain title "Reversals".
                    if (pReversalTypes == BelraBex.Enums.ReversalTypes.All)
                        mExcelView.setCellValue(mRow++, 1, "Corrections/Reversals for transactions recorded on previous day-end - (will be exported to accounting system)");
                    else
                        mExcelView.setCellValue(mRow++, 1, "Reversals");

                    // The header with the five reversal columns, 18 in all, each matching a cell
                    // written per row when no name cell is skipped.
                    createHeader(false, true);

                    foreach (DataRow dr in dtMain.Rows)
                    {
                        mRow++;

                        mCol = 1;
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[0]));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                        // A name cell is written only when its value is not null. When one is
                        // skipped, every later value in the row shifts one column left of its
                        // header.
                        // The code is the name of the row's product (3), levy (4), payment type (5)
                        // or expense type (6). A row has only one of them; the other three are empty.
                        if (Utils.SQLObjectGetString(dr[3]) != null)
                            mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetString(dr[3]) + Utils.SQLObjectGetString(dr[4]) + Utils.SQLObjectGetString(dr[5]) + Utils.SQLObjectGetString(dr[6])).Trim());
                        if (Utils.SQLObjectGetString(dr[7]) != null)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[7]).Trim());
                        if (Utils.SQLObjectGetString(dr[8]) != null)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[8]).Trim());
                        if (Utils.SQLObjectGetString(dr[9]) != null)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[9]).Trim());
                        if (Utils.SQLObjectGetString(dr[10]) != null)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[10]).Trim());
                        if (Utils.SQLObjectGetString(dr[11]) != null)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[11]).Trim());
                        // The negated excl, tax and amount come next, in columns 10 to 12 when no
                        // name cell was skipped.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[20]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[12]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[13]));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[14]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[15]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[16]).Trim());
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[17]) != -1) ? Utils.SQLObjectGetId(dr[17]).ToString() : "");

                        if (Utils.SQLObjectGetId(dr[17]) > 0) { mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red); } //Cancel_TransactionID

                        // The Day End No of the cancelled transaction, left blank when it is read
                        // as -1.
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(dr[18]) != -1) ? Utils.SQLObjectGetId(dr[18]).ToString() : "");
                        // SqlDateTime.MinValue marks a missing change date, and the cell is left
                        // blank for it.
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[19]) != System.Data.SqlTypes.SqlDateTime.MinValue ? Utils.SQLObjectGetDateTime(dr[19]).ToString() : "");

                        // dAmtExcl sums the negated excl value and dAmtIncl sums the negated
                        // Amount. They are written to columns 10 and 12 respectively.
                        dAmtExcl += Utils.SQLObjectGetDecimal(dr[20]);
                        dTax += Utils.SQLObjectGetDecimal(dr[12]);
                        dAmtIncl += Utils.SQLObjectGetDecimal(dr[13]);
                    }

                    // The totals are placed in fixed columns 9 to 12, whatever shifting happened
                    // in the rows above, and they join the class totals.
                    mRow++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, 9, "Total Corrections/Reversals");
                    mExcelView.setCellValue(mRow, 10, dAmtExcl);
                    mExcelView.setCellValue(mRow, 11, dTax);
                    mExcelView.setCellValue(mRow, 12, dAmtIncl);

                    mTotalQty += iQty;
                    mTotalExcl += dAmtExcl;
                    mTotalTax += dTax;
                    mTotal += dAmtIncl;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get transactions", ex);
            }
        }

        /// <summary>
        /// The header without the reversal columns.
        /// </summary>
        private void createHeader(bool pIsPayments)
        { createHeader(pIsPayments, false); }
        /// <summary>
        /// Writes the bold header row at the current mRow without moving it. Callers advance mRow
        /// before each data row, so the data starts right below. Columns 1 to 12 are the same for
        /// every section, then Created By at 13. Payments put Forex Amount at 13 and Created By at
        /// 14. Reversals add Edit/Cancel By, Reason, Cancel LinkID, Day End No and Date Changed at
        /// 14 to 18.
        /// </summary>
        private void createHeader(bool pIsPayments, bool pIsReversals)
        {
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "TransactionID");
            mExcelView.setCellValue(mRow, mCol++, "Created");
            mExcelView.setCellValue(mRow, mCol++, pIsPayments ? "Bank Date" : "Effective");
            mExcelView.setCellValue(mRow, mCol++, "Code");
            mExcelView.setCellValue(mRow, mCol++, "Comment");
            mExcelView.setCellValue(mRow, mCol++, "Folio");
            mExcelView.setCellValue(mRow, mCol++, "Guest");
            mExcelView.setCellValue(mRow, mCol++, "Group");
            mExcelView.setCellValue(mRow, mCol++, "Account");
            // The currency format is set on columns 10, 11 and 12, where the detailed rows and
            // totals place their excl, tax and amount figures.
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow, mCol++, "Amount Excl");
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow, mCol++, "Tax");
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow, mCol++, "Amount");

            if (pIsPayments == true)
            {
                // The forex column is set up only for payments, right-aligned and 13 wide. Its
                // cells hold text that already carries the symbol.
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat(""));
                mExcelView.setColWidth(mCol, 13);
                mExcelView.setCellValue(mRow, mCol++, "Forex Amount");
            }
            mExcelView.setCellValue(mRow, mCol++, "Created By");
            if (pIsReversals)
            {
                mExcelView.setCellValue(mRow, mCol++, "Edit/Cancel By");
                mExcelView.setCellValue(mRow, mCol++, "Edit/Cancel Reason");
                mExcelView.setCellValue(mRow, mCol++, "Cancel LinkID");
                mExcelView.setCellValue(mRow, mCol++, "Day End No");
                mExcelView.setCellValue(mRow, mCol++, "Date Changed");
            }

            // mCol is left at 1, ready for the first data row.
            mCol = 1;
        }
    }
}
