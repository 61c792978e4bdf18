using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BelraBex.Structs;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    /// <summary>
    /// Runs a query and hands its rows back as a DataSet.
    /// </summary>
    public static class HelperClass
    {
        /// <summary>
        /// Runs pSQL without parameters on the database named pDBName ("" is the default database).
        /// </summary>
        public static DataSet GetDataSet1(string pSQL, string pDBName)
        {
            return getDataSet(pSQL, pDBName, null, CommandType.Text);
        }

        /// <summary>
        /// Runs pSQL on the default database with its parameters bound by name.
        /// </summary>
        public static DataSet GetDataSet2(string pSQL, List<DBParam> pParams)
        {
            return getDataSet(pSQL, "", pParams, CommandType.Text);
        }

        /// <summary>
        /// Runs the stored procedure pProcedure on the default database with its parameters bound by name.
        /// </summary>
        public static DataSet GetDataSetStoredProcedure2(string pProcedure, List<DBParam> pParams)
        {
            return getDataSet(pProcedure, "", pParams, CommandType.StoredProcedure);
        }

        /// <summary>
        /// The first table of the set, or an empty table when the query gave none.
        /// </summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            return (pDataSet != null && pDataSet.Tables.Count > 0) ? pDataSet.Tables[0] : new DataTable();
        }

        private static DataSet getDataSet(string pSQL, string pDBName, List<DBParam> pParams, CommandType pType)
        {
            DataSet _set = new DataSet();
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler(pDBName))
            {
                _db.CreateCommand(pSQL, null);
                ((DatabaseHandler)_db).SetCommandType(pType);
                foreach (DBParam _param in pParams ?? new List<DBParam>())
                {
                    _db.AddParameter(_param.Name, _param.DBType, _param.Value, ParameterDirection.Input);
                }
                using (DbDataReader _dr = _db.ExecuteReader())
                {
                    DataTable _table = new DataTable();
                    _table.Load(_dr);
                    _set.Tables.Add(_table);
                }
            }
            return _set;
        }
    }
}
