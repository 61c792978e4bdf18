/*
 * Loads the cash denominations as a list of type and value pairs, either all of them or only the
 * active ones.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A note or coin of the local currency (SdlCashDenominations).
    /// </summary>
    public class SdlCashDenominations
    {
        public int CashDenominationType { get; set; }
        public decimal Value { get; set; }

        public List<SdlCashDenominations> LoadAll(bool pIncludeInActive)
        {
            // Without pIncludeInActive only rows with IsActive true are read. There is no ORDER
            // BY, so the list comes in whatever order the database returns.
            string _sql = "SELECT CashDenominationType, Value FROM SdlCashDenominations" +
                          (pIncludeInActive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true));
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet1(_sql, "")).Rows.Cast<DataRow>()
                   .Select(R => new SdlCashDenominations { CashDenominationType = Utils.SQLObjectGetId(R[0]), Value = Utils.SQLObjectGetDecimal(R[1]) }).ToList();
        }
    }
}
