/*
 * Gathers one month end's data for the accounting export in three queries that share the same
 * @MonthEndID parameter list: the month end's close date and debtor, its transactions with a GL
 * code and an invoice each, and its GRV invoices with their lines. The transaction pass signs each
 * row by whether it is reversed in this month end. The GRV pass folds a flat joined result back
 * into invoices with detail lists, and relies on the ORDER BY to keep each invoice's rows
 * together.
 */
using System.Collections.Generic;
using System.Data;
using BelraBex.Enums;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The month ends (SdMonthEnds) and what they hand to the accounting system.
    /// </summary>
    public class GarletorMonthEnds
    {
        /// <summary>
        /// The month end pMonthEndID for the accounting export: its close date and debtor, its
        /// transactions (those of the month end and those of earlier month ends reversed in it, less
        /// those the day end excluded from month ends) with their GL codes and invoices, and its GRV
        /// invoices with their lines. An unknown month end gives no rows. The rows are the same for
        /// both types; the export applies pType.
        /// </summary>
        public static AccountingExportStruct GetAcountingSummaryData(ReportAccountingType pType, int pMonthEndID)
        {
            // Both lists start empty, so the caller gets empty lists rather than nulls when a
            // query finds nothing.
            AccountingExportStruct _data = new AccountingExportStruct { Transactions = new List<AccountingTransStruct>(), GRVInvoices = new List<AccountingGRVInvoiceStruct>() };
            List<DBParam> _params = new List<DBParam> { new DBParam { Name = "@MonthEndID", DBType = DbType.Int32, Value = pMonthEndID } };

            // With no such month end the loop does not run and Balances keeps its default value;
            // were several rows returned, the last would win.
            foreach (DataRow _row in HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT CloseDate, Debtor FROM SdMonthEnds WHERE MonthEndID=@MonthEndID", _params)).Rows)
            {
                _data.Balances = new AccountingBalancesStruct { CloseDate = _row[0].SQLObjectGetDateTime(), Debtor = _row[1].SQLObjectGetString() };
            }

            // The GL code is the lowest GLCodeID whose product, levy, expense type or payment type
            // matches the transaction's; a transaction matching none gets "" for code and
            // description through the LEFT JOIN and the NULL handling of SQLObjectGetString.
            string _sql = "SELECT T.TransactionID, T.MonthEndID, T.Reversed_MonthEndID, T.AccountID, T.ReservationID, T.LevyID, T.ExpenseTypeID, T.PaymentTypeID, " +
                          "G.GLAccount, G.Description, T.Amount, T.Tax1, T.TaxPercentage, T.DateEffective, T.BankDate, T.DateCreated, " +
                          "(SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND X.IsCancelled=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ") " +
                          "FROM SdTransactions T LEFT JOIN GarletorGLCodes G ON G.GLCodeID=(SELECT TOP 1 C.GLCodeID FROM GarletorGLCodes C WHERE C.ProductID=T.ProductID " +
                          "OR C.LevyID=T.LevyID OR C.ExpenseTypeID=T.ExpenseTypeID OR C.PaymentTypeID=T.PaymentTypeID ORDER BY C.GLCodeID) " +
                          "WHERE (T.MonthEndID=@MonthEndID OR T.Reversed_MonthEndID=@MonthEndID) AND T.ExcludeMonthEnds=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " ORDER BY T.TransactionID";
            foreach (DataRow _row in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(_sql, _params)).Rows)
            {
                // A row counts as a reversal when this month end is its Reversed_MonthEndID, and
                // its amount and tax are then negated: an amount of 100 with tax of 15 is exported
                // as -100 and -15.
                bool _reversal = _row[2].SQLObjectGetId() == pMonthEndID;
                // NULL ids read as -1 and NULL amounts as 0, so a transaction with no uncancelled
                // invoice link gets InvoiceID -1.
                _data.Transactions.Add(new AccountingTransStruct
                {
                    TransactionID = _row[0].SQLObjectGetId(), ReconID = _row[1].SQLObjectGetId(), IsReversal = _reversal, AccountID = _row[3].SQLObjectGetId(),
                    ReservationID = _row[4].SQLObjectGetId(), LevyID = _row[5].SQLObjectGetId(), ExpenseTypeID = _row[6].SQLObjectGetId(), PaymentTypeID = _row[7].SQLObjectGetId(),
                    GLCode = _row[8].SQLObjectGetString(), Description = _row[9].SQLObjectGetString(),
                    Amount = _reversal ? -_row[10].SQLObjectGetDecimal() : _row[10].SQLObjectGetDecimal(), TaxAmount = _reversal ? -_row[11].SQLObjectGetDecimal() : _row[11].SQLObjectGetDecimal(),
                    TaxPercentage = (double)_row[12].SQLObjectGetDecimal(), EffectiveDate = _row[13].SQLObjectGetDateTime(), BankDate = _row[14].SQLObjectGetDateTime(),
                    CreatedDate = _row[15].SQLObjectGetDateTime(), InvoiceID = _row[16].SQLObjectGetId()
                });
            }

            // An invoice whose supplier is not found in the accounts table keeps a blank
            // SupplierName through the LEFT JOIN.
            _sql = "SELECT I.GRVInvoiceID, A.Name, I.Amount, I.DeliveryFee, I.Discount, D.ProductID, D.UnitPrice, D.UnitsReceived, D.UnitsReturned, D.Discount, D.TaxPercentage " +
                   "FROM SdGRVInvoices I LEFT JOIN " + GarletorCache.GetSharedTableName("SdAccounts") + " A ON A.AccountID=I.SupplierID " +
                   "LEFT JOIN SdGRVInvoiceDetails D ON D.GRVInvoiceID=I.GRVInvoiceID WHERE I.MonthEndID=@MonthEndID ORDER BY I.GRVInvoiceID, D.GRVInvoiceDetailID";
            // Holds the id of the invoice being filled; -1 makes the first row open a new invoice.
            int _invoiceID = -1;
            foreach (DataRow _row in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(_sql, _params)).Rows)
            {
                // A row with a different id than the last opens a new invoice. For example, rows
                // with ids 7, 7, 9 give invoice 7 with two lines and invoice 9 with one.
                if (_row[0].SQLObjectGetId() != _invoiceID)
                {
                    _invoiceID = _row[0].SQLObjectGetId();
                    _data.GRVInvoices.Add(new AccountingGRVInvoiceStruct
                    {
                        SupplierName = _row[1].SQLObjectGetString(), Amount = _row[2].SQLObjectGetDecimal(), DeliveryFee = _row[3].SQLObjectGetDecimal(),
                        Discount = _row[4].SQLObjectGetDecimal(), Details = new List<AccountingGRVDetailStruct>()
                    });
                }
                // An invoice without details still gets one joined row, with a NULL ProductID that
                // reads as -1, so it is added with an empty Details list instead of a blank line.
                if (_row[5].SQLObjectGetId() > 0)
                {
                    // The detail goes to the last invoice added, which is the one whose id this
                    // row carries.
                    _data.GRVInvoices[_data.GRVInvoices.Count - 1].Details.Add(new AccountingGRVDetailStruct
                    {
                        ProductID = _row[5].SQLObjectGetId(), UnitPrice = _row[6].SQLObjectGetDecimal(), UnitsReceived = _row[7].SQLObjectGetDecimal(),
                        UnitsReturned = _row[8].SQLObjectGetDecimal(), Discount = _row[9].SQLObjectGetDecimal(), TaxPercentage = (double)_row[10].SQLObjectGetDecimal()
                    });
                }
            }
            return _data;
        }
    }
}
