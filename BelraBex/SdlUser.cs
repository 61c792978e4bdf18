/*
 * Builds a user from a row of SdUsers holding its float and commission settings, and writes only
 * the float settings back.
 */
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A user of SdUsers, with the float and the commission settings of the cash-up.
    /// </summary>
    public class SdlUser
    {
        public int UserID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool FloatControl { get; set; }
        public decimal FloatAmount { get; set; }
        public decimal CommPercOnPosSales { get; set; }
        public decimal CommPercOnAccomSales { get; set; }
        public decimal CommPercOnConfSales { get; set; }
        public decimal CommDeductCCPerc { get; set; }
        public bool CommCalculateExclTaxes { get; set; }
        public bool CommInclResExtras { get; set; }
        public bool CommInclConfExtras { get; set; }

        /// <summary>
        /// The row must contain every column read here by name, or the DataRow indexer throws. A
        /// flag is set only when its column reads as 1: a bit column's true converts to 1, while
        /// NULL reads as -1 and gives false.
        /// </summary>
        public SdlUser(DataRow pRow)
        {
            UserID = Utils.SQLObjectGetId(pRow["UserID"]);
            Firstname = Utils.SQLObjectGetString(pRow["Firstname"]);
            Lastname = Utils.SQLObjectGetString(pRow["Lastname"]);
            FloatControl = Utils.SQLObjectGetId(pRow["FloatControl"]) == 1;
            // A NULL float amount or commission figure reads as 0.
            FloatAmount = Utils.SQLObjectGetDecimal(pRow["FloatAmount"]);
            CommPercOnPosSales = Utils.SQLObjectGetDecimal(pRow["CommPercOnPosSales"]);
            CommPercOnAccomSales = Utils.SQLObjectGetDecimal(pRow["CommPercOnAccomSales"]);
            CommPercOnConfSales = Utils.SQLObjectGetDecimal(pRow["CommPercOnConfSales"]);
            CommDeductCCPerc = Utils.SQLObjectGetDecimal(pRow["CommDeductCCPerc"]);
            CommCalculateExclTaxes = Utils.SQLObjectGetId(pRow["CommCalculateExclTaxes"]) == 1;
            CommInclResExtras = Utils.SQLObjectGetId(pRow["CommInclResExtras"]) == 1;
            CommInclConfExtras = Utils.SQLObjectGetId(pRow["CommInclConfExtras"]) == 1;
        }

        /// <summary>
        /// Writes the user's float back to SdUsers.
        /// </summary>
        public void Save()
        {
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(""))
            {
                // Only FloatControl and FloatAmount are written, and the name and commission
                // settings stay as stored. A UserID with no row updates nothing.
                _db.CreateCommand("UPDATE SdUsers SET FloatControl=@FloatControl, FloatAmount=@FloatAmount WHERE UserID=@UserID", null);
                _db.AddParameter("@FloatControl", DbType.Boolean, FloatControl, ParameterDirection.Input);
                _db.AddParameter("@FloatAmount", DbType.Decimal, FloatAmount, ParameterDirection.Input);
                _db.AddParameter("@UserID", DbType.Int32, UserID, ParameterDirection.Input);
                _db.ExecuteNonQuery();
            }
        }
    }
}
