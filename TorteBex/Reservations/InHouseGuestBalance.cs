/*
 * Builds a report of in-house reservations that still carry a guest or company balance, then
 * passes the sheet to ReportConverter. The single method does the work in order. It lays out seven
 * columns with headers on row 1 and runs one query. It writes one row per result from row 2 on,
 * then adds a bold totals row. The fields mExcelView, mCol and mRow hold the sheet and its cursor
 * for the current call and are set again at its start, so the same instance can be called more
 * than once.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
// REPORTS
using DatabaseHandlers;
using BelraBex;
using BelraBex.Structs;
using SBase;

namespace TorteBex.Reservations
{
	public class InHouseGuestBalance
	{
		private ClosedXML mExcelView;
		private int mCol;
		private int mRow;
		/// <summary>
		/// Each column's format, font size, alignment and width are set before its header is
		/// written. mCol is post-incremented after each header, so it runs from 1 and ends at 8
		/// once the seven headers are in place.
		/// </summary>
		public Report InHouseGuestBalanceReport()
		{
			decimal guestBalance = 0m;
			decimal companyBalance = 0m;

			string title = "In-House Guest Balance Report";
			List<string> header = new List<string>();
			header.Add("In-House Guest Balance");
			header.Add("This report generates a list of all reservations where the status of ");
			header.Add("the reservation is in-house and the reservation has a balance.");
 
			mExcelView = new ClosedXML("InHouseGuestBalance"); 
			mCol = 1;
			mRow = 1;

			mExcelView.setRowFontBold(mRow);

			mExcelView.setColFormat(mCol, "@");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol, 10);
			mExcelView.setCellValue(mRow, mCol++, "Folio");

			mExcelView.setColFormat(mCol, "@");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol, 10);
			mExcelView.setCellValue(mRow, mCol++, "Room");


			mExcelView.setColFormat(mCol, "@");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol, 17);
			mExcelView.setCellValue(mRow, mCol++, "Room Description");

			mExcelView.setColFormat(mCol, "dd/MM/yyyy");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol, 17);
			mExcelView.setCellValue(mRow, mCol++, "Arrival Date");

			mExcelView.setColFormat(mCol, "dd/MM/yyyy");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol, 17);
			mExcelView.setCellValue(mRow, mCol++, "Departure Date");

			mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol, 15);
			mExcelView.setCellValue(mRow, mCol++, "Guest Balance");

			mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol, 15);
			mExcelView.setCellValue(mRow, mCol++, "Company Balance");
			
			try
			{
				// Selects reservations with status ID 2 where either balance is non-zero and
				// Conf_ReservationID is null, ordered by arrival and then departure. The seven
				// selected values map by position to the seven sheet columns.
				string sql = "SELECT " +
					"ReservationID, " +
					"(SELECT RM.Name FROM GarletorProducts RM WHERE RM.ProductID=SdReservations.ProductID), " +
					"(SELECT Description from GarletorProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description, " +
					"DateArrival, DateDepart, BalanceGuest, BalanceCompany " +
					"FROM SdReservations " +
					" WHERE ReservationStatusID = 2 AND (BalanceGuest != 0 OR BalanceCompany != 0) AND Conf_ReservationID IS NULL " +
					"ORDER BY DateArrival, DateDepart";

				// The query text has no placeholders, so the parameter list stays empty.
				List<DBParam> parms = new List<DBParam>();

				DataTable table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, parms));

				mRow++;

				// If no table comes back, no data rows are written and the totals row lands on row
				// 2 with both totals at zero.
				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						mExcelView.setCellValue(mRow, 1, row[0].SQLObjectGetId());
						mExcelView.setCellValue(mRow, 2, row[1].SQLObjectGetString());
						mExcelView.setCellValue(mRow, 3, row[2].SQLObjectGetString());
						mExcelView.setCellValue(mRow, 4, row[3].SQLObjectGetDateTime().ToString());
						mExcelView.setCellValue(mRow, 5, row[4].SQLObjectGetDateTime().ToString());

						// Each running total adds the same value written into the row, so the
						// totals always match their columns; balances of 120.00 and -20.00 give
						// 100.00.
						guestBalance += row[5].SQLObjectGetDecimal();
						mExcelView.setCellValue(mRow, 6, row[5].SQLObjectGetDecimal());

						companyBalance += row[6].SQLObjectGetDecimal();
						mExcelView.setCellValue(mRow, 7, row[6].SQLObjectGetDecimal());

						mRow++;
					}
				}

				// mRow already points one past the last data row, so the totals follow it
				// directly; with three results, data fills rows 2 to 4 and the totals go on row 5.
				mExcelView.setRowFontBold(mRow);
				mExcelView.setCellValue(mRow, 1, "Total");
				mExcelView.setCellValue(mRow, 6, guestBalance);
				mExcelView.setCellValue(mRow, 7, companyBalance);
			}
			catch (Exception e)
			{
				// Rethrows with the same message and keeps the caught exception as the inner
				// exception, so its stack trace is still available.
				throw new Exception(e.Message, e);
			}

			// The report covers no date range, so the current time is passed as both the start and
			// the end.
			return TorteBex.ReportConverter.Converter.ConvertFromExcel(
				mExcelView, 
				title, 
				header, 
				DateTime.Now, 
				DateTime.Now
			);
		}
	}
}
