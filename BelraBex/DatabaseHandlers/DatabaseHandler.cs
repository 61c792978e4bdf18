using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace DatabaseHandlers
{
    /// <summary>
    /// The database layer over System.Data.Common. The provider and the connection string come from
    /// the start's App.config (connection string "Default"); the code does not know which server it is.
    /// </summary>
    public class DatabaseHandler : IDatabase
    {
        /// <summary>
        /// The default connection string, read from App.config. A test may point it at its own database.
        /// </summary>
        public static string ConnectionString = ConfigurationManager.ConnectionStrings["Default"]?.ConnectionString;

        private readonly DbConnection mConnection;
        private DbCommand mCommand;

        private DatabaseHandler(string pDBName)
        {
            ConnectionStringSettings _settings = ConfigurationManager.ConnectionStrings[string.IsNullOrEmpty(pDBName) ? "Default" : pDBName]
                                                 ?? ConfigurationManager.ConnectionStrings["Default"];
            mConnection = DbProviderFactories.GetFactory(_settings.ProviderName).CreateConnection();
            mConnection.ConnectionString = string.IsNullOrEmpty(pDBName) ? ConnectionString : _settings.ConnectionString;
            mConnection.Open();
        }

        /// <summary>
        /// An empty or null database name selects the default database.
        /// </summary>
        public static IDatabase GetDatabaseHandler(string pDBName)
        {
            return new DatabaseHandler(pDBName);
        }

        /// <summary>
        /// The literal of a bit column.
        /// </summary>
        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }

        public void CreateCommand(string pSQL, DbTransaction pTransaction)
        {
            mCommand = mConnection.CreateCommand();
            mCommand.CommandText = pSQL;
            mCommand.Transaction = pTransaction;
        }

        internal void SetCommandType(CommandType pType)
        {
            mCommand.CommandType = pType;
        }

        public void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection)
        {
            DbParameter _param = mCommand.CreateParameter();
            _param.ParameterName = pName;
            _param.DbType = pType;
            _param.Value = pValue ?? DBNull.Value;
            _param.Direction = pDirection;
            mCommand.Parameters.Add(_param);
        }

        public void SetCommandTimeout(int pSeconds)
        {
            mCommand.CommandTimeout = pSeconds;
        }

        public DbDataReader ExecuteReader()
        {
            return mCommand.ExecuteReader();
        }

        public int ExecuteNonQuery()
        {
            return mCommand.ExecuteNonQuery();
        }

        public int SQLGetId(DbDataReader pReader, int pIndex)
        {
            return Utils.SQLObjectGetId(pReader.GetValue(pIndex));
        }

        public string SQLGetString(DbDataReader pReader, int pIndex)
        {
            return Utils.SQLObjectGetString(pReader.GetValue(pIndex));
        }

        public decimal SQLGetDecimal(DbDataReader pReader, int pIndex)
        {
            return Utils.SQLObjectGetDecimal(pReader.GetValue(pIndex));
        }

        public DateTime SQLGetDateTime(DbDataReader pReader, int pIndex)
        {
            return Utils.SQLObjectGetDateTime(pReader.GetValue(pIndex));
        }

        public void Dispose()
        {
            mCommand?.Dispose();
            mConnection.Dispose();
        }
    }
}
