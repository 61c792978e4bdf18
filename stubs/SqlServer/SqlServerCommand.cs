// SQL Server stand-in over SQLite: the command. CommandText is T-SQL; it is translated (TSql) and run on SQLite with
// the @name parameters bound by name. DateTime values are bound as the text yyyy-MM-dd HH:mm:ss, the form the
// DATETIME columns hold. CommandTimeout is kept but not used.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public sealed class SqlServerCommand : DbCommand
    {
        /// <summary>
        /// The stored procedures the stand-in knows, by name (CommandType.StoredProcedure). Each one gives the T-SQL
        /// to run in the procedure's place, from the command and its parameters; that text is translated and bound
        /// like any CommandText. The procedures of Database/Schema.sql are added here.
        /// </summary>
        public static readonly Dictionary<string, Func<SqlServerCommand, string>> Procedures =
            new Dictionary<string, Func<SqlServerCommand, string>>(StringComparer.OrdinalIgnoreCase) { { "CMSReports", StoredProcedures.CMSReports } };

        readonly DbParameterCollection mParameters = new SqliteCommand().Parameters;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return mParameters; } }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand _cmd = Build())
            {
                return _cmd.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (SqliteCommand _cmd = Build())
            {
                return _cmd.ExecuteScalar();
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior pBehavior)
        {
            SqliteCommand _cmd = Build();
            return new SqlServerDataReader(_cmd, _cmd.ExecuteReader(pBehavior));
        }

        /// <summary>
        /// The SQLite command for this command. A batch that starts "Declare @v int = (subquery)" runs the subquery
        /// first; its value is bound as @v for the statements after it, which SQLite runs in order.
        /// </summary>
        SqliteCommand Build()
        {
            string _sql = CommandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                Func<SqlServerCommand, string> _procedure;
                if (!Procedures.TryGetValue(_sql.Trim(), out _procedure))
                {
                    throw new InvalidOperationException("Could not find stored procedure '" + _sql + "'.");
                }
                _sql = _procedure(this);
            }
            Match _declare = Regex.Match(_sql, @"^\s*DECLARE\s+(@\w+)\s+\w+\s*(\([\d\s,]*\))?\s*=\s*\(", RegexOptions.IgnoreCase);
            if (!_declare.Success)
            {
                return ToSqlite(_sql, null);
            }
            int _end = TSql.End(_sql, _declare.Length);
            object _value;
            using (SqliteCommand _cmd = ToSqlite("SELECT " + _sql.Substring(_declare.Length - 1, _end - _declare.Length + 2), null))
            {
                _value = _cmd.ExecuteScalar();
            }
            return ToSqlite(_sql.Substring(_end + 1), new SqliteParameter(_declare.Groups[1].Value, _value));
        }

        SqliteCommand ToSqlite(string pSql, SqliteParameter pVariable)
        {
            SqliteCommand _cmd = new SqliteCommand(TSql.Translate(pSql), ((SqlServerConnection)Connection).mInner, (SqliteTransaction)Transaction);
            foreach (DbParameter _p in mParameters)
            {
                object _value = _p.Value ?? DBNull.Value;
                if (_value is DateTime)
                {
                    _value = ((DateTime)_value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else if (_value is decimal)
                {
                    _value = (double)(decimal)_value;
                }
                _cmd.Parameters.Add(new SqliteParameter(_p.ParameterName.StartsWith("@") ? _p.ParameterName : "@" + _p.ParameterName, _value));
            }
            if (pVariable != null)
            {
                _cmd.Parameters.Add(pVariable);
            }
            return _cmd;
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqliteParameter();
        }
    }
}
