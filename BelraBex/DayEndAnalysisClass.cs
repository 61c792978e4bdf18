using System;
using System.Collections.Generic;
using System.Linq;
using BelraBex.Enums;
using BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// The accounting summary of a month end: one heading a GL code and kind, which the export
    /// opens into its detail lines.
    /// </summary>
    public class DayEndAnalysisClass
    {
        #region Public Methods

        /// <summary>
        /// The collapsed headings of the month end, each with a Debtor starting with "+" and the
        /// totals of the lines it opens into: sales (and levies) per GL code and tax %, with excl,
        /// tax and incl; expenses per GL code, incl only; payments received, payments made (payouts,
        /// type 20, on no invoice) and deposits (effective after the close date) per GL code, as
        /// total credit; then the GRV headings General Expenses, C.O.S. Excl. Tax, C.O.S. Incl. Tax,
        /// Delivery Fee and Discount whose total is not zero, with the tax in Tax and the total in
        /// Tax %, as on their supplier lines. The headings follow the Financial rules, the type the
        /// export passes: only the transactions of this month end and its reversals count.
        /// </summary>
        public static AccountingSummaryExportModel AccountingSummaryExportPrintReport(AccountingExportStruct pData, int pMonthEndID, ReportAccountingType pType)
        {
            AccountingSummaryExportModel _model = new AccountingSummaryExportModel { Rows = new List<AccountingSummaryExportRow>() };
            string _depositCode = GarletorCache.ActiveVenue.PastelDepositCode;

            var _groups = pData.Transactions.Where(T => T.ReconID == pMonthEndID || T.IsReversal)
                          .GroupBy(T => getTag(T, pData.Balances.CloseDate))
                          .OrderBy(G => G.Key.IsPayment ? (G.Key.IsPaymentMade ? 3 : G.Key.IsDeposit ? 4 : 2) : G.Key.IsExpense ? 1 : 0)
                          .ThenBy(G => G.Key.GLCode).ThenByDescending(G => G.Key.TaxPercentage);
            foreach (var _group in _groups)
            {
                AccountingSummaryExportRow _row = new AccountingSummaryExportRow
                {
                    Tag = _group.Key, GLCode = _group.Key.GLCode, GLDescription = _group.First().Description,
                    Debtor = "+" + (_group.Key.IsDeposit && !string.IsNullOrEmpty(_depositCode) ? _depositCode : pData.Balances.Debtor)
                };
                decimal _amount = _group.Sum(T => T.Amount);
                if (_group.Key.IsPayment)
                {
                    _row.TotalCredit = _amount.ToString("0.00");
                }
                else if (_group.Key.IsExpense)
                {
                    _row.InclTax = _amount.ToString("0.00");
                }
                else
                {
                    decimal _tax = _group.Sum(T => T.TaxAmount);
                    _row.ExclTax = (_amount - _tax).ToString("0.00");
                    _row.Tax = _tax.ToString("0.00");
                    _row.InclTax = _amount.ToString("0.00");
                    _row.TaxPercentage = _group.Key.TaxPercentage.ToString("0.00");
                }
                _model.Rows.Add(_row);
            }

            foreach (string _heading in new[] { "General Expenses", "C.O.S. Excl. Tax", "C.O.S. Incl. Tax", "Delivery Fee", "Discount" })
            {
                decimal _balance = 0;
                decimal _tax = 0;
                foreach (AccountingGRVInvoiceStruct _invoice in pData.GRVInvoices)
                {
                    if (_heading == "Delivery Fee")
                    {
                        _balance += _invoice.DeliveryFee;
                        continue;
                    }
                    if (_heading == "Discount")
                    {
                        _balance += _invoice.Discount;
                        continue;
                    }
                    foreach (AccountingGRVDetailStruct _detail in _invoice.Details)
                    {
                        // General expenses and taxed cost of sales count inclusive of tax, zero-rated cost of sales exclusive.
                        decimal _cost = _detail.UnitPrice * (_detail.UnitsReceived - _detail.UnitsReturned) + _detail.Discount;
                        decimal _costVat = _cost * (decimal)((100 + _detail.TaxPercentage) / 100);
                        bool _general = GarletorCache.IsGeneralExpense(_detail.ProductID);
                        if (_heading == "General Expenses" && _general || _heading == "C.O.S. Incl. Tax" && !_general && _detail.TaxPercentage != 0)
                        {
                            _balance += _costVat;
                            _tax += _costVat - _cost;
                        }
                        else if (_heading == "C.O.S. Excl. Tax" && !_general && _detail.TaxPercentage == 0)
                        {
                            _balance += _cost;
                        }
                    }
                }
                if (_balance != 0)
                {
                    _model.Rows.Add(new AccountingSummaryExportRow
                    {
                        Tag = new TagStruct { GLCode = "Suppliers" }, Debtor = "+" + _heading, GLDescription = "Suppliers",
                        Tax = _tax.ToString("0.00"), TaxPercentage = _balance.ToString("0.00")
                    });
                }
            }
            return _model;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The heading a transaction falls under, with the flags the export matches lines on.
        /// </summary>
        private static TagStruct getTag(AccountingTransStruct pTran, DateTime pCloseDate)
        {
            TagStruct _tag = new TagStruct { GLCode = pTran.GLCode };
            if (pTran.PaymentTypeID > 0)
            {
                _tag.IsPayment = true;
                _tag.IsDeposit = pCloseDate < pTran.EffectiveDate.Date;
                _tag.IsPaymentMade = pTran.PaymentTypeID == (int)PaymentTypes.AccountsTransfer && pTran.InvoiceID <= 0;
            }
            else if (pTran.ExpenseTypeID > 0)
            {
                _tag.IsExpense = true;
                _tag.IsExpenseSection = pTran.ExpenseTypeID != 24;
            }
            else
            {
                _tag.IsSalesSection = pTran.LevyID <= 0;
                _tag.TaxPercentage = pTran.TaxPercentage;
            }
            return _tag;
        }

        #endregion

        #region Nested Types

        public class AccountingSummaryExportModel
        {
            public List<AccountingSummaryExportRow> Rows { get; set; }
        }

        /// <summary>
        /// A row of the accounting summary as the sheet shows it; a Debtor starting with "+" is a
        /// collapsed heading, "-" an open one.
        /// </summary>
        [Serializable]
        public class AccountingSummaryExportRow
        {
            public string Debtor { get; set; }
            public string GLCode { get; set; }
            public string GLDescription { get; set; }
            public string Folio { get; set; }
            public string EffectiveDate { get; set; }
            public string BankDate { get; set; }
            public string CaptureDate { get; set; }
            public string ExclTax { get; set; }
            public string Tax { get; set; }
            public string InclTax { get; set; }
            public string TaxPercentage { get; set; }
            public string TotalCredit { get; set; }
            public TagStruct Tag { get; set; }
        }

        /// <summary>
        /// What a row of the summary stands for: its GL code, tax % and kind, and for a detail line
        /// the transaction or supplier and the heading (Parent) it was opened from. isPayment is
        /// IsPayment under the other name.
        /// </summary>
        [Serializable]
        public struct TagStruct
        {
            public string GLCode { get; set; }
            public double TaxPercentage { get; set; }
            public bool IsSalesSection { get; set; }
            public bool IsExpenseSection { get; set; }
            public bool IsExpense { get; set; }
            public bool ExcludeOthers { get; set; }
            public bool IsPayment { get; set; }
            public bool isPayment => IsPayment;
            public bool IsDeposit { get; set; }
            public bool IsPaymentMade { get; set; }
            public bool IsInvoiced { get; set; }
            public int TransactionID { get; set; }
            public int ReservationID { get; set; }
            public int AccountID { get; set; }
            public string SupplierName { get; set; }
            public string Parent { get; set; }
        }

        #endregion
    }
}
