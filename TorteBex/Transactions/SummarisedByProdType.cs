/*
 * Builds a departmental income report for one venue and date range as a five-column spreadsheet
 * with the columns name, quantity, amount excluding tax, tax and amount. The report has
 * product-type, levy, payment and expense sections, two deposit rows and a cumulative in-house
 * reservation block. GetSummarisedByProdTypeReport stores the dates, writes the header, then calls
 * each section in a fixed order. Each section queries sums through getTaxAmount and writes rows at
 * the shared mRow/mCol cursors. getBankDateTaxAmount and getDateEffectiveTaxAmount swap the three
 * date-mode flags for one query and then restore them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex.Transactions
{
    /// <summary>
    /// Builds the report by writing rows into one worksheet. mRow and mCol are shared cursors
    /// advanced by each section. Each report starts them again on a new sheet.
    /// </summary>
    public class SummarisedByProdType
    {
        /// <summary>
        /// Sheet that every print method writes into. It is replaced on each call to
        /// GetSummarisedByProdTypeReport, so a report never contains rows from an earlier run.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// Column cursor, 1-based. Data rows use columns 1 to 5. Each section resets it to 1 before
        /// writing, and the sections leave it at 1 or 6.
        /// </summary>
        private int mCol = 1;
        /// <summary>
        /// Row cursor, 1-based. It only moves forward, so the order of the section calls sets the
        /// order of the rows on the sheet.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// Date-mode flags read by getTaxAmount, which checks them in the order effective, capture,
        /// bank. This class only changes them inside the two wrapper methods and restores them
        /// there, so outside those wrappers the queries filter on DateEffective.
        /// </summary>
        private bool mIsByEffectiveDate = true;
        private bool mIsByCaptureDate = false;
        private bool mIsByBankDate = false;
        /// <summary>
        /// Report range, stored by GetSummarisedByProdTypeReport. Every section reads it instead of
        /// taking the dates as parameters.
        /// </summary>
        private DateTime mStartDate;
        private DateTime mEndDate;

        public Report GetSummarisedByProdTypeReport(DateTime pStartDate, DateTime pEndDate, bool pMainCategory)
        {
            // A new sheet is made for each report. The title is passed both here and to the
            // converter below.
            mExcelView = new ClosedXML("Departmental Summarised by Product Type");
            // Only mRow is reset here. mCol does not need a reset, because printInhouseDebtors,
            // the last section, leaves it at 1 for the next run.
            mRow = 1;
            mStartDate = pStartDate;
            mEndDate = pEndDate;

            // Description lines handed to the converter together with the sheet and the date
            // range.
            List<string> aFilterInfoList = new List<string>(new string[] 
            {   
                "This report generates a list of all departmental income values  for products between and including the user specified time period.",
                "The report is summarised by product types and includes Levies,Payments, Expenses and Deposits Applied and Received."
            });

            // Sets font size 8 on columns 1 to 4. printTaxHeader sets size 8 again on columns 1 to
            // 5, so column 5 gets its size there.
            for (int i = 1; i <= 4; i++)
            {
                mExcelView.setColFontSize(i, 8);
            }

            // The header must come first. It sets the column widths and number formats that the
            // later cells use, and it moves mRow to 2 so the first section starts below the header
            // row.
            printTaxHeader();
            printProductTypes("", pMainCategory);
            // Each section is given an empty extra filter. The print methods then add their own
            // clause, which starts with " AND ".
            printLevies("");
            printPaymentTypes("");
            printExpenses("");
            printDepositsApplied();
            printDepositsReceived();
            printInhouseDebtors();
            // Turns the filled sheet into the returned Report, using the same title, the
            // description lines and the unmodified dates.
            return TorteBex.ReportConverter.Converter.ConvertFromExcel(mExcelView, "Departmental Summarised by Product Type", aFilterInfoList, pStartDate, pEndDate);
        }

        /// <summary>
        /// Returns the totals for one filtered set of transactions in the active venue that are not
        /// cancelled and fall between the two dates. The date column comes from the first set flag
        /// in the order effective, capture, bank. pWhereStr is appended as-is after the venue test,
        /// so it must begin with " AND " or be empty. All four outputs stay 0 if no row is read.
        /// </summary>
        private void getTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            string sqlStr = "";

            //make end date the last second of the day
            pEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);

            // Outputs start at zero, so an empty result still gives well-defined values to callers
            // that print totals unconditionally.
            quantity = 0;
            amountExcl = tax = amountInc = 0;

            try
            {
                // The query is an aggregate with no GROUP BY, so it returns one row. SQL SUM over
                // no matching rows yields NULL in that row, not zero. The LEFT OUTER JOIN keeps
                // transactions that have no product, such as levies and payments, so the
                // product-type filter can reference SdlProducts without dropping the other
                // sections' rows.
                sqlStr = "SELECT SUM(SdTransactions.Amount),SUM(SdTransactions.Tax1),SUM(SdTransactions.Tax2),SUM(SdTransactions.Tax3),SUM(SdTransactions.Tax4),SUM(SdTransactions.Tax5),SUM(SdTransactions.Quantity) FROM SdTransactions WITH (NOLOCK) LEFT OUTER JOIN SdlProducts WITH (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID WHERE";
                if (mIsByEffectiveDate)
                {
                    // Both bounds are inclusive. Because the end is moved to 23:59:59, a range of
                    // 1st to 31st covers every time on the 31st.
                    sqlStr += " SdTransactions.DateEffective >= @StartDate AND SdTransactions.DateEffective <= @EndDate";
                }
                else if (mIsByCaptureDate)
                {
                    sqlStr += " SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate";
                }
                else if (mIsByBankDate)
                {
                    sqlStr += " SdTransactions.BankDate >= @StartDate AND SdTransactions.BankDate <= @EndDate";
                }

                // Cancelled transactions are left out by requiring Cancel_TransactionID to be
                // null. The venue comes from the cached active venue, so the report always covers
                // that venue only.
                sqlStr += " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " " + pWhereStr;

                DBParam aParam = new DBParam();
                List<DBParam> param = new List<DBParam>();

                aParam = new DBParam();
                aParam.Name = "@StartDate";
                aParam.DBType = DbType.DateTime;
                // The start is truncated to midnight, so any time of day in pStartDate is ignored.
                aParam.Value = pStartDate.Date;
                param.Add(aParam);

                aParam = new DBParam();
                aParam.Name = "@EndDate";
                aParam.DBType = DbType.DateTime;
                aParam.Value = pEndDate;
                param.Add(aParam);

                // Runs at most once, because the aggregate returns a single row. The reads below
                // convert NULL sums through Utils, so an empty match keeps the zero defaults set
                // above.
                foreach (DataRow aRow in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sqlStr,param)).Rows)
                {
                    // Amount is treated as tax-inclusive. The five tax columns are added together
                    // and subtracted from it. For example, Amount 115 with Tax1 10 and Tax2 5
                    // gives tax 15 and amountExcl 100.
                    amountInc = Utils.SQLObjectGetDecimal(aRow[0]);
                    tax = Utils.SQLObjectGetDecimal(aRow[1]);
                    tax += Utils.SQLObjectGetDecimal(aRow[2]);
                    tax += Utils.SQLObjectGetDecimal(aRow[3]);
                    tax += Utils.SQLObjectGetDecimal(aRow[4]);
                    tax += Utils.SQLObjectGetDecimal(aRow[5]);
                    amountExcl = amountInc - tax;
                    // When SQLObjectGetId gives -1 for the quantity sum, 0 is used; otherwise the
                    // sum is converted to an int.
                    quantity = Utils.SQLObjectGetId(aRow[6]) == -1 ? 0 : Convert.ToInt32(aRow[6]);
                }
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception with the same message and the original as
                // InnerException, so callers can still reach the database error.
                throw new Exception(e.Message, e);
            }        
        }

        /// <summary>
        /// Writes one row per cached product type that has a non-zero quantity in the range, then a
        /// bold total row and a blank row. The section is skipped entirely, total included, when
        /// the cache list is null.
        /// </summary>
        private void printProductTypes(string pWhereStr, bool pMainCategory)
        {
            string aWhereStr = "";
            int aQuantity = 0;
            int aTotalQuantity = 0;
            decimal aTotalExclTax = 0;
            decimal aTotalTax = 0;
            decimal aTotalInclTax = 0;
            decimal aExclTax = 0;
            decimal aTax = 0;
            decimal aInclTax = 0;

            if (SdlCache.ProductTypes != null)
            {
                mCol = 1;
                foreach (SdhProductType aProductType in SdlCache.ProductTypes)
                {
                    // With pMainCategory, a transaction is grouped only by its product's type.
                    // Otherwise, a CategoryID on the transaction takes precedence and is compared
                    // against the product type ID, and the product's own type is used only when
                    // CategoryID is null.
                    if (pMainCategory)
                    {
                        aWhereStr = pWhereStr + " AND SdlProducts.ProductTypeID = " + aProductType.ProductTypeID.ToString();
                    }
                    else
                    {
                        aWhereStr = pWhereStr + " AND (((SdTransactions.CategoryID IS NULL) AND (SdlProducts.ProductTypeID = " + aProductType.ProductTypeID.ToString() + ")) OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = " + aProductType.ProductTypeID.ToString() + ")))";
                    }
                    getTaxAmount(mStartDate,mEndDate,aWhereStr,out aQuantity,out aExclTax, out aTax, out aInclTax);
                    // Rows with zero quantity are not written and are not added to the totals. A
                    // type whose positive and negative quantities cancel out is therefore hidden
                    // even if its amounts are non-zero.
                    if (aQuantity != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, aProductType.Name);
                        // The alignment is set on mCol after the increment, which is the cell the
                        // next setCellValue writes into. Each value is aligned this way before it
                        // is written.
                        mExcelView.setCellAlignment(mRow,mCol, HorizontalAlignment.Center);
                        mExcelView.setCellValue(mRow, mCol++, aQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aExclTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aInclTax);
                        aTotalExclTax += aExclTax;
                        aTotalTax += aTax;
                        aTotalInclTax += aInclTax;
                        aTotalQuantity += aQuantity;
                        // Going back to column 1 and the next row only after a written row keeps
                        // skipped types from leaving gaps.
                        mCol = 1;
                        mRow++;
                    }
                }
                
                //print out totals
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total of Products");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, aTotalQuantity);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalExclTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalInclTax);
                // The second increment leaves one empty row between sections.
                mRow++;
                mRow++;

            }
        }

        /// <summary>
        /// Same layout as the product section, with one row per cached levy, matched on
        /// SdTransactions.LevyID. It is skipped when the cached levy list is null.
        /// </summary>
        private void printLevies(string pWhereStr)
        {
            string aWhereStr = "";
            int aQuantity = 0;
            int aTotalQuantity = 0;
            decimal aTotalExclTax = 0;
            decimal aTotalTax = 0;
            decimal aTotalInclTax = 0;
            decimal aExclTax = 0;
            decimal aTax = 0;
            decimal aInclTax = 0;

            if (SdlCache.Levies != null)
            {
                mCol = 1;
                foreach (LevyInfo aLevy in SdlCache.Levies)
                {
                    aWhereStr = pWhereStr + " AND SdTransactions.LevyID = " + aLevy.mLevyID.ToString();
                    getTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aExclTax, out aTax, out aInclTax);
                    // As in the product section, levies with zero total quantity are left out of
                    // both the rows and the totals.
                    if (aQuantity != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, aLevy.mName);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                        mExcelView.setCellValue(mRow, mCol++, aQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aExclTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aInclTax);
                        aTotalExclTax += aExclTax;
                        aTotalTax += aTax;
                        aTotalInclTax += aInclTax;
                        aTotalQuantity += aQuantity;
                        mCol = 1;
                        mRow++;
                    }
                }

                //print out totals
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total Levies");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, aTotalQuantity);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalExclTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalInclTax);
                mRow++;
                mRow++;
            }
        }

        /// <summary>
        /// The report uses this overload, which passes false and so sums payments by BankDate
        /// rather than by the date-mode flags.
        /// </summary>
        private void printPaymentTypes(string pWhereStr)
        {
            printPaymentTypes(pWhereStr, false);
        }

        /// <summary>
        /// When useSelectedDate is true, the date column comes from the current flags. When it is
        /// false, every payment type is summed by bank date. The rows and totals follow the
        /// product-section layout.
        /// </summary>
        private void printPaymentTypes(string pWhereStr, bool useSelectedDate)
        {
            string aWhereStr = "";
            int aQuantity = 0;
            int aTotalQuantity = 0;
            decimal aTotalExclTax = 0;
            decimal aTotalTax = 0;
            decimal aTotalInclTax = 0;
            decimal aExclTax = 0;
            decimal aTax = 0;
            decimal aInclTax = 0;

            if (SdlCache.PaymentTypes != null)
            {
                mCol = 1;
                foreach (SdlPaymentType aPaymentType in SdlCache.PaymentTypes)
                {
                    aWhereStr = pWhereStr + " AND SdTransactions.PaymentTypeID = " + aPaymentType.PaymentTypeID.ToString();
                    if (useSelectedDate)
                    {
                        getTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aExclTax, out aTax, out aInclTax);
                    }
                    else
                    {
                        getBankDateTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aExclTax, out aTax, out aInclTax);
                    }

                    // Rows are kept by quantity, as for products and levies, unlike expenses,
                    // which are kept by amount.
                    if (aQuantity != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, aPaymentType.Name);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                        mExcelView.setCellValue(mRow, mCol++, aQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aExclTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aInclTax);
                        aTotalExclTax += aExclTax;
                        aTotalTax += aTax;
                        aTotalInclTax += aInclTax;
                        aTotalQuantity += aQuantity;
                        mCol = 1;
                        mRow++;
                    }
                }
                //print out totals
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total Payments");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, aTotalQuantity);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalExclTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalInclTax);
                mRow++;
                mRow++;
            }
        }

        /// <summary>
        /// Runs one getTaxAmount query filtered on BankDate. The three flags are saved, forced to
        /// bank-only, and restored afterwards, so later queries in the same report see the mode
        /// they had before.
        /// </summary>
        private void getBankDateTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            bool IsByEffectiveDate = mIsByEffectiveDate;
            bool IsByCaptureDate = mIsByCaptureDate;
            bool IsByBankDate = mIsByBankDate;

            mIsByEffectiveDate = false;
            mIsByCaptureDate = false;
            mIsByBankDate = true;

            getTaxAmount(pStartDate, pEndDate, pWhereStr, out quantity, out amountExcl, out tax, out amountInc);

            mIsByEffectiveDate = IsByEffectiveDate;
            mIsByCaptureDate = IsByCaptureDate;
            mIsByBankDate = IsByBankDate;
        }

        /// <summary>
        /// The report uses this overload, which passes false, so expenses are summed by
        /// DateEffective whatever the flags say.
        /// </summary>
        private void printExpenses(string pWhereStr)
        {
            printExpenses(pWhereStr, false);        
        }

        private void printExpenses(string pWhereStr, bool useSelectedDate)
        {
            string aWhereStr = "";
            int aQuantity = 0;
            int aTotalQuantity = 0;
            decimal aTotalExclTax = 0;
            decimal aTotalTax = 0;
            decimal aTotalInclTax = 0;
            decimal aExclTax = 0;
            decimal aTax = 0;
            decimal aInclTax = 0;

            if (SdlCache.ExpenseTypes != null)
            {
                mCol = 1;
                foreach (SdlExpenseType aType in SdlCache.ExpenseTypes)
                {
                    aWhereStr = pWhereStr + " AND SdTransactions.ExpenseTypeID = " + aType.ExpenseTypeID.ToString();
                    if (useSelectedDate)
                    {
                        getTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aExclTax, out aTax, out aInclTax);
                    }
                    else
                    {
                        getDateEffectiveTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aExclTax, out aTax, out aInclTax);
                    }
                    
                    // Expense rows are kept when the inclusive amount is non-zero, not the
                    // quantity. An expense with quantity 0 but amount 50 still appears, while one
                    // with quantity 2 that nets to 0 is hidden.
                    if (aInclTax != 0)
                    {
                        mExcelView.setCellValue(mRow, mCol++, aType.Name);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                        mExcelView.setCellValue(mRow, mCol++, aQuantity);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aExclTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aTax);
                        mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                        mExcelView.setCellValue(mRow, mCol++, aInclTax);
                        aTotalExclTax += aExclTax;
                        aTotalTax += aTax;
                        aTotalInclTax += aInclTax;
                        aTotalQuantity += aQuantity;
                        mCol = 1;
                        mRow++;
                    }
                }
                //print out totals
                mExcelView.setRowFontBold(mRow);
                // The label includes a trailing space, which is written into the cell as-is.
                mExcelView.setCellValue(mRow, mCol++, "Total Expenses ");
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, aTotalQuantity);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalExclTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalTax);
                mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, aTotalInclTax);
                mRow++;
                mRow++;
            }
        }

        /// <summary>
        /// Mirror of getBankDateTaxAmount, forcing the effective-date mode for one query and
        /// restoring the saved flags.
        /// </summary>
        private void getDateEffectiveTaxAmount(DateTime pStartDate, DateTime pEndDate, string pWhereStr, out int quantity, out decimal amountExcl, out decimal tax, out decimal amountInc)
        {
            bool IsByEffectiveDate = mIsByEffectiveDate;
            bool IsByCaptureDate = mIsByCaptureDate;
            bool IsByBankDate = mIsByBankDate;

            mIsByEffectiveDate = true;
            mIsByCaptureDate = false;
            mIsByBankDate = false;

            getTaxAmount(pStartDate, pEndDate, pWhereStr, out quantity, out amountExcl, out tax, out amountInc);

            mIsByEffectiveDate = IsByEffectiveDate;
            mIsByCaptureDate = IsByCaptureDate;
            mIsByBankDate = IsByBankDate;

        }

        /// <summary>
        /// Writes a single bold row for deposit transactions, using the filter built by
        /// SdlCache.GetIsDepositString. The row is written even when the sums are zero.
        /// </summary>
        private void printDepositsApplied()
        {
            int aQuantity = 0;
            decimal aTaxIncl = 0;
            decimal aTaxExcl = 0;
            decimal aTax = 0;

            string aWhereStr;

            aWhereStr = " AND " + SdlCache.GetIsDepositString("SdTransactions");
            mCol = 1;
            // Called directly, so this uses the current flags, which outside the wrappers means
            // DateEffective. This is the one difference from printDepositsReceived.
            getTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aTaxExcl, out aTax, out aTaxIncl);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Deposits Applied");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
            mExcelView.setCellValue(mRow, mCol++, aQuantity);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTaxExcl);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTax);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTaxIncl);
            mRow++;
            mRow++;
        }

        /// <summary>
        /// Uses the same deposit filter as printDepositsApplied but sums by BankDate, so the two
        /// rows can differ for deposits whose bank and effective dates fall on different sides of
        /// the range.
        /// </summary>
        private void printDepositsReceived()
        {
            int aQuantity = 0;
            decimal aTaxIncl = 0;
            decimal aTaxExcl = 0;
            decimal aTax = 0;

            string aWhereStr;

            aWhereStr = " AND " + SdlCache.GetIsDepositString("SdTransactions");
            mCol = 1;
            getBankDateTaxAmount(mStartDate, mEndDate, aWhereStr, out aQuantity, out aTaxExcl, out aTax, out aTaxIncl);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Deposits Received");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
            mExcelView.setCellValue(mRow, mCol++, aQuantity);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTaxExcl);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTax);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, aTaxIncl);
            mRow++;
            mRow++;
        }
        
        /// <summary>
        /// Writes the bold header row and sets the column formats. Column 1 is a 25-wide label
        /// column with no heading. Column 2 is quantity, with format "0", centred. Columns 3 to 5
        /// are 17 wide in the sheet's currency format. It relies on mCol being 1 and mRow being the
        /// first row on entry.
        /// </summary>
        private void printTaxHeader()
        {
            for (int i = 1; i <= 5; i++)
            {
                mExcelView.setColFontSize(i, 8);
            }            
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
            // Column 1 gets its width here but no header text. The post-increment moves mCol on to
            // column 2.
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
            // No increment after the last heading. The reset to column 1 below prepares the first
            // section.
            mExcelView.setCellValue(mRow, mCol, "Amount");
            mRow++;
            mCol = 1;  
        }

        /// <summary>
        /// Writes the in-house block in two columns: a bold heading row, then four label and value
        /// rows, then a bold Variance row, and finally two extra blank rows. The block covers all
        /// matching transactions up to the end date, not only those in the report range.
        /// </summary>
        private void printInhouseDebtors()
        {
            decimal aCharges = 0,
            aLevies = 0,
            aPayments = 0,
            aExpenses = 0;

            getInhouseDebtors(mEndDate, out aCharges, out aLevies, out aPayments, out aExpenses);
            mCol = 1;
            mExcelView.setRowFontBold(mRow);          
            // The post-increment on mRow places the heading alone on its row. The date is
            // formatted day/month/year.
            mExcelView.setCellValue(mRow++, mCol, "Inhouse Reservations up to and including " + mEndDate.ToString("dd/MM/yyyy"));

            mExcelView.setCellValue(mRow, mCol++, "Charges");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            // mCol-- runs after the value is written to column 2, so each pair of lines writes
            // label and value and then returns to column 1 for the next row.
            mExcelView.setCellValue(mRow++, mCol--, aCharges);

            mExcelView.setCellValue(mRow, mCol++, "Levies");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow++, mCol--, aLevies);

            mExcelView.setCellValue(mRow, mCol++, "Payments");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow++, mCol--, aPayments);

            mExcelView.setCellValue(mRow, mCol++, "Expenses");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            mExcelView.setCellValue(mRow++, mCol--, aExpenses);

            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Variance");
            mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
            mExcelView.setCellFormat(mRow, mCol, mExcelView.getCurrencyFormat());
            // Variance is the plain sum of the four category totals as stored. For example, 500,
            // 20, -450 and 0 give 70.
            mExcelView.setCellValue(mRow++, mCol--, aCharges + aLevies + aPayments + aExpenses);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Fills the four totals with one query each. The filters only require the matching ID
        /// column to be set, so a transaction that has more than one of these IDs counts in each
        /// matching category.
        /// </summary>
        private void getInhouseDebtors(DateTime pDate, out decimal pCharges, out decimal pLevies, out decimal pPayments, out decimal pExpenses)
        {
            pCharges = pLevies = pPayments = pExpenses = 0;
            
            getInhouseDebtorDetails(pDate, " SdTransactions.ProductID IS NOT NULL ", out pCharges);
            getInhouseDebtorDetails(pDate, " SdTransactions.LevyID IS NOT NULL ", out pLevies);
            getInhouseDebtorDetails(pDate, " SdTransactions.PaymentTypeID IS NOT NULL ", out pPayments);
            getInhouseDebtorDetails(pDate, " SdTransactions.ExpenseTypeID IS NOT NULL ", out pExpenses);

        }

        /// <summary>
        /// Sums Amount for one category on reservations that are active and checked in and whose
        /// product has a type with the Accomodation product type. There is no lower date bound, so
        /// the total is cumulative up to pDate. pWhereStr is placed directly after WHERE, so unlike
        /// getTaxAmount it must not begin with " AND ".
        /// </summary>
        private void getInhouseDebtorDetails(DateTime pDate, string pWhereStr, out decimal pAmount)
        {
            pAmount = 0;
            
            try
            {
                // The RIGHT OUTER JOIN starts from product types, and the added ProductID IS NOT
                // NULL test then drops types that have no products, so the inner list only holds
                // real product IDs.
                string sql = "SELECT SUM(SdTransactions.Amount) " +
                                "FROM SdTransactions WITH (NOLOCK) " +
                                "WHERE " + pWhereStr +
                                " AND SdTransactions.DateEffective <= @DateEffective " +
                                " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                " AND SdTransactions.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + 
                                " AND SdTransactions.ReservationID IN " +
                                " (SELECT ReservationID FROM SdReservations WITH (NOLOCK) WHERE " +
                                " IsActive = " + DatabaseHandler.SQLBoolean(true) +
                                "     AND ReservationStatusID = " + ((int)BelraBex.SdlDBEnums.ReservationStatus.CheckedIn) +
                                "     AND ProductID IN (SELECT ProductID FROM SdlProducts " +
                                "                       WITH (NOLOCK) RIGHT OUTER JOIN SdlProductTypes WITH (NOLOCK) ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID" +
                                "                        WHERE SdlProductTypes.ProductTypeType = " + ((int)TorteBex.ReportHandler.Filters.Enums.PRODUCT_TYPE.Accomodation) +
                                "                       AND SdlProducts.ProductID IS NOT NULL))";

                DBParam aParam = new DBParam();
                List<DBParam> param = new List<DBParam>();
                
                aParam = new DBParam();
                aParam.Name = "@DateEffective";
                aParam.DBType = DbType.DateTime;
                // The last second of that day is passed, so with <= the transactions effective at
                // any time on that day match, as the title "up to and including" says.
                aParam.Value = pDate.Date.AddDays(1).AddSeconds(-1);
                param.Add(aParam);


                // An aggregate without GROUP BY yields one row, so this loop runs at most once. A
                // NULL sum, when nothing matches, is converted by Utils and the 0 default is used.
                foreach (DataRow aRow in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql,param)).Rows)
                {
                    pAmount = Utils.SQLObjectGetDecimal(aRow[0]);                    
                }
            }
            catch (Exception e)
            {
                // Same wrapping as in getTaxAmount, keeping the original exception as
                // InnerException.
                throw new Exception(e.Message, e);
            }        
        }
    }
}
