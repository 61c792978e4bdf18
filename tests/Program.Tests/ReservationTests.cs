using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The reservation reports (in-house balances, newly created, no-shows, outstanding balances) through the start, on
    /// the seed data of June 2026.
    /// </summary>
    public class ReservationTests : TestDatabase
    {
        /// <summary>
        /// Runs the report and gives the cells of its rows below the header (row 7), as text, one row an array.
        /// </summary>
        private string[][] report(string pArgs)
        {
            return RowsBelow(Report(pArgs), 7, 12);
        }

        private static string at(int pDay, int pHour)
        {
            return new DateTime(2026, 6, pDay, pHour, 0, 0).ToString();
        }

        private static decimal sum(string[][] pRows, int pCol)
        {
            return pRows.Sum(R => R[pCol] == "" ? 0m : decimal.Parse(R[pCol]));
        }

        [Fact]
        public void InHouseGuestsWithABalanceAreListedWithTotals()
        {
            string[][] _rows = report("in-house-balances");
            string[][] _data = _rows.Take(_rows.Length - 1).ToArray();
            Assert.Equal(new[] { "10001", "Room", "Double room", at(1, 14), at(5, 10), "1500", "0" }, _data.Single(R => R[0] == "10001").Take(7));
            Assert.Equal(new[] { "0", "2400" }, _data.Single(R => R[0] == "10002").Skip(5).Take(2));
            Assert.Equal(new[] { "750", "-750" }, _data.Single(R => R[0] == "10004").Skip(5).Take(2));
            // The settled guest (10003) and guests who are not in house are left out.
            Assert.DoesNotContain(_data, R => new[] { "10003", "10005", "10008" }.Contains(R[0]));
            Assert.Equal(new[] { "Total", sum(_data, 5).ToString(), sum(_data, 6).ToString() }, new[] { _rows.Last()[0], _rows.Last()[5], _rows.Last()[6] });
        }

        [Fact]
        public void NewlyCreatedReservationsShowGuestAndCompanyBalances()
        {
            string[][] _rows = report("newly-created 2026-06-10 2026-06-20");
            Assert.Equal(new[] { "10005", at(20, 14), at(22, 10), "Berg", "2", "2", "Coastline Tours", "-500", "300", "Waiter Ben", "Website", at(10, 11) }, _rows[0]);
            // Created late on the end day, no company: booked by the guest; the status-0 reservation 10007 is left out.
            Assert.Equal(new[] { "10006", "Zulu", "1", "0", "Guest", "0", "0", "Travel agent" }, new[] { 0, 3, 4, 5, 6, 7, 8, 10 }.Select(C => _rows[1][C]));
            Assert.Equal("", _rows[2][0]);
            Assert.Equal(new[] { "Totals:", "-500", "300" }, _rows[3].Skip(6).Take(3));
            Assert.Equal(4, _rows.Length);
        }

        [Fact]
        public void NoShowsArrivingInThePeriodAreListed()
        {
            // 10008 arrives at 14:00 on the last day of the period.
            string[][] _rows = report("no-shows 2026-06-01 2026-06-08");
            Assert.Equal(new[] { "10008", at(8, 14), at(9, 10), "Meyer", "2", "0", "Guest", "900", "0", "Porter Dan", "Website", at(2, 8) }, _rows[0]);
            Assert.Equal(new[] { "Totals:", "900", "0" }, _rows[2].Skip(6).Take(3));
            Assert.Equal(3, _rows.Length);
        }

        [Fact]
        public void OutstandingBalancesOfAStatusLeaveOutBalancesThatCancel()
        {
            string[][] _inHouse = report("outstanding-balances 2026-06-01 2026-06-30 2");
            Assert.Equal(new[] { "10001", "Room", at(1, 14), at(5, 10), "Sipho Dlamini", "<Guest>", "1500", "0", "1500" }, _inHouse[0].Take(9));
            Assert.Equal(new[] { "10002", "Anne Meyer", "Coastline Tours", "0", "2400", "2400" }, new[] { 0, 4, 5, 6, 7, 8 }.Select(C => _inHouse[1][C]));
            // 10004 owes 750 as a guest and -750 as a company, and 10003 nothing: both left out.
            Assert.Equal(new[] { "Totals:", "", "", "", "", "", "1500", "2400", "3900" }, _inHouse[3].Take(9));
            Assert.Equal(4, _inHouse.Length);

            // Confirmed: a no-show is included; balances of opposite sign are added up.
            string[][] _confirmed = report("outstanding-balances 2026-06-01 2026-06-30 1");
            Assert.Equal(new[] { "10008", "10005", "" }, _confirmed.Take(3).Select(R => R[0]));
            Assert.Equal(new[] { "-500", "300", "-200" }, _confirmed[1].Skip(6).Take(3));
            Assert.Equal(new[] { "400", "300", "700" }, _confirmed[3].Skip(6).Take(3));
        }

        [Fact]
        public void AMissingStatusGivesTheUsageLine()
        {
            var _run = Run("report outstanding-balances 2026-06-01 2026-06-30 " + Path.Combine(TempDir, "x.xlsx"));
            Assert.Equal(1, _run.Code);
            Assert.StartsWith("usage:", _run.Output);
        }
    }
}
