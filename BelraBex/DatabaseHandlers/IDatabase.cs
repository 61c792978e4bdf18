using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    /// <summary>
    /// One connection and one command to the database. Each caller opens its own and disposes it.
    /// The SQLGet* readers turn NULL into -1 for ids, "" for strings, 0 for amounts and
    /// SqlDateTime.MinValue for dates.
    /// </summary>
    public interface IDatabase : IDisposable
    {
        void CreateCommand(string pSQL, DbTransaction pTransaction);
        void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection);
        void SetCommandTimeout(int pSeconds);
        DbDataReader ExecuteReader();
        int ExecuteNonQuery();
        int SQLGetId(DbDataReader pReader, int pIndex);
        string SQLGetString(DbDataReader pReader, int pIndex);
        decimal SQLGetDecimal(DbDataReader pReader, int pIndex);
        DateTime SQLGetDateTime(DbDataReader pReader, int pIndex);
    }
}
