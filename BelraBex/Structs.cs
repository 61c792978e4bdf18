using System;
using System.Collections.Generic;
using System.Data;

namespace BelraBex.Structs
{
    /// <summary>
    /// One named parameter of a query.
    /// </summary>
    public class DBParam
    {
        public string Name { get; set; }
        public DbType DBType { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// The answer of an action: its id, whether it went through, and the text and caption to show.
    /// </summary>
    public struct ResponseStruct
    {
        public int ID { get; set; }
        public bool Result { get; set; }
        public string MessageText { get; set; }
        public string CaptionText { get; set; }
    }

    /// <summary>
    /// The answer of a cash-up confirmation, with the users to cash up.
    /// </summary>
    public struct CashUpResponseStruct
    {
        public int ID { get; set; }
        public List<int> UserIDs { get; set; }
        public bool Result { get; set; }
        public string MessageText { get; set; }
        public string CaptionText { get; set; }
    }

    /// <summary>
    /// The figures of an employee's commission on one cash-up.
    /// </summary>
    public struct EmployeeCommStruct
    {
        public decimal Sales { get; set; }
        public decimal Expenses { get; set; }
        public decimal Commissionable { get; set; }
        public decimal Commission { get; set; }
        public decimal CCFees { get; set; }
        public decimal CommissionDue { get; set; }
    }
}

namespace BelraBex.Structs
{
    /// <summary>
    /// An id with its description, such as a reservation status or a product type.
    /// </summary>
    public struct TypeStruct
    {
        public int TypeID { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A reservation with its balances, as the outstanding balances report lists it. Names are "" when there is none.
    /// </summary>
    public struct OutstandingBalanceReportData
    {
        public int ReservationID { get; set; }
        public string ProductName { get; set; }
        public DateTime DateArrival { get; set; }
        public DateTime DateDepart { get; set; }
        public string GuestName { get; set; }
        public string Company { get; set; }
        public decimal BalanceGuest { get; set; }
        public decimal BalanceCompany { get; set; }
    }
}
