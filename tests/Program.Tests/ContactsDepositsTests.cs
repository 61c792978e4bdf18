using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The contacts report and the deposits close report through the start, on the August 2026 rows of
    /// tests/Data/12-contacts-deposits.sql. Contacts without a range see every issue's contacts, so only the rows with
    /// ids 12000-12999 are checked.
    /// </summary>
    public class ContactsDepositsTests : TestDatabase
    {
        /// <summary>
        /// The first names of this contacts, in the report's order (data rows from row 9, id in column 1).
        /// </summary>
        private static string[] contacts(IXLWorksheet pSheet)
        {
            return Enumerable.Range(9, pSheet.LastRowUsed().RowNumber() - 8)
                             .Where(R => pSheet.Cell(R, 1).GetString().StartsWith("12") && pSheet.Cell(R, 1).GetString().Length == 5)
                             .Select(R => pSheet.Cell(R, 3).GetString()).ToArray();
        }

        [Fact]
        public void ContactsOfTheChosenKindsAreListedByName()
        {
            var _sheet = Report("contacts 2026-08-01 2026-08-31 1 CustomerCheckBox=true EmployeeCheckBox=true");
            Assert.Equal("Passport", _sheet.Cell(8, 22).GetString());
            Assert.True(_sheet.Column(1).IsHidden);
            // The inactive customer Gus, the travel agent and the company contact are left out.
            Assert.Equal(new[] { "Anna", "Peter", "Sam" }, contacts(_sheet));
            Assert.Equal(new[] { "12001", "Mr", "Peter", "Adams", "", "15/08/1980", "peter@adams.example", "", "", "", "0821234567", "Sea view", "",
                                 "Customer", "South Africa", "", "Cape Town", "", "1", "01/08/2026", "", "" }, Cells(_sheet, 10, 1, 22));
            // Anna's no-show is not a visit.
            Assert.Equal("1", _sheet.Cell(9, 19).GetString());
            // The supplier box alone lists the suppliers alone.
            Scalar("INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname, ContactTypeID, IsActive) VALUES (12007, 1, 'Olaf', 'Stone', 9, 1)");
            Assert.Equal(new[] { "Olaf" }, contacts(Report("contacts 2026-08-01 2026-08-31 1 SupplierCheckBox=true")));
        }

        [Fact]
        public void ContactsFilterOnArrivalCountryAndRedFlag()
        {
            // Anna arrives on the last day of the range, Lee after it.
            Assert.Equal(new[] { "Anna", "Peter" }, contacts(Report("contacts 2026-08-10 2026-08-20 1 ArrivalRadioButton=true")));
            var _country = Report("contacts 2026-08-01 2026-08-31 1 CountryCheckBox=true CountryID=12002");
            Assert.Equal(new[] { "Anna", "Lee" }, contacts(_country));
            Assert.Equal("Fox Consulting", _country.Cell(10, 13).GetString());
            Assert.Equal(new[] { "Anna" }, contacts(Report("contacts 2026-08-01 2026-08-31 1 checkBoxBL=true")));
            // No stays at venue 2: the message shows beside the hidden id column.
            Assert.Equal("No results were found!", Report("contacts 2026-08-10 2026-08-20 2 ArrivalRadioButton=true").Cell(9, 2).GetString());
            Assert.Equal(1, Run("report contacts 2026-08-10 2026-08-20 1 Country=3 " + Path.Combine(TempDir, "x.xlsx")).Code);
        }

        [Fact]
        public void DepositsReceivedAndAppliedInASecondCloseWithTheirTotals()
        {
            var _sheet = Report("deposits 2 2026-08-12 0 2026-08-05");
            Assert.Equal("Deposits Received & Applied on Close no : 2 - 12/08/2026", _sheet.Cell(2, 1).GetString());
            Assert.Equal("Deposits Received", _sheet.Cell(7, 1).GetString());
            // Held at the close: deposits of closes 1 and 2 for stays after 12/08; 12004 is not exported yet.
            Assert.Equal(new[] { "04/08/2026", "04/08/2026", "20/08/2026", "12001", "", "", "12002", "Anna Berg", "-800" }, Cells(_sheet, 9, 1, 9));
            Assert.Equal(new[] { "08/08/2026", "09/08/2026", "25/08/2026", "", "", "", "12003", "Lee Fox", "-400" }, Cells(_sheet, 10, 1, 9));
            Assert.Equal(new[] { "Company Total", "0", "", "Guest Total", "-1200" }, Cells(_sheet, 11, 5, 9));
            Assert.Equal(new[] { "Grand Total", "-1200" }, Cells(_sheet, 12, 8, 9));
            // Applied: the deposit of close 1 for the stay of 10/08.
            Assert.Equal("Deposits Applied", _sheet.Cell(14, 1).GetString());
            Assert.Equal(new[] { "03/08/2026", "04/08/2026", "10/08/2026", "", "Sunset Travel", "-1500", "12001", "", "" }, Cells(_sheet, 16, 1, 9));
            Assert.Equal(new[] { "Company Total", "-1500", "", "Guest Total", "0" }, Cells(_sheet, 17, 5, 9));
            Assert.Equal(new[] { "Grand Total", "-1500" }, Cells(_sheet, 18, 8, 9));
        }

        [Fact]
        public void DepositsOfTheFirstCloseHaveNoAppliedSectionAndAnEmptySectionStillTotals()
        {
            var _first = Report("deposits 1 2026-08-05 0 2026-08-05");
            Assert.Equal(new[] { "Sunset Travel", "-1500", "12001" }, Cells(_first, 9, 5, 7));
            Assert.Equal(new[] { "Company Total", "-1500", "", "Guest Total", "-800" }, Cells(_first, 11, 5, 9));
            Assert.Equal(new[] { "Grand Total", "-2300" }, Cells(_first, 12, 8, 9));
            Assert.Equal(12, _first.LastRowUsed().RowNumber());
            // Nothing is held after 31/08: the totals still stand under their headers.
            var _empty = Report("deposits 3 2026-08-31 0 2026-08-12");
            Assert.Equal(new[] { "", "", "", "", "Company Total", "0", "", "Guest Total", "0" }, Cells(_empty, 9, 1, 9));
            Assert.Equal(new[] { "Grand Total", "0" }, Cells(_empty, 10, 8, 9));
            Assert.Equal(new[] { "Company Total", "0", "", "Guest Total", "-1200" }, Cells(_empty, 16, 5, 9));
        }
    }
}
