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
    }
}
