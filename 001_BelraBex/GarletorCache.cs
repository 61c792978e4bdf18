using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The venue's look-up data: users, rights, currencies and expense types. Each call reads the
    /// database, so the answers follow the data.
    /// </summary>
    public class GarletorCache
    {
        /// <summary>
        /// The database that holds the tables shared by several venues (appSetting "SharedDatabase"); none here.
        /// </summary>
        public static string SharedDatabase = ConfigurationManager.AppSettings["SharedDatabase"];

        /// <summary>
        /// The name under which a shared table is reached: the bare name when no shared database is set.
        /// </summary>
        public static string GetSharedTableName(string pTableName)
        {
            return string.IsNullOrEmpty(SharedDatabase) ? pTableName : SharedDatabase + ".dbo." + pTableName;
        }

        /// <summary>
        /// Every user of SdUsers.
        /// </summary>
        public static List<SdlUser> Users
        {
            get
            {
                List<SdlUser> _users = new List<SdlUser>();
                foreach (DataRow _row in HelperClass.GetDataSetTable(HelperClass.GetDataSet1("SELECT * FROM SdUsers ORDER BY UserID", "")).Rows)
                {
                    _users.Add(new SdlUser(_row));
                }
                return _users;
            }
        }

        /// <summary>
        /// Every currency of SdlCurrencies.
        /// </summary>
        public static List<SdhCurrency> Currencies
        {
            get
            {
                return HelperClass.GetDataSetTable(HelperClass.GetDataSet1("SELECT CurrencyID, Symbol FROM SdlCurrencies", "")).Rows.Cast<DataRow>()
                       .Select(R => new SdhCurrency { CurrencyID = Utils.SQLObjectGetId(R[0]), Symbol = Utils.SQLObjectGetString(R[1]) }).ToList();
            }
        }

        /// <summary>
        /// The user with that id, or null.
        /// </summary>
        public static SdlUser GetUserFromUserID(int pUserID)
        {
            return Users.FirstOrDefault(U => U.UserID == pUserID);
        }

        /// <summary>
        /// First name and last name of the user; "" for an unknown user.
        /// </summary>
        public static string UserDisplayName(int pUserID)
        {
            return UserDisplayName(GetUserFromUserID(pUserID));
        }

        public static string UserDisplayName(SdlUser pUser)
        {
            return pUser == null ? "" : (pUser.Firstname + " " + pUser.Lastname).Trim();
        }

        /// <summary>
        /// Whether the user has been given the right pTaskID (Enums.ExecutableTasks).
        /// </summary>
        public static bool UserMayExecute(int pUserID, int pTaskID)
        {
            List<DBParam> _params = new List<DBParam>
            {
                new DBParam { Name = "@UserID", DBType = DbType.Int32, Value = pUserID },
                new DBParam { Name = "@TaskID", DBType = DbType.Int32, Value = pTaskID }
            };
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT UserID FROM SdUserTasks WHERE UserID=@UserID AND TaskID=@TaskID", _params)).Rows.Count > 0;
        }

        /// <summary>
        /// The expense types that are payments, as an SQL list such as "(6)"; "(-1)" when there are none.
        /// </summary>
        public static string GetExpensePayments()
        {
            List<string> _ids = HelperClass.GetDataSetTable(HelperClass.GetDataSet1("SELECT ExpenseTypeID FROM SdlExpenseTypes WHERE IsPayment=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true), "")).Rows
                                .Cast<DataRow>().Select(R => Utils.SQLObjectGetId(R[0]).ToString()).ToList();
            return "(" + (_ids.Count > 0 ? string.Join(",", _ids) : "-1") + ")";
        }

        /// <summary>
        /// The currency with that id in pCurrencies, or null.
        /// </summary>
        public static SdhCurrency GetCurrency(int pCurrencyID, List<SdhCurrency> pCurrencies)
        {
            return pCurrencies?.Find(C => C.CurrencyID == pCurrencyID);
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count == 0;
        }
    }

    /// <summary>
    /// The cache under the name the cash-up code uses.
    /// </summary>
    public class SdlCache : GarletorCache { }
}
