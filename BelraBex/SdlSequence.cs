using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The keys of the tables whose rows the code numbers itself (SdSequences).
    /// </summary>
    public class SdlSequence
    {
        /// <summary>
        /// The next key of pTableName: one more than the last one handed out, 1 for a table not yet numbered.
        /// </summary>
        public static int GetNextValue(string pTableName)
        {
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(""))
            {
                _db.CreateCommand("UPDATE SdSequences SET LastValue=LastValue+1 WHERE TableName=@TableName", null);
                _db.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                if (_db.ExecuteNonQuery() == 0)
                {
                    _db.CreateCommand("INSERT INTO SdSequences (TableName,LastValue) VALUES (@TableName,1)", null);
                    _db.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                    _db.ExecuteNonQuery();
                }
                _db.CreateCommand("SELECT LastValue FROM SdSequences WHERE TableName=@TableName", null);
                _db.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                using (DbDataReader _dr = _db.ExecuteReader())
                {
                    _dr.Read();
                    return _db.SQLGetId(_dr, 0);
                }
            }
        }
    }
}
