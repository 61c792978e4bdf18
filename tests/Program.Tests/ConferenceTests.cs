using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The conference reports (cancelled functions, function forecast) through the start, on the seed data of May 2026.
    /// </summary>
    public class ConferenceTests : TestDatabase
    {
        /// <summary>
        /// Runs the report and gives the used cells of its rows below the header (row 5), as text, one row an array.
        /// </summary>
        private string[][] report(string pArgs)
        {
            return RowsBelow(Report(pArgs), 5, 13);
        }

        private static string at(int pDay, int pHour)
        {
            return new DateTime(2026, 5, pDay, pHour, 0, 0).ToString();
        }

        [Fact]
        public void CancelledFunctionsListInactiveFunctionsWithReasonCoordinatorAndVenues()
        {
            string[][] _rows = report("cancelled-functions 2026-05-01 2026-05-31");
            Assert.Equal(new[] { at(16, 15), "9003", "Spring Wedding", "Wedding", "80", "John Smith", "Acme Travel", "Ben Waiter", "Confirmed", "02/05/2026", "Date moved", "Deposit refunded", "Hall and Foyer" }, _rows[0]);
            Assert.Equal(new[] { at(28, 11), "9007", "Product Launch", "Conference", "40", "Unknown", "<Guest>", "Unknown", "Provisional", "20/05/2026", "Budget cut", "", "" }, _rows[1]);
            // Active functions and the inactive one whose status is Cancelled (9005) are left out.
            Assert.Equal(2, _rows.Length);
            // The end date takes in the whole of its day.
            Assert.Equal(new[] { "9003" }, report("cancelled-functions 2026-05-01 2026-05-16").Select(R => R[1]));
        }

        [Fact]
        public void ForecastPerVenueListsTheLinesOfConfirmedAndProvisionalFunctions()
        {
            string[][] _rows = report("function-forecast 2026-05-01 2026-05-20 false 1");
            Assert.Equal(new[] { at(10, 8), at(10, 12), "9001", "Annual Conference", "Foyer", "Conference", "120", "Lerato Mokoena", "Bright Events", "Anna Manager", "Confirmed", "Lunch on both days", "" },
                         _rows.Single(R => R[4] == "Foyer"));
            // A line that is no room shows its own remarks.
            Assert.Equal("Hired in", _rows.Single(R => R[4] == "Projector")[11]);
            Assert.Equal(new[] { at(20, 14), at(20, 17), "9002", "Sales Workshop", "Boardroom", "Workshop", "25", "Tom Baker", "<Guest>", "Unknown", "Provisional", "", "" }, _rows[3]);
            Assert.Equal(new[] { "Hall", "Foyer", "Projector", "Boardroom" }.OrderBy(V => V), _rows.Select(R => R[4]).OrderBy(V => V));
            // The out-of-service rooms belong to the charges layout only.
            Assert.Equal(_rows.Select(R => R[4]).OrderBy(V => V), report("function-forecast 2026-05-01 2026-05-20 true 1").Select(R => R[4]).OrderBy(V => V));
        }

        [Fact]
        public void ForecastOfConfirmedAndProvisionalFunctionsShowsChargesAndTheirTotal()
        {
            string[][] _rows = report("function-forecast 2026-05-01 2026-05-20 false 0");
            Assert.Equal(new[] { at(10, 9), "9001", "Annual Conference", "Conference", "120", "Lerato Mokoena", "Bright Events", "Anna Manager", "Confirmed", "1200", "Lunch on both days", "Hall and Foyer", "" }, _rows[0]);
            Assert.Equal(new[] { "9002", "850.5", "Boardroom" }, new[] { _rows[1][1], _rows[1][9], _rows[1][11] });
            Assert.Equal(new[] { "Total", "2050.5" }, _rows[2].Skip(8).Take(2));
            Assert.Equal(3, _rows.Length);

            string[][] _withOutOfService = report("function-forecast 2026-05-01 2026-05-20 true 0");
            Assert.Equal(new[] { at(12, 7), "9006", "Out of service", "Unspecified", "0", "Unknown", "<Guest>", "Dan Porter", "Cancelled", "0", "Floor sanding", "Hall", "" }, _withOutOfService[2]);
            Assert.Equal(new[] { "Total", "2050.5" }, _withOutOfService[3].Skip(8).Take(2));
        }

        [Fact]
        public void ForecastOfAnotherStatusListsEveryActiveFunctionWithoutTotal()
        {
            string[][] _rows = report("function-forecast 2026-05-01 2026-05-20 false 2");
            Assert.Equal(new[] { "9004", "9001", "9002" }, _rows.Select(R => R[1]));
            // A function without name or type shows the fallback texts; one without pax shows 0.
            Assert.Equal(new[] { "Unknown", "Unspecified", "0", "Checked out", "400" }, new[] { _rows[0][2], _rows[0][3], _rows[0][4], _rows[0][8], _rows[0][9] });
            Assert.Equal(new[] { "9004", "9001", "9002", "9006" }, report("function-forecast 2026-05-01 2026-05-20 true 2").Select(R => R[1]));
        }

        [Fact]
        public void WrongArgumentsGiveTheUsageLine()
        {
            string _path = Path.Combine(TempDir, "wrong.xlsx");
            var _run = Run("report function-forecast 2026-05-01 2026-05-20 0 false " + _path);
            Assert.Equal(1, _run.Code);
            Assert.StartsWith("usage:", _run.Output);
            Assert.False(File.Exists(_path));
        }
    }
}
