using System.Collections.Generic;
using System.Data;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Reservations (SdReservations).
    /// </summary>
    public class SdhReservation
    {
        /// <summary>
        /// The contact of the reservation; -1 for an unknown reservation.
        /// </summary>
        public static int GetContactID(int pReservationID)
        {
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT ContactID FROM SdReservations WHERE ReservationID=@ReservationID",
                                   new List<DBParam> { new DBParam { Name = "@ReservationID", DBType = DbType.Int32, Value = pReservationID } }));
            return _table.Rows.Count == 0 ? -1 : Utils.SQLObjectGetId(_table.Rows[0][0]);
        }

        /// <summary>
        /// The charges (product and levy amounts) posted on the conference and not cancelled; 0 when there are none.
        /// </summary>
        public static decimal CalcChargesOnConference(int pConfReservationID)
        {
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT SUM(Amount) FROM SdTransactions WHERE Conf_ReservationID=@ConfReservationID" +
                                   " AND (ProductID IS NOT NULL OR LevyID IS NOT NULL) AND Cancel_TransactionID IS NULL",
                                   new List<DBParam> { new DBParam { Name = "@ConfReservationID", DBType = DbType.Int32, Value = pConfReservationID } }));
            return Utils.SQLObjectGetDecimal(_table.Rows[0][0]);
        }
    }
}
