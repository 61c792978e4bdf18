/*
 * Builds a spreadsheet report of deposits for one accounting close, with a "Deposits Received"
 * section and, for closes after the first, a "Deposits Applied" section.
 * DepositsReceivedAndAppliedReport lays out the sheet through the excelView wrapper, using the
 * instance fields mRow and mCol as a moving cursor. It pulls its rows from getDeposits, which
 * builds a query over SdTransactions whose filter depends on the export id and an applied flag.
 * Each row goes into either the company columns or the guest columns, and totals are written
 * beneath each section before the sheet is handed to ReportConverter.FromExcelReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using SBase;

using DatabaseHandlers;
using ClosedXML;

using BelraBex.Structs;
using BelraBex;

namespace TorteBex.Accounting_Close_and_Post
{
    public class DepositsReceivedAndApplied
    {
        /// <summary>
        /// Created anew on every report call, so it only ever holds the sheet of the most recent
        /// call on this instance.
        /// </summary>
        ClosedXML excelView;
        /// <summary>
        /// One-based column and row cursor; most writes use mCol++ so the next write lands one
        /// column to the right.
        /// </summary>
        int mCol, mRow;
        public TorteBex.Report DepositsReceivedAndAppliedReport(int pExportId, DateTime pCloseDate, decimal pOpenBal, DateTime pPrevCloseDate)
        {
            string mReportName;
            List<string> reportTitles = new List<string>();

            int mExportId = pExportId;
            DateTime mPreviousCloseDate, mCurrentCloseDate;
            // Close 1 has no earlier close, so both dates collapse to pCloseDate; the applied
            // section that reads mPreviousCloseDate is skipped for id 1 anyway.
            if(mExportId == 1)
            {
                mPreviousCloseDate = mCurrentCloseDate = pCloseDate;
            }
            else
            {
                mPreviousCloseDate = pPrevCloseDate;
                mCurrentCloseDate = pCloseDate;
            }

            mReportName = "Deposits Received";

            reportTitles.Add("Deposits Received & Applied on Close no : " + mExportId + " - " + mCurrentCloseDate.ToString("dd/MM/yyyy"));
            reportTitles.Add("This report details all deposits received that fall within the close.");
            reportTitles.Add("The report also details all deposits that appear on a prior close where the effective date of the deposit falls within the close selected. (Applied Deposits)");

            excelView = new ClosedXML("Deposits Received");
            mCol = 1;
            mRow = 1;
            // Row 1 is bolded and receives the section title through the literal row 1 below,
            // while mRow has already moved on to 2 for the header row.
            excelView.setRowFontBold(mRow);

            mRow++;
            excelView.setCellValue(1, mCol, "Deposits Received");
            excelView.setRowFontBold(mRow);

            // Each block sets width, font size and format for a whole column, writes its header
            // and advances mCol, giving the fixed order: 1 Created, 2 Bank, 3 Effective, 4
            // Invoice, 5 Company, 6 Amount, 7 Folio, 8 Guest, 9 Amount. The data loop and the
            // totals rely on these positions.
            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColFormat(mCol, "dd/MM/yyyy");
            excelView.setCellValue(mRow, mCol++, "Created Date");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColFormat(mCol, "dd/MM/yyyy");
            excelView.setCellValue(mRow, mCol++, "Bank Date");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColFormat(mCol, "dd/MM/yyyy");
            excelView.setCellValue(mRow, mCol++, "Effective Date");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setCellValue(mRow, mCol++, "Invoice #");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setCellValue(mRow, mCol++, "Company Allocation");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColFormat(mCol, excelView.getCurrencyFormat());
            excelView.setCellValue(mRow, mCol++, "Amount");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColAlignment(mCol, HorizontalAlignment.Left);
            excelView.setCellValue(mRow, mCol++, "Folio");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setCellValue(mRow, mCol++, "Guest Allocation");

            excelView.setColWidth(mCol, 15);
            excelView.setColFontSize(mCol, 8);
            excelView.setColAlignment(mCol, HorizontalAlignment.Right);
            excelView.setColFormat(mCol, excelView.getCurrencyFormat());
            excelView.setCellValue(mRow, mCol++, "Amount");

            decimal mCompanyTotal, mGuestTotal;
            mCompanyTotal = mGuestTotal = 0.0M;

            mRow++;
            int mReservationID;
            // The totals start in column 5 (Company Allocation), also when a section has no rows.
            int mColFlag = 5, mColTotalFlag;
            // The current close date is passed as both start and end; with pApplied false only
            // @EndDate takes part in the filter.
            foreach (DataRow dr in getDeposits(mExportId, mCurrentCloseDate, mCurrentCloseDate, false).Rows)
            {
                mCol = 1;
                // Dates are written as dd/MM/yyyy text built here, taken from result columns 0 to
                // 2.
                excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[0]).ToString("dd/MM/yyyy"));
                excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                // An invoice id of zero or less is shown as an empty cell.
                excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[3]) > 0 ? Utils.SQLObjectGetId(dr[3]).ToString() : "");
                // Column 7 of the row is ReservationID, which the header calls Folio.
                mReservationID = Utils.SQLObjectGetId(dr[7]);
                // After the four fixed columns mCol is always 5, so mColFlag marks where the
                // company or guest block begins.
                mColFlag = mCol;
                // A non-empty account name (column 4) makes the row a company deposit; otherwise
                // it is treated as a guest deposit and the contact name (column 5) is shown
                // instead.
                if (!string.IsNullOrEmpty(Utils.SQLObjectGetString(dr[4])))
                {
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]));
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[6]));
                    mCompanyTotal = mCompanyTotal + Utils.SQLObjectGetDecimal(dr[6]);
                    excelView.setCellValue(mRow, mCol++, mReservationID > 0 ? mReservationID.ToString() : "");
                }
                else
                {
                    // Guest rows skip the Company and Amount columns so that Folio lands in column
                    // 7 for both kinds of row.
                    mCol++;
                    mCol++;
                    excelView.setCellValue(mRow, mCol++, mReservationID > 0 ? mReservationID.ToString() : "");
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[5]));
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[6]));
                    mGuestTotal = mGuestTotal + Utils.SQLObjectGetDecimal(dr[6]);
                }

                mRow++;
            }


            // Totals row layout, starting from mColFlag 5: column 5 "Company Total", 6 the company
            // sum, 7 left blank under Folio, 8 "Guest Total", 9 the guest sum.
            mColTotalFlag = mColFlag;
            excelView.setRowFontBold(mRow);
            excelView.setCellAlignment(mRow, mColTotalFlag, HorizontalAlignment.Right);
            excelView.setCellValue(mRow, mColTotalFlag++, "Company Total");
            excelView.setCellValue(mRow, mColTotalFlag++, mCompanyTotal);

            mColTotalFlag++;
            excelView.setCellAlignment(mRow, mColTotalFlag, HorizontalAlignment.Right);
            int mGuestFlag = mColTotalFlag;
            excelView.setCellValue(mRow, mColTotalFlag++, "Guest Total");
            excelView.setCellValue(mRow, mColTotalFlag++, mGuestTotal);

            // The grand total goes one row lower, under the guest total label and value; for
            // example company 100.00 plus guest 50.00 gives 150.00 in column 9.
            mRow++;
            excelView.setRowFontBold(mRow);
            excelView.setCellAlignment(mRow, mGuestFlag, HorizontalAlignment.Right);
            excelView.setCellValue(mRow, mGuestFlag++, "Grand Total");
            excelView.setCellValue(mRow, mGuestFlag++, mCompanyTotal + mGuestTotal);

            //Applied Deposits
            if(mExportId > 1)
            {
                // The applied section exists only for closes after the first, because it looks at
                // deposits exported on earlier closes.
                mCol = 1;

                // Advancing twice leaves one empty row between the grand total and the new section
                // title.
                mRow++;
                mRow++;
                excelView.setRowFontBold(mRow);
                // The post-increment writes the title on its own row and moves the cursor to the
                // next row for the headers.
                excelView.setCellValue(mRow++, mCol, "Deposits Applied");
                excelView.setRowFontBold(mRow);

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setColFormat(mCol, "dd/MM/yyyy");
                excelView.setCellValue(mRow, mCol++, "Created Date");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setColFormat(mCol, "dd/MM/yyyy");
                excelView.setCellValue(mRow, mCol++, "Bank Date");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setColFormat(mCol, "dd/MM/yyyy");
                excelView.setCellValue(mRow, mCol++, "Effective Date");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setCellValue(mRow, mCol++, "Invoice #");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setCellValue(mRow, mCol++, "Company Allocation");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setCellValue(mRow, mCol++, "Amount");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setColAlignment(mCol, HorizontalAlignment.Left);
                excelView.setCellValue(mRow, mCol++, "Folio");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setCellValue(mRow, mCol++, "Guest Allocation");

                excelView.setColWidth(mCol, 15);
                excelView.setColFontSize(mCol, 8);
                excelView.setCellValue(mRow, mCol++, "Amount");

                // Totals are reset so that sums from the received section do not carry into the
                // applied section.
                mCompanyTotal = mGuestTotal = 0.0M;

                mRow++;
                // Applied rows are those exported on an earlier close whose effective date falls
                // after the previous close date and on or before the current one.
                foreach (DataRow dr in getDeposits(mExportId, mPreviousCloseDate, mCurrentCloseDate, true).Rows)
                {
                    mCol = 1;
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[0]).ToString("dd/MM/yyyy"));
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[1]).ToString("dd/MM/yyyy"));
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy"));
                    excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(dr[3]) > 0 ? Utils.SQLObjectGetId(dr[3]).ToString() : "");
                    // Same column handling as the received loop: column 7 of the result is
                    // ReservationID, shown under Folio.
                    int mLinkedReservationId = Utils.SQLObjectGetId(dr[7]);
                    mColFlag = mCol;
                    if(!string.IsNullOrEmpty(Utils.SQLObjectGetString(dr[4])))
                    {
                        excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[4]));
                        excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[6]));
                        mCompanyTotal = mCompanyTotal + Utils.SQLObjectGetDecimal(dr[6]);
                        excelView.setCellValue(mRow, mCol++, mLinkedReservationId > 0 ? mLinkedReservationId.ToString() : "");
                    }
                    else
                    {
                        mCol++;
                        mCol++;
                        excelView.setCellValue(mRow, mCol++, mLinkedReservationId > 0 ? mLinkedReservationId.ToString() : "");
                        excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(dr[5]));
                        excelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(dr[6]));
                        mGuestTotal = mGuestTotal + Utils.SQLObjectGetDecimal(dr[6]);
                    }



                    mRow++;
                }

                mColTotalFlag = mColFlag;
                // Math.Round on decimal rounds half to even, so a sum of 10.125 becomes 10.12 and
                // 10.135 becomes 10.14.
                mGuestTotal = Math.Round(mGuestTotal, 2);
                mCompanyTotal = Math.Round(mCompanyTotal, 2);
                decimal mGrandTotal = mCompanyTotal + mGuestTotal;
                mGrandTotal = Math.Round(mGrandTotal, 2);
                {
                    excelView.setRowFontBold(mRow);
                    excelView.setCellAlignment(mRow, mColTotalFlag, HorizontalAlignment.Right);
                    excelView.setCellValue(mRow, mColTotalFlag++, "Company Total");
                    excelView.setCellValue(mRow, mColTotalFlag++, mCompanyTotal);

                    mColTotalFlag++;
                    excelView.setCellAlignment(mRow, mColTotalFlag, HorizontalAlignment.Right);
                    mGuestFlag = mColTotalFlag;
                    excelView.setCellValue(mRow, mColTotalFlag++, "Guest Total");
                    excelView.setCellValue(mRow, mColTotalFlag++, mGuestTotal);

                    mRow++;
                    excelView.setRowFontBold(mRow);
                    excelView.setCellAlignment(mRow, mGuestFlag, HorizontalAlignment.Right);
                    excelView.setCellValue(mRow, mGuestFlag++, "Grand Total");
                    excelView.setCellValue(mRow, mGuestFlag++, mGrandTotal);
                }
            }

            // The report name, the title lines and the close date (given as both dates) go to the
            // converter together with the filled sheet.
            TorteBex.ReportConverter.FromExcelReport mReport = new TorteBex.ReportConverter.FromExcelReport(excelView, mReportName, new List<string>(), reportTitles, pCloseDate, pCloseDate, false);
            return mReport.GetReportViewer();
        }

        /// <summary>
        /// Returns deposit transactions for the report; pStartDate and pEndDate are bound as
        /// parameters, while pExportID is written into the SQL text as an integer.
        /// </summary>
        private DataTable getDeposits(int pExportID, DateTime pStartDate, DateTime pEndDate, bool pApplied)
        {
            string sql;
            List<DBParam> mParams = new List<DBParam>();
            DBParam mParam;

            mParam = new DBParam();
            mParam.Name = "@StartDate";
            mParam.DBType = DbType.DateTime;
            // .Date drops the time of day, so a close date with a time still compares as the whole
            // day.
            mParam.Value = pStartDate.Date;
            mParams.Add(mParam);

            mParam = new DBParam();
            mParam.Name = "@EndDate";
            mParam.DBType = DbType.DateTime;
            mParam.Value = pEndDate.Date;
            mParams.Add(mParam);

            // The column order here is fixed: 0 DateCreated, 1 BankDate, 2 DateEffective, 3 first
            // non-cancelled invoice id, 4 account name, 5 contact full name, 6 Amount, 7
            // ReservationID. The report reads these by index, so reordering them shifts every
            // cell. The base filter keeps only transactions with a payment type and a reservation
            // that have been exported on some close.
            sql = "SELECT DateCreated," +
                            "BankDate," +
                            "DateEffective," +
                            "(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction (NOLOCK) WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandler.SQLBoolean(false) + ")," +
                            "(SELECT Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID)," +
                            "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID=SdTransactions.ContactID)," +
                            "Amount," +
                            "ReservationID FROM SdTransactions (NOLOCK) WHERE PaymentTypeID IS NOT NULL AND Pastel_ExportID>0 AND ReservationID IS NOT NULL";

            // With no export id, deposits banked on or before the start date whose effective date
            // is after it are selected.
            if (pExportID <= 0)
            {
                sql = sql + " AND " + Utils.SQLSetDateNoTimeStr("BankDate") + "<=" + Utils.SQLSetDateNoTimeStr("@StartDate") +
                                        " AND " + Utils.SQLSetDateNoTimeStr("DateEffective") + ">" + Utils.SQLSetDateNoTimeStr("@StartDate");
            }
            else if (pApplied)
            {
                // Applied deposits: exported on a strictly earlier close, with an effective date
                // in the half-open range after @StartDate and up to @EndDate. For a previous close
                // of 31/01 and a current one of 28/02, an effective date of 31/01 is excluded
                // while 15/02 and 28/02 are included.
                sql = sql + " AND Pastel_ExportID<" + pExportID.ToString() +
                                        " AND " + Utils.SQLSetDateNoTimeStr("DateEffective") + ">" + Utils.SQLSetDateNoTimeStr("@StartDate") +
                                        " AND " + Utils.SQLSetDateNoTimeStr("DateEffective") + "<=" + Utils.SQLSetDateNoTimeStr("@EndDate");
            }
            else
            {
                // Received deposits: exported on this close or an earlier one, with an effective
                // date still after the close date.
                sql = sql + " AND Pastel_ExportID<=" + pExportID.ToString() +
                                        " AND " + Utils.SQLSetDateNoTimeStr("DateEffective") + ">" + Utils.SQLSetDateNoTimeStr("@EndDate");
            }

            // The query and its parameters are run through HelperClass, and the first table of the
            // result set is returned to the caller.
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, mParams));
        }
    }
}
