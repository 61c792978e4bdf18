using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Month End export (report month-end) on the seed data of tests/Data/06-monthend.sql.
    /// </summary>
    public class MonthEndTests : TestDatabase
    {
        /// <summary>
        /// Saves the export of pMonthEndID and reads its rows from the header row (row 4) on: Debtor, GL code, GL
        /// description, folio, excl, tax, incl, tax % and total credit, "*" for a bold row and "&gt;" for a grouped one.
        /// </summary>
        private string[] export(string pMonthEndID, out string pSheetName)
        {
            IXLWorksheet _sheet = Report("month-end " + pMonthEndID);
            pSheetName = _sheet.Name;
            return Enumerable.Range(4, _sheet.LastRowUsed().RowNumber() - 3).Select(R => (_sheet.Row(R).OutlineLevel > 0 ? ">" : "") + (_sheet.Cell(R, 1).Style.Font.Bold ? "*" : "")
                       + string.Join("|", new[] { 1, 2, 3, 4, 8, 9, 10, 11, 12 }.Select(C => _sheet.Cell(R, C).GetString()))).ToArray();
        }

        [Fact]
        public void EveryHeadingIsOpenedIntoItsLinesWithTotals()
        {
            string[] _rows = export("6000", out string _name);
            Assert.Equal("27022026Sales183000", _name);
            Assert.Equal(new[]
            {
                "Debtor|GL Code|GL Description|Folio|Excl. Tax|Tax|Incl. Tax|Tax %|Total Credit",
                // Sales at 15 %: two of this month end and 6008 of month end 6001 reversed in it; 6007 of 6001 is not listed.
                "*CASH01|1000|Food sales||250.00|37.50|287.50|15.00|",
                ">  CASH01|1000|Food sales||100.00|15.00|115.00|15.00|",
                ">  CASH01|1000|Food sales||200.00|30.00|230.00|15.00|",
                ">  CASH01|1000|Food sales||-50.00|-7.50|-57.50|15.00|",
                // The zeroed duplicate cancel 6010 is not listed.
                "*CASH01|1000|Food sales||50.00|0.00|50.00|0.00|",
                ">  CASH01|1000|Food sales||50.00|0.00|50.00|0.00|",
                // A levy at 15 % and the credit note giving it back share GL 2200: each keeps its heading and line.
                "*CASH01|2200|Levies||20.00|3.00|23.00|15.00|",
                ">  CASH01|2200|Levies||20.00|3.00|23.00|15.00|",
                "*CASH01|2200|Levies||||-23.00||",
                ">  CASH01|2200|Levies||||-23.00||",
                "*CASH01|5000|Staff meals||||-40.00||",
                ">  CASH01|5000|Staff meals||||-40.00||",
                // Payments received (6009 on the close day after the close as well), payments made (payout without invoice) and the deposit for 28 Feb, all on GL 8400.
                "*CASH01|8400|Bank||||||-425.00",
                ">  CASH01|8400|Bank||||||-345.00",
                ">  CASH01|8400|Bank||||||-80.00",
                "*CASH01|8400|Bank||||||100.00",
                ">  CASH01|8400|Bank||||||100.00",
                "*DEP001|8400|Bank||||||-300.00",
                ">  DEP001|8400|Bank|6000|||||-300.00",
                // GRV headings, one line per supplier with a total: tax in Tax, total in Tax %.
                "*General Expenses||Suppliers|||15.00||115.00|",
                ">||Clean Co|||15.00||115.00|",
                "*C.O.S. Excl. Tax||Suppliers|||0.00||75.00|",
                ">||Fresh Foods|||0.00||75.00|",
                "*C.O.S. Incl. Tax||Suppliers|||6.00||46.00|",
                ">||Fresh Foods|||6.00||46.00|",
                "*Delivery Fee||Suppliers|||0.00||25.00|",
                ">||Fresh Foods|||0.00||25.00|",
                "*Discount||Suppliers|||0.00||-10.00|",
                ">||Fresh Foods|||0.00||-10.00|"
            }, _rows);
        }

        [Fact]
        public void AnUnknownMonthEndGivesTheHeaderOnlyAndAWrongIdTheUsage()
        {
            Assert.Single(export("6999", out string _name));
            Assert.Equal("01011Sales000000", _name);
            var _run = Run("report month-end x " + Path.Combine(TempDir, "x.xlsx"));
            Assert.Equal(1, _run.Code);
            Assert.StartsWith("usage:", _run.Output);
        }
    }
}
