using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using HelperClass=SBase.HelperClass;
using Utils=SBase.Utils;
using Structs=BelraBex.Structs;
using TorteBex.ReportConverter;
using BelraBex;

namespace TorteBex.Transactions
{
    /// <summary>
    /// Builds the transaction log report. It writes a header row into a new spreadsheet, then one
    /// row for each transaction created in the requested period, then a totals row, and passes the
    /// sheet to the report converter. The fields are reset at the start of each call and hold the
    /// state of the report being built.
    /// </summary>
    public class TransactionsLog
    {
        /// <summary>
        /// Replaced on every call to GetTransactionLogReport. The header, data and totals rows are
        /// all written into this sheet before it is converted.
        /// </summary>
        private ClosedXML mExcelView;

        /// <summary>
        /// Query window bounds. They are also passed to the converter, so the report shows the
        /// adjusted end and not the caller's end date.
        /// </summary>
        private DateTime mStart;
        private DateTime mEnd;

        /// <summary>
        /// Write cursor, with 1-based column and row, that the setCellValue calls below advance.
        /// Row 1 holds the headers and data starts at row 2.
        /// </summary>
        private int mCol = 1;
        private int mRow = 1;

        /// <summary>
        /// A pAccountID above zero limits the log to that account; zero or a negative value
        /// includes every account. If the query or the row writing fails, it throws an Exception
        /// that wraps the cause.
        /// </summary>
        public Report GetTransactionLogReport(DateTime pStartDate, DateTime pEndDate, int pAccountID)
        {
            // Running totals for the Tax, Amount and Forex Amount columns, written to the totals
            // row after the loop.
            var vSum_Amount = 0.0M;
            var vSum_Forex_Amount = 0.0M;
            var vSum_Tax = 0.0M;

            mExcelView = new ClosedXML("Transaction Log");

            mRow = mCol = 1;

            var vComments = new List<string>() { "This report generates a list of all the transactions that were created in the user specified time period.", "Cancelled or reversed transaction items are displayed in red on the report, all active transactions are displayed in black."};
            mStart = pStartDate;
            // Makes the end date inclusive. An end date at midnight becomes 23:59:59 on that same
            // day, so transactions created during the last day still pass DateCreated<=@End. Any
            // time part on pEndDate carries over and shifts this bound by the same amount.
            mEnd = pEndDate.AddDays(1).AddSeconds(-1);
            var vStrQuery = "";

            mCol = 1;

            // Each column's width, alignment and format are set while mCol still points at it,
            // before the header write increments it. The header order fixes the column numbers:
            // Tax is 9, Amount 10 and Forex Amount 11, which the totals row relies on.
            mExcelView.setRowFontBold(mRow);            
                        
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 13);
            mExcelView.setCellValue(mRow, mCol++, "TransactionID");
            mExcelView.setColWidth(mCol, 20);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy HH:mm:ss");
            mExcelView.setCellValue(mRow, mCol++, "Created");
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setCellValue(mRow, mCol++, "Effective");
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setCellValue(mRow, mCol++, "Bank Date");

            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setCellValue(mRow, mCol++, "Code");
            mExcelView.setColWidth(mCol, 20);
            mExcelView.setCellValue(mRow, mCol++, "Comment");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 8);
            mExcelView.setCellValue(mRow, mCol++, "Folio");
            mExcelView.setColWidth(mCol, 20);
            mExcelView.setCellValue(mRow, mCol++, "Account");
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow, mCol++, "Tax");
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow, mCol++, "Amount");
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Forex Amount");
            mExcelView.setColWidth(mCol, 17);
            mExcelView.setCellValue(mRow, mCol++, "Created By");
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setCellValue(mRow, mCol++, "Edit/Cancel By");
            mExcelView.setColWidth(mCol, 18);
            mExcelView.setCellValue(mRow, mCol++, "Edit/Cancel Reason");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 13);
            mExcelView.setCellValue(mRow, mCol++, "Cancel LinkID");
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setCellValue(mRow, mCol++, "GL Account");

            mRow += 1;
            mCol = 1;
            try
            {                
                // The loop reads result columns by position, so the select list order must stay as
                // it is. Positions 0-3 are the ID and dates, 4-7 the product, levy, payment type
                // and expense type names, and 11-13 tax, amount and forex amount. Position 17 is
                // the cancel link, 20 the forex currency, 21-24 the four type IDs and 25-28 their
                // GL accounts, each taken with TOP 1.
                vStrQuery = "SELECT  SdTransactions.TransactionID, SdTransactions.DateCreated, SdTransactions.DateEffective, SdTransactions.BankDate, (SELECT GarletorProducts.Name FROM GarletorProducts (NOLOCK) WHERE GarletorProducts.ProductID = SdTransactions.ProductID AND SdTransactions.ProductID IS NOT NULL) AS Product, (SELECT GarletorLevies.Name FROM GarletorLevies (NOLOCK) WHERE GarletorLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL) AS Levy, (SELECT GarletorPaymentTypes.Name FROM GarletorPaymentTypes (NOLOCK) WHERE GarletorPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID AND SdTransactions.PaymentTypeID IS NOT NULL) AS Payment, (SELECT GarletorExpenseTypes.Name FROM GarletorExpenseTypes (NOLOCK) WHERE GarletorExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID AND SdTransactions.ExpenseTypeID IS NOT NULL) AS Expense, SdTransactions.Comments, SdTransactions.ReservationID, (SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID AND SdTransactions.AccountID IS NOT NULL ) AS Account, (SdTransactions.Tax1), SdTransactions.Amount, SdTransactions.ForexAmount, (SELECT (SdUsers.Firstname + ' ' + SdUsers.Lastname) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdTransactions.UserID) AS UserName, (SELECT (SdUsers.Firstname + ' ' + SdUsers.Lastname) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdTransactions.Change_UserID AND SdTransactions.Change_UserID IS NOT NULL) AS EditUser, SdTransactions.ChangeReason, SdTransactions.Cancel_TransactionID, (SELECT Name FROM GarletorPOSRevenueCentres (NOLOCK) WHERE SdTransactions.POSRevenueID = GarletorPOSRevenueCentres.POSRevenueID), SdTransactions.POSReceipt, ForexCurrencyID, SdTransactions.ProductID, SdTransactions.LevyID, SdTransactions.PaymentTypeID, SdTransactions.ExpenseTypeID, (SELECT TOP 1 GarletorGLCodes.GLAccount FROM GarletorGLCodes (NOLOCK) WHERE GarletorGLCodes.ProductID=SdTransactions.ProductID), (SELECT TOP 1 GarletorGLCodes.GLAccount FROM GarletorGLCodes (NOLOCK) WHERE GarletorGLCodes.LevyID=SdTransactions.LevyID), (SELECT TOP 1 GarletorGLCodes.GLAccount FROM GarletorGLCodes (NOLOCK) WHERE GarletorGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID), (SELECT TOP 1 GarletorGLCodes.GLAccount FROM GarletorGLCodes (NOLOCK) WHERE GarletorGLCodes.ExpenseTypeID=SdTransactions.ExpenseTypeID) FROM SdTransactions (NOLOCK) WHERE SdTransactions.DateCreated>=@Start AND SdTransactions.DateCreated<=@End";

                if (pAccountID > 0)
                {
                    vStrQuery += " AND SdTransactions.AccountID = " + Utils.SQLSetIdStr(pAccountID);
                }

                // Rows come back in creation order, which is the order they are written to the
                // sheet.
                vStrQuery += " ORDER BY SdTransactions.DateCreated";

                // Both bounds go in as DateTime parameters, so the comparison with DateCreated is
                // done on date values and not on formatted text.
                var vParams = new List<Structs.DBParam>();
                Structs.DBParam vParam;

                vParam = new Structs.DBParam();
                vParam.Name = "@Start";
                vParam.DBType = DbType.DateTime;
                vParam.Value = mStart;
                vParams.Add(vParam);

                vParam = new Structs.DBParam();
                vParam.Name = "@End";
                vParam.DBType = DbType.DateTime;
                vParam.Value = mEnd;
                vParams.Add(vParam);

                var vTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(vStrQuery, vParams));
                // Currencies from the shared cache supply the symbol used to format each row's
                // forex amount.
                var vCurrencyHelper = GarletorCache.Currencies;

                foreach (DataRow vRow in vTable.Rows)
                {
                    // Each transaction starts a new sheet row at column 1, so the cell positions
                    // below match the header columns.
                    mCol = 1;

                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(vRow[0])); // TransactionID
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(vRow[1]).ToString("dd/MM/yyyy HH:mm:ss")); // Created
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(vRow[2]).ToString("dd/MM/yyyy")); // Effective
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDateTime(vRow[3]).ToString("dd/MM/yyyy")); // Bank Date

                    // Product, levy, payment type and expense type all share the Code column: each
                    // non-empty name is written there, and the column advances once, so the later
                    // cells stay under their headers.
                    if (Utils.SQLObjectGetString(vRow[4]) != "")
                    {
                        mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(vRow[4]));
                    }
                    if (Utils.SQLObjectGetString(vRow[5]) != "")
                    {
                        mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(vRow[5]));
                    }
                    if (Utils.SQLObjectGetString(vRow[6]) != "")
                    {
                        mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(vRow[6]));
                    }
                    if (Utils.SQLObjectGetString(vRow[7]) != "")
                    {
                        mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(vRow[7]));
                    }
                    mCol++;

                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[8])); // Comment
                    // An ID of -1 from SQLObjectGetId is written as an empty cell instead of the
                    // number. The Cancel LinkID cell below follows the same rule.
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(vRow[9]) != -1 ? Utils.SQLObjectGetId(vRow[9]).ToString() : ""); // Folio
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[10]));

                    vSum_Tax += Utils.SQLObjectGetDecimal(vRow[11]);
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(vRow[11]));
                    // After the increment these two calls target column 10, Amount, and give it a
                    // currency format for the cell and for the column.
                    mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());

                    vSum_Amount += Utils.SQLObjectGetDecimal(vRow[12]);
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetDecimal(vRow[12]));

                    // The forex total adds every row's ForexAmount whatever its currency, and the
                    // totals row formats it without any symbol.
                    vSum_Forex_Amount += Utils.SQLObjectGetDecimal(vRow[13]);
                    // A zero forex amount is written as 0.0M. The cell then gets a currency format
                    // with the symbol of the currency whose ID matches result column 20, or an
                    // empty symbol when the cache holds no such currency.
                    mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetDecimal(vRow[13]) == 0 ? 0.0M : Utils.SQLObjectGetDecimal(vRow[13]));
                    var vCurrID = Utils.SQLObjectGetId(vRow[20]);
                    var vCurr = vCurrencyHelper.Find((C) => C.CurrencyID == vCurrID);
                    mExcelView.setCellFormat(mRow, mCol++, mExcelView.getCurrencyFormat(vCurr != null ? vCurr.Symbol : ""));
                    // Created By, Edit/Cancel By and Edit/Cancel Reason come straight from result
                    // columns 14-16 as strings.
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[14]));
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[15]));
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[16]));
                    mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetId(vRow[17]) != -1 ? Utils.SQLObjectGetId(vRow[17]).ToString() : "");

                    // The GL Account cell takes the GL code of the first type ID above zero,
                    // checked in the order product, levy, payment type, expense type. When none is
                    // above zero the cell stays empty. Because this is the last column, skipping
                    // the increment there moves no other cell.
                    if (Utils.SQLObjectGetId(vRow[21]) > 0)       // Product
                    {
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[25]));       // GLAccount
                    }
                    else if (Utils.SQLObjectGetId(vRow[22]) > 0)  // Levy
                    {
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[26]));       // GLAccount
                    }
                    else if (Utils.SQLObjectGetId(vRow[23]) > 0)  // PaymentType
                    {
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[27]));       // GLAccount
                    }
                    else if (Utils.SQLObjectGetId(vRow[24]) > 0)  // ExpenseType
                    {
                        mExcelView.setCellValue(mRow, mCol++, Utils.SQLObjectGetString(vRow[28]));       // GLAccount
                    }                                                

                    // A row whose cancel link ID is above zero is coloured red in full, matching
                    // the report comment about cancelled or reversed items. Rows with no link stay
                    // in the default colour.
                    if (Utils.SQLObjectGetId(vRow[17]) > 0)
                    {
                        mExcelView.setRowFontColor(mRow, System.Drawing.Color.Red);
                    }

                    mRow++;
                }

                // mRow now sits one row below the last data row, or at row 2 with all totals zero
                // when no transaction matched. Columns 9, 10 and 11 are fixed numbers and must
                // follow any change to the header order.
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, 1, "Total");
                mExcelView.setCellValue(mRow, 9, vSum_Tax);
                mExcelView.setCellValue(mRow, 10, vSum_Amount);
                mExcelView.setCellValue(mRow, 11, vSum_Forex_Amount);
            }
            catch (Exception ex)
            {
                // Any failure in the query or in the row loop is rethrown with the original as the
                // inner exception. The conversion below sits outside the try, so its errors are
                // not wrapped.
                throw new Exception("Could not run report", ex);
            }

            // Turns the filled sheet into a Report with its title, the explanatory comments and
            // the start and adjusted end of the period.
            return ReportConverter.Converter.ConvertFromExcel(mExcelView, "Transaction Log", vComments, mStart, mEnd);
        }
    }
}
