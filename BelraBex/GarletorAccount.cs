using System.Collections.Generic;
using System.Data;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Names of accounts (SdAccounts).
    /// </summary>
    public class GarletorAccount
    {
        /// <summary>
        /// The account's name; "" for an unknown account.
        /// </summary>
        public static string GetName(int pAccountID)
        {
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@AccountID",
                                   new List<DBParam> { new DBParam { Name = "@AccountID", DBType = DbType.Int32, Value = pAccountID } }));
            return _table.Rows.Count == 0 ? "" : Utils.SQLObjectGetString(_table.Rows[0][0]);
        }
    }

    /// <summary>
    /// The account names under the name the cash-up code uses.
    /// </summary>
    public class SdlAccount : GarletorAccount { }
}
