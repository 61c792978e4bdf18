using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The invoice reports (invoice details, cancelled invoices, credit notes) through the start, on the April 2026 rows
    /// of tests/Data/08-invoices.sql. The converter puts title, info lines, period and a blank row above the report.
    /// </summary>
    public class InvoiceTests : TestDatabase
    {
        private static string text(int pMonth, int pDay, int pHour)
        {
            return new DateTime(2026, pMonth, pDay, pHour, pHour == 15 ? 30 : 0, 0).ToString();
        }

        [Fact]
        public void InvoiceDetailsListTheActiveInvoicesCreatedInThePeriodWithTotals()
        {
            var _sheet = Report("invoices 2026-04-01 2026-04-09 1");
            Assert.Equal("Inv. No.", _sheet.Cell(8, 1).GetString());
            // The cancelled transaction 8005 and the cancelled link of 8007 are not in the charges.
            Assert.Equal(new[] { "8001", text(4, 6, 0), text(4, 6, 11), "Anna", "8001", text(4, 3, 14), text(4, 6, 10) }, Cells(_sheet, 9, 1, 7));
            Assert.Equal(new[] { "Green - Lucy", "Guest", "3060", "-100", "-2000", "960" }, Cells(_sheet, 9, 9, 14));
            // A POS invoice has no reservation: no folio, stay or guest.
            Assert.Equal(new[] { "8002", text(4, 10, 0), text(4, 8, 16), "Cara", "", "", "", "", "POS", "Bluebird Tours", "45", "0", "-45", "0" }, Cells(_sheet, 10, 1, 14));
            Assert.Equal(new[] { "Total", "3105", "-100", "-2045", "960" }, Cells(_sheet, 11, 1, 1).Concat(Cells(_sheet, 11, 11, 14)));
            Assert.Equal("", _sheet.Cell(12, 1).GetString());
            // Asked again of the same instance, the report starts at the top of its new sheet.
            var _details = new TorteBex.Invoices.InvoiceDetails();
            _details.GetInvoiceDetailsReport(new DateTime(2026, 4, 1), new DateTime(2026, 4, 9), 1);
            string _again = Path.Combine(TempDir, "again.xlsx");
            _details.GetInvoiceDetailsReport(new DateTime(2026, 4, 1), new DateTime(2026, 4, 9), 1).SaveAs(_again);
            Assert.Equal("Inv. No.", new ClosedXML.Excel.XLWorkbook(_again).Worksheet(1).Cell(8, 1).GetString());
        }

        [Fact]
        public void InvoiceDetailsFilterOnTheChosenDate()
        {
            // By effective date the moved-on invoice 8002 (10/04) falls out; 8003 (20/04) is after the period either way.
            var _effective = Report("invoices 2026-04-01 2026-04-09 0");
            Assert.Equal("8001", _effective.Cell(9, 1).GetString());
            Assert.Equal(new[] { "Total", "3060" }, Cells(_effective, 10, 1, 1).Concat(Cells(_effective, 10, 11, 11)));
            // Active invoices have no cancel date: the report says so and has no totals row.
            var _cancelled = Report("invoices 2026-04-01 2026-04-30 2");
            Assert.Equal("No Values were returned.", _cancelled.Cell(9, 1).GetString());
            Assert.Equal("", _cancelled.Cell(10, 1).GetString());
            // Any other choice is a wrong argument.
            string _path = Path.Combine(TempDir, "wrong.xlsx");
            var _wrong = Run("report invoices 2026-04-01 2026-04-09 3 " + _path);
            Assert.Equal(1, _wrong.Code);
            Assert.StartsWith("usage:", _wrong.Output);
            Assert.False(File.Exists(_path));
        }

        [Fact]
        public void CancelledInvoicesShowWhenWhoAndWhyWithTotals()
        {
            var _sheet = Report("cancelled-invoices 2026-04-10 2026-04-15 2");
            Assert.Equal("Cancelled Reason", _sheet.Cell(8, 14).GetString());
            Assert.Equal(new[] { "8004", text(4, 9, 0), text(4, 9, 11), "Ben Waiter", "8002", "White - Tom", "Guest", "2000", "-150", "0", "1850",
                                 text(4, 12, 15), "Anna Manager", "Billed to the wrong guest" }, Cells(_sheet, 9, 1, 14));
            Assert.Equal(new[] { "Total", "2000", "-150", "0", "1850" }, Cells(_sheet, 10, 1, 1).Concat(Cells(_sheet, 10, 8, 11)));
            // Cancelled on 12/04, so not by cancel date up to 10/04.
            Assert.Equal("No Values were returned.", Report("cancelled-invoices 2026-04-01 2026-04-10 2").Cell(9, 1).GetString());
        }

        [Fact]
        public void CreditNotesListEachNoteWithItsAccountOrGuestAndTheTotal()
        {
            var _sheet = Report("credit-notes 2026-04-01 2026-04-15");
            Assert.Equal("Invoice No.", _sheet.Cell(6, 1).GetString());
            Assert.Equal(new[] { "8001", "8001", "Lucy Green", "200" }, Cells(_sheet, 7, 1, 5).Where((V, I) => I != 2));
            Assert.Equal(new DateTime(2026, 4, 7, 9, 0, 0), _sheet.Cell(7, 3).GetDateTime());
            // The two rows of note 8002 are one note; the cancelled note 8024 and the later 8023 are left out.
            Assert.Equal(new[] { "8002", "-1", "Bluebird Tours", "25" }, Cells(_sheet, 8, 1, 5).Where((V, I) => I != 2));
            Assert.Equal("", _sheet.Cell(9, 1).GetString());
            Assert.Equal(new[] { "Totals", "225" }, Cells(_sheet, 10, 4, 5));
        }

        [Fact]
        public void CreditNotesOfAnEmptyPeriodTotalZeroInTheAmountColumn()
        {
            var _sheet = Report("credit-notes 2026-04-12 2026-04-20");
            Assert.Equal(new[] { "Totals", "0" }, Cells(_sheet, 8, 4, 5));
            // The currency format goes to the total, not to the empty column after it.
            Assert.EndsWith("#,##0.00", _sheet.Cell(8, 5).Style.NumberFormat.Format);
            Assert.Equal("", _sheet.Cell(8, 6).Style.NumberFormat.Format);
        }
    }
}
