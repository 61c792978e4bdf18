using System;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The transactions of one day end (sales recon, SdSalesRecon) as the accounting export takes
    /// them. Each Get...SQLWhere gives " WHERE &lt;condition&gt;" on SdTransactions: one WHERE, no
    /// subquery, columns named SdTransactions.&lt;column&gt;, so the caller may append " AND ...",
    /// GROUP BY or ORDER BY, strip the WHERE or rename the table.
    /// </summary>
    public class GarletorPastelExport
    {
        /// <summary>
        /// The export of day end pReconID of pReconDate. The day end's rows carry its number in
        /// SalesReconID; rows of earlier day ends reversed in it carry it in Reversed_SalesReconID.
        /// </summary>
        public GarletorPastelExport(int pReconID, DateTime pReconDate, bool pDayEnd)
        {
            RecondID = pReconID;
        }

        /// <summary>
        /// The day end (SalesReconID) of this export.
        /// </summary>
        public int RecondID { get; }

        /// <summary>
        /// The day end's charges (product rows).
        /// </summary>
        public string GetChargesSQLWhere()
        {
            return getWhere("SdTransactions.ProductID IS NOT NULL");
        }

        /// <summary>
        /// The day end's levy rows.
        /// </summary>
        public string GetLeviesSQLWhere()
        {
            return getWhere("SdTransactions.LevyID IS NOT NULL");
        }

        /// <summary>
        /// The day end's expense (cost of sales) rows.
        /// </summary>
        public string GetExpensesSQLWhere()
        {
            return getWhere("SdTransactions.ExpenseTypeID IS NOT NULL");
        }

        /// <summary>
        /// The day end's payment rows.
        /// </summary>
        public string GetPaymentsSQLWhere()
        {
            return getWhere("SdTransactions.PaymentTypeID IS NOT NULL");
        }

        /// <summary>
        /// The rows of earlier day ends that were reversed (cancelled or corrected) in this day end.
        /// </summary>
        public string GetReversalsSQLWhere()
        {
            return " WHERE (SdTransactions.Reversed_SalesReconID = " + Utils.SQLSetIdParm(RecondID) + ")";
        }

        private string getWhere(string pCondition)
        {
            return " WHERE (SdTransactions.SalesReconID = " + Utils.SQLSetIdParm(RecondID) + " AND " + pCondition + ")";
        }
    }
}
