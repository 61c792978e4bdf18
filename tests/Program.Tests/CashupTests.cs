/*
 * Runs the cash-up commands of the start through Run, checks their exit code and output, and then
 * reads the database with Scalar to see what each command wrote. The expected numbers rest on the
 * seed data: four users, cash-ups 1 and 2 already made with consolidation 1 above them, so the
 * next free cash-up number is 3. A change to the seed moves many of these figures. Some tests also
 * call Cashup's static methods directly on the same data.
 */
using System;
using System.Linq;
using BelraBex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The cash-up jobs of BelraBex.Cashup through the start's commands, on the seed data.
    /// </summary>
    public class CashupTests : TestDatabase
    {
        [Fact]
        public void UsersWithOpenRowsAreListedWithTheirPrompt()
        {
            var _run = Run("cashup-users");
            Assert.Equal(0, _run.Code);
            string[] _lines = Lines(_run.Output);
            Assert.Equal("Outstanding cash-ups: yes", _lines[0]);
            // Each user line is compared only up to its first colon, which ends the number and
            // name; the prompt text follows that colon.
            Assert.Equal(new[] { "1 Anna Manager", "2 Ben Waiter", "3 Cara Barkeeper", "4 Dan Porter" }, _lines.Skip(1).Select(L => L.Substring(0, L.IndexOf(':'))));
            Assert.Contains("cash-up enabled; You have an outstanding cashup Do you want to cashup now ?", _lines[1]);
        }

        [Fact]
        public void CashingUpStampsTheRowsWritesTheFloatAndPostsTheCommission()
        {
            // The arguments are the acting user, the amount counted and the users to cash up. Here
            // Anna cashes herself up with 650 counted and gets the next free number, 3.
            var _run = Run("cashup 1 650 1");
            Assert.Equal(0, _run.Code);
            Assert.StartsWith("The following user will now be cashed-up:\r\nAnna Manager", _run.Output);
            Assert.Contains("Anna Manager: User Successfully Cashed Up, cash-up 3", _run.Output);
            Assert.Equal(13L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SdTransactions WHERE CashUpNumber=3 AND UserID=1")));
            // Transaction 1 gets the same cash-up number as its reversal number.
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT Reversed_CashUpNumber FROM SdTransactions WHERE TransactionID=1")));
            Assert.Equal(500m, Convert.ToDecimal(Scalar("SELECT FloatReceived FROM SXCashUps WHERE CashUpNumber=3")));
            Assert.Equal(650m, Convert.ToDecimal(Scalar("SELECT Total FROM SXCashUps WHERE CashUpNumber=3")));
            // Her float of 500 moves onto the cash-up row, and the user's FloatAmount drops to -1.
            Assert.Equal(-1m, Convert.ToDecimal(Scalar("SELECT FloatAmount FROM SdUsers WHERE UserID=1")));
            // 10% of the POS sales on tabs 2 and 3 (60 + 40).
            Assert.Equal(10m, Convert.ToDecimal(Scalar("SELECT Amount FROM SdTransactions WHERE ExpenseTypeID=21 AND UserID=1")));
            Assert.Equal("User cashed up: Anna Manager", Scalar("SELECT Description FROM SdActivityLog"));
            // With no cash-up number on any row yet, the first cash-up is number 1.
            Scalar("UPDATE SdTransactions SET CashUpNumber=NULL");
            Assert.Contains("Ben Waiter: User Successfully Cashed Up, cash-up 1", Run("cashup 2 0 2").Output);
        }

        [Fact]
        public void CashUpIsRefusedForOpenTablesWithoutTheRightAndWithNothingOpen()
        {
            // Cara (user 3) still has open tables, so the run ends with exit code 1 and gives the
            // reason next to her name.
            var _tables = Run("cashup 1 0 3");
            Assert.Equal(1, _tables.Code);
            Assert.Contains("Cara Barkeeper: not cashed up: Please Close Open tables in pos", _tables.Output);
            // User 2 may not cash up user 1, and that message is the first line of output.
            var _noRight = Run("cashup 2 0 1");
            Assert.Equal(1, _noRight.Code);
            Assert.Equal("The active user may not cash up other users.", Lines(_noRight.Output)[0]);
            // Neither refused run stamped a row, because no number above the seeded 2 appears.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SdTransactions WHERE CashUpNumber > 2")));
            // The first run cashes Dan up; the same run again finds nothing left for him.
            Run("cashup 4 0 4");
            Assert.Contains("Dan Porter: not cashed up: nothing to cash up", Run("cashup 4 0 4").Output);
        }

        [Fact]
        public void SeveralUsersAreConsolidatedIntoOneCashUp()
        {
            // Anna consolidates Ben and Dan. Each gets his own cash-up, 3 and 4, and both are
            // placed in consolidation 2.
            var _run = Run("cashup 1 0 2 4");
            Assert.Equal(0, _run.Code);
            Assert.Contains("Consolidated cash-up 2 of cash-ups 3 (in 2), 4 (in 2) by Anna Manager", _run.Output);
            // Cashup's static methods read the same database the start wrote to.
            Assert.True(Cashup.HasCashupNumber(4));
            Assert.Equal(2, Cashup.GetConsCashUpID(3));
        }

        [Fact]
        public void HistoryListsAllAndSearchesByNumberAndUser()
        {
            // The first line names the user filter, and each further line is one cash-up, with
            // cash-up 2 listed first.
            string[] _all = Lines(Run("cashup-history").Output);
            Assert.Equal("User: < ALL >", _all[0]);
            Assert.StartsWith("2 - ", _all[1]);
            Assert.EndsWith("(Consolidated - 1)  Ben Waiter", _all[1]);
            Assert.Equal(3, _all.Length);
            // A number on its own finds only cash-up 1.
            Assert.Single(Lines(Run("cashup-history 1").Output).Skip(1));
            // A number of -1 leaves the number open and filters by user 2.
            string[] _ben = Lines(Run("cashup-history -1 2").Output);
            Assert.Equal("User: Ben Waiter", _ben[0]);
            Assert.Single(_ben.Skip(1));
            // An unknown user gives exit code 1.
            Assert.Equal(1, Run("cashup-history -1 99").Code);
        }
        [Fact]
        public void ClassicListGivesDetailRowsAndSummaryTotals()
        {
            // A cash-up number of -1 asks for the rows not yet cashed up. 1120 is Anna's open
            // sales 60 + 1000 + 20 plus the 40 posted to reservation 2.
            string _detail = Run("cashup-list 1 -1 detail").Output;
            Assert.StartsWith("Cash Up Anna Manager", _detail);
            Assert.Contains("Room        Double room                     1     1000.00", _detail);
            Assert.Contains("Sales       Total Sales                           1120.00", _detail);
            Assert.Contains("Payments    Total Payments Received              -1400.00", _detail);
            string[] _summary = Lines(Run("cashup-list 1 1 summary").Output);
            Assert.StartsWith("Cash Up 1 - ", _summary[0]);
            Assert.Contains("Sales       Total Sales                             40.00", _summary);
            // A layout other than detail or summary is refused with exit code 1.
            Assert.Equal(1, Run("cashup-list 1 1 both").Code);
        }

        [Fact]
        public void DetailsGiveTheSectionTotalsAndTheRowsOfAHeading()
        {
            string[] _lines = Lines(Run("cashup-details 1 -1 Cash").Output);
            Assert.Contains("Sales                      1120.00", _lines);
            Assert.Contains("Cash On Hand                650.00", _lines);
            Assert.Contains("Balance                    -415.00", _lines);
            // The rows of a heading are the lines after its '-- Cash' line, to the end of the
            // output.
            string[] _rows = _lines.SkipWhile(L => L != "-- Cash").Skip(1).ToArray();
            Assert.Equal(2, _rows.Length);
            // NULL reservation, account and tab: a casual sale; the forex amount comes with its symbol.
            Assert.Contains("Casual Sale", _rows[1]);
            Assert.EndsWith("-150.00 $-10.00", _rows[1]);
        }

        [Fact]
        public void ConsolidatedDetailsCoverTheMembersOrElseAllOpenRows()
        {
            // Consolidation 1 covers cash-ups 1 and 2: 40 + 50 = 90, spread over three sale rows.
            string[] _members = Lines(Run("cashup-details 1 1 Sales consolidated").Output);
            Assert.Contains("Sales                        90.00", _members);
            // SkipWhile keeps the '-- Sales' line itself, hence the 1 taken off the count.
            Assert.Equal(3, _members.SkipWhile(L => L != "-- Sales").Count() - 1);
            // A consolidation without members falls back to the open rows of every user.
            Assert.Contains("Sales                      1205.00", Lines(Run("cashup-details 1 9 Sales consolidated").Output));
        }

        [Fact]
        public void CashOnHandPairsActiveNotesAndCoins()
        {
            // Notes and coins are paired line by line. Once the shorter list runs out, a line
            // holds a single value, here the notes 100 and 200.
            Assert.Equal(new[] { "10        1", "20        2", "50        5", "100", "200" }, Lines(Run("cash-on-hand").Output).Select(L => L.Trim()));
        }
    }
}
