// SQL Server stand-in over SQLite: the connection. Its connection string is
// "Data Source=<db file>;Schema=<Database/Schema.sql>;Seed=<folder of *.sql>" (Schema and Seed optional).
// When the db file does not exist yet, Open makes it by running the Schema script and then each Seed/*.sql.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public sealed class SqlServerConnection : DbConnection
    {
        internal readonly SqliteConnection mInner = new SqliteConnection();
        string mConnectionString = "";

        public override string ConnectionString
        {
            get { return mConnectionString; }
            set { mConnectionString = value ?? ""; }
        }

        public override string Database { get { return mInner.Database; } }
        public override string DataSource { get { return mInner.DataSource; } }
        /// <summary>
        /// ServerVersion gives the SQLite engine's version string, whereas SqlConnection gives the
        /// version of the SQL Server instance it is connected to.
        /// </summary>
        public override string ServerVersion { get { return mInner.ServerVersion; } }
        public override ConnectionState State { get { return mInner.State; } }

        public override void Open()
        {
            DbConnectionStringBuilder _builder = new DbConnectionStringBuilder();
            _builder.ConnectionString = mConnectionString;
            string _schema = Take(_builder, "Schema");
            string _seed = Take(_builder, "Seed");
            bool _isNew = !File.Exists(Convert.ToString(_builder["Data Source"]));
            mInner.ConnectionString = _builder.ConnectionString;
            mInner.Open();
            if (_isNew)
            {
                if (_schema != null)
                {
                    RunScript(_schema);
                }
                if (_seed != null)
                {
                    foreach (string _file in Directory.GetFiles(_seed, "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        RunScript(_file);
                    }
                }
            }
        }

        /// <summary>
        /// Runs a T-SQL script batch by batch; batches are split by lines holding only GO. A CREATE PROCEDURE batch is
        /// skipped: the stand-in's procedures are written in C# (SqlServerCommand.Procedures).
        /// </summary>
        void RunScript(string pPath)
        {
            foreach (string _batch in Regex.Split(File.ReadAllText(pPath), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (_batch.Trim() != "" && !Regex.IsMatch(_batch, @"^\s*CREATE\s+PROC", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    using (DbCommand _cmd = CreateCommand())
                    {
                        _cmd.CommandText = _batch;
                        _cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        static string Take(DbConnectionStringBuilder pBuilder, string pKey)
        {
            object _value;
            if (!pBuilder.TryGetValue(pKey, out _value))
            {
                return null;
            }
            pBuilder.Remove(pKey);
            return Convert.ToString(_value);
        }

        public override void Close()
        {
            mInner.Close();
        }

        public override void ChangeDatabase(string pDatabaseName)
        {
            mInner.ChangeDatabase(pDatabaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel pIsolationLevel)
        {
            // The isolation level is ignored and SQLite's default transaction is begun, whereas
            // SqlConnection begins the transaction at the level it is asked for.
            return mInner.BeginTransaction();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlServerCommand { Connection = this };
        }

        protected override void Dispose(bool pDisposing)
        {
            if (pDisposing)
            {
                mInner.Dispose();
            }
            base.Dispose(pDisposing);
        }
    }
}
