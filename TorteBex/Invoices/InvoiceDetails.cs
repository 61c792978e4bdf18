/*
 * Builds an invoice listing report. GetInvoiceDetailsReport creates a fresh spreadsheet view and
 * writes a 14-column header row. It also picks a date filter (issue, creation or cancellation
 * date) from the numeric selection and passes that filter to getChargeExpensePaymentAmounts. That
 * method runs one SQL query returning one row per invoice, with looked-up user, reservation, guest
 * and account names plus three sums of linked transaction amounts, and writes each row and a final
 * totals row into the same sheet. Both methods share the sheet and the mRow/mCol cursor, so the
 * header must be written and mRow advanced before the data method runs; the finished sheet is then
 * converted into a Report with the description lines and the period.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using SBase;
using BelraBex;

namespace TorteBex.Invoices
{
    public class InvoiceDetails
    {
        #region Data Definition
        /// <summary>
        /// Values are compared against the integer pByDate argument; the explicit 0 makes
        /// CreatedDate 1 and Cancelled 2.
        /// </summary>
        private enum ByDate : int
        {
            EffectiveDate = 0,
            CreatedDate,
            Cancelled
        }

        /// <summary>
        /// Current 1-based column; each write uses mCol++ so consecutive cells fill a row from left
        /// to right.
        /// </summary>
        private int mCol = 1;
        /// <summary>
        /// Current 1-based row, shared by both methods so data rows continue directly below the
        /// header row.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// Sheet for the report being built; a new one is created on every GetInvoiceDetailsReport
        /// call, so reports never append to an earlier sheet.
        /// </summary>
        private ClosedXML mExcelView;
        #endregion

        /// <summary>
        /// Builds the report for the period, filtering invoices by the date column chosen in
        /// pByDate. The data method is called with pIsCancelled false, so only invoices whose
        /// IsCancelled flag is false are listed, using the non-cancelled column layout that this
        /// header describes.
        /// </summary>
        public Report GetInvoiceDetailsReport(DateTime pStartDate, DateTime pEndDate, int pByDate)
        {
            mExcelView = new ClosedXML("Invoice Details");
            // Resetting the row cursor puts the header on row 1 of the new sheet, whatever an
            // earlier call left in mRow.
            mRow = 1;

            var information = new System.Collections.Generic.List<string>()
            {
                "This report lists all invoices per  reservation within a selected period.",
                "The effective or creation date can be used as the selection criteria.",
                "The effective date is the date that appears on the invoice. It is set as the creation date unless altered. ",
                "The report displays the invoice number, effective and creation dates, user who created the invoice, folio number, arrival and departure dates, nights, guest name. account, charges, expenses, payments and the total."
            };


            // Set the correct date filter according to the selection by Effective or Creation date. 
            string lDateStr = "";
            // The chosen clause is spliced into the WHERE of the data query and only names the
            // @StartDate and @EndDate parameters, whose values are bound separately there.
            if (pByDate == (int)ByDate.EffectiveDate)
            {
                // The effective-date selection filters on the IssueDate column.
                lDateStr = " SdInvoices.IssueDate >=@StartDate AND SdInvoices.IssueDate <=@EndDate ";
            }
            else if (pByDate == (int)ByDate.CreatedDate)
            {
                lDateStr = " SdInvoices.DateCreated >=@StartDate AND SdInvoices.DateCreated  <=@EndDate ";
            }
            else if (pByDate == (int)ByDate.Cancelled)
            {
                lDateStr = "SdInvoices.CancelDate >=@StartDate  AND SdInvoices.CancelDate <=@EndDate ";
            }

            // Each block below sets one column's format, font size, width and alignment, writes
            // its caption and moves mCol on. The block order therefore fixes the column order that
            // the data rows must follow.
            mCol = 1;

            #region Report Definitions
            // Only the header row is bolded here; the totals row is bolded separately by the data
            // method.
            mExcelView.setRowFontBold(mRow);
            mExcelView.setPageOrientation(true);

            // "@" is the spreadsheet text format.
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Inv. No.");

            // Effective, Created, Arrival and Departure columns share the day/month/year format.
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Effective");

            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Created");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Created By");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 7);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Folio");

            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Arrival");

            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Departure");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 6);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);
            mExcelView.setCellValue(mRow, mCol++, "Nights");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Guest");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Account");

            // Columns 11 to 14 take the sheet's currency format at column level, which also covers
            // the grand totals later written into them without a per-cell format call.
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Charges");

            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Expenses");

            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Payments");

            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Total");

            // Moves to row 2 so the first invoice row does not overwrite the captions.
            mRow++;
            #endregion

            // Get the active invoices
            getChargeExpensePaymentAmounts(pStartDate, pEndDate, lDateStr, false);

            // Create and return the report 
            return ReportConverter.Converter.ConvertFromExcel(mExcelView, "Invoices Report", information, pStartDate, pEndDate);
        }

        private void getChargeExpensePaymentAmounts(DateTime pStartDate, DateTime pEndDate, string pDateStr, Boolean pIsCancelled)
        {
            // Per-invoice sums, overwritten on every row.
            decimal lChargeTotal = 0;
            decimal lExpenseTotal = 0;
            decimal lPaymentTotal = 0;

            decimal lTotal = 0;

            // Running sums over all rows, written into the totals row.
            decimal lGrandChargeTotal = 0;
            decimal lGrandExpenseTotal = 0;
            decimal lGrandPaymentTotal = 0;
            decimal lGrandGrandTotal = 0;

            // Set once any row is read; decides between the totals row and the no-results message.
            Boolean lHasResults = false;
            // The query returns fifteen columns in a fixed order: 0 invoice id, 1 issue date, 2
            // creation date, 3 creator name, 4 reservation id, 5 arrival, 6 departure, 7 guest as
            // last name and first name, 8 account name, 9 cancel date, 10 canceller name, 11
            // cancel reason, 12 charges, 13 expenses, 14 payments. Each sum covers links whose
            // IsCancelled matches pIsCancelled and whose transaction has no cancelling
            // transaction. The sums are split by product or levy, expense type or payment type.
            try
            {
                // Build the query
                var lQuery = " SELECT SdInvoices.InvoiceID, SdInvoices.IssueDate," +
                        "SdInvoices.DateCreated,(SELECT SdUsers.Firstname FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.UserID) AS UserName, " +
                        "SdInvoices.ReservationID," +
                        "(SELECT SdReservations.DateArrival FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID)," +
                        "(SELECT SdReservations.DateDepart FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID)," +
                        "(SELECT (" + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' - '  + " + GarletorCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " +
                                     GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".Contactid= (SELECT SdReservations.ContactID FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID)) AS Guest ," +
                        "(SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) " +
                                     "WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdInvoices.AccountID) AS Account," +
                        "SdInvoices.CancelDate," +
                        "(SELECT SdUsers.Firstname FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.Cancel_UserID) AS CancUserName," +
                        " SdInvoices.CancelReason," +
                        "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  " +
                        "LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID " +
                        "WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  " +
                        "AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(pIsCancelled) +
                        " AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL)) as Charges," +
                        "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  " +
                        "LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID " +
                        "WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  " +
                        "AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(pIsCancelled) +
                        " AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdTransactions.ExpenseTypeID IS NOT NULL) as Expenses," +
                        "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  " +
                        "LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID   = SdTransactions.TransactionID " +
                        "WHERE SxInvoiceTransaction.InvoiceID =  SdInvoices.InvoiceID  " +
                        "AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(pIsCancelled) +
                        " AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdTransactions.PaymentTypeID IS NOT NULL) as Payments" +
                        " FROM SdInvoices (NOLOCK) " +
                        "WHERE " + pDateStr + " AND SdInvoices.IsCancelled = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(pIsCancelled);

                // The dates are bound as parameters rather than spliced into the query text.
                var lParams = new System.Collections.Generic.List<BelraBex.Structs.DBParam>();
                lParams.Add(new BelraBex.Structs.DBParam() { Name = "@StartDate", DBType = DbType.DateTime, Value = pStartDate.Date });
                // The end bound is the last second of the end day: the time is dropped, one day is
                // added and one second removed. An end time of 14:30 thus becomes 23:59:59 of the
                // same day, so invoices stamped later that day are still included.
                lParams.Add(new BelraBex.Structs.DBParam() { Name = "@EndDate", DBType = DbType.DateTime, Value = pEndDate.Date.AddDays(1).AddSeconds(-1) });

                // Get the data
                // The rows are read by position, not by column name.
                var lData = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(lQuery, lParams));

                // Iterate
                foreach (DataRow r in lData.Rows)
                {
                    lHasResults = true; //Set that results are returned.

                    //Get the variables
                    lChargeTotal = Utils.SQLObjectGetDecimal(r[12]); //Charges.
                    lExpenseTotal = Utils.SQLObjectGetDecimal(r[13]); //Expenses
                    lPaymentTotal = Utils.SQLObjectGetDecimal(r[14]); //Payments

                    // Each row restarts at column 1, and cells must be written in the header's
                    // column order because mCol only moves forward.
                    mCol = 1;
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(r[0])); //Invoice No.
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(r[1]).ToString()); //Date
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(r[2]).ToString()); //DateCreated
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(r[3])); //Username
                    // When the id helper gives -1, the folio cell is left blank instead of showing
                    // -1.
                    mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetId(r[4]) != -1 ? Convert.ToInt32(r[4]).ToString() : "")); //ReservationID

                    //Start and end date computations
                    if (!pIsCancelled)
                    {
                        // Dates are written only when both arrival and departure are present, so
                        // nights are never computed from a missing date.
                        if (Utils.SQLObjectGetDateTime(r[5]) != SqlDateTime.MinValue && Utils.SQLObjectGetDateTime(r[6]) != SqlDateTime.MinValue)
                        {
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(r[5]).ToString()); //Start Date(Arrival)
                            mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(r[6]).ToString()); //End Date (Departure)
                            // Nights is the whole-day part of departure minus arrival. For
                            // example, arrival at 14:00 and departure at 10:00 two days later is 1
                            // day 20 hours, giving 1.
                            mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetDateTime(r[6]) - Utils.SQLObjectGetDateTime(r[5])).Days.ToString()); //Nights computation
                        }
                        //we need to insert empty celss (it is possible round that no reservation has been invoiced; normally consumables have no dates)
                        else {
                            // Three blanks keep the guest in column 9 and the amounts in columns
                            // 11 to 14, under their captions.
                            mExcelView.setCellValue(mRow, mCol++, ""); //Start Date(Arrival)
                            mExcelView.setCellValue(mRow, mCol++, ""); //End Date (Departure)
                            mExcelView.setCellValue(mRow, mCol++, ""); //Nights computation
                        }
                    }
                    
                    // When pIsCancelled is true the three date cells are skipped, so the guest
                    // moves to column 6 and the amounts to columns 8 to 11. An empty guest name is
                    // shown as POS and an empty account name as Guest.
                    mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetString(r[7]) != "" ? Utils.SQLObjectGetString(r[7]) : "POS")); //Guest name.
                    mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetString(r[8]) != "" ? Utils.SQLObjectGetString(r[8]) : "Guest")); //Account Name

                    // Set the Charges, Expenses and Payments 
                    mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
                    // Amounts are written as decimal.ToString text, with the currency format also
                    // set on each cell.
                    mExcelView.setCellValue(mRow, mCol++, lChargeTotal.ToString());

                    mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lExpenseTotal.ToString());

                    mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lPaymentTotal.ToString());

                    //Compute the values and update the totals
                    lGrandChargeTotal = lGrandChargeTotal + lChargeTotal;
                    // The row total below adds all three amounts as stored, payments included. For
                    // example, charges 150, expenses 30 and payments 50 give 230; any sign on
                    // payments comes from the Amount values themselves.
                    lGrandExpenseTotal = lGrandExpenseTotal + lExpenseTotal;
                    lGrandPaymentTotal = lGrandPaymentTotal + lPaymentTotal;

                    //Compute the row total
                    lTotal = lChargeTotal + lExpenseTotal + lPaymentTotal;

                    //Write the latest total
                    mExcelView.setCellValue(mRow, mCol++, lTotal.ToString());

                    // Set the Cancellation Date
                    if (pIsCancelled)
                    {
                        // In the cancelled layout, the cancel date, canceller and reason follow
                        // Total in columns 12 to 14. A missing cancel date becomes a blank cell.
                        mExcelView.setCellValue(mRow, mCol++, (Utils.SQLObjectGetDateTime(r[9]) != SqlDateTime.MinValue ? Utils.SQLObjectGetDateTime(r[9]).ToString() : ""));
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(r[10])); //Who cancelled
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(r[11])); //Cancelation reason
                    }
                    // Advancing here leaves mRow on the first free row for the totals or the
                    // no-results line.
                    mRow++;
                }

                // Write the totals.
                if (lHasResults)
                {
                    //Set the latest grand total
                    lGrandGrandTotal = lGrandChargeTotal + lGrandExpenseTotal + lGrandPaymentTotal;

                    // The grand total is the sum of the three grand sums, e.g. 300 + 40 + 60 =
                    // 400, matching the sum of the row totals.
                    mCol = 1;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, mCol++, "Total");
                    // Charges sit in column 11 in the normal layout and column 8 in the cancelled
                    // one, matching where the row loop wrote the amounts.
                    mCol = (pIsCancelled ? 8 : 11);
                    mExcelView.setCellValue(mRow, mCol++, lGrandChargeTotal.ToString());
                    mExcelView.setCellValue(mRow, mCol++, lGrandExpenseTotal.ToString());
                    mExcelView.setCellValue(mRow, mCol++, lGrandPaymentTotal.ToString());
                    mExcelView.setCellValue(mRow, mCol++, lGrandGrandTotal.ToString());
                    mRow++;
                }
                // No results were returned
                else{
                    // The post-increment writes the message on the current row and then advances
                    // mRow past it.
                    mExcelView.setCellValue(mRow++, 1, "No Values were returned.");
                }
            }
            catch(Exception ex)
            {
                // The original message is reused and the caught exception is kept as the inner
                // exception, so callers receive a plain Exception but still reach the original
                // stack trace.
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
