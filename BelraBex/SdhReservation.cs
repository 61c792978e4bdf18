/*
 * Three reads on reservations, each a single parameterised query whose values are mapped with the
 * Utils NULL defaults: a reservation's contact, the total of a conference's uncancelled charges,
 * and the rows of the outstanding balances report between two arrival dates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            // A reservation found with a NULL ContactID also yields -1, since SQLObjectGetId maps
            // NULL to -1.
            return _table.Rows.Count == 0 ? -1 : Utils.SQLObjectGetId(_table.Rows[0][0]);
        }

        /// <summary>
        /// The charges (product and levy amounts) posted on the conference and not cancelled; 0 when there are none.
        /// </summary>
        public static decimal CalcChargesOnConference(int pConfReservationID)
        {
            // Rows with neither a ProductID nor a LevyID are left out, as are rows whose
            // Cancel_TransactionID is set.
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT SUM(Amount) FROM SdTransactions WHERE Conf_ReservationID=@ConfReservationID" +
                                   " AND (ProductID IS NOT NULL OR LevyID IS NOT NULL) AND Cancel_TransactionID IS NULL",
                                   new List<DBParam> { new DBParam { Name = "@ConfReservationID", DBType = DbType.Int32, Value = pConfReservationID } }));
            // SUM without GROUP BY always returns one row, so Rows[0] exists; with no matching
            // rows its value is NULL, which reads as 0.
            return Utils.SQLObjectGetDecimal(_table.Rows[0][0]);
        }

        /// <summary>
        /// The active reservations of status pReservationStatus arriving from pStartDate to pEndDate (whole days), with
        /// product, guest, booking company and their stored guest and company balances, in order of arrival.
        /// </summary>
        public static List<OutstandingBalanceReportData> GetOutstandingBalanceReportData(DateTime pStartDate, DateTime pEndDate, int pReservationStatus)
        {
            string _contacts = GarletorCache.GetSharedTableName("SdContacts");
            string _accounts = GarletorCache.GetSharedTableName("SdAccounts");
            // Product, guest and company come from scalar subqueries, so a reservation lacking any
            // of them still appears, with the missing value read as "".
            string _sql = "SELECT R.ReservationID, (SELECT P.Name FROM GarletorProducts P WHERE P.ProductID=R.ProductID), R.DateArrival, R.DateDepart," +
                          " (SELECT ISNULL(C.Firstname,'') + ' ' + ISNULL(C.Lastname,'') FROM " + _contacts + " C WHERE C.ContactID=R.ContactID)," +
                          " (SELECT A.Name FROM " + _accounts + " A WHERE A.AccountID=R.Other_AccountID), R.BalanceGuest, R.BalanceCompany" +
                          " FROM SdReservations R WHERE R.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND R.ReservationStatusID=@StatusID" +
                          " AND R.DateArrival>=@StartDate AND R.DateArrival<=@EndDate ORDER BY R.DateArrival, R.ReservationID";
            // Both bounds are cut to midnight, and the end is then moved a day on and back one
            // second. Whatever time pEndDate carries, arrivals at any time up to 23:59:59 of that
            // day are included.
            List<DBParam> _params = new List<DBParam>
            {
                new DBParam { Name = "@StatusID", DBType = DbType.Int32, Value = pReservationStatus },
                new DBParam { Name = "@StartDate", DBType = DbType.DateTime, Value = pStartDate.Date },
                new DBParam { Name = "@EndDate", DBType = DbType.DateTime, Value = pEndDate.Date.AddDays(1).AddSeconds(-1) }
            };
            // The guest name is first and last name joined by a space, with missing parts as "".
            // Trim removes the stray space: a first name only gives just that name, and neither
            // part gives "".
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet2(_sql, _params)).Rows.Cast<DataRow>()
                   .Select(R => new OutstandingBalanceReportData
                   {
                       ReservationID = Utils.SQLObjectGetId(R[0]), ProductName = Utils.SQLObjectGetString(R[1]), DateArrival = Utils.SQLObjectGetDateTime(R[2]),
                       DateDepart = Utils.SQLObjectGetDateTime(R[3]), GuestName = Utils.SQLObjectGetString(R[4]).Trim(), Company = Utils.SQLObjectGetString(R[5]),
                       BalanceGuest = Utils.SQLObjectGetDecimal(R[6]), BalanceCompany = Utils.SQLObjectGetDecimal(R[7])
                   }).ToList();
        }
    }
}
