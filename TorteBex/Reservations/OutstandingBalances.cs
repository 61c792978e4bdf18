/*
 * Produces a report of reservations in a date range whose guest and company balances together are
 * non-zero, including no-shows. The data comes ready-made from SdhReservation for the given dates
 * and status. Each item with a non-zero combined balance becomes a row with placeholders for empty
 * text. Running guest, company and overall totals are written on a bold row after one blank line.
 * The sheet then goes to ReportConverter.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
// REPORTS
using DatabaseHandlers;
using BelraBex;
using BelraBex.Structs;
using SBase;

namespace TorteBex.Reservations
{
	public class OutstandingBalances
	{
		private ClosedXML mExcelView;
		private int mCol = 1;
		private int mRow = 1;
		public Report OutstandingBalancesReport(DateTime pStartDate, DateTime pEndDate, int pReservationStatus)
		{
			decimal guestBalance = 0m;
			decimal companyBalance = 0m;
			decimal totalBalance = 0m;

			string title = "Reservations with outstanding balances for a specified period";
			List<string> header = new List<string>();

			header.Add("Reservations with outstanding balances for a specified period");
			header.Add("This report creates a list of all reservations that fall" +
						" between a user specified time period that have outstanding balances due.");
			header.Add("The report includes No Show bookings with outstanding balances.");

			mExcelView = new ClosedXML("Reservations with outstanding balances for a specified period"); 

			// Reset so each call starts writing headers on row 1 of the new sheet.
			mRow = 1;
			for (int lCol = 0; lCol < 10; lCol++)
			{
				mExcelView.setColFontSize(lCol, 8);
			}

			mExcelView.setRowFontBold(mRow);

			mExcelView.setCellValue(mRow, 1, "Folio");
			mExcelView.setColWidth(1, 9);
			mExcelView.setCellValue(mRow, 2, "Product");
			mExcelView.setColWidth(2, 13);
			mExcelView.setCellValue(mRow, 3, "Arrival Date");
			mExcelView.setColWidth(3, 20);
			mExcelView.setCellValue(mRow, 4, "Departure Date");
			mExcelView.setColWidth(4, 20);
			mExcelView.setCellValue(mRow, 5, "Guest");
			mExcelView.setColWidth(5, 16);
			mExcelView.setCellValue(mRow, 6, "BookedBy");
			mExcelView.setColWidth(6, 16);

			mExcelView.setCellValue(mRow, 7, "Guest Balance");
			mExcelView.setColAlignment(7, HorizontalAlignment.Right);
			mExcelView.setColWidth(7, 16);
			mExcelView.setCellValue(mRow, 8, "Company Balance");
			mExcelView.setColAlignment(8, HorizontalAlignment.Right);
			mExcelView.setColWidth(8, 16);
			mExcelView.setCellValue(mRow, 9, "Total");
			mExcelView.setColAlignment(9, HorizontalAlignment.Right);
			mExcelView.setColWidth(9, 16);

			mExcelView.setColFormat(1, "@");
			mExcelView.setColFormat(3, "dd/MM/yyyy");
			mExcelView.setColFormat(4, "dd/MM/yyyy");
			mExcelView.setColFormat(7, mExcelView.getCurrencyFormat());
			mExcelView.setColFormat(8, mExcelView.getCurrencyFormat());
			mExcelView.setColFormat(9, mExcelView.getCurrencyFormat());

			mRow++;
			// The dates and pReservationStatus are passed straight through; filtering by them
			// happens inside GetOutstandingBalanceReportData.
			System.Collections.Generic.List<OutstandingBalanceReportData> list = BelraBex.SdhReservation.GetOutstandingBalanceReportData(pStartDate, pEndDate, pReservationStatus);

			// A null or empty list writes no data rows, leaving only the headers and a totals row
			// of zeros on row 3.
			if (!GarletorCache.ListIsNullOrEmpty(list))
			{
				foreach (OutstandingBalanceReportData item in list)
				{
					decimal total = (item.BalanceCompany + item.BalanceGuest); // returns the outstanding balance.

					// Items whose balances cancel out are skipped entirely and add nothing to the
					// totals; for example, a guest balance of 50.00 with a company balance of
					// -50.00 gives a total of 0 and no row.
					if (!GarletorCache.IsZero( total )) 
					{
						mExcelView.setCellValue(mRow, 1, item.ReservationID);
						// Empty product, guest and company names are replaced with "Not
						// Specified", "None" and "<Guest>"; only exactly empty strings are
						// replaced.
						mExcelView.setCellValue(mRow, 2, (item.ProductName == "" ? "Not Specified" : item.ProductName));
						mExcelView.setCellValue(mRow, 3, item.DateArrival.ToString());
						mExcelView.setCellAlignment(mRow, 3, HorizontalAlignment.Left);
						mExcelView.setCellValue(mRow, 4, item.DateDepart.ToString());
						mExcelView.setCellAlignment(mRow, 4, HorizontalAlignment.Left);
						mExcelView.setCellValue(mRow, 5, (item.GuestName == "" ? "None" : item.GuestName));
						mExcelView.setCellValue(mRow, 6, (item.Company == "" ? "<Guest>" : item.Company));
						// A zero balance is written as 0.00m, so a zero stored with a different
						// decimal scale is normalised to two decimal places; other values pass
						// through unchanged.
						mExcelView.setCellValue(mRow, 7, (item.BalanceGuest == 0.00m ? 0.00m : item.BalanceGuest));
						mExcelView.setCellAlignment(mRow, 7, HorizontalAlignment.Right);
						mExcelView.setCellValue(mRow, 8, (item.BalanceCompany == 0.00m ? 0.00m : item.BalanceCompany));
						mExcelView.setCellAlignment(mRow, 8, HorizontalAlignment.Right);
						mExcelView.setCellValue(mRow, 9, (total == 0 ? 0.00m : total));
						mExcelView.setCellAlignment(mRow, 9, HorizontalAlignment.Right);

						guestBalance += item.BalanceGuest == 0.00m ? 0.00m : item.BalanceGuest;
						companyBalance += item.BalanceCompany == 0.00m ? 0.00m : item.BalanceCompany;
						totalBalance += total;

						mRow++;
					}
				}
			}
			// The cursor already points past the last data row, so this step leaves one blank line
			// before the totals.
			mRow++;
			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, 1, "Totals:");
			mExcelView.setCellValue(mRow, 7, guestBalance);
			mExcelView.setCellAlignment(mRow, 7, HorizontalAlignment.Right);
			mExcelView.setCellValue(mRow, 8, companyBalance);
			mExcelView.setCellAlignment(mRow, 8, HorizontalAlignment.Right);
			mExcelView.setCellValue(mRow, 9, totalBalance);			
			mExcelView.setCellAlignment(mRow, 9, HorizontalAlignment.Right);

			return TorteBex.ReportConverter.Converter.ConvertFromExcel(
				mExcelView, 
				title, 
				header, 
				pStartDate, 
				pEndDate
			);
		}
	}
}
