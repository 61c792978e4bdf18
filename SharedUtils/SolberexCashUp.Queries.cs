/*
 * Loads a cash-up's transactions from SdTransactions with one grouped SQL query and turns each row
 * into a CashupItem, with display text for dates, guest, invoice, table and forex, summing the
 * amounts into a DataModel. cashupPayments builds the condition for payments by posting state and
 * payment kind, then calls the full cashupDetails with a bank date column. The short overload
 * calls it with payment and reversal off. The caller's select part fills column 4, and the where
 * part carries the grouping and ordering, so both must match the fixed column positions read
 * below.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SdlBase;
using static BelraBex.Cashup;
using CashupItem = BelraBex.Cashup.TransCashupItem;
using SdhCurrency = BelraBex.SdhCurrency;

namespace SharedUtils
{
    public partial class SolberexCashUp : FormTemplate
    {
        /// <summary>
        ///     Loads the payment transactions of a cashup, filtered by posting state and payment kind
        /// </summary>
        /// <param name="pCashupWhereStr"></param>
        /// <param name="pPosted"></param>
        /// <param name="pPaymentType"></param>
        /// <returns></returns>
        private DataModel cashupPayments(string pCashupWhereStr, bool pPosted, paymentTranType pPaymentType)
        {
            // Becomes column 4 of the query: the payment type's name, or the expense type's name
            // when there is no payment type. Like every select part, it ends in a comma.
            const string selectStr =
                "isnull((SELECT SdlPaymentTypes.Name FROM SdlPaymentTypes WHERE SdlPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID), (SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID)) AS Payment, ";
            // Adds BankDate as column 16, which cashupDetails reads only when this string is not
            // empty.
            const string bankDateStr = ",SdTransactions.BankDate";
            string whereStr;

            if (!pPosted)
            {
                // Unposted payments are rows with a payment type, or with an expense type in the
                // list GetExpensePayments gives. pCashupWhereStr is appended directly, so it must
                // continue the condition with its own connector.
                whereStr = " (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " +
                           SdlCache.GetExpensePayments() + "))" + pCashupWhereStr;
            }
            else
            {
                // Posted payments need a payment type and a POS tab. They also need either a tab
                // with an external reservation or account, or a transaction with its own
                // reservation or account.
                whereStr = "(SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PosTabID IS NOT NULL AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL))))" +
                           pCashupWhereStr;
            }

            // Each kind narrows the payments by payment type id; a kind not listed adds no further
            // condition.
            switch (pPaymentType)
            {
                case paymentTranType.Cash:
                    whereStr += "AND ((SdTransactions.PaymentTypeID=" + ((int)BelraBex.Enums.PaymentTypes.Cash) + "))";
                    break;
                case paymentTranType.PayoutPayments:
                    whereStr += "AND ((SdTransactions.PaymentTypeID IN (" + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + ")))";
                    break;
                case paymentTranType.CreditCard:
                    whereStr += "AND ((SdTransactions.PaymentTypeID IN (" + 2 + "," + 17 + ")))";
                    break;
                case paymentTranType.Transfer:
                    whereStr += "AND ((SdTransactions.PaymentTypeID IN (" + 4 + "," + 8 + "," + 9 +
                                ")) OR (SdTransactions.ExpenseTypeID IN (" + 6 + ")))";
                    break;
                case paymentTranType.OtherTotalPayments:
                    // Excludes each payment type id that the Cash, PayoutPayments, CreditCard and
                    // Transfer cases select. Under SQL's NOT IN, a row with no payment type is
                    // excluded too.
                    whereStr += "AND (SdTransactions.PaymentTypeID NOT IN (" + ((int)BelraBex.Enums.PaymentTypes.Cash) + "," + 2 + "," + 17 + "," +
                                4 + "," + 8 + "," + 9 + "," + ((int)BelraBex.Enums.PaymentTypes.AccountsTransfer) + "))";
                    break;
            }

            // Every non-summed column of the select is grouped, so transactions alike in all of
            // them merge into one row whose Amount and ForexAmount are summed.
            whereStr += " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.PaymentTypeID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.ChargedByUserID";
            whereStr += " ORDER BY SdTransactions.UserID,SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID";

            return cashupDetails(selectStr, whereStr, true, bankDateStr, false);
        }

        private DataModel cashupDetails(string pSelectStr, string pWhereStr, string pBankDateStr = "")
        {
            return cashupDetails(pSelectStr, pWhereStr, false, pBankDateStr, false);
        }

        /// <summary>
        ///     Loads the cashup transactions matching the given select and where parts and totals their amounts
        /// </summary>
        /// <param name="pSelectStr"></param>
        /// <param name="pWhereStr"></param>
        /// <param name="pIsPayment"></param>
        /// <param name="pBankDateStr"></param>
        /// <param name="pReversals"></param>
        /// <returns></returns>
        private DataModel cashupDetails(string pSelectStr, string pWhereStr, bool pIsPayment, string pBankDateStr, bool pReversals = false)
        {
            DataModel result = default(DataModel);
            decimal totalAmount = default(decimal);
            var items = new List<CashupItem>();

            try
            {
                // Columns are read by position: 0 created, 1 effective, 2 reservation, 3 account,
                // 4 from pSelectStr, 5 comments, 6 summed amount, 7 user, 8 Cancel_TransactionID,
                // 9 forex currency, 10 summed forex amount, 11 tab name, 12 first uncancelled
                // invoice, 13 charged-by user, 14 tab's external reservation, 15 transaction id,
                // 16 optional bank date.
                string sql =
                    "SELECT SdTransactions.DateCreated,SdTransactions.DateEffective,SdTransactions.ReservationID,SdTransactions.AccountID," +
                    pSelectStr +
                    "SdTransactions.Comments,SUM(SdTransactions.Amount),SdTransactions.UserID,SdTransactions.Cancel_TransactionID,SdTransactions.ForexCurrencyID,SUM(SdTransactions.ForexAmount),(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=SdTransactions.PosTabID),(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled=" +
                    SdlDB.SQLBoolean(false) +
                    "), SdTransactions.ChargedByUserID,(SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID),SdTransactions.TransactionID" +
                    pBankDateStr + " FROM SdTransactions WHERE " + pWhereStr;

                DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(sql));
                // Currencies are loaded once for the whole query and searched for each row.
                List<SdhCurrency> currencies = SdlDB.DBServer.LoadAllCurrencies();

                foreach (DataRow row in table.Rows)
                {
                    CashupItem item = default(CashupItem);

                    DateTime dateCreated = SdlDB.SQLGetDateTime(row[0]);
                    DateTime dateEffective = SdlDB.SQLGetDateTime(row[1]);
                    int reservationId = SdlDB.SQLGetId(row[2]);
                    int accountId = SdlDB.SQLGetId(row[3]);
                    item.AccountID = accountId;
                    string productName = SdlDB.SQLGetString(row[4]);
                    string comments = SdlDB.SQLGetString(row[5]);
                    decimal amount = SdlDB.SQLGetDecimal(row[6]);
                    // For reversals the summed amount changes sign, so 25.00 becomes -25.00, and
                    // the signed value is what the total adds.
                    item.Amount = pReversals ? amount * decimal.MinusOne : amount;
                    string userName = SdlCache.DisplayName(SdlDB.SQLGetId(row[7]));
                    string tableName = SdlDB.SQLGetString(row[11]);
                    int invoiceId = SdlDB.SQLGetId(row[12]);
                    int chargedByUserId = SdlDB.SQLGetId(row[13]);
                    int externalReservationId = SdlDB.SQLGetId(row[14]);
                    item.TransactionID = SdlDB.SQLGetId(row[15]);

                    string bankDate = "";
                    // Column 16 exists only when a bank date column was requested, so it is read
                    // only then.
                    if (!string.IsNullOrEmpty(pBankDateStr))
                    {
                        bankDate = SdlDB.SQLGetDateTime(row[16]).ToString("yyyy/MM/dd");
                    }

                    string originalUser = string.Empty;
                    if (chargedByUserId > 0)
                    {
                        originalUser = SdlCache.DisplayName(chargedByUserId);
                    }

                    // The capture date uses the current culture's default format, including the
                    // time; the effective date shows only the day, in long form.
                    item.CaptDate = dateCreated.ToString();
                    item.EffDate = dateEffective.Date.ToLongDateString();
                    item.BankDate = bankDate;
                    // An id of zero or less shows as blank text.
                    item.ReservationID = reservationId <= 0 ? "" : reservationId.ToString();
                    item.Table = tableName.Trim();
                    item.Invoice = invoiceId > 0 ? invoiceId.ToString() : "";
                    item.ProductName = productName.Trim();
                    item.DescriptionComments = comments;

                    decimal forexAmount = SdlDB.SQLGetDecimal(row[10]);
                    // Symbol and forex amount are set only for rows with a non-zero forex sum. A
                    // currency not found leaves the symbol empty.
                    if (forexAmount != decimal.Zero)
                    {
                        SdhCurrency currency = SdlCache.GetCurrency(SdlDB.SQLGetId(row[9]), currencies);
                        item.ForexCurrSymbol = currency != null ? currency.Symbol : "";
                        item.ForexAmount = forexAmount;
                    }

                    string guest = string.Empty;
                    // The guest is chosen in order. No reservation, account or external
                    // reservation gives Casual Sale. An own reservation without an external one
                    // gives the contact's title and surname. Any external reservation gives the
                    // tab name. Otherwise the account name is used, so a row with reservation 12
                    // and external reservation 40 shows the tab name.
                    if (reservationId <= 0 && accountId <= 0 && externalReservationId <= 0)
                    {
                        guest = "Casual Sale";
                    }
                    else if (reservationId > 0 && externalReservationId <= 0)
                    {
                        guest = SdlDB.DBServer.GetContactTitleSurname(SdlDB.DBServer.GetContactID(reservationId));
                    }
                    else if (externalReservationId > 0)
                    {
                        guest = tableName.Trim();
                    }
                    else if (accountId > 0)
                    {
                        guest = SdlDB.DBServer.GetAccountName(accountId);
                    }

                    item.Guest = guest;
                    item.UserName = userName;
                    item.OriginalUser = originalUser;

                    totalAmount += item.Amount;
                    items.Add(item);
                }

                result.TotalAmount = totalAmount;
                result.Item = items;
            }
            catch (Exception ex)
            {
                // Any failure in the query or row handling is rethrown with the original as inner
                // exception, so no partly filled DataModel is returned.
                throw new Exception("Could not load cashup transactions", ex);
            }

            return result;
        }
    }
}
