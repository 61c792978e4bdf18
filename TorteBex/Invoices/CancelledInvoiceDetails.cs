/*
 * Produces a spreadsheet of invoices whose cancelled flag is set, filtered by issue date, creation
 * date or cancellation date. GetCancelledInvoiceDetailsReport creates the sheet, picks the date
 * condition and writes a bold header row of fourteen columns. It then calls
 * getChargeExpensePaymentAmounts with pIsCancelled true, which runs one SQL query and writes one
 * row per invoice plus a totals row. Both methods move the shared mRow and mCol cursors. The
 * finished sheet goes to Converter.ConvertFromExcel with the info text and the date range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlTypes;
using TorteBex.ReportConverter;
using BelraBex;
using BelraBex.Structs;
using System.Data;
using SBase;
using DatabaseHandlers;

namespace TorteBex.Invoices
{
    /// <summary>
    /// Builds the cancelled-invoice spreadsheet. mRow and mCol live on the instance; each report
    /// starts them again at 1.
    /// </summary>
    public class CancelledInvoiceDetails
    {
        /// <summary>
        /// Sheet being filled. A new instance is created at the start of each report, so the query
        /// method can only write after that.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// 1-based column cursor. Every cell write uses mCol++, so after a write it points at the
        /// next free column.
        /// </summary>
        private int mCol = 1;
        /// <summary>
        /// 1-based row cursor. The header goes in row 1, and each data row, the totals row or the
        /// no-values message advances it by one.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// pByDate is compared with the ByDate values (0 effective, 1 created, 2 cancelled) to
        /// choose which invoice date the range applies to.
        /// </summary>
        public Report GetCancelledInvoiceDetailsReport(DateTime pStartDate, DateTime pEndDate, int pByDate)
        {
            this.mExcelView = new ClosedXML("Cancelled Invoice Details");
            // mRow is reset here, but mCol only just before the header. Both must be 1 before the
            // first header cell is written.
            this.mRow = 1;

            List<string> hInfoList = new List<string>
                                         {
                                             "This report lists all the cancelled invoices for the period selected.",
                                             "The effective date, cancellation or created date can be used as the selection criteria.", 
                                             "The effective date is the date that appears on the invoice. It is set as the creation date unless altered.", 
                                             "The report displays all detail contained on an invoice including the user that cancelled the invoice and cancellation reason."
                                         };
            // The chosen condition names @StartDate and @EndDate, which
            // getChargeExpensePaymentAmounts binds. The text is placed directly after WHERE in
            // that query.
            string vDateStr = "";
            if(pByDate == (int)ByDate.EffectiveDate)
            {
                // The effective date is read from IssueDate.
                vDateStr = " SdInvoices.IssueDate >=@StartDate AND SdInvoices.IssueDate <=@EndDate ";
            }
            else if(pByDate == (int)ByDate.CreatedDate)
            {
                vDateStr = " SdInvoices.DateCreated >=@StartDate AND SdInvoices.DateCreated  <=@EndDate ";
            }
            else if(pByDate == (int)ByDate.Cancelled)
            {
                vDateStr = "SdInvoices.CancelDate >=@StartDate  AND SdInvoices.CancelDate <=@EndDate ";
            }

            this.mCol = 1;
            mExcelView.setRowFontBold(this.mRow);
            mExcelView.setPageOrientation(true);

            // Each block formats a whole column, writes its title and moves mCol on. "@" is the
            // Excel text format. The order of these blocks fixes the column numbers that the data
            // rows and the totals row depend on, so Charges must stay column 8.
            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 8);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Inv. No.");

            mExcelView.setColFormat(this.mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 12);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Effective");

            mExcelView.setColFormat(this.mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 12);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Created");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 12);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Created By");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 8);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Folio");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 15);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Guest");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Account");

            // The four amount columns use the sheet's currency format and right alignment.
            mExcelView.setColFormat(this.mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Charges");

            mExcelView.setColFormat(this.mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Expenses");

            mExcelView.setColFormat(this.mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Payments");

            mExcelView.setColFormat(this.mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Total");

            mExcelView.setColFormat(this.mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 12);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Cancelled");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 15);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Cancelled User");

            mExcelView.setColFormat(this.mCol, "@");
            mExcelView.setColFontSize(this.mCol, 8);
            mExcelView.setColWidth(this.mCol, 20);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Cancelled Reason");
            // Data rows start on row 2.
            this.mRow = this.mRow + 1;

            // Only cancelled invoices are requested here. The arrival/departure branch in the
            // query method is therefore skipped, and each row keeps the same fourteen-column
            // layout as this header.
            getChargeExpensePaymentAmounts(pStartDate, pEndDate, vDateStr, true);

            return Converter.ConvertFromExcel(mExcelView, "Cancelled Invoice Details", hInfoList, pStartDate, pEndDate);
        }

        /// <summary>
        /// Writes rows from the current mRow onward. pIsCancelled chooses which invoices are read
        /// and which invoice-transaction links are summed. It also switches the row layout: true
        /// appends cancel date, cancelling user and reason after Total, while false inserts
        /// arrival, departure and night count after the folio.
        /// </summary>
        private void getChargeExpensePaymentAmounts(DateTime pStartDate, DateTime pEndDate, string pDateStr, bool pIsCancelled)
        {
            // vChargeTotal, vExpenseTotal and vPaymentTotal hold the current row's amounts.
            // vChargeTot, vExpenseTot and vPaymentTot accumulate over all rows for the totals row.
            decimal vChargeTotal = 0m;
            decimal vExpenseTotal = 0m;
            decimal vPaymentTotal = 0m;
            decimal vTotal = 0m;
            decimal vChargeTot = 0m;
            decimal vExpenseTot = 0m;
            decimal vPaymentTot = 0m;

            // Set by the first row; it decides between a totals row and the no-values message.
            bool vHasResults = false;
            try
            {
                // Rows are read below by position: 0 id, 1 issue date, 2 created, 3 creator, 4
                // reservation, 5 arrival, 6 departure, 7 guest, 8 account, 9 cancel date, 10
                // cancelling user, 11 reason, 12 charges, 13 expenses, 14 payments. Each sum
                // counts only links with the requested cancelled flag whose transaction has no
                // Cancel_TransactionID. The sums are split by product or levy, expense type, or
                // payment type. NOLOCK reads without taking shared locks.
                string vQryStr =  " SELECT "
                  + " SdInvoices.InvoiceID, "
                  + " SdInvoices.IssueDate, "
                  + " SdInvoices.DateCreated, "
                  + " (SELECT "
                  + "    (SdUsers.Firstname + ' ' + SdUsers.Lastname) "
                  + "  FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.UserID) AS UserName, "
                  + " SdInvoices.ReservationID,"
                  + " (SELECT SdReservations.DateArrival FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID),"
                  + " (SELECT SdReservations.DateDepart FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID),"
                  + " (SELECT (" + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' - '  + " + GarletorCache.GetSharedTableName("SdContacts") + ".Firstname)"
                  + " FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".Contactid= "
                  + "   (SELECT SdReservations.ContactID FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID)) AS Guest ,"
                  + " (SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) "
                  + "       WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdInvoices.AccountID) AS Account,"
                  + " SdInvoices.CancelDate, " 
                  + " (SELECT "
                  + "    (SdUsers.Firstname + ' ' + SdUsers.Lastname) "
                  + "  FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.Cancel_UserID) AS CancUserName,"
                  + " SdInvoices.CancelReason, "
                  + " (SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) " 
                  + "  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID"
                  + "  WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandler.SQLBoolean(pIsCancelled)
                  + "  AND SdTransactions.Cancel_TransactionID IS NULL "
                  + "  AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL)) as Charges,"
                  + " (SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) " 
                  + " LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID"
                  + "  WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandler.SQLBoolean(pIsCancelled)
                  + "  AND SdTransactions.Cancel_TransactionID IS NULL "
                  + "  AND SdTransactions.ExpenseTypeID IS NOT NULL) as Expenses,"
                  + " (SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) " 
                  + "  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID"
                  + "  WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandler.SQLBoolean(pIsCancelled)
                  + "  AND SdTransactions.Cancel_TransactionID IS NULL "
                  + "  AND SdTransactions.PaymentTypeID IS NOT NULL) as Payments "
                  + " FROM SdInvoices (NOLOCK) WHERE " + pDateStr
                  + "  AND SdInvoices.IsCancelled   =  " + DatabaseHandler.SQLBoolean(pIsCancelled);

                // @StartDate is midnight of the start day and @EndDate is the last second of the
                // end day. For example, an end at 09:30 becomes 23:59:59 of that day, so <=
                // includes the whole final day.
                List<DBParam> vDBParams = new List<DBParam>();
                DBParam vDBParam = new DBParam();

                vDBParam.Name = "@StartDate";
                vDBParam.DBType = DbType.DateTime;
                vDBParam.Value = pStartDate.Date;
                vDBParams.Add(vDBParam);

                vDBParam = new DBParam();
                vDBParam.Name = "@EndDate";
                vDBParam.DBType = DbType.DateTime;
                vDBParam.Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
                vDBParams.Add(vDBParam);

                DataTable vData = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(vQryStr, vDBParams));
                foreach(DataRow dRow in vData.Rows)
                {
                    vHasResults = true;

                    // Amounts are read before any cell is written, so the same values feed both
                    // the row cells and the running totals.
                    vChargeTotal = Utils.SQLObjectGetDecimal(dRow[12]);
                    vExpenseTotal = Utils.SQLObjectGetDecimal(dRow[13]);
                    vPaymentTotal = Utils.SQLObjectGetDecimal(dRow[14]);

                    this.mCol = 1;
                    mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetId(dRow[0]));
                    mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(dRow[1]).ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(dRow[2]).ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(dRow[3]));
                    // The folio cell shows the reservation id, or a blank when SQLObjectGetId
                    // returns -1.
                    mExcelView.setCellValue(this.mRow, this.mCol++, (Utils.SQLObjectGetId(dRow[4]) != -1 ? Convert.ToInt32(dRow[4]).ToString() : ""));
                    if(!pIsCancelled)
                    {
                        // Arrival, departure and their whole-day difference are written only when
                        // both dates differ from SqlDateTime.MinValue. For example, arrival on the
                        // 3rd and departure on the 7th gives 4. Otherwise three blanks keep the
                        // later columns aligned.
                        if(Utils.SQLObjectGetDateTime(dRow[5]) != SqlDateTime.MinValue && Utils.SQLObjectGetDateTime(dRow[6]) != SqlDateTime.MinValue)
                        {
                            mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(dRow[5]).ToString());
                            mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(dRow[6]).ToString());
                            mExcelView.setCellValue(this.mRow, this.mCol++, ((Utils.SQLObjectGetDateTime(dRow[6]) - Utils.SQLObjectGetDateTime(dRow[5])).Days).ToString());
                        }
                        else
                        {
                            mExcelView.setCellValue(this.mRow, this.mCol++, "");
                            mExcelView.setCellValue(this.mRow, this.mCol++, "");
                            mExcelView.setCellValue(this.mRow, this.mCol++, "");
                        }
                    }
                    // When its subquery is empty, the guest cell falls back to the text POS and
                    // the account cell falls back to Guest.
                    mExcelView.setCellValue(this.mRow, this.mCol++, (Utils.SQLObjectGetString(dRow[7]) != "" ? Utils.SQLObjectGetString(dRow[7]) : "POS"));
                    mExcelView.setCellValue(this.mRow, this.mCol++, (Utils.SQLObjectGetString(dRow[8]) != "" ? Utils.SQLObjectGetString(dRow[8]) : "Guest"));
                    mExcelView.setCellValue(this.mRow, this.mCol++, vChargeTotal.ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, vExpenseTotal.ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, vPaymentTotal.ToString());

                    vChargeTot = vChargeTot + vChargeTotal;
                    vExpenseTot = vExpenseTot + vExpenseTotal;
                    vPaymentTot = vPaymentTot + vPaymentTotal;

                    // The row total is the plain sum of the three amounts, e.g. 100 + 20 + 30 =
                    // 150.
                    vTotal = vChargeTotal + vExpenseTotal + vPaymentTotal;
                    mExcelView.setCellValue(this.mRow, this.mCol++, vTotal.ToString());
                    if(pIsCancelled)
                    {
                        // A cancel date equal to SqlDateTime.MinValue is written as a blank.
                        mExcelView.setCellValue(this.mRow, this.mCol++, (Utils.SQLObjectGetDateTime(dRow[9]) == SqlDateTime.MinValue ? "" : Utils.SQLObjectGetDateTime(dRow[9]).ToString()));
                        mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(dRow[10]));
                        mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(dRow[11]));
                    }
                    this.mRow = this.mRow + 1;
                }

                if(vHasResults)
                {
                    // The grand total is built from the three column totals, which equals the sum
                    // of every row total.
                    vTotal = vChargeTot + vExpenseTot + vPaymentTot;
                    this.mCol = 1;
                    mExcelView.setRowFontBold(this.mRow);
                    mExcelView.setCellValue(this.mRow, this.mCol++, "Total");
                    // Charges sit in column 8 in the cancelled layout and in column 11 otherwise,
                    // because the other layout has three extra columns before the amounts.
                    if(pIsCancelled)
                    {
                        this.mCol = 8;
                    }
                    else
                    {
                        this.mCol = 11;
                    }
                    mExcelView.setCellValue(this.mRow, this.mCol++, vChargeTot.ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, vExpenseTot.ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, vPaymentTot.ToString());
                    mExcelView.setCellValue(this.mRow, this.mCol++, vTotal.ToString());
                    this.mRow = this.mRow + 1;
                }
                else
                {
                    // With no rows, the message goes in column 1 and mRow moves past it.
                    mExcelView.setCellValue(this.mRow++, 1, "No Values were returned.");
                }
            }
            catch(Exception vEx)
            {
                // Any failure, including a query error, is rethrown as a plain Exception with the
                // same message and the original as InnerException.
                throw new Exception(vEx.Message, vEx);
            }
        }

        /// <summary>
        /// Callers pass these as plain ints, so the numbers 0, 1 and 2 are the contract with
        /// GetCancelledInvoiceDetailsReport.
        /// </summary>
        private enum ByDate
        {
            EffectiveDate = 0,
            CreatedDate,
            Cancelled
        }
    }
}
