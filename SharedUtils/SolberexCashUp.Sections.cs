/*
 * Builds the row list for the cash-up view after the user picks a category header, toggling that
 * header between expanded and collapsed. It walks the shared mItems rows in order. A header whose
 * first column starts with "+" is flipped to "-" and followed by freshly built detail rows taken
 * from the matching mDisplayItems list. A header in any other state is flipped back to "+" and
 * kept without details. The previous detail rows of the chosen category are dropped, and every
 * other row is passed through unchanged. The method adds nothing to a control: it returns the new
 * list through pItems and changes header text in place on the shared row objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Web; // HttpUtility
using SdlBase;
using static BelraBex.Cashup;
using TagStruct = BelraBex.Cashup.TransTagStruct;

namespace SharedUtils
{
    public partial class SolberexCashUp : FormTemplate
    {
        #region Print Item Total

        /// <summary>
        /// When the user selects an item from the ListView
        /// decide, based on the Tag associated with that item,
        /// which type of item to generate the print list from.
        /// </summary>
        private void printCashupData(ListViewItem pItem, out List<ListViewItem> pItems)
        {
            // A fresh list is assigned before anything else, so the out parameter is always set.
            // If mItems is empty the caller gets an empty list, and no header text changes.
            pItems = new List<ListViewItem>();
            // Only an alias for the header row that matched. It points at the same ListViewItem
            // held in mItems, not at a copy, so text changes made through it show wherever that
            // row is displayed.
            ListViewItem cashupItem = null;
            // The picked row must carry a TagStruct in its Tag. A null or differently typed Tag
            // makes this line or the next use of item throw. Its Description chooses both the
            // header to toggle and the detail list to expand. Its pType is read only by the Sales
            // branch.
            TagStruct item = (TagStruct)pItem.Tag;

            // The output keeps the order of mItems. Detail rows are inserted directly after their
            // header and before the next row of mItems. For example, rows [Sales+, Cash+] with
            // Cash picked give [Sales+, Cash-, its cash rows...].
            foreach (ListViewItem lvi in mItems)
            {
                //printout individual items
                if (lvi.Tag != null)
                {
                    // Every row with a non-null Tag must hold a TagStruct; any other Tag type
                    // makes this cast throw.
                    TagStruct lviTag = (TagStruct)lvi.Tag;
                    // String == is an exact, case-sensitive ordinal match. Headers carry the bare
                    // category name, while detail rows carry "Category - id", so a detail row
                    // never enters this branch and falls to the prefix test below instead.
                    if (lviTag.Description == item.Description)
                    {
                        // A leading "+" marks a collapsed header, so this branch expands it. Any
                        // other first character, including "-" for an open header, takes the
                        // collapse path in the else branch.
                        if (lvi.SubItems[0].Text.StartsWith("+"))
                        {
                            #region get main item

                            // The header is reused rather than cloned, so its flipped sign
                            // persists in mItems and decides which branch runs on the next
                            // selection of the same category.
                            cashupItem = lvi;
                            // Replace turns every "+" in the first-column text into "-". For
                            // example, "+ Cash" becomes "- Cash", which is the open state the else
                            // branch looks for.
                            cashupItem.SubItems[0].Text = cashupItem.SubItems[0].Text.Replace("+", "-");
                            // The header is added before its details so that they follow directly
                            // beneath it. If the category's list is null or empty, no block below
                            // adds rows and the header appears open with nothing under it.
                            pItems.Add(cashupItem);

                            #endregion

                            #region Print all items of main item

                            #region Sales

                            // Each category block checks that its list is non-null and non-empty
                            // and that the description equals one exact literal. The literals of
                            // all the blocks differ, so at most one block adds rows per call. A
                            // description that matches none still toggles the header, with no
                            // details.
                            if (mDisplayItems.Sales.Item != null && mDisplayItems.Sales.Item.Count > 0 && item.Description == "Sales")
                            {
                                for (int i = 0; i < mDisplayItems.Sales.Item.Count; i++)
                                {
                                    // Only Sales is gated on type. The test reads the picked
                                    // header's pType, not the row's, so it has the same value on
                                    // every pass: either all Sales rows are added or none are.
                                    if (item.pType == CashupTranType.Charge)
                                    {
                                        // The first column is two spaces plus the capture date, or
                                        // just two spaces when the date is null or empty. Because
                                        // of this leading space, the collapse branch's "+"/"-"
                                        // check never matches a detail row.
                                        ListViewItem saleItem = new ListViewItem("  " +
                                          (string.IsNullOrEmpty(mDisplayItems.Sales.Item[i].CaptDate) ? string.Empty : mDisplayItems.Sales.Item[i].CaptDate));
                                        TagStruct saleTag = new TagStruct();
                                        // The tag description is the category, " - " and the
                                        // transaction id; for example, "Sales - 5531". On the next
                                        // selection of Sales, the prefix test at the end of the
                                        // loop recognises and drops rows tagged like this.
                                        saleTag.Description = item.Description + " - " + mDisplayItems.Sales.Item[i].TransactionID;
                                        saleTag.pType = CashupTranType.Charge;
                                        // The account id travels on the row's tag, so code that
                                        // later reads the tag of a detail row can find the account
                                        // without looking up the transaction again.
                                        saleTag.AccountID = mDisplayItems.Sales.Item[i].AccountID;
                                        saleItem.Tag = saleTag;
                                        // mFont is the shared font field applied to every detail
                                        // row in all the blocks. Headers keep whatever font they
                                        // already had.
                                        saleItem.Font = mFont;
                                        // Detail rows have 13 columns in the same order in every
                                        // block: capture date, effective date, bank date,
                                        // reservation, table, invoice, product, comments, amount,
                                        // forex amount, guest, user and original user. Any change
                                        // here must be repeated in every block and in the list's
                                        // column setup.
                                        saleItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Sales.Item[i].EffDate) ? String.Empty : mDisplayItems.Sales.Item[i].EffDate));
                                        saleItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Sales.Item[i].BankDate) ? String.Empty : mDisplayItems.Sales.Item[i].BankDate));
                                        saleItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Sales.Item[i].ReservationID) ? String.Empty : mDisplayItems.Sales.Item[i].ReservationID));
                                        saleItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Sales.Item[i].Table) ? String.Empty : mDisplayItems.Sales.Item[i].Table));
                                        saleItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Sales.Item[i].Invoice) ? String.Empty : mDisplayItems.Sales.Item[i].Invoice));
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].ProductName);
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].DescriptionComments);
                                        // "0.00" always gives two decimals, rounding as needed,
                                        // with the current culture's decimal separator. For
                                        // example, 12.5 gives "12.50" and 3.456 gives "3.46".
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].Amount.ToString("0.00"));
                                        // The currency symbol is joined to the amount with no
                                        // space: "$" and 7.25 give "$7.25". A null symbol joins as
                                        // empty text, giving "7.25".
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].ForexCurrSymbol + mDisplayItems.Sales.Item[i].ForexAmount.ToString("0.00"));
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].Guest);
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].UserName);
                                        saleItem.SubItems.Add(mDisplayItems.Sales.Item[i].OriginalUser);
                                        // Charge rows, meaning Sales and Posted Sales, are drawn
                                        // in dark green. Expense-type rows are orange and
                                        // payment-type rows are blue in the blocks below.
                                        saleItem.ForeColor = Color.DarkGreen;
                                        pItems.Add(saleItem);
                                    }
                                }
                            }
                            #endregion

                            #region Expenses

                            // Expenses has no pType gate like Sales. Every entry in the list
                            // becomes a row once the description is exactly "Expenses".
                            if (mDisplayItems.Expenses.Item != null && mDisplayItems.Expenses.Item.Count > 0 && item.Description == "Expenses")
                            {
                                for (int i = 0; i < mDisplayItems.Expenses.Item.Count; i++)
                                {
                                    // This first column follows the same two-space rule as Sales,
                                    // so collapsing this category never alters these rows' text.
                                    ListViewItem expenseItem = new ListViewItem("  " +
                                        (string.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].CaptDate) ? string.Empty : mDisplayItems.Expenses.Item[i].CaptDate));
                                    TagStruct expenseTag = new TagStruct();
                                    expenseTag.Description = item.Description + " - " + mDisplayItems.Expenses.Item[i].TransactionID;
                                    // Expense rows carry the Expense type. The gratuity and
                                    // commission blocks reuse the same type rather than a type of
                                    // their own.
                                    expenseTag.pType = CashupTranType.Expense;
                                    expenseTag.AccountID = mDisplayItems.Expenses.Item[i].AccountID;
                                    expenseItem.Tag = expenseTag;
                                    expenseItem.Font = mFont;
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].EffDate) ? String.Empty : mDisplayItems.Expenses.Item[i].EffDate));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].BankDate) ? String.Empty : mDisplayItems.Expenses.Item[i].BankDate));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].ReservationID) ? String.Empty : mDisplayItems.Expenses.Item[i].ReservationID));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].Table) ? String.Empty : mDisplayItems.Expenses.Item[i].Table));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Expenses.Item[i].Invoice) ? String.Empty : mDisplayItems.Expenses.Item[i].Invoice));
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].ProductName);
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].DescriptionComments);
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].Amount.ToString("0.00"));
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].ForexCurrSymbol + mDisplayItems.Expenses.Item[i].ForexAmount.ToString("0.00"));
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].Guest);
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].UserName);
                                    expenseItem.SubItems.Add(mDisplayItems.Expenses.Item[i].OriginalUser);
                                    // Orange marks expense, gratuity, commission and their posted
                                    // counterparts alike, so colour alone does not tell these
                                    // categories apart.
                                    expenseItem.ForeColor = Color.Orange;
                                    pItems.Add(expenseItem);
                                }
                            }

                            #endregion

                            #region Gratuities

                            // Runs only when the header's description is exactly "Gratuities"; a
                            // header named "Posted Gratuities" is handled by its own block further
                            // down.
                            if (mDisplayItems.Gratuities.Item != null && mDisplayItems.Gratuities.Item.Count > 0 && item.Description == "Gratuities")
                            {
                                for (int i = 0; i < mDisplayItems.Gratuities.Item.Count; i++)
                                {
                                    ListViewItem gratItem = new ListViewItem("  " +
                                        (string.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].CaptDate) ? string.Empty : mDisplayItems.Gratuities.Item[i].CaptDate));
                                    TagStruct gratTag = new TagStruct();
                                    gratTag.Description = item.Description + " - " + mDisplayItems.Gratuities.Item[i].TransactionID;
                                    // Gratuity rows are tagged as Expense, so code that branches
                                    // on pType treats them like expenses.
                                    gratTag.pType = CashupTranType.Expense;
                                    gratTag.AccountID = mDisplayItems.Gratuities.Item[i].AccountID;
                                    gratItem.Tag = gratTag;
                                    gratItem.Font = mFont;
                                    gratItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].EffDate) ? String.Empty : mDisplayItems.Gratuities.Item[i].EffDate));
                                    gratItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].BankDate) ? String.Empty : mDisplayItems.Gratuities.Item[i].BankDate));
                                    gratItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].ReservationID) ? String.Empty : mDisplayItems.Gratuities.Item[i].ReservationID));
                                    gratItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].Table) ? String.Empty : mDisplayItems.Gratuities.Item[i].Table));
                                    gratItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Gratuities.Item[i].Invoice) ? String.Empty : mDisplayItems.Gratuities.Item[i].Invoice));
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].ProductName);
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].DescriptionComments);
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].Amount.ToString("0.00"));
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].ForexCurrSymbol + mDisplayItems.Gratuities.Item[i].ForexAmount.ToString("0.00"));
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].Guest);
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].UserName);
                                    gratItem.SubItems.Add(mDisplayItems.Gratuities.Item[i].OriginalUser);
                                    gratItem.ForeColor = Color.Orange;
                                    pItems.Add(gratItem);
                                }
                            }

                            #endregion

                            #region Employee Commission

                            // The match is against the literal "Employee Comissions", character
                            // for character. The header's description must be spelled the same
                            // way, or this block never runs and the header opens empty.
                            if (mDisplayItems.EmployeeCommissions.Item != null && mDisplayItems.EmployeeCommissions.Item.Count > 0 && item.Description == "Employee Comissions")
                            {
                                for (int i = 0; i < mDisplayItems.EmployeeCommissions.Item.Count; i++)
                                {
                                    ListViewItem empCommItem = new ListViewItem("  " +
                                        (string.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].CaptDate) ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].CaptDate));
                                    TagStruct empCommTag = new TagStruct();
                                    empCommTag.Description = item.Description + " - " + mDisplayItems.EmployeeCommissions.Item[i].TransactionID;
                                    // Commission rows are also typed as Expense and drawn orange,
                                    // like gratuities.
                                    empCommTag.pType = CashupTranType.Expense;
                                    empCommTag.AccountID = mDisplayItems.EmployeeCommissions.Item[i].AccountID;
                                    empCommItem.Tag = empCommTag;
                                    empCommItem.Font = mFont;
                                    empCommItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].EffDate) ? String.Empty : mDisplayItems.EmployeeCommissions.Item[i].EffDate));
                                    empCommItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].BankDate) ? String.Empty : mDisplayItems.EmployeeCommissions.Item[i].BankDate));
                                    empCommItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].ReservationID) ? String.Empty : mDisplayItems.EmployeeCommissions.Item[i].ReservationID));
                                    empCommItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].Table) ? String.Empty : mDisplayItems.EmployeeCommissions.Item[i].Table));
                                    empCommItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.EmployeeCommissions.Item[i].Invoice) ? String.Empty : mDisplayItems.EmployeeCommissions.Item[i].Invoice));
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].ProductName);
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].DescriptionComments);
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].Amount.ToString("0.00"));
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].ForexCurrSymbol + mDisplayItems.EmployeeCommissions.Item[i].ForexAmount.ToString("0.00"));
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].Guest);
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].UserName);
                                    empCommItem.SubItems.Add(mDisplayItems.EmployeeCommissions.Item[i].OriginalUser);
                                    empCommItem.ForeColor = Color.Orange;
                                    pItems.Add(empCommItem);
                                }
                            }

                            #endregion

                            #region Posted Sales

                            // Posted Sales rows are typed Charge and drawn dark green like Sales,
                            // but unlike Sales they are added whatever the header's pType is.
                            if (mDisplayItems.PostedSales.Item != null && mDisplayItems.PostedSales.Item.Count > 0 && item.Description == "Posted Sales")
                            {
                                for (int i = 0; i < mDisplayItems.PostedSales.Item.Count; i++)
                                {
                                    ListViewItem sale = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].CaptDate) ? String.Empty : mDisplayItems.PostedSales.Item[i].CaptDate));
                                    TagStruct saleTag = new TagStruct();
                                    saleTag.Description = item.Description + " - " + mDisplayItems.PostedSales.Item[i].TransactionID;
                                    saleTag.pType = CashupTranType.Charge;
                                    saleTag.AccountID = mDisplayItems.PostedSales.Item[i].AccountID;
                                    sale.Tag = saleTag;
                                    sale.Font = mFont;
                                    sale.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].EffDate) ? String.Empty : mDisplayItems.PostedSales.Item[i].EffDate));
                                    sale.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].BankDate) ? String.Empty : mDisplayItems.PostedSales.Item[i].BankDate));
                                    sale.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].ReservationID) ? String.Empty : mDisplayItems.PostedSales.Item[i].ReservationID));
                                    sale.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].Table) ? String.Empty : mDisplayItems.PostedSales.Item[i].Table));
                                    sale.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedSales.Item[i].Invoice) ? String.Empty : mDisplayItems.PostedSales.Item[i].Invoice));
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].ProductName);
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].DescriptionComments);
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].Amount.ToString("0.00"));
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].ForexCurrSymbol + mDisplayItems.PostedSales.Item[i].ForexAmount.ToString("0.00"));
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].Guest);
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].UserName);
                                    sale.SubItems.Add(mDisplayItems.PostedSales.Item[i].OriginalUser);
                                    sale.ForeColor = Color.DarkGreen;
                                    pItems.Add(sale);
                                }
                            }

                            #endregion

                            #region Posted Expenses

                            // Posted Expenses fills the same 13 columns. The tag fields are set in
                            // a different order here, which has no effect on the result.
                            if (mDisplayItems.PostedExpenses.Item != null && mDisplayItems.PostedExpenses.Item.Count > 0 && item.Description == "Posted Expenses")
                            {
                                for (int i = 0; i < mDisplayItems.PostedExpenses.Item.Count; i++)
                                {
                                    ListViewItem expenseItem = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].CaptDate) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].CaptDate));
                                    TagStruct expenseTag = new TagStruct();
                                    expenseTag.Description = item.Description + " - " + mDisplayItems.PostedExpenses.Item[i].TransactionID;
                                    expenseTag.AccountID = mDisplayItems.PostedExpenses.Item[i].AccountID;
                                    expenseTag.pType = CashupTranType.Expense;
                                    expenseItem.Tag = expenseTag;
                                    expenseItem.Font = mFont;
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].EffDate) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].EffDate));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].BankDate) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].BankDate));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].ReservationID) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].ReservationID));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].Table) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].Table));
                                    expenseItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedExpenses.Item[i].Invoice) ? String.Empty : mDisplayItems.PostedExpenses.Item[i].Invoice));
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].ProductName);
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].DescriptionComments);
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].Amount.ToString("0.00"));
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].ForexCurrSymbol + mDisplayItems.PostedExpenses.Item[i].ForexAmount.ToString("0.00"));
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].Guest);
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].UserName);
                                    expenseItem.SubItems.Add(mDisplayItems.PostedExpenses.Item[i].OriginalUser);
                                    expenseItem.ForeColor = Color.Orange;
                                    pItems.Add(expenseItem);
                                }
                            }

                            #endregion

                            #region Posted Payment

                            // Posted Payments is the first payment-type block. Its rows get the
                            // Payment type and are drawn blue, as in the Cash, Payout, Credit
                            // Card, Transfer and Other Total Payment blocks.
                            if (mDisplayItems.PostedPayments.Item != null && mDisplayItems.PostedPayments.Item.Count > 0 && item.Description == "Posted Payments")
                            {
                                for (int i = 0; i < mDisplayItems.PostedPayments.Item.Count; i++)
                                {
                                    ListViewItem paymentItem = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].CaptDate) ? String.Empty : mDisplayItems.PostedPayments.Item[i].CaptDate));
                                    TagStruct paymentTag = new TagStruct();
                                    paymentTag.Description = item.Description + " - " + mDisplayItems.PostedPayments.Item[i].TransactionID;
                                    paymentTag.pType = CashupTranType.Payment;
                                    paymentTag.AccountID = mDisplayItems.PostedPayments.Item[i].AccountID;
                                    paymentItem.Tag = paymentTag;
                                    paymentItem.Font = mFont;
                                    paymentItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].EffDate) ? String.Empty : mDisplayItems.PostedPayments.Item[i].EffDate));
                                    paymentItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].BankDate) ? String.Empty : mDisplayItems.PostedPayments.Item[i].BankDate));
                                    paymentItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].ReservationID) ? String.Empty : mDisplayItems.PostedPayments.Item[i].ReservationID));
                                    paymentItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].Table) ? String.Empty : mDisplayItems.PostedPayments.Item[i].Table));
                                    paymentItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedPayments.Item[i].Invoice) ? String.Empty : mDisplayItems.PostedPayments.Item[i].Invoice));
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].ProductName);
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].DescriptionComments);
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].Amount.ToString("0.00"));
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].ForexCurrSymbol + mDisplayItems.PostedPayments.Item[i].ForexAmount.ToString("0.00"));
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].Guest);
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].UserName);
                                    paymentItem.SubItems.Add(mDisplayItems.PostedPayments.Item[i].OriginalUser);
                                    paymentItem.ForeColor = Color.Blue;
                                    pItems.Add(paymentItem);
                                }
                            }

                            #endregion

                            #region Posted Gratuities

                            // Posted Gratuities are typed Expense and drawn orange, matching the
                            // unposted gratuities block above.
                            if (mDisplayItems.PostedGratuities.Item != null && mDisplayItems.PostedGratuities.Item.Count > 0 && item.Description == "Posted Gratuities")
                            {
                                for (int i = 0; i < mDisplayItems.PostedGratuities.Item.Count; i++)
                                {
                                    ListViewItem gratuity = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].CaptDate) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].CaptDate));
                                    TagStruct gratuityTag = new TagStruct();
                                    gratuityTag.Description = item.Description + " - " + mDisplayItems.PostedGratuities.Item[i].TransactionID;
                                    gratuityTag.pType = CashupTranType.Expense;
                                    gratuityTag.AccountID = mDisplayItems.PostedGratuities.Item[i].AccountID;
                                    gratuity.Tag = gratuityTag;
                                    gratuity.Font = mFont;
                                    gratuity.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].EffDate) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].EffDate));
                                    gratuity.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].BankDate) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].BankDate));
                                    gratuity.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].ReservationID) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].ReservationID));
                                    gratuity.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].Table) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].Table));
                                    gratuity.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.PostedGratuities.Item[i].Invoice) ? String.Empty : mDisplayItems.PostedGratuities.Item[i].Invoice));
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].ProductName);
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].DescriptionComments);
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].Amount.ToString("0.00"));
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].ForexCurrSymbol + mDisplayItems.PostedGratuities.Item[i].ForexAmount.ToString("0.00"));
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].Guest);
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].UserName);
                                    gratuity.SubItems.Add(mDisplayItems.PostedGratuities.Item[i].OriginalUser);
                                    gratuity.ForeColor = Color.Orange;
                                    pItems.Add(gratuity);
                                }
                            }

                            #endregion

                            #region Cash

                            // Cash rows are typed Payment. The tag description takes the form
                            // "Cash - 1042", so selecting "Cash Drawer" or any other header would
                            // not drop them, because the prefix test needs "Cash - " exactly.
                            if (mDisplayItems.Cash.Item != null && mDisplayItems.Cash.Item.Count > 0 && item.Description == "Cash")
                            {
                                for (int i = 0; i < mDisplayItems.Cash.Item.Count; i++)
                                {
                                    ListViewItem cash = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].CaptDate) ? String.Empty : mDisplayItems.Cash.Item[i].CaptDate));
                                    TagStruct cashTag = new TagStruct();
                                    // The transaction id is joined as text. An id with a null
                                    // value leaves a description such as "Cash - ", which still
                                    // carries the prefix that the removal test matches.
                                    cashTag.Description = item.Description + " - " + mDisplayItems.Cash.Item[i].TransactionID;
                                    cashTag.pType = CashupTranType.Payment;
                                    cashTag.AccountID = mDisplayItems.Cash.Item[i].AccountID;
                                    cash.Tag = cashTag;
                                    cash.Font = mFont;
                                    cash.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].EffDate) ? String.Empty : mDisplayItems.Cash.Item[i].EffDate));
                                    cash.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].BankDate) ? String.Empty : mDisplayItems.Cash.Item[i].BankDate));
                                    cash.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].ReservationID) ? String.Empty : mDisplayItems.Cash.Item[i].ReservationID));
                                    cash.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].Table) ? String.Empty : mDisplayItems.Cash.Item[i].Table));
                                    cash.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Cash.Item[i].Invoice) ? String.Empty : mDisplayItems.Cash.Item[i].Invoice));
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].ProductName);
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].DescriptionComments);
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].Amount.ToString("0.00"));
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].ForexCurrSymbol + mDisplayItems.Cash.Item[i].ForexAmount.ToString("0.00"));
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].Guest);
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].UserName);
                                    cash.SubItems.Add(mDisplayItems.Cash.Item[i].OriginalUser);
                                    cash.ForeColor = Color.Blue;
                                    pItems.Add(cash);
                                }
                            }

                            #endregion

                            #region Payout

                            // Payout rows share the Payment type and blue colour with Cash, so
                            // only the tag description's category part distinguishes them.
                            if (mDisplayItems.Payout.Item != null && mDisplayItems.Payout.Item.Count > 0 && item.Description == "Payout")
                            {
                                for (int i = 0; i < mDisplayItems.Payout.Item.Count; i++)
                                {
                                    ListViewItem payout = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].CaptDate) ? String.Empty : mDisplayItems.Payout.Item[i].CaptDate));
                                    TagStruct payoutTag = new TagStruct();
                                    payoutTag.Description = item.Description + " - " + mDisplayItems.Payout.Item[i].TransactionID;
                                    payoutTag.pType = CashupTranType.Payment;
                                    payoutTag.AccountID = mDisplayItems.Payout.Item[i].AccountID;
                                    payout.Tag = payoutTag;
                                    payout.Font = mFont;
                                    payout.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].EffDate) ? String.Empty : mDisplayItems.Payout.Item[i].EffDate));
                                    payout.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].BankDate) ? String.Empty : mDisplayItems.Payout.Item[i].BankDate));
                                    payout.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].ReservationID) ? String.Empty : mDisplayItems.Payout.Item[i].ReservationID));
                                    payout.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].Table) ? String.Empty : mDisplayItems.Payout.Item[i].Table));
                                    payout.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Payout.Item[i].Invoice) ? String.Empty : mDisplayItems.Payout.Item[i].Invoice));
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].ProductName);
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].DescriptionComments);
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].Amount.ToString("0.00"));
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].ForexCurrSymbol + mDisplayItems.Payout.Item[i].ForexAmount.ToString("0.00"));
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].Guest);
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].UserName);
                                    payout.SubItems.Add(mDisplayItems.Payout.Item[i].OriginalUser);
                                    payout.ForeColor = Color.Blue;
                                    pItems.Add(payout);
                                }
                            }

                            #endregion

                            #region Credit Card

                            // Credit Card rows are typed Payment and drawn blue; the description
                            // must be exactly "Credit Card", including the space and capitals.
                            if (mDisplayItems.CreditCard.Item != null && mDisplayItems.CreditCard.Item.Count > 0 && item.Description == "Credit Card")
                            {
                                for (int i = 0; i < mDisplayItems.CreditCard.Item.Count; i++)
                                {
                                    ListViewItem credit = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].CaptDate) ? String.Empty : mDisplayItems.CreditCard.Item[i].CaptDate));
                                    TagStruct creditTag = new TagStruct();
                                    creditTag.Description = item.Description + " - " + mDisplayItems.CreditCard.Item[i].TransactionID;
                                    creditTag.AccountID = mDisplayItems.CreditCard.Item[i].AccountID;
                                    creditTag.pType = CashupTranType.Payment;
                                    credit.Tag = creditTag;
                                    credit.Font = mFont;
                                    credit.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].EffDate) ? String.Empty : mDisplayItems.CreditCard.Item[i].EffDate));
                                    credit.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].BankDate) ? String.Empty : mDisplayItems.CreditCard.Item[i].BankDate));
                                    credit.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].ReservationID) ? String.Empty : mDisplayItems.CreditCard.Item[i].ReservationID));
                                    credit.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].Table) ? String.Empty : mDisplayItems.CreditCard.Item[i].Table));
                                    credit.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.CreditCard.Item[i].Invoice) ? String.Empty : mDisplayItems.CreditCard.Item[i].Invoice));
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].ProductName);
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].DescriptionComments);
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].Amount.ToString("0.00"));
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].ForexCurrSymbol + mDisplayItems.CreditCard.Item[i].ForexAmount.ToString("0.00"));
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].Guest);
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].UserName);
                                    credit.SubItems.Add(mDisplayItems.CreditCard.Item[i].OriginalUser);
                                    credit.ForeColor = Color.Blue;
                                    pItems.Add(credit);
                                }
                            }

                            #endregion

                            #region Transfer

                            // Transfer rows are typed Payment and drawn blue, and are built
                            // exactly like the other payment categories.
                            if (mDisplayItems.Transfer.Item != null && mDisplayItems.Transfer.Item.Count > 0 && item.Description == "Transfer")
                            {
                                for (int i = 0; i < mDisplayItems.Transfer.Item.Count; i++)
                                {
                                    ListViewItem transferItem = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].CaptDate) ? String.Empty : mDisplayItems.Transfer.Item[i].CaptDate));
                                    TagStruct transferTag = new TagStruct();
                                    transferTag.Description = item.Description + " - " + mDisplayItems.Transfer.Item[i].TransactionID;
                                    transferTag.AccountID = mDisplayItems.Transfer.Item[i].AccountID;
                                    transferTag.pType = CashupTranType.Payment;
                                    transferItem.Tag = transferTag;
                                    transferItem.Font = mFont;
                                    transferItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].EffDate) ? String.Empty : mDisplayItems.Transfer.Item[i].EffDate));
                                    transferItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].BankDate) ? String.Empty : mDisplayItems.Transfer.Item[i].BankDate));
                                    transferItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].ReservationID) ? String.Empty : mDisplayItems.Transfer.Item[i].ReservationID));
                                    transferItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].Table) ? String.Empty : mDisplayItems.Transfer.Item[i].Table));
                                    transferItem.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.Transfer.Item[i].Invoice) ? String.Empty : mDisplayItems.Transfer.Item[i].Invoice));
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].ProductName);
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].DescriptionComments);
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].Amount.ToString("0.00"));
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].ForexCurrSymbol + mDisplayItems.Transfer.Item[i].ForexAmount.ToString("0.00"));
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].Guest);
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].UserName);
                                    transferItem.SubItems.Add(mDisplayItems.Transfer.Item[i].OriginalUser);
                                    transferItem.ForeColor = Color.Blue;
                                    pItems.Add(transferItem);
                                }
                            }

                            #endregion

                            #region Other Total Payment

                            // Last of the category blocks. After it the header's expansion is
                            // complete and the loop moves on to the next row of mItems, whose
                            // stale details the prefix test removes.
                            if (mDisplayItems.OtherTotalPayment.Item != null && mDisplayItems.OtherTotalPayment.Item.Count > 0 && item.Description == "Other Total Payment")
                            {
                                for (int i = 0; i < mDisplayItems.OtherTotalPayment.Item.Count; i++)
                                {
                                    // The same two-space first column and 13-column layout apply
                                    // here, so these rows line up under the same headers as every
                                    // other category.
                                    ListViewItem otherTotalPayment = new ListViewItem("  " +
                                        (String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].CaptDate) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].CaptDate));
                                    TagStruct otherTotalTag = new TagStruct();
                                    otherTotalTag.Description = item.Description + " - " + mDisplayItems.OtherTotalPayment.Item[i].TransactionID;
                                    otherTotalTag.AccountID = mDisplayItems.OtherTotalPayment.Item[i].AccountID;
                                    otherTotalTag.pType = CashupTranType.Payment;
                                    otherTotalPayment.Tag = otherTotalTag;
                                    otherTotalPayment.Font = mFont;
                                    otherTotalPayment.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].EffDate) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].EffDate));
                                    otherTotalPayment.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].BankDate) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].BankDate));
                                    otherTotalPayment.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].ReservationID) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].ReservationID));
                                    otherTotalPayment.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].Table) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].Table));
                                    otherTotalPayment.SubItems.Add((String.IsNullOrEmpty(mDisplayItems.OtherTotalPayment.Item[i].Invoice) ? String.Empty : mDisplayItems.OtherTotalPayment.Item[i].Invoice));
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].ProductName);
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].DescriptionComments);
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].Amount.ToString("0.00"));
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].ForexCurrSymbol + mDisplayItems.OtherTotalPayment.Item[i].ForexAmount.ToString("0.00"));
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].Guest);
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].UserName);
                                    otherTotalPayment.SubItems.Add(mDisplayItems.OtherTotalPayment.Item[i].OriginalUser);
                                    otherTotalPayment.ForeColor = Color.Blue;
                                    pItems.Add(otherTotalPayment);
                                }
                            }

                            #endregion

                            #endregion
                        }
                        else
                        {
                            ////get main item
                            cashupItem = lvi;
                            // Only a leading "-" is turned back into "+". A detail row (two
                            // leading spaces) or an empty header is left as is.
                            if (cashupItem.SubItems[0].Text.StartsWith("-"))
                            {
                                // The "-" to "+" change is made on the shared ListViewItem, so the
                                // header shows as collapsed and expands on its next selection.
                                cashupItem.SubItems[0].Text = "+" + cashupItem.SubItems[0].Text.Substring(1);
                            }

                            // The collapsed header is added alone. Its old detail rows come later
                            // in mItems and are filtered out by the prefix test below, so they
                            // disappear from the returned list.
                            pItems.Add(cashupItem);
                        }
                    }
                    else if (!lviTag.Description.StartsWith(item.Description + " - "))
                    {
                        // Kept: headers and rows of every other category. Dropped: rows whose tag
                        // starts with the picked category plus " - ", which are the old details of
                        // that category. This one test serves both paths. When expanding, fresh
                        // rows have already been added, so nothing is duplicated. When collapsing,
                        // the details simply vanish. For example, with "Sales" picked, "Posted
                        // Sales - 9" is kept because it does not start with "Sales - ".
                        pItems.Add(lvi);
                    }
                }
                else
                {
                    // Rows without a tag can't belong to any category, so they are passed through
                    // unchanged and keep their place in the order.
                    pItems.Add(lvi);
                }
            }
        }

        #endregion
    }
}
