/*
 * Opens cash-up report worksheets through Report and checks their labelled figures: cash-up 1 of
 * user 1 on its own, the same as a consolidation, and a consolidation that Run makes first.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The cash-up report saved as .xlsx by the start.
    /// </summary>
    public class CashupReportTests : TestDatabase
    {
        /// <summary>
        /// Finds the first used row whose cell in the label column holds exactly pLabel and gives
        /// the text in column 9. First throws when no row matches, so a missing label fails the
        /// test.
        /// </summary>
        private string value(IXLWorksheet pSheet, string pLabel, int pLabelColumn)
        {
            return pSheet.RowsUsed().First(R => R.Cell(pLabelColumn).GetString() == pLabel).Cell(9).GetString();
        }

        [Fact]
        public void CashUpReportHoldsTheSectionsTheFloatAndTheTotals()
        {
            IXLWorksheet _sheet = Report("cashup 1 1");
            Assert.Equal("40", value(_sheet, "Sales", 1));
            Assert.Equal("-40.00", value(_sheet, "Cash", 1));
            Assert.Equal("300.00", value(_sheet, "Float Received", 8));
            Assert.Equal("-40.00", value(_sheet, "Short/Over:", 8));
            Assert.Equal("90", value(Report("cashup 1 1 consolidated"), "Sales", 1));
            // Consolidation 2 of cash-ups 3 (Anna: float 500, counted 650) and 4 (Dan); single cash-up 2 has no float.
            Run("cashup 1 650 1 4");
            _sheet = Report("cashup 1 2 consolidated");
            // Sheet names may not hold '/', so the expected date has its slashes turned into
            // dashes.
            Assert.StartsWith("Cash Up 2 - " + DateTime.Now.ToShortDateString().Replace('/', '-'), _sheet.Name);
            Assert.Equal("500.00", value(_sheet, "Float Received", 8));
            Assert.Equal("-150.00", value(_sheet, "Short/Over:", 8));
        }
    }
}
