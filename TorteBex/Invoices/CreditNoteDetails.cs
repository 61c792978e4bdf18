/*
 * Produces a spreadsheet of credit notes created within a date range. GetCreditNotesDetailsReport
 * stores the range in fields, writes a bold five-column header and calls getCreditNotes.
 * getCreditNotes reads the stored range, writes one row per grouped credit note and then a totals
 * row. The sheet is then passed to Converter.ConvertFromExcel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TorteBex.ReportConverter;
using BelraBex;
using System.Data.SqlTypes;
using SBase;
using BelraBex.Structs;
using DatabaseHandlers;

namespace TorteBex.Invoices
{
    /// <summary>
    /// Builds the credit-note spreadsheet. Its row and column counters are instance state, started
    /// again at 1 by each report.
    /// </summary>
    public class CreditNoteDetails
    {
        private ClosedXML mExcelView;
        private int mCol = 1;
        private int mRow = 1;
        /// <summary>
        /// These must be set by GetCreditNotesDetailsReport before getCreditNotes reads them.
        /// Otherwise the query uses whatever range the previous report left.
        /// </summary>
        private DateTime mStartDate;
        private DateTime mEndDate;

        public Report GetCreditNotesDetailsReport(DateTime pStartDate, DateTime pEndDate)
        {
            mExcelView = new ClosedXML("Credit Notes");
            // Both cursors restart at 1 for the header row.
            this.mCol = this.mRow = 1;

            mStartDate = pStartDate;
            mEndDate = pEndDate;

            List<string> vInfoList = new List<string>
                                         {
                                             "This report lists all the credit notes generated for the period selected.",
                                             "The created date is the date on which the credit note was generated."
                                         };

            mExcelView.setRowFontBold(this.mRow);

            mExcelView.setColWidth(this.mCol, 12);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Invoice No.");

            // Folio No. keeps the default width.
            mExcelView.setCellValue(this.mRow, this.mCol++, "Folio No.");

            mExcelView.setColWidth(this.mCol, 18);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Created");

            mExcelView.setColWidth(this.mCol, 18);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Account Name");

            mExcelView.setColWidth(this.mCol, 17);
            mExcelView.setColAlignment(this.mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(this.mRow, this.mCol++, "Amount");

            // Data rows start on row 2.
            this.mRow = this.mRow + 1;

            getCreditNotes();

            return Converter.ConvertFromExcel(mExcelView, "List of Credit Notes", vInfoList, pStartDate, pEndDate);
        }

        private void getCreditNotes()
        {
            decimal vAmount = 0m;
            decimal vTotalAmount = 0m;

            // Returns one row per distinct invoice, reservation, creation time, contact and
            // account among non-cancelled transactions of one fixed expense type. The name is the
            // account name, or the contact's first and last name when no account matches. Column 3
            // holds the summed amount and column 4 the name.
            string vSqlString = "SELECT Trans.CreditNote_InvoiceID,Trans.ReservationID,Trans.DateCreated,SUM(Trans.Amount) AS Amount,ISNULL((SELECT " 
                + " " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " 
                + " " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = Trans.AccountID), (SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '')"
                + " FROM "+ GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE "
                + " "+ GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = Trans.ContactID)) FROM SdTransactions Trans (NOLOCK) "
                + " WHERE Trans.Expensetypeid = " + 24
                + " AND Trans.DateCreated >= @StartDate AND Trans.DateCreated <= @EndDate AND Trans.Cancel_TransactionID IS NULL "
                + " GROUP BY Trans.CreditNote_InvoiceID,Trans.ReservationID,Trans.DateCreated,Trans.ContactID,Trans.AccountID";

            List<DBParam> vDBParams = new List<DBParam>();
            DBParam vDBParam = new DBParam();

            vDBParam.Name = "@StartDate";
            vDBParam.DBType = DbType.DateTime;
            // Both dates are bound exactly as passed, including any time part.
            vDBParam.Value = mStartDate;
            vDBParams.Add(vDBParam);

            vDBParam = new DBParam();
            vDBParam.Name = "@EndDate";
            vDBParam.DBType = DbType.DateTime;
            vDBParam.Value = mEndDate;
            vDBParams.Add(vDBParam);

            DataTable vDataTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(vSqlString, vDBParams));

            foreach(DataRow vRow in vDataTable.Rows)
            {
                this.mCol = 1;
                mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetId(vRow[0])); //invoice number
                mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetId(vRow[1])); //folio
                mExcelView.setCellFormat(this.mRow, this.mCol, "dd/MM/yyyy HH:mm:ss");
                mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(vRow[2]));//createddate
                mExcelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(vRow[4]));//account
                // Stored sums are negated for display, e.g. a sum of -150 is shown and totalled as
                // 150.
                vAmount = Utils.SQLObjectGetDecimal(vRow[3])*-1m; // amount
                vTotalAmount = vTotalAmount + vAmount;
                mExcelView.setCellFormat(this.mRow, this.mCol, mExcelView.getCurrencyFormat());
                // Writing the amount also moves mRow to the next row.
                mExcelView.setCellValue(this.mRow++, this.mCol, vAmount);
            }
            // Leaves one empty row between the last credit note and the totals.
            this.mRow = this.mRow + 1;
            mExcelView.setRowFontBold(this.mRow);
            // The label sits under Account Name and the total under Amount. With no rows, the
            // total is 0.
            mExcelView.setCellValue(this.mRow, 4, "Totals"); // totals
            mExcelView.setCellValue(this.mRow, 5, vTotalAmount); // amount
            mExcelView.setCellFormat(this.mRow, 5, mExcelView.getCurrencyFormat());
        }
    }
}
