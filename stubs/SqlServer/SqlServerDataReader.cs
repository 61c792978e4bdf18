// SQL Server stand-in over SQLite: the data reader, passing SQLite's rows on. A column that is an expression (SUM,
// CAST, a sum of columns, ...) has no declared type in SQLite, and its values come back as Int64, Double or String
// from row to row; such a column's field type is given as Object, so a DataTable filled from the reader keeps each
// value as it is instead of converting every row to the first row's type (12.5 would become 12 in an Int64 column).
// No column is given as a key and every column may be NULL, as SQL Server's reader gives a join without KeyInfo: a
// DataTable filled from a join would otherwise take a table's key as its own and keep one row per key, or refuse the
// NULLs of an outer join in a NOT NULL column.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServer
{
    sealed class SqlServerDataReader : DbDataReader
    {
        readonly SqliteCommand mCommand;
        readonly SqliteDataReader mReader;

        public SqlServerDataReader(SqliteCommand pCommand, SqliteDataReader pReader)
        {
            mCommand = pCommand;
            mReader = pReader;
        }

        public override Type GetFieldType(int pOrdinal)
        {
            return mReader.GetDataTypeName(pOrdinal) == "" ? typeof(object) : mReader.GetFieldType(pOrdinal);
        }

        public override DataTable GetSchemaTable()
        {
            DataTable _schema = mReader.GetSchemaTable();
            _schema.Columns["DataType"].ReadOnly = false;
            _schema.Columns["IsKey"].ReadOnly = false;
            _schema.Columns["IsUnique"].ReadOnly = false;
            _schema.Columns["AllowDBNull"].ReadOnly = false;
            foreach (DataRow _row in _schema.Rows)
            {
                _row["DataType"] = GetFieldType(Convert.ToInt32(_row["ColumnOrdinal"]));
                _row["IsKey"] = false;
                _row["IsUnique"] = false;
                _row["AllowDBNull"] = true;
            }
            return _schema;
        }

        public override void Close()
        {
            mReader.Close();
            mCommand.Dispose();
        }

        public override object this[int pOrdinal] { get { return mReader.GetValue(pOrdinal); } }
        public override object this[string pName] { get { return mReader[pName]; } }
        public override int Depth { get { return mReader.Depth; } }
        public override int FieldCount { get { return mReader.FieldCount; } }
        public override bool HasRows { get { return mReader.HasRows; } }
        public override bool IsClosed { get { return mReader.IsClosed; } }
        public override int RecordsAffected { get { return mReader.RecordsAffected; } }
        public override bool Read() { return mReader.Read(); }
        public override bool NextResult() { return mReader.NextResult(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override string GetName(int pOrdinal) { return mReader.GetName(pOrdinal); }
        public override int GetOrdinal(string pName) { return mReader.GetOrdinal(pName); }
        public override string GetDataTypeName(int pOrdinal) { return mReader.GetDataTypeName(pOrdinal); }
        public override object GetValue(int pOrdinal) { return mReader.GetValue(pOrdinal); }
        public override int GetValues(object[] pValues) { return mReader.GetValues(pValues); }
        public override bool IsDBNull(int pOrdinal) { return mReader.IsDBNull(pOrdinal); }
        public override bool GetBoolean(int pOrdinal) { return mReader.GetBoolean(pOrdinal); }
        public override byte GetByte(int pOrdinal) { return mReader.GetByte(pOrdinal); }
        public override long GetBytes(int pOrdinal, long pOffset, byte[] pBuffer, int pBufferOffset, int pLength) { return mReader.GetBytes(pOrdinal, pOffset, pBuffer, pBufferOffset, pLength); }
        public override char GetChar(int pOrdinal) { return mReader.GetChar(pOrdinal); }
        public override long GetChars(int pOrdinal, long pOffset, char[] pBuffer, int pBufferOffset, int pLength) { return mReader.GetChars(pOrdinal, pOffset, pBuffer, pBufferOffset, pLength); }
        public override DateTime GetDateTime(int pOrdinal) { return mReader.GetDateTime(pOrdinal); }
        public override decimal GetDecimal(int pOrdinal) { return mReader.GetDecimal(pOrdinal); }
        public override double GetDouble(int pOrdinal) { return mReader.GetDouble(pOrdinal); }
        public override float GetFloat(int pOrdinal) { return mReader.GetFloat(pOrdinal); }
        public override Guid GetGuid(int pOrdinal) { return mReader.GetGuid(pOrdinal); }
        public override short GetInt16(int pOrdinal) { return mReader.GetInt16(pOrdinal); }
        public override int GetInt32(int pOrdinal) { return mReader.GetInt32(pOrdinal); }
        public override long GetInt64(int pOrdinal) { return mReader.GetInt64(pOrdinal); }
        public override string GetString(int pOrdinal) { return mReader.GetString(pOrdinal); }
    }
}
