/*
 * Appends one row to SdActivityLog for each AddActivity call, keyed by the next SdlSequence value
 * for that table and stamped with the current time.
 */
using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The log of what users did (SdActivityLog).
    /// </summary>
    public class SdlActivityLog
    {
        public static void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pLinkID, int pUserID)
        {
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(""))
            {
                _db.CreateCommand("INSERT INTO SdActivityLog (ActivityID,Description,CategoryID,LinkID,UserID,DateCreated) VALUES (@ActivityID,@Description,@CategoryID,@LinkID,@UserID,@DateCreated)", null);
                // The key is taken from SdlSequence on a separate connection while this command is
                // being built.
                _db.AddParameter("@ActivityID", DbType.Int32, SdlSequence.GetNextValue("SdActivityLog"), ParameterDirection.Input);
                _db.AddParameter("@Description", DbType.String, pDescription, ParameterDirection.Input);
                // The category is stored as its enum's integer value.
                _db.AddParameter("@CategoryID", DbType.Int32, (int)pCategory, ParameterDirection.Input);
                // pLinkID is written as given, so -1 or 0 is stored as that number, not as NULL.
                _db.AddParameter("@LinkID", DbType.Int32, pLinkID, ParameterDirection.Input);
                _db.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                _db.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                _db.ExecuteNonQuery();
            }
        }
    }
}
