using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Diagnostics;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    /// <summary>
    /// Conversions of database values and SQL fragments, row counts and the log.
    /// </summary>
    public static class Utils
    {
        public enum LogType
        {
            SYSTEM
        }

        /// <summary>
        /// An id read from the database; NULL gives -1.
        /// </summary>
        public static int SQLObjectGetId(this object pValue)
        {
            return (pValue == null || pValue is DBNull) ? -1 : Convert.ToInt32(pValue);
        }

        /// <summary>
        /// A text read from the database; NULL gives "".
        /// </summary>
        public static string SQLObjectGetString(this object pValue)
        {
            return (pValue == null || pValue is DBNull) ? "" : Convert.ToString(pValue);
        }

        /// <summary>
        /// An amount read from the database; NULL gives 0.
        /// </summary>
        public static decimal SQLObjectGetDecimal(this object pValue)
        {
            return (pValue == null || pValue is DBNull) ? 0m : Convert.ToDecimal(pValue);
        }

        /// <summary>
        /// A date read from the database; NULL gives SqlDateTime.MinValue.
        /// </summary>
        public static DateTime SQLObjectGetDateTime(this object pValue)
        {
            return (pValue == null || pValue is DBNull) ? SqlDateTime.MinValue.Value : Convert.ToDateTime(pValue);
        }

        /// <summary>
        /// An id as an SQL literal; an id of zero or less is NULL.
        /// </summary>
        public static string SQLSetIdStr(int pID)
        {
            return pID > 0 ? pID.ToString() : "NULL";
        }

        /// <summary>
        /// An id as plain digits, to be put into SQL text.
        /// </summary>
        public static string SQLSetIdParm(int pID)
        {
            return pID.ToString();
        }

        /// <summary>
        /// The T-SQL expression of the date of pField (a column or a parameter) without its time.
        /// </summary>
        public static string SQLSetDateNoTimeStr(string pField)
        {
            return "CONVERT(VARCHAR(10), " + pField + ", 120)";
        }

        /// <summary>
        /// The number of rows of pTable that pWhere selects.
        /// </summary>
        public static int CountRows(string pTable, string pWhere)
        {
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(""))
            {
                _db.CreateCommand("SELECT COUNT(*) FROM " + pTable + " " + pWhere, null);
                using (DbDataReader _dr = _db.ExecuteReader())
                {
                    return _dr.Read() ? _db.SQLGetId(_dr, 0) : 0;
                }
            }
        }

        public static void WriteLog(string pText, LogType pType)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " " + pType + " " + pText);
        }

        public static void WriteLog(Exception pException, LogType pType)
        {
            WriteLog(pException.ToString(), pType);
        }
    }
}
