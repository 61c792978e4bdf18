using System;
using System.Collections.Generic;

namespace BelraBex.Structs
{
    /// <summary>
    /// What a month end hands to the accounting export: its balances, its transactions and the
    /// GRV invoices received in it.
    /// </summary>
    public struct AccountingExportStruct
    {
        public AccountingBalancesStruct Balances { get; set; }
        public List<AccountingTransStruct> Transactions { get; set; }
        public List<AccountingGRVInvoiceStruct> GRVInvoices { get; set; }
    }

    /// <summary>
    /// The month end itself (SdMonthEnds): when it was closed and the debtor its sales are posted to.
    /// </summary>
    public struct AccountingBalancesStruct
    {
        public DateTime CloseDate { get; set; }
        public string Debtor { get; set; }
    }

    /// <summary>
    /// A transaction of a month end with its GL code. ReconID is the month end it belongs to;
    /// IsReversal marks a transaction of an earlier month end reversed in this one, whose amounts
    /// are given negated. AdjustNegativeAmount, ExcludeFromOthers and IsReFund are read only by the
    /// Management type of the export; the month end's rows don't carry them.
    /// </summary>
    public struct AccountingTransStruct
    {
        public int TransactionID { get; set; }
        public int ReconID { get; set; }
        public bool IsReversal { get; set; }
        public int AccountID { get; set; }
        public int ReservationID { get; set; }
        public int InvoiceID { get; set; }
        public int LevyID { get; set; }
        public int ExpenseTypeID { get; set; }
        public int PaymentTypeID { get; set; }
        public string GLCode { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public decimal TaxAmount { get; set; }
        public double TaxPercentage { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime BankDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool AdjustNegativeAmount { get; set; }
        public bool ExcludeFromOthers { get; set; }
        public bool IsReFund { get; set; }
    }

    /// <summary>
    /// A supplier's GRV invoice (SdGRVInvoices) with its lines.
    /// </summary>
    public struct AccountingGRVInvoiceStruct
    {
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal Discount { get; set; }
        public List<AccountingGRVDetailStruct> Details { get; set; }
    }

    /// <summary>
    /// A line of a GRV invoice (SdGRVInvoiceDetails): the product, its unit price, the units
    /// received and returned, the line's discount and its tax rate.
    /// </summary>
    public struct AccountingGRVDetailStruct
    {
        public int ProductID { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal UnitsReceived { get; set; }
        public decimal UnitsReturned { get; set; }
        public decimal Discount { get; set; }
        public double TaxPercentage { get; set; }
    }
}
