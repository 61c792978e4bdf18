/*
 * Builds a month-end accounting spreadsheet and converts it to a Report. doExportMonthEnd loads
 * the summary data and its starting rows. expandALL then keeps calling printReport, which rebuilds
 * the whole row list with one heading opened into detail lines taken from transactions or from
 * goods-received invoices; expandLineItem, isSales, isExpense and getGRVBalances decide what
 * belongs under it. The finished rows are written out with a header row, bold headings and grouped
 * detail rows. All helpers read the fields mAccountingType, mReportData and mItems, so
 * doExportMonthEnd must set them before any expansion runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using System.Linq;
using DatabaseHandlers;

using ClosedXML.Excel;

namespace TorteBex.Month_End
{
    /// <summary>
    /// Keeps all of one export's working state in instance fields. Each doExportMonthEnd call
    /// overwrites them, so calls on one instance share and replace the same state.
    /// </summary>
    public class ExportSelected
    {
        /// <summary>
        /// Selects between the Financial and Management rules in printReport, isSales, isExpense
        /// and getBalances. doExportMonthEnd sets it to Financial before loading the data.
        /// </summary>
        private ReportAccountingType mAccountingType;
        /// <summary>
        /// The month-end data for the current export. Balances supplies the close date and the
        /// debtor, Transactions feeds the payment, expense and sales detail lines, and GRVInvoices
        /// feeds the supplier lines.
        /// </summary>
        private AccountingExportStruct mReportData;

        /// <summary>
        /// The current row list. A Debtor starting with '+' marks a heading not yet opened and '-'
        /// marks an opened heading. Generated detail lines start with two spaces or are empty.
        /// expandALL replaces the whole list after each expansion.
        /// </summary>
        private List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow> mItems;
        /// <summary>
        /// The spreadsheet being built. It is created once the file name is known, filled row by
        /// row, and handed to ReportConverter at the end.
        /// </summary>
        private ClosedXML excelview;      
        /// <summary>
        /// Returns the month-end export for pMonthEndID. Any exception in the try block is
        /// rethrown, so the conversion at the end runs only after every row has been written.
        /// </summary>
        public Report doExportMonthEnd(int pMonthEndID)
        {            
            string ExportArea;
            // Passed to the converter as its error list. Nothing in this method adds to it.
            List<string> outErrs = new List<string>();
            // Always true here, so expandALL opens every heading rather than closing them.
            bool expand = true;
            ExportArea = "Month End";
            try
            {
                // Must be set before expandALL runs, because every helper it reaches branches on
                // this value.
                mAccountingType = ReportAccountingType.Financial;
                mReportData = GarletorMonthEnds.GetAcountingSummaryData(ReportAccountingType.Financial, pMonthEndID);
                
                // Produces the starting rows, including the '+' headings that expandALL will open.
                BelraBex.DayEndAnalysisClass.AccountingSummaryExportModel results = BelraBex.DayEndAnalysisClass.AccountingSummaryExportPrintReport(mReportData, pMonthEndID, mAccountingType);
                mItems = results.Rows;
                // Rewrites mItems so each heading is followed by its detail lines. The writing
                // loop below relies on opened headings carrying the '-' marker afterwards.
                expandALL(expand, pMonthEndID);

                // The file name is built from the close date and time, with each part padded to
                // two digits: day 5, month 3 and hour 9 give '05', '03' and '09'. The name reads
                // day, month and year, then 'Sales', then hours, minutes and seconds.
                String day = alterDate(mReportData.Balances.CloseDate.Day);
                String month = alterDate(mReportData.Balances.CloseDate.Month);
                String year = mReportData.Balances.CloseDate.Year.ToString();
                String date = day + month + year;
                String h = alterDate(mReportData.Balances.CloseDate.Hour);
                String m = alterDate(mReportData.Balances.CloseDate.Minute);
                String s = alterDate(mReportData.Balances.CloseDate.Second);
                String time = h + m + s;

                excelview = new ClosedXML(date.Trim() + "Sales" + time.Trim());

                // Row 1 holds the headers, so data starts at row 2. startOfLastGL is the first row
                // of the open group, or -1 when no group is open.
                int rowNumber = 1;
                int startOfLastGL = -1;
                int columnNumber = 1;

                // Twelve header cells, each with its column width. This order must match the order
                // in which the loop below fills columns 1 to 12.
                excelview.setCellValue(rowNumber, columnNumber, "Debtor"); excelview.setColWidth(columnNumber, 12); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "GL Code"); excelview.setColWidth(columnNumber, 7); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "GL Description"); excelview.setColWidth(columnNumber, 11); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Folio"); excelview.setColWidth(columnNumber, 4); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Effective Date"); excelview.setColWidth(columnNumber, 11); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Bank Date"); excelview.setColWidth(columnNumber, 8); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Capture Date"); excelview.setColWidth(columnNumber, 10); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Excl. Tax"); excelview.setColWidth(columnNumber, 8); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Tax"); excelview.setColWidth(columnNumber, 8); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Incl. Tax"); excelview.setColWidth(columnNumber, 8); columnNumber++;
                excelview.setCellValue(rowNumber, columnNumber, "Tax %"); excelview.setColWidth(columnNumber, 5); columnNumber++;
                // The last header does not advance columnNumber, because the loop resets it to 1
                // for every data row.
                excelview.setCellValue(rowNumber, columnNumber, "Total Credit"); excelview.setColWidth(columnNumber, 10);
                rowNumber++;

                // Tag of the heading whose group is open. An empty TagStruct has no GLCode, which
                // the group-closing test below treats as no open heading.
                BelraBex.DayEndAnalysisClass.TagStruct lastGLCode = new BelraBex.DayEndAnalysisClass.TagStruct();

                for (int i = 0; i < mItems.Count; i++)
                {
                    columnNumber = 1;
                    // When the GL code changes, the open group is closed at the previous row so
                    // that groups never span two GL codes. Supplier lines carry "Suplliers" under
                    // their "Suppliers" heading and stay in its group.
                    if (startOfLastGL > 0 && !string.IsNullOrEmpty(lastGLCode.GLCode) && mItems[i].Tag.GLCode != lastGLCode.GLCode &&
                        !(mItems[i].Tag.GLCode == "Suplliers" && lastGLCode.GLCode == "Suppliers"))
                    {
                        excelview.group(startOfLastGL, rowNumber - 1);
                        startOfLastGL = -1;
                        lastGLCode = new BelraBex.DayEndAnalysisClass.TagStruct();
                    }

                    // A Debtor starting with '-' is an opened heading. Any open group ends on the
                    // row above it, the new group starts on the row after it, and the heading row
                    // is bolded. Example: a heading on row 6, with a group opened at row 3, groups
                    // rows 3 to 5 and opens a new group at row 7.
                    if (mItems[i].Debtor != null && !string.IsNullOrEmpty(mItems[i].Debtor) && mItems[i].Debtor.StartsWith("-"))
                    {
                        if (startOfLastGL > 0)
                        {
                            excelview.group(startOfLastGL, rowNumber - 1);
                        }                       
                        startOfLastGL = rowNumber + 1;
                        lastGLCode = mItems[i].Tag;
                        excelview.setRowFontBold(rowNumber);
                    }

                    // The leading '-' marker is dropped and the rest trimmed, so '-X' is written
                    // as 'X'. Detail debtors start with spaces, not '-', so they are written
                    // unchanged.
                    if (mItems[i].Debtor != null)
                    {
                        string debtorname = mItems[i].Debtor;

                        if (!string.IsNullOrEmpty(debtorname) && debtorname.StartsWith("-"))
                            excelview.setCellValue(rowNumber, columnNumber, debtorname.Substring(1).Trim());
                        else
                            excelview.setCellValue(rowNumber, columnNumber, debtorname);
                    }
                    
                    // Every column advances whether or not a value was written. A null field
                    // leaves its cell blank, and later values still land under their own headers.
                    columnNumber++;
                    
                    if (mItems[i].GLCode != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].GLCode);
                    
                    columnNumber++;
                    
                    if (mItems[i].GLDescription != null)                                                
                       excelview.setCellValue(rowNumber, columnNumber, mItems[i].GLDescription);
                    
                    columnNumber++;

                    if (mItems[i].Folio != null)
                      excelview.setCellValue(rowNumber, columnNumber, mItems[i].Folio);
                    
                    columnNumber++;
                    
                    // For detail lines built by printReport these hold short date strings, and
                    // Bank Date is empty except on payment lines.
                    if (mItems[i].EffectiveDate != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].EffectiveDate);
                   
                    columnNumber++;
                    
                    if (mItems[i].BankDate != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].BankDate);
                    
                    columnNumber++;

                    if (mItems[i].CaptureDate != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].CaptureDate);
                    
                    columnNumber++;
                    
                    // Amounts on detail lines are already formatted with "0.00" by printReport.
                    if (mItems[i].ExclTax != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].ExclTax);
                    
                    columnNumber++;

                    if (mItems[i].Tax != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].Tax);
                    
                    columnNumber++;

                    if (mItems[i].InclTax != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].InclTax);
                    
                    columnNumber++;
                    
                    if (mItems[i].TaxPercentage != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].TaxPercentage);
                    
                    columnNumber++;
                    
                    if (mItems[i].TotalCredit != null)
                        excelview.setCellValue(rowNumber, columnNumber, mItems[i].TotalCredit);
                    
                    rowNumber++;
                }

                // The last heading's group is closed at the last row.
                if (startOfLastGL > 0)
                    excelview.group(startOfLastGL, rowNumber - 1);
            }
            catch (Exception exc)
            {
                // The original exception is kept as InnerException, while the thrown type becomes
                // plain Exception. The other methods rethrow the same way.
                throw new Exception(exc.Message, exc);
            }
            // Reached only when the try block completed. The sheet, the "Month End" area and the
            // empty error list go to the converter.
            return ReportConverter.Converter.ConvertFromExcel(
                
excelview, ExportArea, new List<string>(), outErrs, DateTime.Now, DateTime.Now, false); 
        }
        
        /// <summary>
        /// Opens headings one at a time until a full scan finds no candidate. With pExpand true a
        /// candidate is the first row whose Debtor starts with '+'; with false it is one starting
        /// with '-'. Each hit rebuilds mItems through printReport and restarts the scan from the
        /// top, because positions in the old list no longer match the new one.
        /// </summary>
        private void expandALL(bool pExpand, int pMonthEndID)
        {
            // Starts true so that the first scan runs.
            bool found = true;
            List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow> lItems = new List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow>();
            List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow> LineItems = new List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow>();
            
            while (found)
            {
                found = false;

                for (int i = 0; i < mItems.Count; i++)
                {
                    // Rows with a null Debtor are never candidates.
                    if (mItems[i].Debtor != null)
                    {
                        // && binds tighter than ||, so this reads as ('+' while expanding) or ('-'
                        // while not expanding).
                        if (pExpand && mItems[i].Debtor.StartsWith("+") || !pExpand && mItems[i].Debtor.StartsWith("-"))
                        {
                            found = true;
                            printReport(mItems[i], out lItems, pMonthEndID);
                            // mItems becomes GarletorCache.DeepCopy of the rebuilt list before
                            // lItems is cleared. The break leaves the for loop so that the while
                            // loop rescans the new list.
                            mItems = GarletorCache.DeepCopy(lItems);
                            lItems.Clear();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pads a date or time part to two digits: 7 becomes "07" and 12 stays "12".
        /// </summary>
        private string alterDate(int pDte)
        {
            string date;

            if (pDte < 10)
            {
                date = "0" + pDte.ToString();
            }
            else
            {
                date = pDte.ToString();
            }

            return date;
        }

        /// <summary>
        /// Builds in pItems a full replacement for mItems in which pItem's heading is opened. Each
        /// existing row is tested against pItem's tag with expandLineItem. The matching '+' heading
        /// with the same GL code is copied with '-' and followed by new detail lines: from
        /// GRVInvoices, one per supplier, for "Suppliers", and from Transactions for every other GL
        /// code. Other rows are kept or dropped by the rules below, in their original order.
        /// </summary>
        private void printReport(BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow pItem, out List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow> pItems, int pMonthEndID)
        {
            string folio = string.Empty;
            
            BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lRowItem;
            // Assigned first, as an out parameter must be before the method returns normally.
            pItems = new List<BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow>();

            try
            {
                // tag starts as pItem's tag. The section and tax tests below compare each
                // transaction and row against it.
                BelraBex.DayEndAnalysisClass.TagStruct tag = pItem.Tag;
                BelraBex.DayEndAnalysisClass.TagStruct lTag;
                lTag = new BelraBex.DayEndAnalysisClass.TagStruct();
                List<int> transIds = new List<int>();
                double issueTaxPerc = 0;

                // A failed conversion, such as text that is not a number, is swallowed and leaves
                // issueTaxPerc at 0.
                try
                {
                    if (pItem.TaxPercentage != null || !string.IsNullOrEmpty(pItem.TaxPercentage))
                    {
                        if (pItem.TaxPercentage != null)
                        {
                            if (!string.IsNullOrEmpty(pItem.TaxPercentage))
                                issueTaxPerc = Convert.ToDouble(pItem.TaxPercentage);
                        }
                    }
                }
                catch { }

                int cnt = 0;
                BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lHeadingItem = null;

                // Walks the old mItems in order, so new detail lines appear directly after the
                // opened heading and other rows keep their positions.
                foreach (BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lLineItem in mItems)
                {
                    cnt++;
                    BelraBex.DayEndAnalysisClass.TagStruct LItemTag = lLineItem.Tag;

                    // expandLineItem decides whether this row carries the same keys as the heading
                    // being opened.
                    if (expandLineItem(pItem, lLineItem, LItemTag, tag))
                    {
                        // Only a '+' row with pItem's GL code is the heading itself. Replace turns
                        // every '+' in the copied Debtor into '-', not just the first, and the
                        // original row is left unchanged.
                        if (lLineItem.Debtor != null && lLineItem.Debtor.StartsWith("+") && lLineItem.GLCode == pItem.GLCode)
                        {
                            lHeadingItem = GarletorCache.DeepCopy(lLineItem);
                            lHeadingItem.Debtor = lHeadingItem.Debtor.Replace("+", "-");
                            pItems.Add(lHeadingItem);

                            // "Suppliers" headings take their lines from GRVInvoices further down.
                            // Every other GL code takes them from Transactions.
                            if (tag.GLCode != "Suppliers")
                            {
                                if (mReportData.Transactions != null && mReportData.Transactions.Count > 0)
                                { 
                                    for (int t = 0; t < mReportData.Transactions.Count; t++)
                                    {
                                        // In Financial mode a transaction counts only if it is
                                        // reconciled to this month end or marked as a reversal;
                                        // Management mode takes every transaction. getBalances
                                        // uses the same filter, and isSales and isExpense begin
                                        // with its inverse.
                                        if (mAccountingType == ReportAccountingType.Management || mReportData.Transactions[t].ReconID == pMonthEndID || mReportData.Transactions[t].IsReversal)
                                        {
                                            // Only transactions posted to the heading's GL code
                                            // are listed under it.
                                            if (mReportData.Transactions[t].GLCode == tag.GLCode)
                                            {
                                                // In Management mode an invoiced transaction is
                                                // skipped when its sales flag matches the section
                                                // but its expense flag does not. Otherwise it goes
                                                // on to the branches below like any other.
                                                if (mReportData.Transactions[t].InvoiceID > 0 && mAccountingType == ReportAccountingType.Management)
                                                {
                                                    if (!tag.IsPaymentMade && tag.IsSalesSection == isSales(mReportData.Transactions[t], pMonthEndID) && tag.IsExpenseSection != isExpense(mReportData.Transactions[t], pMonthEndID))
                                                        continue;
                                                }

                                                // Transactions split three ways. A payment type
                                                // makes a payment line, but only under a payment
                                                // heading. Otherwise an expense type makes an
                                                // expense line. Otherwise a sales-style line is made
                                                // under a heading that is neither payment nor
                                                // expense and has the same tax percentage. A payment
                                                // transaction under a non-payment heading adds
                                                // nothing.
                                                if (mReportData.Transactions[t].PaymentTypeID > 0)
                                                {
                                                    if (tag.IsPayment)
                                                    {
                                                        // Deposit headings take payments effective after the
                                                        // close, and others take payments effective on or
                                                        // before it. EffectiveDate is cut to its date part
                                                        // while CloseDate keeps its time. A payment
                                                        // effective on the close day therefore compares as
                                                        // midnight and goes to the non-deposit heading.
                                                        if (!(tag.IsDeposit && mReportData.Balances.CloseDate < mReportData.Transactions[t].EffectiveDate.Date || !tag.IsDeposit && mReportData.Balances.CloseDate >= mReportData.Transactions[t].EffectiveDate.Date))
                                                            continue;

                                                        // A payment-made heading keeps only account
                                                        // transfers with no invoice, and every other payment
                                                        // heading drops exactly those.
                                                        if (tag.IsPaymentMade)
                                                        {
                                                            if (mReportData.Transactions[t].InvoiceID > 0 || (mReportData.Transactions[t].PaymentTypeID != (int)PaymentTypes.AccountsTransfer))
                                                                continue;
                                                        }
                                                        else
                                                        {
                                                            if (mReportData.Transactions[t].PaymentTypeID == (int)PaymentTypes.AccountsTransfer && mReportData.Transactions[t].InvoiceID <= 0)
                                                                continue;
                                                        }
                                                        
                                                        decimal amount = mReportData.Transactions[t].Amount;

                                                        // In Management mode a flagged transaction has its
                                                        // sign flipped, so an Amount of 50 is shown as
                                                        // -50.00.
                                                        if (mAccountingType == ReportAccountingType.Management && mReportData.Transactions[t].AdjustNegativeAmount)
                                                            amount *= -1;

                                                        folio = string.Empty;

                                                        // The folio is reset for each transaction, so one
                                                        // reservation number never carries over. It shows
                                                        // the reservation when there is one and stays blank
                                                        // otherwise.
                                                        if (mReportData.Transactions[t].ReservationID > 0)
                                                        {
                                                            folio = mReportData.Transactions[t].ReservationID.ToString();
                                                        }

                                                        string debtor = mReportData.Balances.Debtor;

                                                        // Deposit lines use the active venue's deposit code
                                                        // as the debtor when one is set, and the balances'
                                                        // debtor otherwise.
                                                        if (tag.IsDeposit && !string.IsNullOrEmpty(GarletorCache.ActiveVenue.PastelDepositCode))
                                                            debtor = GarletorCache.ActiveVenue.PastelDepositCode;

                                                        BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lDetailItem =
                                                            new BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow();

                                                        lTag = new BelraBex.DayEndAnalysisClass.TagStruct();
                                                        lTag.GLCode = tag.GLCode;
                                                        lTag.TransactionID = mReportData.Transactions[t].TransactionID;
                                                        lTag.ReservationID = mReportData.Transactions[t].ReservationID;
                                                        lTag.AccountID = mReportData.Transactions[t].AccountID;
                                                        lTag.IsPayment = true;
                                                        // The deposit flag is worked out again from the date
                                                        // part, as the filter above does.
                                                        lTag.IsDeposit = mReportData.Balances.CloseDate < mReportData.Transactions[t].EffectiveDate.Date;
                                                        // Copying the heading's payment-made and invoiced
                                                        // flags lets expandLineItem and the keep rules match
                                                        // this line to its heading on later passes.
                                                        lTag.IsPaymentMade = tag.IsPaymentMade;
                                                        lTag.IsInvoiced = tag.IsInvoiced;

                                                        lDetailItem.Tag = lTag;
                                                        // The two leading spaces keep detail debtors from
                                                        // starting with '+' or '-'. expandALL therefore
                                                        // never opens them, and the writer never bolds them
                                                        // or starts a group at them.
                                                        lDetailItem.Debtor = "  " + debtor;
                                                        lDetailItem.GLCode = mReportData.Transactions[t].GLCode.ToString();
                                                        lDetailItem.GLDescription = mReportData.Transactions[t].Description.ToString();
                                                        lDetailItem.Folio = folio;
                                                        lDetailItem.EffectiveDate = mReportData.Transactions[t].EffectiveDate.ToShortDateString();
                                                        lDetailItem.BankDate = mReportData.Transactions[t].BankDate.ToShortDateString();                                                        
                                                        lDetailItem.CaptureDate = mReportData.Transactions[t].CreatedDate.ToShortDateString();                                                        

                                                        // Payment lines have no tax split; the amount
                                                        // appears only in Total Credit.
                                                        lDetailItem.ExclTax = string.Empty;
                                                        lDetailItem.Tax = string.Empty;
                                                        lDetailItem.InclTax = string.Empty;
                                                        lDetailItem.TaxPercentage = string.Empty;
                                                        lDetailItem.TotalCredit = amount.ToString("0.00");

                                                        pItems.Add(lDetailItem);
                                                    }
                                                }
                                                else if (mReportData.Transactions[t].ExpenseTypeID > 0)
                                                {                                                    
                                                    // An expense transaction is listed only when isSales
                                                    // and isExpense classify it the same way as the
                                                    // heading's section flags. In Management mode its
                                                    // ExcludeFromOthers must also equal the heading's
                                                    // ExcludeOthers.
                                                    if (tag.IsSalesSection == isSales(mReportData.Transactions[t], pMonthEndID) &&
                                                        tag.IsExpenseSection == isExpense(mReportData.Transactions[t], pMonthEndID) &&
                                                       (mAccountingType != ReportAccountingType.Management || (tag.ExcludeOthers && mReportData.Transactions[t].ExcludeFromOthers ||
                                                       !tag.ExcludeOthers && !mReportData.Transactions[t].ExcludeFromOthers)))
                                                    {
                                                        folio = string.Empty;

                                                        if (mReportData.Transactions[t].ReservationID > 0)
                                                        {
                                                            folio = mReportData.Transactions[t].ReservationID.ToString();
                                                        }

                                                        // A heading without a tax percentage lists every
                                                        // such expense with only the inclusive amount. A
                                                        // heading with one lists only transactions whose
                                                        // TaxPercentage equals the heading tag's, split into
                                                        // exclusive, tax and inclusive parts.
                                                        if (pItem.TaxPercentage == null || string.IsNullOrEmpty(pItem.TaxPercentage))
                                                        {
                                                            decimal amount = mReportData.Transactions[t].Amount;

                                                            if (mAccountingType == ReportAccountingType.Management && mReportData.Transactions[t].AdjustNegativeAmount)
                                                                amount *= -1;

                                                            BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lDetailItem =
                                                                new BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow();

                                                            lTag = new BelraBex.DayEndAnalysisClass.TagStruct();
                                                            lTag.GLCode = tag.GLCode;
                                                            lTag.TransactionID = mReportData.Transactions[t].TransactionID;
                                                            lTag.ReservationID = mReportData.Transactions[t].ReservationID;
                                                            lTag.AccountID = mReportData.Transactions[t].AccountID;
                                                            // Expense lines carry the heading's ExcludeOthers
                                                            // and IsExpense. The keep rules compare these when
                                                            // another heading with this GL code is opened later.
                                                            lTag.ExcludeOthers = tag.ExcludeOthers;
                                                            lTag.IsExpense = tag.IsExpense;
                                                            lTag.TaxPercentage = mReportData.Transactions[t].TaxPercentage;

                                                            lDetailItem.Tag = lTag;
                                                            lDetailItem.Debtor = "  " + mReportData.Balances.Debtor;
                                                            lDetailItem.GLCode = mReportData.Transactions[t].GLCode.ToString();
                                                            lDetailItem.GLDescription = mReportData.Transactions[t].Description.ToString();
                                                            lDetailItem.Folio = folio;
                                                            lDetailItem.EffectiveDate = mReportData.Transactions[t].EffectiveDate.ToShortDateString();
                                                            // Expense and sales lines leave Bank Date empty;
                                                            // only payment lines fill it.
                                                            lDetailItem.BankDate = string.Empty;
                                                            lDetailItem.CaptureDate = mReportData.Transactions[t].CreatedDate.ToShortDateString();
                                                            lDetailItem.ExclTax = string.Empty;
                                                            lDetailItem.Tax = string.Empty;
                                                            // An Amount of 115 shows as 115.00 under Incl. Tax.
                                                            // Total Credit and Tax % are not set on these lines.
                                                            lDetailItem.InclTax = amount.ToString("0.00");

                                                            pItems.Add(lDetailItem);
                                                        }
                                                        else if (mReportData.Transactions[t].TaxPercentage == tag.TaxPercentage)
                                                        {
                                                            // Amount and TaxAmount are flipped together so the
                                                            // split stays consistent. Amount 115 with TaxAmount
                                                            // 15 shows 100.00, 15.00 and 115.00, and flipped it
                                                            // shows -100.00, -15.00 and -115.00.
                                                            decimal amount = mReportData.Transactions[t].Amount;
                                                            decimal taxAmount = mReportData.Transactions[t].TaxAmount;

                                                            if (mAccountingType == ReportAccountingType.Management && mReportData.Transactions[t].AdjustNegativeAmount)
                                                            {
                                                                amount *= -1;
                                                                taxAmount *= -1;
                                                            }

                                                            BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lDetailItem =
                                                                new BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow();

                                                            lTag = new BelraBex.DayEndAnalysisClass.TagStruct();
                                                            lTag.GLCode = tag.GLCode;
                                                            lTag.TransactionID = mReportData.Transactions[t].TransactionID;
                                                            lTag.ReservationID = mReportData.Transactions[t].ReservationID;
                                                            lTag.AccountID = mReportData.Transactions[t].AccountID;
                                                            lTag.TaxPercentage = mReportData.Transactions[t].TaxPercentage;

                                                            lDetailItem.Tag = lTag;
                                                            lDetailItem.Debtor = "  " + mReportData.Balances.Debtor;
                                                            lDetailItem.GLCode = mReportData.Transactions[t].GLCode.ToString();
                                                            lDetailItem.GLDescription = mReportData.Transactions[t].Description.ToString();
                                                            lDetailItem.Folio = folio;
                                                            lDetailItem.EffectiveDate = mReportData.Transactions[t].EffectiveDate.ToShortDateString();
                                                            lDetailItem.BankDate = string.Empty;
                                                            lDetailItem.CaptureDate = mReportData.Transactions[t].CreatedDate.ToShortDateString();
                                                            lDetailItem.ExclTax = (amount - taxAmount).ToString("0.00");
                                                            lDetailItem.Tax = taxAmount.ToString("0.00");
                                                            lDetailItem.InclTax = amount.ToString("0.00");
                                                            lDetailItem.TaxPercentage = mReportData.Transactions[t].TaxPercentage.ToString("0.00");

                                                            pItems.Add(lDetailItem);
                                                        }
                                                    }
                                                }
                                                else if (!tag.IsPayment && !tag.IsExpense && mReportData.Transactions[t].TaxPercentage == tag.TaxPercentage)
                                                {
                                                    folio = string.Empty;

                                                    if (mReportData.Transactions[t].ReservationID > 0)
                                                    {
                                                        folio = mReportData.Transactions[t].ReservationID.ToString();
                                                    }

                                                    BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lDetailItem =
                                                        new BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow();

                                                    lTag = new BelraBex.DayEndAnalysisClass.TagStruct();
                                                    lTag.GLCode = tag.GLCode;
                                                    lTag.TransactionID = mReportData.Transactions[t].TransactionID;
                                                    lTag.ReservationID = mReportData.Transactions[t].ReservationID;
                                                    lTag.AccountID = mReportData.Transactions[t].AccountID;
                                                    lTag.TaxPercentage = mReportData.Transactions[t].TaxPercentage;

                                                    lDetailItem.Tag = lTag;
                                                    lDetailItem.Debtor = "  " + mReportData.Balances.Debtor;
                                                    lDetailItem.GLCode = mReportData.Transactions[t].GLCode.ToString();
                                                    lDetailItem.GLDescription = mReportData.Transactions[t].Description.ToString();
                                                    lDetailItem.Folio = folio;
                                                    lDetailItem.EffectiveDate = mReportData.Transactions[t].EffectiveDate.ToShortDateString();
                                                    lDetailItem.BankDate = string.Empty;
                                                    lDetailItem.CaptureDate = mReportData.Transactions[t].CreatedDate.ToShortDateString();
                                                    lDetailItem.ExclTax = (mReportData.Transactions[t].Amount - mReportData.Transactions[t].TaxAmount).ToString("0.00");
                                                    lDetailItem.Tax = mReportData.Transactions[t].TaxAmount.ToString("0.00");
                                                    lDetailItem.InclTax = mReportData.Transactions[t].Amount.ToString("0.00");
                                                    lDetailItem.TaxPercentage = mReportData.Transactions[t].TaxPercentage.ToString("0.00");

                                                    pItems.Add(lDetailItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (pItem.Debtor == lLineItem.Debtor)
                            {
                                // Each supplier name is handled once, at its first invoice.
                                // getGRVBalances then totals every invoice with that name.
                                List<string> lSuppliers = new List<string>();

                                if (mReportData.GRVInvoices != null && mReportData.GRVInvoices.Count > 0)
                                { 
                                    for (int g = 0; g < mReportData.GRVInvoices.Count; g++)
                                    {
                                        if (!lSuppliers.Contains(mReportData.GRVInvoices[g].SupplierName))
                                        {
                                            lSuppliers.Add(mReportData.GRVInvoices[g].SupplierName);
                                            decimal balance = 0;
                                            decimal taxBalance = 0;

                                            // The heading text chooses the total, tested in this
                                            // order: General Expenses, C.O.S. (zero-tax items only
                                            // if the upper-cased text contains "EXCL"), Delivery
                                            // Fee, Discount. A heading that matches none leaves
                                            // balance at 0, so no lines are added.
                                            if (pItem.Debtor.Contains("General Expenses"))
                                                getGRVBalances(true, false, mReportData.GRVInvoices[g].SupplierName, out balance,
                                                    out taxBalance);
                                            else if (pItem.Debtor.Contains("C.O.S."))
                                                getGRVBalances(false, pItem.Debtor.ToUpper().Contains("EXCL"),
                                                    mReportData.GRVInvoices[g].SupplierName, out balance, out taxBalance);
                                            else if (pItem.Debtor.Contains("Delivery Fee"))
                                                balance = getGRVBalances(true, false, mReportData.GRVInvoices[g].SupplierName);
                                            else if (pItem.Debtor.Contains("Discount"))
                                                balance = getGRVBalances(false, true, mReportData.GRVInvoices[g].SupplierName);

                                            // Suppliers whose total is zero get no line.
                                            if (balance != 0)
                                            {
                                                BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow lDetailItem =
                                                    new BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow();

                                                // The supplier line's tag uses GLCode "Suplliers" as
                                                // written here and records the opened heading's
                                                // Debtor as Parent. The keep rules and the writer's
                                                // grouping test compare against exactly this text.
                                                tag = new BelraBex.DayEndAnalysisClass.TagStruct();
                                                tag.GLCode = "Suplliers";
                                                tag.SupplierName = mReportData.GRVInvoices[g].SupplierName;
                                                tag.Parent = pItem.Debtor;

                                                lDetailItem.Tag = tag;
                                                // The Debtor is empty, so the writer neither bolds
                                                // the line nor starts a group at it. The supplier
                                                // name goes under GL Description.
                                                lDetailItem.Debtor = "";
                                                lDetailItem.GLCode = string.Empty;
                                                lDetailItem.GLDescription = mReportData.GRVInvoices[g].SupplierName;
                                                lDetailItem.Folio = string.Empty;
                                                lDetailItem.EffectiveDate = string.Empty;
                                                lDetailItem.BankDate = string.Empty;
                                                lDetailItem.CaptureDate = string.Empty;
                                                lDetailItem.ExclTax = string.Empty;
                                                lDetailItem.Tax = taxBalance.ToString("0.00");
                                                lDetailItem.InclTax = string.Empty;
                                                lDetailItem.InclTax = string.Empty;
                                                lDetailItem.TaxPercentage = balance.ToString("0.00");

                                                pItems.Add(lDetailItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if ((lLineItem.Tag.IsDeposit || lLineItem.Tag.isPayment || 
                            lLineItem.Tag.IsPayment || lLineItem.Tag.IsExpense) && 
                            !lLineItem.Tag.isPayment && !lLineItem.Tag.IsExpense &&
                            (LItemTag.GLCode != "Suplliers" || LItemTag.Parent != pItem.Debtor.Replace("-", "+") && LItemTag.Parent != pItem.Debtor.Replace("+", "-")))
                        {
                            lRowItem = GarletorCache.DeepCopy(lLineItem);

                            if (!string.IsNullOrEmpty(lRowItem.Debtor) && lRowItem.Debtor.StartsWith("-"))
                            {
                                lRowItem.Debtor = lRowItem.Debtor.Replace("-", "+");
                            }

                            pItems.Add(lRowItem);
                        }
                    }
                    else
                    {
                        // A detail row with pItem's GL code is kept only if its kind (payment or
                        // expense), deposit, ExcludeOthers or payment-made flags show it belongs to
                        // a different heading. Otherwise it is dropped here, because its heading is
                        // producing fresh detail lines.
                        if (lLineItem.GLCode != null && pItem.GLCode != null && lLineItem.GLCode == pItem.GLCode &&
                            (LItemTag.IsDeposit || LItemTag.isPayment || LItemTag.IsPayment || LItemTag.IsExpense))
                        {
                            if (tag.IsPayment != LItemTag.IsPayment || tag.IsExpense != LItemTag.IsExpense)
                            {
                                pItems.Add(lLineItem);
                                continue;
                            }

                            // Both rows are payment lines here, so a different deposit side means
                            // they sit under different headings.
                            if (tag.IsPayment && LItemTag.IsPayment && LItemTag.IsDeposit != tag.IsDeposit)
                            {
                                pItems.Add(lLineItem);
                                continue;
                            }

                            if (mAccountingType == ReportAccountingType.Management && tag.ExcludeOthers != LItemTag.ExcludeOthers)
                            {
                                pItems.Add(lLineItem);
                                continue;
                            }

                            if (tag.IsPaymentMade != LItemTag.IsPaymentMade || tag.IsPaymentMade && tag.IsInvoiced != LItemTag.IsInvoiced)
                                pItems.Add(lLineItem);

                            // continue skips the final keep test, so a same-GL detail row that
                            // reaches here without a differing flag is not added.
                            continue;
                        }

                        // && binds tighter than ||. A row is kept when it has a GL code other than
                        // "Suplliers", or when it has a Parent that is not this heading in either
                        // sign. A row with a null GL code and a null Parent is dropped.
                        if (LItemTag.GLCode != null && LItemTag.GLCode != "Suplliers" || LItemTag.Parent != null &&
                            LItemTag.Parent != pItem.Debtor.Replace("-", "+") && LItemTag.Parent != pItem.Debtor.Replace("+", "-"))
                            pItems.Add(lLineItem);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Returns whether pRowItem belongs with the heading pItem; tag is the heading's tag and
        /// itemTag the row's. Tests run in this order and the first mismatch returns false: GL
        /// code, tax percentage, deposit side (payment headings only), Debtor text (Suppliers
        /// only), ExcludeOthers (Management only), payment-made, invoiced (payment-made only),
        /// sales section, expense section.
        /// </summary>
        private bool expandLineItem(BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow pItem, BelraBex.DayEndAnalysisClass.AccountingSummaryExportRow pRowItem,
           BelraBex.DayEndAnalysisClass.TagStruct itemTag, BelraBex.DayEndAnalysisClass.TagStruct tag)
        {
            if (itemTag.GLCode != tag.GLCode)
                return false;

            // When pItem has a non-empty TaxPercentage, this test rejects any row whose
            // TaxPercentage text differs. "15.00" against "15.00" passes, while "15.00" against
            // "0.00", "10.00" or null returns false. The comparison is on the strings, not on
            // parsed numbers.
            if (pItem.TaxPercentage != null && !string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage != null && !string.IsNullOrEmpty(pRowItem.TaxPercentage))
            {
                if ((pItem.TaxPercentage != null && !string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) ||
                    pRowItem.TaxPercentage != "0.00") &&
                    (pItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) ||
                    pItem.TaxPercentage != pRowItem.TaxPercentage) &&
                    (pItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) ||
                    !string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage != "0.00") &&
                    (pItem.TaxPercentage == null && string.IsNullOrEmpty(pItem.TaxPercentage) || pRowItem.TaxPercentage != null && !string.IsNullOrEmpty(pItem.TaxPercentage) ||
                    !string.IsNullOrEmpty(pItem.TaxPercentage)))
                    return false;
            }

            if (tag.IsPayment && tag.IsDeposit != itemTag.IsDeposit)
                return false;

            if (tag.GLCode == "Suppliers" && pItem.Debtor != pRowItem.Debtor)
                return false;

            if (mAccountingType == ReportAccountingType.Management && tag.ExcludeOthers != itemTag.ExcludeOthers)
                return false;

            if (tag.IsPaymentMade != itemTag.IsPaymentMade)
                return false;

            if (tag.IsPaymentMade && tag.IsInvoiced != itemTag.IsInvoiced)
                return false;

            if (tag.IsSalesSection != itemTag.IsSalesSection)
                return false;

            if (tag.IsExpenseSection != itemTag.IsExpenseSection)
                return false;

            return true;
        }

        /// <summary>
        /// Returns whether a transaction counts as a sales line. It is false when, outside
        /// Management mode, the transaction is neither reconciled to pMonthEndID nor a reversal. It
        /// is also false with any payment type, with a levy, or with any expense type outside
        /// Management mode.
        /// </summary>
        private bool isSales(AccountingTransStruct pTran, int pMonthEndID)
        {
            if (mAccountingType != ReportAccountingType.Management && pTran.ReconID != pMonthEndID && !pTran.IsReversal)
                return false;

            if (pTran.PaymentTypeID > 0)
                return false;

            // && binds tighter than ||: in Management mode an expense type other than 26, or a GL
            // code ending in " (Credit Note)", rules the transaction out. An expense type of 26
            // can therefore still count as sales.
            if (mAccountingType == ReportAccountingType.Management && (pTran.ExpenseTypeID > 0 && pTran.ExpenseTypeID != 26 || pTran.GLCode.EndsWith(" (Credit Note)")))
                return false;

            if (mAccountingType != ReportAccountingType.Management && pTran.ExpenseTypeID > 0)
                return false;

            if (pTran.LevyID > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns whether a transaction counts as an expense line. It needs an expense type, no
        /// payment type, the month-end filter and a type other than 24.
        /// </summary>
        private bool isExpense(AccountingTransStruct pTran, int pMonthEndID)
        {
            if (mAccountingType != ReportAccountingType.Management && pTran.ReconID != pMonthEndID && !pTran.IsReversal)
                return false;

            if (pTran.ExpenseTypeID <= 0 || pTran.PaymentTypeID > 0)
                return false;

            // In Management mode credit-note GL codes, types 26 and 6, refunds, and transactions
            // without ExcludeFromOthers are also ruled out.
            if (mAccountingType == ReportAccountingType.Management && (pTran.GLCode.EndsWith(" (Credit Note)") ||
                pTran.ExpenseTypeID == 26 || !pTran.ExcludeFromOthers || pTran.IsReFund || pTran.ExpenseTypeID == 6 ))
                return false;

            if (pTran.ExpenseTypeID == 24)
                return false;

            return true;
        }

        /// <summary>
        /// Totals Amount and TaxAmount over transactions on pSelectedGLCode with exactly pInvoiceID
        /// and pTaxPerc, after the month-end filter. Both totals start at 0, so with no
        /// transactions the outputs are 0. Expense tags also need ExcludeFromOthers to equal
        /// ExcludeOthers.
        /// </summary>
        private void getBalances(string pSelectedGLCode, int pInvoiceID, BelraBex.DayEndAnalysisClass.TagStruct pTag,
            double pTaxPerc, out decimal balance, out decimal taxBalance, int pMonthEndID)
        {
            balance = 0;
            taxBalance = 0;

            try
            {
                if (mReportData.Transactions != null && mReportData.Transactions.Count > 0)
                { 
                    for (int i = 0; i < mReportData.Transactions.Count; i++)
                    {
                        if (mAccountingType == ReportAccountingType.Management || mReportData.Transactions[i].ReconID == pMonthEndID || mReportData.Transactions[i].IsReversal)
                        {
                            if (pSelectedGLCode == mReportData.Transactions[i].GLCode && pInvoiceID == mReportData.Transactions[i].InvoiceID && pTaxPerc == mReportData.Transactions[i].TaxPercentage)
                            {
                                if (pTag.IsPayment)
                                {
                                    // Unlike printReport, this compares CloseDate with the full
                                    // EffectiveDate, time included. The tag's IsDeposit must equal
                                    // whether CloseDate is earlier than EffectiveDate.
                                    if (pTag.IsDeposit != mReportData.Balances.CloseDate < mReportData.Transactions[i].EffectiveDate)
                                        continue;

                                    // In Management mode a payment-made tag skips account
                                    // transfers that have an invoice, and any other payment tag
                                    // skips transfers without one.
                                    if (mAccountingType == ReportAccountingType.Management)
                                    {
                                        if (pTag.IsPaymentMade)
                                        {
                                            if (mReportData.Transactions[i].PaymentTypeID == (int)PaymentTypes.AccountsTransfer && mReportData.Transactions[i].InvoiceID > 0)
                                                continue;
                                        }
                                        else
                                        {
                                            if (mReportData.Transactions[i].PaymentTypeID == (int)PaymentTypes.AccountsTransfer && mReportData.Transactions[i].InvoiceID <= 0)
                                                continue;
                                        }
                                    }
                                }

                                if (pTag.IsExpense && pTag.ExcludeOthers != mReportData.Transactions[i].ExcludeFromOthers)
                                    continue;

                                balance += mReportData.Transactions[i].Amount;
                                taxBalance += mReportData.Transactions[i].TaxAmount;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Totals received goods for one supplier, or for every supplier when pSupplierName is null
        /// or empty. With pGeneralExpense it sums general-expense products including tax. Otherwise
        /// it sums the other products: zero-tax items at cost when pExclTax is set, or taxed items
        /// including tax when it is not. pTaxBalance collects only the tax part of what goes into
        /// pBalance.
        /// </summary>
        private void getGRVBalances(bool pGeneralExpense, bool pExclTax, string pSupplierName, out decimal pBalance, out decimal pTaxBalance)
        {
            decimal itemCost = 0;
            decimal itemCostVat = 0;

            pBalance = 0;
            pTaxBalance = 0;

            try
            {
                if (mReportData.GRVInvoices != null && mReportData.GRVInvoices.Count > 0)
                { 
                    for (int i = 0; i < mReportData.GRVInvoices.Count; i++)
                    {
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == mReportData.GRVInvoices[i].SupplierName)
                        {
                            for (int j = 0; j < mReportData.GRVInvoices[i].Details.Count; j++)
                            {
                                // Net cost of a detail line is price times units kept, plus its
                                // Discount field. Price 10, 5 received, 1 returned and discount 2
                                // give 10 × 4 + 2 = 42.
                                itemCost = mReportData.GRVInvoices[i].Details[j].UnitPrice *
                                    (mReportData.GRVInvoices[i].Details[j].UnitsReceived - mReportData.GRVInvoices[i].Details[j].UnitsReturned) + 
                                    mReportData.GRVInvoices[i].Details[j].Discount;

                                // The tax-inclusive cost scales by (100 + TaxPercentage) / 100.
                                // That division runs in the type of TaxPercentage before the cast
                                // to decimal. The tax part is itemCostVat minus itemCost.
                                itemCostVat = itemCost * (decimal)((100 + mReportData.GRVInvoices[i].Details[j].TaxPercentage) / 100);
                                // Each product is either a general expense or not, so for a given
                                // pGeneralExpense every detail falls into exactly one of the
                                // branches below or is skipped.
                                bool lGeneralExpense = GarletorCache.IsGeneralExpense(mReportData.GRVInvoices[i].Details[j].ProductID);

                                if (pGeneralExpense && lGeneralExpense)
                                {
                                    pBalance += itemCostVat;
                                    pTaxBalance += (itemCostVat - itemCost);
                                }
                                else if (!pGeneralExpense && !lGeneralExpense)
                                {
                                    // Zero-tax items are counted at cost, with no tax, and taxed
                                    // items are skipped.
                                    if (pExclTax)
                                    {
                                        if (mReportData.GRVInvoices[i].Details[j].TaxPercentage == 0)
                                            pBalance += itemCost;
                                    }
                                    else
                                    {
                                        // Only taxed items are counted here, so each non-general
                                        // item is counted under exactly one of the two pExclTax
                                        // settings.
                                        if (mReportData.GRVInvoices[i].Details[j].TaxPercentage != 0)
                                        {
                                            pBalance += itemCostVat;
                                            pTaxBalance += (itemCostVat - itemCost);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Sums one invoice-level field over the supplier's invoices, or over every invoice when
        /// pSupplierName is null or empty: DeliveryFee when pDeliveryFee is set, otherwise Discount
        /// when pDiscount is set, otherwise Amount. printReport passes (true, false) for
        /// delivery-fee headings and (false, true) for discount headings. A null or empty invoice
        /// list returns 0.
        /// </summary>
        private decimal getGRVBalances(bool pDeliveryFee, bool pDiscount, string pSupplierName)
        {
            decimal balance = 0;

            try
            {
                if (mReportData.GRVInvoices != null && mReportData.GRVInvoices.Count > 0)
                {
                    for (int i = 0; i < mReportData.GRVInvoices.Count; i++)
                    {
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == mReportData.GRVInvoices[i].SupplierName)
                        {
                            if (pDeliveryFee)
                                balance += mReportData.GRVInvoices[i].DeliveryFee;
                            else if (pDiscount)
                                balance += mReportData.GRVInvoices[i].Discount;
                            else
                                balance += mReportData.GRVInvoices[i].Amount;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }

            return balance;
        }
    }
}
