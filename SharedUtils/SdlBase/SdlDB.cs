using System;
using System.Collections.Generic;
using System.Data;
using BelraBex;
using DatabaseHandlers;
using SBase;

namespace SdlBase
{
    /// <summary>
    /// The data layer under the names the cash-up window uses: each member forwards to
    /// DatabaseHandler, HelperClass, Utils and the BelraBex look-ups.
    /// </summary>
    public static class SdlDB
    {
        public static readonly Server DBServer = new Server();

        public static string SQLBoolean(bool pValue) { return DatabaseHandler.SQLBoolean(pValue); }
        public static DataTable GetDataSetTable(DataSet pDataSet) { return HelperClass.GetDataSetTable(pDataSet); }
        public static int SQLGetId(object pValue) { return Utils.SQLObjectGetId(pValue); }
        public static string SQLGetString(object pValue) { return Utils.SQLObjectGetString(pValue); }
        public static decimal SQLGetDecimal(object pValue) { return Utils.SQLObjectGetDecimal(pValue); }
        public static DateTime SQLGetDateTime(object pValue) { return Utils.SQLObjectGetDateTime(pValue); }

        /// <summary>
        /// The queries and look-ups of the default database.
        /// </summary>
        public class Server
        {
            public DataSet GetDataSet1(string pSQL) { return HelperClass.GetDataSet1(pSQL, ""); }
            public List<SdhCurrency> LoadAllCurrencies() { return GarletorCache.Currencies; }
            public int GetContactID(int pReservationID) { return SdhReservation.GetContactID(pReservationID); }
            public string GetContactTitleSurname(int pContactID) { return GarletorContact.GetTitleSurname(pContactID); }
            public string GetAccountName(int pAccountID) { return GarletorAccount.GetName(pAccountID); }
        }
    }

    /// <summary>
    /// The cache under the name and the members the cash-up window uses.
    /// </summary>
    public class SdlCache : BelraBex.SdlCache
    {
        public static string DisplayName(int pUserID) { return UserDisplayName(pUserID); }
    }
}
