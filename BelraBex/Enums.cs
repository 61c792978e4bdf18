namespace BelraBex.Enums
{
    /// <summary>
    /// Expense types that the code itself posts. The values are the ExpenseTypeIDs of SdlExpenseTypes.
    /// </summary>
    public enum ExpenseTypeConsts
    {
        EmployeeCommissionPos = 21,
        EmployeeCommissionRes = 22,
        EmployeeCommissionConf = 23
    }

    /// <summary>
    /// Rights a user may be given (SdUserTasks.TaskID).
    /// </summary>
    public enum ExecutableTasks
    {
        CASHUP_OTHERS = 1
    }

    /// <summary>
    /// The rules by which the month end's transactions are exported to the accounting system.
    /// </summary>
    public enum ReportAccountingType
    {
        Financial,
        Management
    }

    public enum ActivityCategory
    {
        System = 0
    }

    public enum TransactionTypes
    {
        Charge = 0,
        Expense = 1,
        Payment = 2
    }

    public enum CashDenominationType
    {
        Note = 0,
        Coin = 1
    }

    /// <summary>
    /// Payment types the code itself tells apart. The values are the PaymentTypeIDs of SdlPaymentTypes:
    /// Cash is the cash bucket of the cash-up, AccountsTransfer its payout bucket (supplier payouts).
    /// </summary>
    public enum PaymentTypes
    {
        Cash = 1,
        AccountsTransfer = 20
    }

    /// <summary>
    /// The kinds of reversal a day end lists: those of products, levies or expenses, or all of them.
    /// </summary>
    public enum ReversalTypes
    {
        Products,
        Levies,
        Expenses,
        All
    }
}

namespace BelraBex.SdlDBEnums
{
    /// <summary>
    /// The status of a reservation (SdReservations.ReservationStatusID, described in SdlReservationStatus).
    /// </summary>
    public enum ReservationStatus
    {
        Unknown = 0,
        CONFIRMED = 1,
        CheckedIn = 2,
        CheckedOut = 3,
        PROVISIONAL = 4,
        CANCELLED = 5
    }
}
