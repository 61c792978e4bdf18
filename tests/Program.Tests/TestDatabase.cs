using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in database made from Database/Schema.sql and tests/Data/*.sql.
    /// </summary>
    public abstract class TestDatabase
    {
        protected static readonly string Root = findRoot(AppDomain.CurrentDomain.BaseDirectory);

        protected TestDatabase()
        {
            string _dir = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            DatabaseHandlers.DatabaseHandler.ConnectionString = "Data Source=" + Path.Combine(_dir, "test.db") + ";Schema=" + Path.Combine(Root, "Database", "Schema.sql")
                                                               + ";Seed=" + Path.Combine(Root, "tests", "Data");
            TempDir = _dir;
        }

        protected string TempDir { get; }

        /// <summary>
        /// Runs the start with pArgs (split at spaces) and gives its exit code and output.
        /// </summary>
        protected static (int Code, string Output) Run(string pArgs)
        {
            StringWriter _out = new StringWriter();
            int _code = ProgramStart.Program.Run(pArgs.Split(' '), _out);
            return (_code, _out.ToString());
        }

        /// <summary>
        /// Runs "report pArgs" into a new .xlsx in TempDir, asserts that it exits with 0 and opens the saved sheet.
        /// </summary>
        protected IXLWorksheet Report(string pArgs)
        {
            string _path = Path.Combine(TempDir, "report-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Assert.Equal(0, Run("report " + pArgs + " " + _path).Code);
            return new XLWorkbook(_path).Worksheet(1);
        }

        /// <summary>
        /// The cells pFrom to pTo of row pRow, as text.
        /// </summary>
        protected static string[] Cells(IXLWorksheet pSheet, int pRow, int pFrom, int pTo)
        {
            return Enumerable.Range(pFrom, pTo - pFrom + 1).Select(C => pSheet.Cell(pRow, C).GetString()).ToArray();
        }

        /// <summary>
        /// The cells of columns 1 to pLastColumn of the used rows below the header row pHeaderRow, as text, one row an array.
        /// </summary>
        protected static string[][] RowsBelow(IXLWorksheet pSheet, int pHeaderRow, int pLastColumn)
        {
            return Enumerable.Range(pHeaderRow + 1, pSheet.LastRowUsed().RowNumber() - pHeaderRow).Select(R => Cells(pSheet, R, 1, pLastColumn)).ToArray();
        }

        /// <summary>
        /// The first value of a query on the test database.
        /// </summary>
        protected static object Scalar(string pSQL)
        {
            var _table = SBase.HelperClass.GetDataSetTable(SBase.HelperClass.GetDataSet1(pSQL, ""));
            return _table.Rows.Count == 0 ? null : _table.Rows[0][0];
        }

        protected static string[] Lines(string pText)
        {
            return pText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(L => L.TrimEnd('\r')).ToArray();
        }

        private static string findRoot(string pDir)
        {
            while (!File.Exists(Path.Combine(pDir, "Database", "Schema.sql")))
            {
                pDir = Path.GetDirectoryName(pDir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return pDir;
        }
    }
}
