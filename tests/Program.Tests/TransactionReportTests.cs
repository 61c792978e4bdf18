/*
 * Drives the start's "report" command through the base class's Report helper, which writes an
 * .xlsx into the test's temp folder and reopens its first sheet, then reads that sheet back with
 * the private helpers below. Every helper starts from find, which locates the first used row whose
 * column 1 holds an exact label. section and total bracket an in-house section by its caption and
 * the row whose column 10 reads "Total". values reads columns 2-5 of a summary row, and logRows
 * and totals bracket the log between its "TransactionID" header and "Total" row. ours keeps only
 * rows whose column 1 is an id from 11000 to 11999.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The transaction reports of TorteBex.Transactions through the start's "report" command, on the
    /// seed rows of tests/Data/11-transactions.sql (July 2026, ids 11000-11999).
    /// </summary>
    public class TransactionReportTests : TestDatabase
    {
        [Fact]
        public void InHouseTransactionsUpToTheDateAreListedInFourSections()
        {
            // One date fills both ends of the period, as the heading check below shows.
            IXLWorksheet _sheet = Report("in-house 2026-07-12");
            Assert.Equal("Period: 12/07/2026 - 12/07/2026", _sheet.Cell(4, 1).GetString());
            var _products = section(_sheet, "Products");
            // Materialised once because the list is queried many times below.
            var _ours = ours(_products).ToList();
            // Folio 11003 has checked out and 11013 is cancelled; the room nights of the 12th (22:00) count.
            Assert.Equal(new[] { "11001", "11002" }, _ours.Select(R => R.Cell(1).GetString()).Distinct().OrderBy(F => F));
            // Three room-night rows for folio 11001 in column 8.
            Assert.Equal(3, _ours.Count(R => R.Cell(1).GetString() == "11001" && R.Cell(8).GetString() == "Room"));
            // Column 12 is the amount and column 11 the tax in it; the sums fit tax being 15/115
            // of the amount: 5910 × 15 / 115 = 770.87.
            Assert.Equal(5910m, _ours.Sum(R => R.Cell(12).GetValue<decimal>()));
            Assert.Equal(770.87m, _ours.Sum(R => R.Cell(11).GetValue<decimal>()));
            // Single fails if no seed row or more than one has Coffee in column 8.
            IXLRow _coffee = _ours.Single(R => R.Cell(8).GetString() == "Coffee");
            Assert.Equal("Casual Sales", _coffee.Cell(10).GetString());
            Assert.Equal("<Guest>", _coffee.Cell(5).GetString());
            Assert.Equal("Peter Walker", _coffee.Cell(4).GetString());
            Assert.Equal(2, _ours.Count(R => R.Cell(5).GetString() == "Coastal Tours"));
            // section skips rows with an empty column 1, so each total row must equal the sum of
            // its section's rows in both columns.
            foreach (string _name in new[] { "Products", "Levies", "Payments", "Expenses" })
            {
                IXLRow _total = total(_sheet, _name);
                Assert.Equal(section(_sheet, _name).Sum(R => R.Cell(12).GetValue<decimal>()), _total.Cell(12).GetValue<decimal>());
                Assert.Equal(section(_sheet, _name).Sum(R => R.Cell(11).GetValue<decimal>()), _total.Cell(11).GetValue<decimal>());
            }
            // The payments are negative and checked in sheet order, not as a set.
            Assert.Equal(new[] { -1000m, -500m, -1150m }, ours(section(_sheet, "Payments")).Select(R => R.Cell(12).GetValue<decimal>()));
            Assert.Equal(new[] { -100m }, ours(section(_sheet, "Expenses")).Select(R => R.Cell(12).GetValue<decimal>()));
            Assert.Equal(30m, ours(section(_sheet, "Levies")).Sum(R => R.Cell(12).GetValue<decimal>()));
        }

        [Fact]
        public void SummaryByProductTypeTakesTheCategoryOnlyWhenNotByMainCategory()
        {
            // The last argument chooses grouping by main category (true) or by category (false).
            IXLWorksheet _main = Report("by-product-type 2026-07-01 2026-07-31 true");
            Assert.Equal(new object[] { 6, 6000m, 900m, 6900m }, values(_main, "Accommodation"));
            Assert.Equal(new object[] { 6, 139.13m, 20.87m, 160m }, values(_main, "Food and beverage"));
            // Conference is not a label of its own under main categories: its rows fold into Food
            // and beverage, where 2 + 4 = 6 rows and 60 + 100 = 160.
            Assert.Null(find(_main, "Conference"));
            IXLWorksheet _category = Report("by-product-type 2026-07-01 2026-07-31 false");
            Assert.Equal(new object[] { 2, 52.17m, 7.83m, 60m }, values(_category, "Food and beverage"));
            Assert.Equal(new object[] { 4, 86.96m, 13.04m, 100m }, values(_category, "Conference"));
            foreach (IXLWorksheet _sheet in new[] { _main, _category })
            {
                // Grouping changes only how products are split, so the totals agree on both
                // sheets.
                Assert.Equal(new object[] { 12, 6139.13m, 920.87m, 7060m }, values(_sheet, "Total of Products"));
                Assert.Equal(new object[] { 2, 30m, 0m, 30m }, values(_sheet, "Tourism"));
                // Payments by bank date: 11018 is banked on the 16th.
                Assert.Equal(new object[] { 2, -3300m, 0m, -3300m }, values(_sheet, "EFT"));
                Assert.Equal(new object[] { 5, -6100m, 0m, -6100m }, values(_sheet, "Total Payments"));
                // The label ends with a space, and find compares the text exactly.
                Assert.Equal(new object[] { 1, -100m, 0m, -100m }, values(_sheet, "Total Expenses "));
                Assert.Equal(new object[] { 2, -2150m, 0m, -2150m }, values(_sheet, "Deposits Applied"));
                // Column 2 of the four in-house lines; Variance must equal their sum.
                decimal[] _inhouse = new[] { "Charges", "Levies", "Payments", "Expenses" }.Select(L => find(_sheet, L).Cell(2).GetValue<decimal>()).ToArray();
                Assert.Equal(_inhouse.Sum(), find(_sheet, "Variance").Cell(2).GetValue<decimal>());
            }
        }

        [Fact]
        public void SummaryByProductCountsDepositsAppliedByEffectiveAndReceivedByBankDate()
        {
            IXLWorksheet _tenth = Report("by-product 2026-07-01 2026-07-10");
            // Up to the 10th two room nights count: 2 × 1150 = 2300.
            Assert.Equal(new object[] { 2, 2000m, 300m, 2300m }, values(_tenth, "Room - Double room"));
            Assert.Equal(new object[] { 1, -1000m, 0m, -1000m }, values(_tenth, "Deposits Applied"));
            Assert.Equal(new object[] { 2, -2150m, 0m, -2150m }, values(_tenth, "Deposits Received"));
            Assert.Equal(new object[] { 0, 0m, 0m, 0m }, values(_tenth, "Total Expenses "));
            // The caption sits in the row right above "Charges" and carries the end date.
            Assert.Equal("Inhouse Reservations up to and including 10/07/2026", find(_tenth, "Charges").RowAbove().Cell(1).GetString());

            IXLWorksheet _twelfth = Report("by-product 2026-07-01 2026-07-12");
            // Six room nights by the 12th, against two by the 10th.
            Assert.Equal(new object[] { 6, 6000m, 900m, 6900m }, values(_twelfth, "Room - Double room"));
            Assert.Equal(new object[] { 2, 52.17m, 7.83m, 60m }, values(_twelfth, "Coffee"));
            Assert.Equal(new object[] { 4, 86.96m, 13.04m, 100m }, values(_twelfth, "Beer"));
            Assert.Equal(new object[] { 12, 6139.13m, 920.87m, 7060m }, values(_twelfth, "Total of Products"));
            // The in-house balances are cumulative: what the 11th and 12th (until 23:59:59) added.
            Assert.Equal(new[] { 4760m, 15m, -1650m, -100m, 3025m }, new[] { "Charges", "Levies", "Payments", "Expenses", "Variance" }
                         .Select(L => find(_twelfth, L).Cell(2).GetValue<decimal>() - find(_tenth, L).Cell(2).GetValue<decimal>()));
        }

        [Fact]
        public void TransactionLogListsThePeriodOrOneAccountWithCancelledRowsInRed()
        {
            // The last argument is an account id; 0 lists every account.
            IXLWorksheet _all = Report("transactions-log 2026-07-01 2026-07-31 0");
            List<IXLRow> _rows = ours(logRows(_all)).ToList();
            // All 17 seed rows of the month, the cancelled one included.
            Assert.Equal(17, _rows.Count);
            Assert.Equal("11006", _rows[0].Cell(1).GetString());
            IXLRow _cancelled = _rows.Single(R => R.Cell(1).GetString() == "11013");
            // Colours are compared through ToArgb, so only the red, green, blue and alpha values
            // matter.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), _cancelled.Cell(1).Style.Font.FontColor.Color.ToArgb());
            // Columns 13 to 15 of a cancelled row carry who cancelled it, why, and a further id.
            Assert.Equal(new[] { "Anna Manager", "Wrong room", "11099" }, new[] { 13, 14, 15 }.Select(C => _cancelled.Cell(C).GetString()));
            Assert.Equal(1, _rows.Count(R => R.Cell(1).Style.Font.FontColor.Color.ToArgb() == System.Drawing.Color.Red.ToArgb()));
            IXLRow _dollars = _rows.Single(R => R.Cell(1).GetString() == "11008");
            Assert.Equal(-30m, _dollars.Cell(11).GetValue<decimal>());
            // A format that opens with a quoted dollar sign shows the amount in dollars.
            Assert.StartsWith("\"$\"", _dollars.Cell(11).Style.NumberFormat.Format);
            Assert.Equal(new[] { "EFT", "Deposit", "11001", "BNK8400" }, new[] { 5, 6, 7, 16 }.Select(C => _rows[0].Cell(C).GetString()));
            // The totals take the cancelled row too.
            Assert.Equal(new object[] { 927.39m, 940m, -30m }, totals(_all));

            IXLWorksheet _account = Report("transactions-log 2026-07-01 2026-07-31 11001");
            // The order of the rows is part of what is checked.
            Assert.Equal(new[] { "11014", "11009", "11010", "11018" }, logRows(_account).Select(R => R.Cell(1).GetString()));
            Assert.All(logRows(_account), R => Assert.Equal("Coastal Tours", R.Cell(8).GetString()));
            Assert.Equal(new object[] { 300m, -1150m, 0m }, totals(_account));

            // A row with no code keeps its comment and account under their headers.
            Scalar("INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, Quantity, Amount, Tax1, AccountID, Comments) VALUES (11019, '2026-07-20 10:00:00', '2026-07-20 10:00:00', 1, 0, 0, 11001, 'Rate note')");
            // The window from the 20th to the 21st holds only the row just inserted, so Single
            // succeeds.
            IXLRow _note = logRows(Report("transactions-log 2026-07-20 2026-07-21 11001")).Single();
            Assert.Equal(new[] { "", "Rate note", "", "Coastal Tours" }, new[] { 5, 6, 7, 8 }.Select(C => _note.Cell(C).GetString()));
        }

        [Fact]
        public void WrongReportArgumentsGiveTheUsageLine()
        {
            // Each set breaks the command differently: a flag that is neither true nor false, a
            // date not in year-month-day form, and a missing date.
            foreach (string _args in new[] { "by-product-type 2026-07-01 2026-07-31 yes", "transactions-log 2026-07-01 31/07/2026 0", "in-house" })
            {
                // The same path is reused; File.Exists below proves that a failed run writes
                // nothing.
                string _path = Path.Combine(TempDir, "wrong.xlsx");
                var _run = Run("report " + _args + " " + _path);
                Assert.Equal(1, _run.Code);
                Assert.StartsWith("usage: ", _run.Output);
                Assert.False(File.Exists(_path));
            }
        }

        private static IEnumerable<IXLRow> ours(IEnumerable<IXLRow> pRows)
        {
            // Captions, totals and blank cells fail TryParse and drop out, as do ids outside the
            // seed range.
            return pRows.Where(R => int.TryParse(R.Cell(1).GetString(), out int _id) && _id >= 11000 && _id <= 11999);
        }

        private static IXLRow find(IXLWorksheet pSheet, string pLabel)
        {
            // Gives null when no row matches, which the Conference check relies on; callers that
            // go on to read the row would throw instead.
            return pSheet.RowsUsed().FirstOrDefault(R => R.Cell(1).GetString() == pLabel);
        }

        /// <summary>
        /// The rows of an in-house section: between its caption row and its "Total" row.
        /// </summary>
        private static IEnumerable<IXLRow> section(IXLWorksheet pSheet, string pName)
        {
            // The range starts two rows below the caption, skipping the caption and the row under
            // it, and ends just above the section's total row.
            return pSheet.Rows(find(pSheet, pName).RowNumber() + 2, total(pSheet, pName).RowNumber() - 1).Where(R => !R.Cell(1).IsEmpty());
        }

        private static IXLRow total(IXLWorksheet pSheet, string pName)
        {
            // The walk starts at the caption itself and takes the first row below it whose column
            // 10 reads "Total".
            IXLRow _row = find(pSheet, pName);
            while (_row.Cell(10).GetString() != "Total") _row = _row.RowBelow();
            return _row;
        }

        /// <summary>
        /// Quantity, excluding tax, tax and amount of a summary row.
        /// </summary>
        private static object[] values(IXLWorksheet pSheet, string pLabel)
        {
            IXLRow _row = find(pSheet, pLabel);
            // GetValue throws when a cell cannot be read as that type, so a wrong label fails the
            // test at this point.
            return new object[] { _row.Cell(2).GetValue<int>(), _row.Cell(3).GetValue<decimal>(), _row.Cell(4).GetValue<decimal>(), _row.Cell(5).GetValue<decimal>() };
        }

        /// <summary>
        /// The transaction log's rows between the caption row and the totals.
        /// </summary>
        private static IEnumerable<IXLRow> logRows(IXLWorksheet pSheet)
        {
            // Both ends are exclusive: the header row and the totals row are left out.
            return pSheet.Rows(find(pSheet, "TransactionID").RowNumber() + 1, find(pSheet, "Total").RowNumber() - 1);
        }

        private static object[] totals(IXLWorksheet pSheet)
        {
            IXLRow _row = find(pSheet, "Total");
            // Columns 9 to 11 of the totals row; with all accounts they read 927.39, 940 and -30.
            return new object[] { _row.Cell(9).GetValue<decimal>(), _row.Cell(10).GetValue<decimal>(), _row.Cell(11).GetValue<decimal>() };
        }
    }
}
