/*
 * Holds a new transaction's type, amount, expense type and comments, and writes it to
 * SdTransactions under a key drawn from SdlSequence before the insert. The type is fixed at
 * construction and decides whether the expense type is stored.
 */
using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A new row of SdTransactions: a charge, an expense or a payment.
    /// </summary>
    public class SdhTransaction
    {
        public Enums.TransactionTypes TransactionType { get; private set; }
        public decimal Amount { get; set; }
        public int ExpenseTypeID { get; set; }
        public string Comments { get; set; }
        public int UserID { get; set; }

        public SdhTransaction(Enums.TransactionTypes pTransactionType)
        {
            TransactionType = pTransactionType;
        }

        /// <summary>
        /// Writes the transaction as an open row (no cash-up number) of pUserID, linked to the
        /// reservation, account, POS tab and conference reservation given (-1 for none). Returns its id.
        /// </summary>
        public static int SaveNewTransaction(SdhTransaction pTransaction, int pReservationID, int pAccountID, int pPosTabID, int pConfReservationID, bool pIsNew, int pUserID)
        {
            // The key is drawn first, on its own connection, and the same value is both inserted
            // and returned.
            int _transactionID = SdlSequence.GetNextValue("SdTransactions");
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(""))
            {
                // @UserID and @DateCreated each appear twice in the statement but are added once,
                // being bound by name. The row's user and charging user are therefore the same,
                // and its created and effective dates are the same moment. Quantity is always 1.
                _db.CreateCommand("INSERT INTO SdTransactions (TransactionID,UserID,ChargedByUserID,ExpenseTypeID,Amount,Quantity,Comments,ReservationID,AccountID,PosTabID,Conf_ReservationID,DateCreated,DateEffective) " +
                                  "VALUES (@TransactionID,@UserID,@UserID,@ExpenseTypeID,@Amount,1,@Comments,@ReservationID,@AccountID,@PosTabID,@ConfReservationID,@DateCreated,@DateCreated)", null);
                _db.AddParameter("@TransactionID", DbType.Int32, _transactionID, ParameterDirection.Input);
                _db.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                // Only an expense carries its ExpenseTypeID; for any other type null is passed
                // instead of the property's value.
                _db.AddParameter("@ExpenseTypeID", DbType.Int32, pTransaction.TransactionType == Enums.TransactionTypes.Expense ? (object)pTransaction.ExpenseTypeID : null, ParameterDirection.Input);
                _db.AddParameter("@Amount", DbType.Decimal, pTransaction.Amount, ParameterDirection.Input);
                _db.AddParameter("@Comments", DbType.String, pTransaction.Comments, ParameterDirection.Input);
                _db.AddParameter("@ReservationID", DbType.Int32, idOrNull(pReservationID), ParameterDirection.Input);
                _db.AddParameter("@AccountID", DbType.Int32, idOrNull(pAccountID), ParameterDirection.Input);
                _db.AddParameter("@PosTabID", DbType.Int32, idOrNull(pPosTabID), ParameterDirection.Input);
                _db.AddParameter("@ConfReservationID", DbType.Int32, idOrNull(pConfReservationID), ParameterDirection.Input);
                _db.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                _db.ExecuteNonQuery();
            }
            return _transactionID;
        }

        /// <summary>
        /// Ids of zero or less, such as the -1 that callers pass for no link, become null, so no id
        /// is written for that link.
        /// </summary>
        private static object idOrNull(int pID)
        {
            return pID > 0 ? (object)pID : null;
        }
    }
}
