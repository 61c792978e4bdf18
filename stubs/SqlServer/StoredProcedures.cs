// SQL Server stand-in over SQLite: the stored procedures of Database/Schema.sql, each as the T-SQL it runs, built from
// the command's parameters (registered in SqlServerCommand.Procedures).
using System;
using System.Data.Common;

namespace SqlServer
{
    static class StoredProcedures
    {
        /// <summary>
        /// CMSReports: the conference functions arriving in the period, cancelled or active (@IsCancelled), with the
        /// optional @WhereStr appended to the filter.
        /// </summary>
        public static string CMSReports(SqlServerCommand pCommand)
        {
            DbParameterCollection _params = pCommand.Parameters;
            string _where = _params.Contains("@WhereStr") ? Convert.ToString(_params["@WhereStr"].Value) : "";
            return "SELECT R.DateArrival, R.Conf_ReservationID, R.Adults, R.ContactID, R.Other_AccountID, R.Responsible_UserID, R.ReservationStatusID, R.CancelReason, R.GroupName,"
                 + " (SELECT T.Name FROM GarletorConferenceTypes T WHERE T.ConferenceTypeID = R.ConferenceTypeID),"
                 + " R.Remarks,"
                 + " (SELECT '-' + prod.Name FROM SdReservations p INNER JOIN GarletorProducts prod ON prod.ProductID = p.ProductID"
                 + " WHERE p.Conf_ReservationID = R.ReservationID AND p.IsConference = 0 AND p.IsConfRoom = 1 ORDER BY p.ReservationID FOR XML PATH('')),"
                 + " R.CancelDate"
                 + " FROM SdReservations R WHERE R.IsConference = 1 AND R.IsActive <> @IsCancelled"
                 + " AND CONVERT(VARCHAR(10), R.DateArrival, 120) >= CONVERT(VARCHAR(10), @DateArrivalStart, 120)"
                 + " AND CONVERT(VARCHAR(10), R.DateArrival, 120) <= CONVERT(VARCHAR(10), @DateArrivalEnd, 120)"
                 + _where
                 + " ORDER BY R.DateArrival, R.Conf_ReservationID";
        }
    }
}
