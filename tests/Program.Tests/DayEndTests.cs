/*
 * Checks the day end report for day ends 5001 and 5002 in its summarised and detailed forms. Rows
 * are found by their label or transaction id in a given column, not by fixed row numbers, so the
 * checks hold if sections grow or shrink. The private helper rows scans the used rows for an exact
 * text match, row requires exactly one match, and cells reads a column range as rounded numbers.
 * The reversal test also reads SdTransactions through Scalar, after the report has run, to see
 * what the run wrote back.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Day End report (TorteBex.Day_End.DayEnd) through `report day-end`, on the day ends 5001 and 5002 of
    /// tests/Data/05-dayend.sql.
    /// </summary>
    public class DayEndTests : TestDatabase
    {
        [Fact]
        public void SummarisedTotalsEachSectionAndSplitsReceiptsFromSupplierPayouts()
        {
            // In the summarised sheet column 1 holds the label and columns 2 to 5 hold the count
            // and three amounts, the last being the sum of the two before it: 39.13 + 5.87 = 45.0.
            IXLWorksheet _sheet = Report("day-end 5001 summarised");
            Assert.Equal(new object[] { 3.0, 39.13, 5.87, 45.0 }, cells(row(_sheet, 1, "Coffee Cappuccino"), 2, 5));
            Assert.Equal(new object[] { 6.0, 104.35, 15.65, 120.0 }, cells(row(_sheet, 1, "Total Sales (Charges)"), 2, 5));
            Assert.Equal(new object[] { 1.0, 20.0, 0.0, 20.0 }, cells(row(_sheet, 1, "Total Levies"), 2, 5));
            Assert.Equal(new object[] { 2.0, -30.0, 0.0, -30.0 }, cells(row(_sheet, 1, "Total Cost of Sales (Expenses)"), 2, 5));
            // Receipts: cash, card and the transfer that settles an invoice; the other transfer is a supplier payout.
            IXLRow[] _payout = rows(_sheet, 1, "Payout");
            Assert.Equal(new object[] { 2.0, -140.0, 0.0, -140.0 }, cells(row(_sheet, 1, "Cash"), 2, 5));
            Assert.Equal(new object[] { 1.0, -60.0, 0.0, -60.0 }, cells(_payout[0], 2, 5));
            Assert.Equal(new object[] { 1.0, 80.0, 0.0, 80.0 }, cells(_payout[1], 2, 5));
            // Only the first Total Receipts row is checked, since the label is not required to be
            // unique here.
            Assert.Equal(-250.0, rows(_sheet, 1, "Total Receipts")[0].Cell(5).GetDouble());
            // The cash and transfer receipts' balance, before the first other receipt.
            Assert.Equal(new object[] { -200.0, "Credit Card" }, new object[] { row(_sheet, 3, "Cash Balance").Cell(5).GetDouble(), row(_sheet, 3, "Cash Balance").RowBelow().Cell(1).GetString() });
            // Last picks the final Cash Total row when several appear; labels are in column 10 and
            // values in column 12.
            Assert.Equal(-140.0, rows(_sheet, 10, "Cash Total").Last().Cell(12).GetDouble());
            // The -60 here equals -140 + 80 from the Cash row and the second Payout row.
            Assert.Equal(-60.0, row(_sheet, 10, "Cash Balance").Cell(12).GetDouble());
            // Columns 10 to 12 of the Day End Total row: -75.65 + 15.65 = -60.
            Assert.Equal(new object[] { -75.65, 15.65, -60.0 }, cells(row(_sheet, 9, "Day End Total"), 10, 12));

            // An unknown mode makes the start fail with exit code 1 and print the usage line.
            var _wrong = Run("report day-end 5001 brief " + Path.Combine(TempDir, "x.xlsx"));
            Assert.Equal(1, _wrong.Code);
            Assert.StartsWith("usage:", _wrong.Output);
        }

        [Fact]
        public void DetailedListsTheLinesUnderTheirSectionsGroupedByUser()
        {
            // In the detailed sheet each line row carries its transaction id in column 1.
            IXLWorksheet _sheet = Report("day-end 5001 detailed");
            IXLRow _levy = row(_sheet, 1, "5004");
            Assert.Equal(new[] { "Tourism", "Tourism levy", "5001", "Brown Peter", "Harbour Group" }, Enumerable.Range(4, 5).Select(C => _levy.Cell(C).GetString()));
            Assert.Equal(new object[] { 104.35, 15.65, 120.0 }, cells(row(_sheet, 9, "Total Sales (Charges)"), 10, 12));
            // Receipts by user (the rows without one first), each user with a subtotal and a cash total.
            IXLRow _dan = row(_sheet, 1, "5011");
            // The three rows from 5008 down are 5008, 5009, 5007, not in id order, and a blank row
            // follows them.
            Assert.Equal(new[] { "5008", "5009", "5007", "" }, Enumerable.Range(0, 4).Select(I => row(_sheet, 1, "5008").RowBelow(I).Cell(1).GetString()));
            // Four and two rows above Dan's first line sit the subtotal and cash total of the
            // group before it.
            Assert.Equal(new object[] { -210.0, -100.0 }, new object[] { _dan.RowAbove(4).Cell(12).GetDouble(), _dan.RowAbove(2).Cell(12).GetDouble() });
            Assert.Equal(new object[] { "Porter Dan", "Manager Anna", "Porter Dan", "Cash Total", -40.0 },
                         new object[] { _dan.Cell(14).GetString(), _dan.Cell(15).GetString(), _dan.RowBelow().Cell(14).GetString(), _dan.RowBelow(3).Cell(10).GetString(), _dan.RowBelow(3).Cell(12).GetDouble() });
            // Rows inside a user's group have outline level 1; the row after the group's cash
            // total drops back to 0.
            Assert.Equal(new[] { 1, 1, 0 }, new[] { _dan.RowAbove(4), _dan.RowBelow(3), _dan.RowBelow(4) }.Select(R => R.OutlineLevel));
            Assert.Equal("Invoice 5001", row(_sheet, 1, "5009").Cell(5).GetString());
            Assert.Equal("Fresh produce", row(_sheet, 1, "5010").Cell(5).GetString());
            Assert.Equal(XLColor.Red, row(_sheet, 1, "5003").Cell(1).Style.Font.FontColor);
            Assert.Equal(new object[] { -250.0, 0.0, -250.0 }, cells(rows(_sheet, 9, "Total Receipts")[0], 10, 12));
            Assert.Equal(-60.0, row(_sheet, 10, "Cash Balance").Cell(12).GetDouble());
            Assert.Equal(new object[] { -75.65, 15.65, -60.0 }, cells(row(_sheet, 9, "Day End Total"), 10, 12));
        }

        [Fact]
        public void ReversalsOfThePreviousDayEndOffsetTheirOriginalsAndDuplicatedCancelsAreZeroed()
        {
            // Running the report on 5002 updates SdTransactions, so the Scalar reads below must
            // come after it.
            IXLWorksheet _sheet = Report("day-end 5002 summarised");
            // CheckReversals zeroed 5032, the second cancel of 5030; 5031, the one 5030 links back to, stays.
            Assert.Equal(0m, Convert.ToDecimal(Scalar("SELECT Amount FROM SdTransactions WHERE TransactionID=5032")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT ExcludeMonthEnds FROM SdTransactions WHERE TransactionID=5032")));
            Assert.Equal(-25m, Convert.ToDecimal(Scalar("SELECT Amount FROM SdTransactions WHERE TransactionID=5031")));
            Assert.Equal(new object[] { 4.0, 21.74, 3.26, 25.0 }, cells(row(_sheet, 1, "Beer Draught"), 2, 5));
            // Coffee 5003 and cash 5011 of day end 5001 were reversed in 5002.
            IXLRow _reversal = row(_sheet, 1, "Reversals - Sales (Charges)").RowBelow();
            // The reversal mirrors the original with negative amounts: -13.04 + -1.96 = -15.
            Assert.Equal(new object[] { "Coffee Cappuccino", 1.0, -13.04, -1.96, -15.0 }, new object[] { _reversal.Cell(1).GetString() }.Concat(cells(_reversal, 2, 5)));
            // The Cash row's columns still add up: -25 + 40 = 15.
            Assert.Equal(new object[] { 1.0, -25.0, 40.0, 15.0 }, cells(row(_sheet, 1, "Cash"), 2, 5));
            Assert.Equal(40.0, row(_sheet, 1, "5011").Cell(12).GetDouble());
            Assert.Equal(15.0, row(_sheet, 10, "Cash Balance").Cell(12).GetDouble());
            // 23.7 + 1.3 = 25.
            Assert.Equal(new object[] { 23.7, 1.3, 25.0 }, cells(row(_sheet, 9, "Day End Total"), 10, 12));

            // The same day end again, in detailed form.
            _sheet = Report("day-end 5002 detailed");
            Assert.Equal(0.0, row(_sheet, 1, "5032").Cell(12).GetDouble());
            // Column 4 gives the name of each reversed original line.
            Assert.Equal(new[] { "Cash", "Coffee Cappuccino" }, new[] { "5011", "5003" }.Select(T => row(_sheet, 1, T).Cell(4).GetString()));
            // 5011 carries no change date: its Date Changed cell is blank.
            Assert.Equal("", row(_sheet, 1, "5011").Cell(18).GetString());
            // 26.96 + -1.96 = 25.
            Assert.Equal(new object[] { 26.96, -1.96, 25.0 }, cells(row(_sheet, 9, "Total Corrections/Reversals"), 10, 12));
            // A day end without supplier payouts groups only that section's zero subtotal rows.
            Assert.Equal(0, row(_sheet, 1, "Sales (Charges)").OutlineLevel);
            Assert.Equal(new object[] { 23.7, 1.3, 25.0 }, cells(row(_sheet, 9, "Day End Total"), 10, 12));
        }

        private static IXLRow[] rows(IXLWorksheet pSheet, int pCol, string pText)
        {
            // Matches are exact and in sheet order; no match gives an empty array.
            return pSheet.RowsUsed().Where(R => R.Cell(pCol).GetString() == pText).ToArray();
        }

        /// <summary>
        /// The only row with pText in column pCol.
        /// </summary>
        private static IXLRow row(IXLWorksheet pSheet, int pCol, string pText)
        {
            // Assert.Single fails the test on zero or several matches.
            return Assert.Single(rows(pSheet, pCol, pText));
        }

        private static object[] cells(IXLRow pRow, int pFrom, int pTo)
        {
            // pTo is inclusive, so 2 to 5 gives four cells; values are rounded to two places and
            // boxed so they compare with object arrays of doubles.
            return Enumerable.Range(pFrom, pTo - pFrom + 1).Select(C => (object)Math.Round(pRow.Cell(C).GetDouble(), 2)).ToArray();
        }
    }
}
