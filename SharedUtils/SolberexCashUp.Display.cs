/*
 * Builds the cash-up summary shown in the transaction list view for one user and cash-up, or for a
 * consolidated set of cash-ups when reporting. Each category (sales, expenses, cash, payout,
 * credit card, transfer, other payments, posted payments, gratuities, employee commissions) is
 * fetched through a get...DataForCashUpView helper, and the resulting DataModel is stored in
 * mDisplayItems. Each category then gets a bold heading row carrying its total, and computed rows
 * show revenue, cash on hand, total payments and balance. The figures are gathered into a
 * DisplayFinalTotal that is kept in mReportTotals. The finished rows are handed to
 * transactionListView in display order. In consolidated mode mConsCashupWhereStr is set first,
 * before any helper is called.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SdlBase;
using System.Drawing;
using System;
using static BelraBex.Cashup;
using TagStruct = BelraBex.Cashup.TransTagStruct;

namespace SharedUtils
{
    /// <summary>
    /// Solberex Cash Up
    /// </summary>
    public partial class SolberexCashUp : FormTemplate
    {
        /// <summary>
        /// Builds the cash up details display.
        /// Holds the details about the Solberex Cash Up Display with produces same results as the cash up
        /// in the cash up class
        /// </summary>
        /// <param name="pUserID">The UserId</param>
        /// <param name="pCashUpID">The CashUpId</param>
        /// <param name="pIsConsolidated">The Boolean value is a check for consolidated - default false ( Done in case of reports ).</param>
        public void PrintCashUpDisplay(int pUserID, int pCashUpID, Boolean pIsConsolidated = false)
        {
            // mConsCashupWhereStr is only written in consolidated mode; a normal cash-up call
            // leaves whatever value the field already held.
            if (pIsConsolidated)
            {
                // vList collects the consolidated cash-up numbers as a comma list for a SQL IN
                // clause.
                string vList = "";
                // The consolidated cash-up IDs are looked up from pCashUpID; an empty result sends
                // control to the fallback filter below.
                List<int> vItems = getConsCashUpIDs(pCashUpID);

                if (vItems.Count > 0)
                {
                    for (int i = 0; i < vItems.Count; i++)
                    {
                        // Each ID is followed by " ,", so IDs 5 and 7 build "5 ,7 ," at this
                        // point.
                        vList += vItems[i].ToString() + " ,";
                    }

                    // Only the final comma is dropped, which turns "5 ,7 ," into "5 ,7 ". The
                    // trailing space is harmless inside the IN list. This runs only when Count >
                    // 0, so Length is at least 2 and Remove cannot go out of range.
                    vList = vList.Remove(vList.Length - 1, 1);
                    // The fragment begins with AND, so it is meant to be appended to an existing
                    // WHERE clause on SdTransactions.CashUpNumber.
                    mConsCashupWhereStr = " AND SdTransactions.CashUpNumber IN ( " + vList + " ) ";

                }
                else
                {
                    // With no consolidated IDs, the filter comes from getNewCashupString instead,
                    // built with the same AND prefix and table name so it can be appended in the
                    // same way.
                    mConsCashupWhereStr = getNewCashupString("AND", "SdTransactions", -1, TranType.Active);
                }

            }

            // Rows are collected here in display order and passed to the list view together at the
            // end. An empty ListViewItem is used as a spacer row between sections.
            List<ListViewItem> vItemsList = new List<ListViewItem>();


            //  For Numbers
            DisplayFinalTotal vActuals = new DisplayFinalTotal();
            // Adding a empty row in the inital stage
            vItemsList.Add(new ListViewItem(string.Empty));

            // For Headings of Header
            ListViewItem vListItem = new ListViewItem("+ Sales");
            // Each heading row carries a TagStruct in Tag, holding a Description and, for category
            // rows, a CashupTranType. Sales and Posted Sales use Charge.
            TagStruct vSalesTag = new TagStruct();
            vSalesTag.Description = "Sales";
            vSalesTag.pType = CashupTranType.Charge;
            vListItem.Tag = vSalesTag;
            // Category headings are bold with white text. Sales-type rows use green, expense-type
            // rows orange, and payment-type rows blue.
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Green;

            //regular sales
            DataModel vSales = getChargeDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);

            
            // The regular-sales DataModel is stored first and then extended with the posted sales
            // below. From that point mDisplayItems.Sales holds regular and posted items and their
            // combined total.
            mDisplayItems.Sales = vSales;

            //posted sales
            DataModel vPostSales = getChargeDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);

            // The posted sales are also kept on their own, so the Posted Sales row and the balance
            // can use their amount separately.
            mDisplayItems.PostedSales = vPostSales;
            // The merge has to happen before TotalSales is read. Otherwise TotalSales, the Sales
            // row and vTotalRevenue would leave out posted sales. For example, regular 100.00 and
            // posted 20.00 give a TotalAmount of 120.00.
            mDisplayItems.Sales.Item.AddRange(vPostSales.Item);
            mDisplayItems.Sales.TotalAmount += vPostSales.TotalAmount;


            //sub totals
            vActuals.TotalPostedSales = vPostSales.TotalAmount;
            // TotalSales is read after the merge, so it includes posted sales; TotalPostedSales
            // holds the posted part alone.
            vActuals.TotalSales = mDisplayItems.Sales.TotalAmount;


            //adding subitems
            vListItem.SubItems.Add(string.Empty);
            // Every row gets the same 13 subitems, so with the row text there are 14 columns. The
            // amount always sits at SubItems index 8, and total rows put their caption at index 7.
            // Changing the count or order here would move the amount out of its column.
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // Formatted with "0.00", so the amount always shows two decimals, e.g. 120 shows as
            // "120.00".
            vListItem.SubItems.Add(mDisplayItems.Sales.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // The heading is added, followed by a blank spacer row.
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));

            //Expenses
            vListItem = new ListViewItem("+ Expenses");
            TagStruct vExpensesTag = new TagStruct();
            vExpensesTag.Description = "Expenses";
            // Expenses, Posted Expenses, Gratuities, Posted Gratuities and Employee Comissions are
            // all tagged as Expense.
            vExpensesTag.pType = CashupTranType.Expense;
            vListItem.Tag = vExpensesTag;
            vListItem.Font = mFontBold;
            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Orange;

           // regular expenses
            DataModel vExpenses = getExpenseDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);
            
            // As with sales, this regular-expense model is extended below with the posted
            // expenses, so Expenses ends up as the combined figure.
            mDisplayItems.Expenses = vExpenses;

            // posted expenses
            DataModel vPosExpenses = getExpenseDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);
            
            // Posted expenses are kept separately for the Posted Expenses row and for the amount
            // the balance subtracts.
            mDisplayItems.PostedExpenses = vPosExpenses;

            //total
            mDisplayItems.Expenses.Item.AddRange(vPosExpenses.Item);
            // Expense items and totals are merged in the same way as sales, before TotalExpense is
            // read.
            mDisplayItems.Expenses.TotalAmount += vPosExpenses.TotalAmount;

            vActuals.TotalExpense = mDisplayItems.Expenses.TotalAmount;
            // TotalExpense holds regular plus posted expenses; TotalPostedExpenses holds the
            // posted part only.
            vActuals.TotalPostedExpenses = vPosExpenses.TotalAmount;

            //adding subitems
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // The expense total is shown as stored, with no sign change. Revenue adds it directly,
            // so the sign the helper returns decides whether expenses raise or lower revenue.
            vListItem.SubItems.Add(mDisplayItems.Expenses.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));

            // Revenue is the combined sales total plus the combined expense total, both already
            // including posted amounts. For example, sales 120.00 and expenses -15.00 give 105.00.
            decimal vTotalRevenue = mDisplayItems.Sales.TotalAmount + mDisplayItems.Expenses.TotalAmount;
            vActuals.TotalRevenue = vTotalRevenue;

            #region Heading Revenue

            // For Headings of Revenue
            vListItem = new ListViewItem("Revenue");
            // Added for grand total in print Method
            TagStruct vRevenueTag = new TagStruct();
            vRevenueTag.Description = "Revenue";
            // Computed total rows (Revenue, Cash On Hand, Total, Balance) set only Description.
            // Their pType keeps its default value, unlike the category headings.
            vListItem.Tag = vRevenueTag;
            vListItem.Font = mFontBold;

            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // Total rows put a caption in column 7, next to the amount in column 8.
            vListItem.SubItems.Add("Total Revenue");
            vListItem.SubItems.Add(vTotalRevenue.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            
            #endregion

            //SalesPosted
            vListItem = new ListViewItem("+ Posted Sales");
            // This row shows only the posted-sales figure. The same amount is already inside the
            // Sales row above, so it is a breakdown, not a further addition.
            TagStruct vPostedSalesTag = new TagStruct();
            vPostedSalesTag.pType = CashupTranType.Charge;
            vPostedSalesTag.Description = "Posted Sales";
            vListItem.Tag = vPostedSalesTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Green;

            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Posted Sales");
            // The amount comes from the separate posted-sales model, not from mDisplayItems.Sales.
            vListItem.SubItems.Add(vPostSales.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));

            //Heading ExpensesPosted
            vListItem = new ListViewItem("+ Posted Expenses");
            // This is the posted-expenses breakdown, whose amount is also contained in the
            // Expenses row.
            TagStruct vPostedExpensesTag = new TagStruct();
            vPostedExpensesTag.Description = "Posted Expenses";
            vPostedExpensesTag.pType = CashupTranType.Expense;
            vListItem.Tag = vPostedExpensesTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Orange;

            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Posted Expenses");
            // The amount comes from the separately fetched posted-expenses model.
            vListItem.SubItems.Add(vPosExpenses.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            

            #region Heading Cash

            //Heading Cash
            vListItem = new ListViewItem("+ Cash");
            // Added for grand total in the print method
            TagStruct vCashTag = new TagStruct();
            vCashTag.Description = "Cash";
            // Cash, Payout, Credit Card, Transfer, Other Total Payment and Posted Payments are all
            // tagged as Payment and shown in blue.
            vCashTag.pType = CashupTranType.Payment;
            vListItem.Tag = vCashTag;
            vListItem.Font = mFontBold;
            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // Cash is fetched with the posted flag false. Each payment kind is selected by its
            // paymentTranType value.
            DataModel vCash = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.Cash, pIsConsolidated);
            
            mDisplayItems.Cash = vCash;
            // The same cash total feeds TotalCash, the Cash row, Cash On Hand and vTotalPayment.
            vActuals.TotalCash = vCash.TotalAmount;
            
            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // The Cash heading shows the signed total as returned. Cash On Hand below uses its
            // absolute value instead.
            vListItem.SubItems.Add(vCash.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading PayOut

            //Heading Payout
            vListItem = new ListViewItem("+ Payout");
            // Added for grand total in print method
            TagStruct vPayoutTag = new TagStruct();
            vPayoutTag.Description = "Payout";
            vPayoutTag.pType = CashupTranType.Payment;
            vListItem.Tag = vPayoutTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // Payouts use their own paymentTranType, and they are not part of vTotalPayment.
            DataModel vPayOut = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.PayoutPayments, pIsConsolidated);
            mDisplayItems.Payout = vPayOut;
            // The payout total is used three times: in TotalPayout, in Cash On Hand (subtracted),
            // and in the balance (added).
            vActuals.TotalPayout = vPayOut.TotalAmount;
            

            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(vPayOut.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region CashOnHand


            // Cash On Hand is a computed row placed between the cash-related headings and the
            // other payment kinds; it carries no data model of its own.
            vListItem = new ListViewItem("Cash On Hand");
            // Added for grand total in the print method
            TagStruct vCashOnHandTag = new TagStruct();
            vCashOnHandTag.Description = "Cash On Hand";
            vListItem.Tag = vCashOnHandTag;
            vListItem.Font = mFontBold;
            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Total Cash On Hand");
            // The cash total is made positive before the payout is subtracted, so cash of -250.00
            // or 250.00 with a payout of 30.00 both show "220.00". The payout keeps its own sign.
            vListItem.SubItems.Add((Math.Abs(vCash.TotalAmount) - vPayOut.TotalAmount).ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading Credit Card

            //Heading CreditCard
            vListItem = new ListViewItem("+ Credit Card");
            // Added for grand total in print method
            TagStruct vCreditCardTag = new TagStruct();
            vCreditCardTag.Description = "Credit Card";
            vCreditCardTag.pType = CashupTranType.Payment;
            vListItem.Tag = vCreditCardTag;
            vListItem.Font = mFontBold;
            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // Credit card payments are fetched unposted, in the same way as cash, transfer and
            // other payments.
            DataModel vCredit = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.CreditCard, pIsConsolidated);
            mDisplayItems.CreditCard = vCredit;
            // The credit-card total feeds TotalCreditCard and vTotalPayment.
            vActuals.TotalCreditCard = vCredit.TotalAmount;
            
            
            //adding items for subitems with empty data
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(vCredit.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading Transfer

            //Heading Tansferr
            vListItem = new ListViewItem("+ Transfer");
            //Added for grand total in print method
            TagStruct vTransferTag = new TagStruct();
            vTransferTag.Description = "Transfer";
            vTransferTag.pType = CashupTranType.Payment;
            vListItem.Tag = vTransferTag;
            vListItem.Font = mFontBold;
            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // Transfers are fetched with the Transfer payment type and the posted flag false.
            DataModel vTransfer = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.Transfer, pIsConsolidated);
            mDisplayItems.Transfer = vTransfer;
            // The transfer total feeds TotalTransfer and vTotalPayment.
            vActuals.TotalTransfer = vTransfer.TotalAmount;
            
            //adding sub items
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(vTransfer.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading OtherTotalPayment
            //Heading OtherTotalPayment
            vListItem = new ListViewItem("+ Other Total Payment");
            //Added for grand total in print method
            TagStruct vOtherTotalPaymentTag = new TagStruct();
            vOtherTotalPaymentTag.Description = "Other Total Payment";
            vOtherTotalPaymentTag.pType = CashupTranType.Payment;
            vListItem.Tag = vOtherTotalPaymentTag;
            vListItem.Font = mFontBold;
            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // OtherTotalPayments is the last payment kind added into vTotalPayment.
            DataModel vOther = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.OtherTotalPayments, pIsConsolidated);
            mDisplayItems.OtherTotalPayment = vOther;
            // The other-payments total feeds TotalOtherTotalPayment and vTotalPayment.
            vActuals.TotalOtherTotalPayment = vOther.TotalAmount;
            

            //adding sub items
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(vOther.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion
           

            //TotalPayment
            decimal vTotalPayment = vOther.TotalAmount + vCash.TotalAmount + vCredit.TotalAmount
                + vTransfer.TotalAmount;

            // The total is the sum of other payments, cash, credit card and transfer; payouts are
            // left out. For example, 250 + 400 + 50 + 10 = 710.00. It is stored as totalPayment,
            // which GrandTotal reads later.
            vActuals.totalPayment = vTotalPayment;


            #region Heading TotalPayment
            //Heading TotalPayment
            vListItem = new ListViewItem("Total");
            // Added for grand total in print method
            TagStruct vTotalPaymentsTag = new TagStruct();
            // The row text is "Total", while Description and the caption column say "Total
            // Payments".
            vTotalPaymentsTag.Description = "Total Payments";
            vListItem.Tag = vTotalPaymentsTag;
            vListItem.Font = mFontBold;

            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Total Payments");
            vListItem.SubItems.Add(vTotalPayment.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading Posted Payment
            //Heading PaymentPosted
            vListItem = new ListViewItem("+ Posted Payments");
            TagStruct vPostedPaymentsTag = new TagStruct();
            vPostedPaymentsTag.Description = "Posted Payments";
            vPostedPaymentsTag.pType = CashupTranType.Payment;
            vListItem.Tag = vPostedPaymentsTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Blue;

            // All payment types are fetched together, posted only. These amounts are part of
            // vTotalPayment too, whose payment queries take posted rows as well.
            DataModel vPostPayment = getPaymentDataForCashUpView(pUserID, pCashUpID, true, paymentTranType.AllPayments, pIsConsolidated);
            // The posted-payments model is stored separately and is not merged into any single
            // payment category.
            mDisplayItems.PostedPayments = vPostPayment;
            // This amount is subtracted again in the balance.
            vActuals.TotalPostedPayments = vPostPayment.TotalAmount;

            

            //adding sub items
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Posted Payments");
            vListItem.SubItems.Add(vPostPayment.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion


            #region Heading Gratuities
            //Heading Gratuties
            vListItem = new ListViewItem("+ Gratuities");
            // Added for grand total in the print method
            TagStruct vGratuitiesTag = new TagStruct();
            // Gratuities are tagged Expense and shown in orange, like expenses.
            vGratuitiesTag.pType = CashupTranType.Expense;
            vGratuitiesTag.Description = "Gratuities";
            vListItem.Tag = vGratuitiesTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Orange;

            // Regular and posted gratuities are fetched with two calls that differ only in the
            // posted flag, as sales and expenses are.
            DataModel vGratuities = getGratuitiesDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);
            mDisplayItems.Gratuities = vGratuities;
            // The posted model is kept apart for the Posted Gratuities row and for the balance.
            DataModel vGratuitiesPost = getGratuitiesDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);
            mDisplayItems.PostedGratuities = vGratuitiesPost;
            vActuals.TotalPostedGratuities = vGratuitiesPost.TotalAmount;
            

            //adding into the list item
            mDisplayItems.Gratuities.Item.AddRange(vGratuitiesPost.Item);
            // After the merge, Gratuities holds regular plus posted; for example, 12.00 and 3.00
            // give 15.00. TotalGratuities must be read after this line to include the posted part.
            mDisplayItems.Gratuities.TotalAmount += vGratuitiesPost.TotalAmount;
            vActuals.TotalGratuities = mDisplayItems.Gratuities.TotalAmount;

            //sub items empty data
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(mDisplayItems.Gratuities.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Heading Gratuities Posted
            //Heading GratuitiesPosted
            vListItem = new ListViewItem("+ Posted Gratuities");
            // This row shows only the posted-gratuities breakdown, whose amount is already inside
            // the Gratuities row.
            TagStruct vPostedGratuitiesTag = new TagStruct();
            vPostedGratuitiesTag.Description = "Posted Gratuities";
            vPostedGratuitiesTag.pType = CashupTranType.Expense;
            vListItem.Tag = vPostedGratuitiesTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Orange;

            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Posted Gratuities");
            // The amount comes from the separate posted model, not from the merged Gratuities
            // total.
            vListItem.SubItems.Add(vGratuitiesPost.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            //TotalBalance
            decimal vTotalBalance = (vTotalRevenue + vTotalPayment + vPayOut.TotalAmount + mDisplayItems.Gratuities.TotalAmount
                - (vPostSales.TotalAmount + vPosExpenses.TotalAmount + vPostPayment.TotalAmount + vGratuitiesPost.TotalAmount));
            // Balance adds revenue, payments, payout and gratuities, then subtracts all four
            // posted amounts. Revenue and gratuities already include their posted parts, so the
            // subtraction takes those back out. For example, revenue 105, payments 710, payout 30,
            // gratuities 15, minus posted 20+5+40+3=68, gives 792.00.
            vActuals.TotalBalance = vTotalBalance;

            #region Balance Heading
            //Heading Balance
            vListItem = new ListViewItem("Balance");
            // The Balance row sets only Description, like the other computed total rows.
            TagStruct vBalanceTag = new TagStruct();
            vBalanceTag.Description = "Balance";
            vListItem.Tag = vBalanceTag;
            vListItem.Font = mFontBold;
            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add("Total Balance");
            vListItem.SubItems.Add(vTotalBalance.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vItemsList.Add(vListItem);
            vItemsList.Add(new ListViewItem(string.Empty));
            #endregion

            #region Employee Commissions Heading
            //Heading Employee Comissions
            vListItem = new ListViewItem("+ Employee Comissions");
            // Added for grand total in print method
            TagStruct vEmployeeCommissionsTag = new TagStruct();
            vEmployeeCommissionsTag.Description = "Employee Comissions";
            vEmployeeCommissionsTag.pType = CashupTranType.Expense;
            vListItem.Tag = vEmployeeCommissionsTag;
            vListItem.Font = mFontBold;

            vListItem.ForeColor = Color.White;
            vListItem.BackColor = Color.Orange;

            // Commissions are fetched in a single call with no posted flag, so they have no
            // separate posted row.
            DataModel vCommissionDetails = getEmployeeCommissionsDataForCashUpView(pUserID, pCashUpID, pIsConsolidated);
            mDisplayItems.EmployeeCommissions = vCommissionDetails;
            // The commission total is only used in GrandTotal; it plays no part in the balance.
            vActuals.TotalEmployeeCommissions = vCommissionDetails.TotalAmount;
            
            // adding the subitem string data for empty data in the list
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(vCommissionDetails.TotalAmount.ToString("0.00"));
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            vListItem.SubItems.Add(string.Empty);
            // This is the last row added, so no spacer row follows it.
            vItemsList.Add(vListItem);
            #endregion

            // final total
            vActuals.GrandTotal = vTotalRevenue + vActuals.totalPayment + vActuals.TotalEmployeeCommissions;
            // GrandTotal is revenue plus total payments plus commissions, leaving out payout,
            // gratuities and the balance. For example, 105 + 710 + 8 = 823. The filled totals
            // object is kept in mReportTotals, and all collected rows are then passed to
            // transactionListView as one array.
            mReportTotals = vActuals;

            //adding the ListViewItem to the list
            transactionListView(vItemsList.ToArray());
        }

    }
}
