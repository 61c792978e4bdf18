/*
 * Builds a departmental income sheet for the active venue between two dates, with a section each
 * for products, levies, payment types and expenses, then deposit rows and an in-house reservations
 * block. GetSummarisedByProductReport creates a new ClosedXML sheet, stores the dates in fields
 * and calls the print methods in a fixed order. Each print method queries SdTransactions through
 * getTaxAmount and writes at the shared mRow/mCol cursor, so the call order is the section order
 * on the sheet. getTaxAmount chooses its date column from three flags, which getBankDateTaxAmount
 * and getDateEffectiveTaxAmount override for one query and then restore.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using DatabaseHandlers;
using BelraBex;
using BelraBex.Structs;
using HelperClass = SBase.HelperClass;
using TorteBex;
using TorteBex.ReportHandler;

namespace TorteBex.Transactions
{
    /// <summary>
    /// Holds all per-report state in fields: the sheet, the cursor, the date range and the
    /// date-column flags. Each call of GetSummarisedByProductReport overwrites that state, and the
    /// print methods read it rather than taking parameters.
    /// </summary>
    public class SummarisedByProduct
    {
        /// <summary>
        /// Target sheet for every print method. GetSummarisedByProductReport replaces it on each
        /// call, and the finished object is passed to the report converter.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// The three mIsBy flags choose which SdTransactions date column getTaxAmount filters on.
        /// The checks run in the order effective, capture, bank, and the first flag that is true
        /// wins. Only effective date starts true, and nothing here changes the flags for longer
        /// than one query.
        /// </summary>
        private bool mIsByCaptureDate = false;
        private bool mIsByBankDate = false;
        /// <summary>
        /// Sheet cursor, 1-based. Every print method leaves mCol at 1 or resets it before writing.
        /// mRow only grows within a report; each call of GetSummarisedByProductReport starts it
        /// again at 1 on its new sheet.
        /// </summary>
        private int mCol = 1;
        private int mRow = 1;
        private bool mIsByEffectiveDate = true;

        /// <summary>
        /// Report range, set by GetSummarisedByProductReport before any print method runs. Every
        /// getTaxAmount call widens the end to the last second of its day.
        /// </summary>
        private DateTime mStartDate;
        private DateTime mEndDate;

        /// <summary>
        /// Order matters: the header must come first because it sets column widths and formats, and
        /// it leaves mRow at 2 for the first data row. Each later section continues from the row
        /// the previous one left.
        /// </summary>
        public Report GetSummarisedByProductReport(DateTime pStartDate, DateTime pEndDate)
        {
            mExcelView = new ClosedXML("Income per Product Type");
            // mCol is not reset here: it starts at 1 and every section leaves it at 1 or resets it
            // before writing. printTaxHeader relies on that because it uses mCol without setting
            // it first.
            mRow = 1;
            mStartDate = pStartDate;
            mEndDate = pEndDate;

            List<string> lRepDesc = new List<string>() {
            "This report generates a list of all departmental income values "
                + " for products between and including the user specified time period.",
            "The report is summarised by products and includes Levies, Payments, Expenses "
                + "and Deposits Applied and Received."
            };

            // printTaxHeader repeats this size setting for columns 1 to 5, so column 5 also ends
            // up at size 8.
            for (int i = 1; i <= 4; i++) mExcelView.setColFontSize(i, 8);

            printTaxHeader();
            printProducts("");
            printLevies("");
            printPaymentTypes("");
            printExpenses("");
            printDepositsApplied();
            printDepositsReceived();
            printInhouseDebtors();

            // The description lines and the date range go to the converter together with the built
            // sheet.
            return TorteBex.ReportConverter.Converter.ConvertFromExcel(mExcelView, "Departmental Summarised by Product", lRepDesc, pStartDate, pEndDate);
        }

        /// <summary>
        /// Sums Amount, the five tax columns and Quantity over uncancelled SdTransactions of the
        /// active venue within the date range. pWhereStr is appended after the fixed conditions, so
        /// it must be empty or begin with " AND ". All four outputs are zero when no row matches,
        /// unless the sums come back as non-null values.
        /// </summary>
        private void getTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            string lSelectStr;
            // Moves the end bound to the last second of its day. For example, an end of day D at
            // 14:00 becomes D at 00:00, then D+1 at 00:00, then D at 23:59:59 after the next line.
            // Transactions from later that day are therefore included.
            pEndDate = pEndDate.Date.AddDays(1);

            pEndDate = pEndDate.AddSeconds(-1);
            quantity = 0;
            amountExcl = tax = amountInc = 0;
            try
            {
                lSelectStr = "SELECT SUM(SdTransactions.Amount),"
                    + "SUM(SdTransactions.Tax1),SUM(SdTransactions.Tax2),"
                    + "SUM(SdTransactions.Tax3),SUM(SdTransactions.Tax4),"
                    + "SUM(SdTransactions.Tax5),SUM(SdTransactions.Quantity) "
                    + "FROM SdTransactions WITH (NOLOCK) LEFT OUTER JOIN GarletorProducts WITH (NOLOCK) "
                    + "ON SdTransactions.ProductID = GarletorProducts.ProductID "
                    + "WHERE";

                // The date column goes straight after WHERE, and every later condition starts with
                // AND.
                if (this.mIsByEffectiveDate)
                {
                    lSelectStr = lSelectStr + " SdTransactions.DateEffective >= @StartDate AND SdTransactions.DateEffective <= @EndDate";
                }
                else if (this.mIsByCaptureDate)
                {
                    lSelectStr = lSelectStr + " SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate";
                }
                else if (this.mIsByBankDate)
                {
                    lSelectStr = lSelectStr + " SdTransactions.BankDate >= @StartDate AND SdTransactions.BankDate <= @EndDate";
                }
                // The venue ID is joined into the SQL text rather than passed as a parameter. Only
                // the two dates are parameters.
                lSelectStr = lSelectStr + " AND SdTransactions.Cancel_TransactionID IS NULL"
                    + " AND SdTransactions.VenueID=" + GarletorCache.ActiveVenue.VenueID.ToString() + " "
                    + pWhereStr;

                List<DBParam> lParams = new List<DBParam>();
                DBParam lParam = new DBParam();
                lParam.Name = "@StartDate";
                lParam.DBType = DbType.DateTime;
                // The start bound is cut to midnight, so the whole first day is included.
                lParam.Value = pStartDate.Date;
                lParams.Add(lParam);

                lParam = new DBParam();
                lParam.Name = "@EndDate";
                lParam.DBType = DbType.DateTime;
                lParam.Value = pEndDate;
                lParams.Add(lParam);

                // An aggregate query with no GROUP BY returns exactly one row, so this loop body
                // runs once.
                DataTable lTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(lSelectStr, lParams));
                foreach (DataRow row in lTable.Rows)
                {
                    // Amount is taken as the tax-inclusive figure, and the exclusive figure is
                    // derived from it. For example, Amount 115 with Tax1 10 and Tax2 5 gives tax
                    // 15 and amountExcl 100.
                    amountInc = SBase.Utils.SQLObjectGetDecimal(row[0]);
                    tax = SBase.Utils.SQLObjectGetDecimal(row[1]);
                    tax += SBase.Utils.SQLObjectGetDecimal(row[2]);
                    tax += SBase.Utils.SQLObjectGetDecimal(row[3]);
                    tax += SBase.Utils.SQLObjectGetDecimal(row[4]);
                    tax += SBase.Utils.SQLObjectGetDecimal(row[5]);
                    amountExcl = amountInc - tax;
                    // A result of -1 from SQLObjectGetId is reported as quantity 0. Any other
                    // value is converted to int directly.
                    quantity = (SBase.Utils.SQLObjectGetId(row[6]) == -1 ? 0 : Convert.ToInt32(row[6]));
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown with the same message and the original as its inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes one row per cached product whose quantity in range is above zero, then a bold
        /// total row. Products with zero or negative net quantity are left out of both the rows and
        /// the totals. When the cached product types are null, nothing is written and the cursor
        /// does not move.
        /// </summary>
        private void printProducts(string pWhereStr)
        {
            string lWhereStr = "";
            int lQuantity = 0;
            int lQuantityTotal = 0;
            decimal lAmountExcl = 0;
            decimal lAmountExclTotal = 0;
            decimal lTax = 0;
            decimal lTaxTotal = 0;
            decimal lAmountInc = 0;
            decimal lAmountIncTotal = 0;

            if (BelraBex.GarletorCache.ProductTypes != null)
            {
                mCol = 1;
                // One query runs per product, so the number of database round trips grows with the
                // size of the product cache.
                foreach (SdhProduct lProd in BelraBex.GarletorCache.Products)
                {
                    lWhereStr = pWhereStr + " AND SdTransactions.ProductID = " + lProd.ProductID;
                    getTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    if (lQuantity > 0)
                    {
                        // Accommodation products show "name - description". All other products
                        // show the name only.
                        if (BelraBex.GarletorCache.IsAccommodation(lProd.ProductID))
                            mExcelView.setCellValue(mRow, mCol++, lProd.Name + " - " + lProd.Description);
                        else
                            mExcelView.setCellValue(mRow, mCol++, lProd.Name);

                        // Alignment is set on the column that the next value goes into: mCol++ on
                        // the line before has already moved the cursor past the cell just written.
                        // The same pattern repeats in every section.
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

                        mExcelView.setCellValue(mRow, mCol++, lQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountExcl);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountInc);
                        lAmountExclTotal += lAmountExcl;
                        lTaxTotal += lTax;
                        lAmountIncTotal += lAmountInc;
                        lQuantityTotal += lQuantity;


                        // The cursor returns to column 1 of the next row, ready for the next
                        // product or for the total row.
                        mCol = 1;
                        mRow++;
                    }
                }
                // After the loop mCol is 1, either from the reset before the loop or from the last
                // row. The total row leaves mCol at 6, and the next section resets it.
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total of Products");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, lQuantityTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountExclTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lTaxTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountIncTotal);
                // Two increments leave one blank row between this section and the next.
                mRow++;
                mRow++;
            }
        }


        /// <summary>
        /// Same layout as printProducts but per cached levy, filtered on LevyID. Rows are kept when
        /// quantity is non-zero, so a negative net quantity still shows up and counts toward the
        /// total.
        /// </summary>
        private void printLevies(string pWhereStr)
        {
            string lWhereStr = "";
            int lQuantity = 0;
            int lQuantityTotal = 0;
            decimal lAmountExcl = 0;
            decimal lAmountExclTotal = 0;
            decimal lTax = 0;
            decimal lTaxTotal = 0;
            decimal lAmountInc = 0;
            decimal lAmountIncTotal = 0;

            if (BelraBex.GarletorCache.Levies != null)
            {
                mCol = 1;
                foreach (LevyInfo lLevy in BelraBex.GarletorCache.Levies)
                {
                    lWhereStr = pWhereStr + " AND SdTransactions.LevyID = " + lLevy.mLevyID;
                    getTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    if (lQuantity != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, lLevy.mName);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

                        mExcelView.setCellValue(mRow, mCol++, lQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountExcl);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountInc);
                        lAmountExclTotal += lAmountExcl;
                        lTaxTotal += lTax;
                        lAmountIncTotal += lAmountInc;
                        lQuantityTotal += lQuantity;

                        mCol = 1;
                        mRow++;
                    }
                }
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total Levies");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, lQuantityTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountExclTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lTaxTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountIncTotal);
                mRow++;
                mRow++;
            }
        }


        /// <summary>
        /// Without the flag, payment sums are taken by bank date rather than by the current
        /// selection.
        /// </summary>
        private void printPaymentTypes(String pWhereStr)
        {
            printPaymentTypes(pWhereStr, false);
        }

        /// <summary>
        /// Per cached payment type, filtered on PaymentTypeID. When useSelectedDate is true the
        /// current date flags apply; otherwise BankDate is used. Rows are kept when quantity is
        /// non-zero.
        /// </summary>
        private void printPaymentTypes(String pWhereStr, bool useSelectedDate)
        {
            string lWhereStr = "";
            int lQuantity = 0;
            int lQuantityTotal = 0;
            decimal lAmountExcl = 0;
            decimal lAmountExclTotal = 0;
            decimal lTax = 0;
            decimal lTaxTotal = 0;
            decimal lAmountInc = 0;
            decimal lAmountIncTotal = 0;

            if (BelraBex.GarletorCache.PaymentTypes != null)
            {
                mCol = 1;
                foreach (GarletorPaymentType lPaym in BelraBex.GarletorCache.PaymentTypes)
                {
                    lWhereStr = pWhereStr + " AND SdTransactions.PaymentTypeID = " + lPaym.PaymentTypeID;
                    if (useSelectedDate)
                    {
                        getTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    }
                    else
                    {
                        getBankDateTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    }
                    if (lQuantity != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, lPaym.Name);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

                        mExcelView.setCellValue(mRow, mCol++, lQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountExcl);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountInc);
                        lAmountExclTotal += lAmountExcl;
                        lTaxTotal += lTax;
                        lAmountIncTotal += lAmountInc;
                        lQuantityTotal += lQuantity;

                        mCol = 1;
                        mRow++;
                    }
                }
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total Payments");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, lQuantityTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountExclTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lTaxTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountIncTotal);
                mRow++;
                mRow++;
            }
        }


        /// <summary>
        /// Runs one getTaxAmount query on BankDate by setting only the bank flag, then puts back
        /// all three saved flags. Later queries therefore still use the earlier selection.
        /// </summary>
        private void getBankDateTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            bool mSelectedIsEffective = this.mIsByEffectiveDate;
            bool mSelectedIsCaptured = this.mIsByCaptureDate;
            bool mSelectedIsBank = this.mIsByBankDate;

            this.mIsByEffectiveDate = false;
            this.mIsByCaptureDate = false;
            this.mIsByBankDate = true;

            getTaxAmount(pStartDate, pEndDate, pWhereStr, out quantity, out amountExcl, out tax, out amountInc);

            this.mIsByEffectiveDate = mSelectedIsEffective;
            this.mIsByCaptureDate = mSelectedIsCaptured;
            this.mIsByBankDate = mSelectedIsBank;

        }

        /// <summary>
        /// Without the flag, expense sums are taken by effective date regardless of the current
        /// selection.
        /// </summary>
        private void printExpenses(String pWhereStr)
        {
            printExpenses(pWhereStr, false);
        }

        /// <summary>
        /// Per cached expense type, filtered on ExpenseTypeID. Unlike the other sections, a row is
        /// kept when the tax-inclusive amount is non-zero. An expense with quantity but zero total
        /// is therefore left out, and one with a non-zero amount and zero quantity is shown.
        /// </summary>
        private void printExpenses(String pWhereStr, bool useSelectedDate)
        {
            string lWhereStr = "";
            int lQuantity = 0;
            int lQuantityTotal = 0;
            decimal lAmountExcl = 0;
            decimal lAmountExclTotal = 0;
            decimal lTax = 0;
            decimal lTaxTotal = 0;
            decimal lAmountInc = 0;
            decimal lAmountIncTotal = 0;

            if (BelraBex.GarletorCache.ExpenseTypes != null)
            {
                mCol = 1;
                foreach (GarletorExpenseType lExp in BelraBex.GarletorCache.ExpenseTypes)
                {
                    lWhereStr = pWhereStr + " AND SdTransactions.ExpenseTypeID = " + lExp.ExpenseTypeID;
                    if (useSelectedDate)
                    {
                        getTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    }
                    else
                    {
                        getDateEffectiveTaxAmount(mStartDate, mEndDate, lWhereStr, out lQuantity, out lAmountExcl, out lTax, out lAmountInc);
                    }

                    if (lAmountInc != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, lExp.Name);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

                        mExcelView.setCellValue(mRow, mCol++, lQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountExcl);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);

                        mExcelView.setCellValue(mRow, mCol++, lAmountInc);
                        lAmountExclTotal += lAmountExcl;
                        lTaxTotal += lTax;
                        lAmountIncTotal += lAmountInc;
                        lQuantityTotal += lQuantity;

                        mCol = 1;
                        mRow++;
                    }
                }
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total Expenses ");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, lQuantityTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountExclTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lTaxTotal);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, lAmountIncTotal);
                mRow++;
                mRow++;
            }
        }

        /// <summary>
        /// Mirror of getBankDateTaxAmount that forces DateEffective for one query and restores the
        /// three flags afterwards.
        /// </summary>
        private void getDateEffectiveTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            bool mSelectedIsEffective = this.mIsByEffectiveDate;
            bool mSelectedIsCaptured = this.mIsByCaptureDate;
            bool mSelectedIsBank = this.mIsByBankDate;

            this.mIsByEffectiveDate = true;
            this.mIsByCaptureDate = false;
            this.mIsByBankDate = false;

            getTaxAmount(pStartDate, pEndDate, pWhereStr, out quantity, out amountExcl, out tax, out amountInc);

            this.mIsByEffectiveDate = mSelectedIsEffective;
            this.mIsByCaptureDate = mSelectedIsCaptured;
            this.mIsByBankDate = mSelectedIsBank;
        }

        /// <summary>
        /// Writes a single bold row totalling deposit transactions, chosen by
        /// GarletorCache.GetIsDepositString. The current date flags apply, which is DateEffective
        /// unless they were changed. The row is written even when every figure is zero.
        /// </summary>
        private void printDepositsApplied()
        {
            int quantity = 0;
            decimal amountExcl = 0;
            decimal tax = 0;
            decimal amountInc = 0;

            // The deposit condition is prefixed with AND because getTaxAmount appends it after its
            // own conditions.
            string sqlWhere =  " AND " + GarletorCache.GetIsDepositString("SdTransactions");

            mCol = 1;

            getTaxAmount(mStartDate, mEndDate, sqlWhere, out quantity, out amountExcl, out tax, out amountInc);


            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Deposits Applied");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

            mExcelView.setCellValue(mRow, mCol++, quantity);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, amountExcl);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, tax);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, amountInc);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Uses the same deposit filter as printDepositsApplied but by BankDate, so both rows can
        /// cover the same transactions measured on a different date.
        /// </summary>
        private void printDepositsReceived()
        {
            int quantity = 0;
            decimal amountExcl = 0;
            decimal tax = 0;
            decimal amountInc = 0;

            string sqlWhere = " AND " + GarletorCache.GetIsDepositString("SdTransactions");

            mCol = 1;

            getBankDateTaxAmount(mStartDate, mEndDate, sqlWhere, out quantity, out amountExcl, out tax, out amountInc);


            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Deposits Received");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);

            mExcelView.setCellValue(mRow, mCol++, quantity);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, amountExcl);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, tax);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, amountInc);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Formats the five columns and writes their titles on the current row. Column 1 is 25 wide
        /// and its header cell is left blank. Quantity uses format "0", and columns 3 to 5 get the
        /// sheet's currency format. The column formats set here are what make the numbers written
        /// by later sections display as currency.
        /// </summary>
        private void printTaxHeader()
        {
            for (int i = 1; i <= 5; i++) mExcelView.setColFontSize(i, 8);

            mExcelView.setRowFontBold(mRow);
            // Column 1 gets no header text; only its alignment and width are set.
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 25);

            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFormat(mCol, "0");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
            mExcelView.setCellValue(mRow, mCol++, "Quantity");

            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Excluding Tax");

            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Tax");

            mExcelView.setColWidth(mCol, 17);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            // The last title is written without mCol++. The cursor then moves to column 1 of the
            // next row.
            mExcelView.setCellValue(mRow, mCol, "Amount");
            mRow++;
            mCol = 1;
        }

        /// <summary>
        /// Writes a title row, then four label/value rows with labels in column 1 and currency
        /// values in column 2. The cursor steps right with mCol++ to write the value and back with
        /// mCol-- afterwards, so each row starts at column 1. Variance is the plain sum of the four
        /// amounts.
        /// </summary>
        private void printInhouseDebtors()
        {
            // check debtors for inhouse guests 
            decimal lCharges = decimal.Zero;
            decimal lLevies = decimal.Zero;
            decimal lPayments = decimal.Zero;
            decimal lExpenses = decimal.Zero;

            getInhouseDebtors(mEndDate, out lCharges, out lLevies, out lPayments, out lExpenses);
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            // The "/" in this custom format is the date separator of the current culture, so the
            // shown separator can vary. mRow++ here moves past the title row.
            mExcelView.setCellValue(mRow++, mCol, "Inhouse Reservations up to and including " + mEndDate.ToString("dd/MM/yyyy"));
            mExcelView.setCellValue(mRow, mCol++, "Charges");
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow++, mCol--, lCharges);

            mExcelView.setCellValue(mRow, mCol++, "Levies");
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow++, mCol--, lLevies);

            mExcelView.setCellValue(mRow, mCol++, "Payments");
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow++, mCol--, lPayments);

            mExcelView.setCellValue(mRow, mCol++, "Expenses");
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow++, mCol--, lExpenses);

            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Variance");
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            // Four blank-free rows follow the title; the two extra increments after this row leave
            // a blank row before anything written next.
            mExcelView.setCellValue(mRow++, mCol--, lCharges + lLevies + lPayments + lExpenses);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Each category is identified by which foreign key column is set. A transaction with more
        /// than one of these columns set would count in each matching total.
        /// </summary>
        private void getInhouseDebtors(DateTime pDate, out decimal pCharges, out decimal pLevies, out decimal pPayments, out decimal pExpenses)
        {
            pCharges = pLevies = pPayments = pExpenses = decimal.Zero;

            // These conditions follow WHERE directly, so unlike getTaxAmount's filters they must
            // not start with AND.
            getInhouseDebtorDetails(pDate, " SdTransactions.ProductID IS NOT NULL ", out pCharges);
            getInhouseDebtorDetails(pDate, " SdTransactions.LevyID IS NOT NULL ", out pLevies);
            getInhouseDebtorDetails(pDate, " SdTransactions.PaymentTypeID IS NOT NULL ", out pPayments);
            getInhouseDebtorDetails(pDate, " SdTransactions.ExpenseTypeID IS NOT NULL ", out pExpenses);
        }

        /// <summary>
        /// Sums Amount over uncancelled rows of the active venue that belong to reservations that
        /// are active, checked in and booked on an accommodation product. Dates are compared with
        /// DateEffective only, against the last second of pDate's day, and there is no lower date
        /// bound.
        /// </summary>
        private void getInhouseDebtorDetails(DateTime pDate, string pWhereStr, out decimal pAmount)
        {
            string lSelectStr;
            pAmount = decimal.Zero;
            try
            {
                // The inner query joins product types to products and then drops unmatched type
                // rows with the IS NOT NULL check. Only products of accommodation-type product
                // types remain, and reservations are kept only when their ProductID is among them.
                lSelectStr = "SELECT SUM(SdTransactions.Amount) "
                    + "FROM SdTransactions WITH (NOLOCK) "
                    + "WHERE " + pWhereStr + " "
                    + "AND SdTransactions.DateEffective <= @DateEffective "
                    + "AND SdTransactions.Cancel_TransactionID IS NULL "
                    + "AND SdTransactions.VenueID=" + GarletorCache.ActiveVenue.VenueID.ToString() + " "
                    + "AND SdTransactions.ReservationID "
                    + "IN  (SELECT ReservationID FROM SdReservations WITH (NOLOCK) WHERE "
                    + " IsActive = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)
                    + "     AND ReservationStatusID = " + ((int)BelraBex.SdlDBEnums.ReservationStatus.CheckedIn).ToString()
                    + "     AND ProductID IN (SELECT ProductID FROM GarletorProducts "
                    + "                       WITH (NOLOCK) RIGHT OUTER JOIN GarletorProductTypes WITH (NOLOCK) ON GarletorProducts.ProductTypeID = GarletorProductTypes.ProductTypeID "
                    + "                       WHERE GarletorProductTypes.ProductTypeType = " + ((int)Filters.Enums.PRODUCT_TYPE.Accomodation).ToString()
                    + "                       AND GarletorProducts.ProductID IS NOT NULL))";



                List<DBParam> lParams = new List<DBParam>();
                DBParam lParam = new DBParam();
                lParam.Name = "@DateEffective";
                lParam.DBType = DbType.DateTime;
                // Upper bound is the last second of pDate's day. For example, day D at 09:30
                // becomes D at 23:59:59.
                lParam.Value = pDate.Date.AddDays(1).AddSeconds(-1);
                lParams.Add(lParam);

                DataTable lTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(lSelectStr, lParams));
                foreach (DataRow row in lTable.Rows)
                {
                    // The single aggregate row supplies the sum, which SQLObjectGetDecimal
                    // converts to a decimal.
                    pAmount = SBase.Utils.SQLObjectGetDecimal(row[0]);
                }
            }
            catch (Exception ex)
            {
                // Rethrown with the same message and the original exception as the inner one.
                throw new Exception(ex.Message, ex);
            }
        }


    }
}
