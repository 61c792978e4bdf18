/*
 * Lists active no-show reservations whose arrival date falls in a chosen range, ordered by folio
 * number, with a bold totals row for guest and company balances. The method formats the columns
 * and writes headers on row 1. It then queries once with the range as two parameters and copies
 * each result row into the sheet by position, adding up the balances as it goes. The sheet and the
 * caller's dates are then handed to ReportConverter to build the returned Report.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Collections.Generic;
// REPORTS
using DatabaseHandlers;
using BelraBex;
using BelraBex.Structs;
using SBase;

namespace TorteBex.Reservations
{
	public class NoShows
	{
		private ClosedXML mExcelView;
		/// <summary>
		/// Row cursor shared by every write in the method; it is set back to 1 at the start of each
		/// call.
		/// </summary>
		int row = 1;
		private int mCol;
		private int mRow;
		public Report NoShowsReport(DateTime pStartDate, DateTime pEndDate)
		{
			string title = "No Shows";
			List<string> header = new List<string>();
			header.Add("No Shows");
			header.Add("A list of no show reservations arriving between the user specified dates, along with the reservation details.");
			header.Add("Items are arranged in ascending numerical order according to the folio number of each no show.");

			mExcelView = new ClosedXML("No Shows"); 
			mCol = 1;
			mRow = 1;
            row = 1;

			// Font size is set here for columns 1 to 11.
			for (int i = 1; i <= 11; i++)
			{
				mExcelView.setColFontSize(i, 8);
			}

			mExcelView.setRowFontBold(row);

			mExcelView.setColWidth(1, 8);

			mExcelView.setColWidth(2, 11);
			mExcelView.setColAlignment(2, HorizontalAlignment.Left);

			mExcelView.setColWidth(3, 11);
			mExcelView.setColAlignment(3, HorizontalAlignment.Left);

			mExcelView.setColWidth(4, 20);
			mExcelView.setColAlignment(5, HorizontalAlignment.Center);
			mExcelView.setColWidth(5, 8);
			mExcelView.setColAlignment(6, HorizontalAlignment.Center);
			mExcelView.setColWidth(6, 10);

			mExcelView.setColWidth(7, 20);
			mExcelView.setColWidth(8, 14);
			mExcelView.setColAlignment(8, HorizontalAlignment.Right);
			mExcelView.setColWidth(9, 17);
			mExcelView.setColAlignment(9, HorizontalAlignment.Right);
			mExcelView.setColWidth(10, 20);
			mExcelView.setColWidth(11, 13);

			mExcelView.setColWidth(12, 18);
			mExcelView.setColAlignment(12, HorizontalAlignment.Left);

			mExcelView.setColFormat(2, "dd/MM/yyyy");
			mExcelView.setColFormat(3, "dd/MM/yyyy");
			mExcelView.setColFormat(11, "dd/MM/yyyy");
			mExcelView.setColFormat(12, "dd/MM/yyyy HH:mm:ss");
			mExcelView.setColAlignment(12, HorizontalAlignment.Left);
			mExcelView.setColFormat(8, mExcelView.getCurrencyFormat());
			mExcelView.setColFormat(9, mExcelView.getCurrencyFormat());

			mExcelView.setCellValue(row, 1, "Folio");
			mExcelView.setCellValue(row, 2, "Arrival");
			mExcelView.setCellValue(row, 3, "Departure");
			mExcelView.setCellValue(row, 4, "Guest");
			mExcelView.setCellValue(row, 5, "Adults");
			mExcelView.setCellValue(row, 6, "Children");
			mExcelView.setCellValue(row, 7, "Booked By");
			mExcelView.setCellValue(row, 8, "Guest Balance");
			mExcelView.setCellValue(row, 9, "Company Balance");
			mExcelView.setCellValue(row, 10, "Username");
			mExcelView.setCellValue(row, 11, "Business Source");
			mExcelView.setCellValue(row, 12, "Date Created");

			row++;

			string lGuests = GarletorCache.GetSharedTableName("SdContacts");

			// Keeps reservations with NoShow and IsActive both true and status other than Unknown,
			// with arrival inside the range, sorted by ReservationID. Balances sum non-cancelled
			// transactions, split on whether AccountID is null. The inner join drops any
			// reservation without a matching GarletorReferals row.
			string sql = "SELECT SdReservations.ReservationID," +
				"SdReservations.DateArrival," +
				"SdReservations.DateDepart," +
				"(SELECT ISNULL(" + lGuests + ".Lastname,'') FROM " + lGuests + " (NOLOCK) WHERE " + lGuests + ".Contactid=SdReservations.ContactID) AS guest," +
				"SdReservations.Adults," +
				"(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children," +
				"(SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account," +
				"" +
				"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest," +
				"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp," +
				"SdReservations.DateCreated" +
				",(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.UserID) AS username" +
				",GarletorReferals.Name " +
				"FROM SdReservations (NOLOCK) " +
				"INNER JOIN GarletorReferals (NOLOCK) ON GarletorReferals.ReferalID=SdReservations.ReferalID" +
				" WHERE SdReservations.DateArrival>=@DateDepart AND SdReservations.DateArrival<=@DateArrival" +
				" AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(true) +
				" AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) +
				" AND SdReservations.ReservationStatusID <> " + Convert.ToInt32(ReservationStatus.Unknown) +
				" ORDER BY SdReservations.ReservationID";
			// @DateDepart holds the start of the range and @DateArrival the end; both bound
			// SdReservations.DateArrival inclusively.
			List<DBParam> parms = new List<DBParam>();
			DBParam param = new DBParam();
			param.Name = "@DateDepart";
			param.DBType = DbType.DateTime;
			param.Value = pStartDate;
			parms.Add(param);
			param = new DBParam();
			param.Name = "@DateArrival";
			param.DBType = DbType.DateTime;
			// The last second of the end day, so arrivals at any time on that last day are included.
			param.Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
			parms.Add(param);

			DataTable table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, parms));

			
			decimal guestBalance=0m;
			decimal companyBalance=0m;

			// Positions in each result row: 0 folio, 1 arrival, 2 departure, 3 guest last name, 4
			// adults, 5 children, 6 account name, 7 guest balance, 8 company balance, 9 date
			// created, 10 username, 11 referral name.
			foreach (DataRow dr in table.Rows)
			{
				mExcelView.setCellValue(row, 1, dr[0].SQLObjectGetId());
				mExcelView.setCellValue(row, 2, dr[1].SQLObjectGetDateTime().ToString());
				mExcelView.setCellValue(row, 3, dr[2].SQLObjectGetDateTime().ToString());
				mExcelView.setCellValue(row, 4, dr[3].SQLObjectGetString());
				
				// When SQLObjectGetId gives -1 the cell gets 0. Otherwise the raw value is
				// converted with Convert.ToInt16, which throws above 32767 or below -32768.
				if (dr[4].SQLObjectGetId() == -1)
				{
					mExcelView.setCellValue(row, 5, 0);
				}
				else
				{
					mExcelView.setCellValue(row, 5, Convert.ToInt16(dr[4]));
				}
				if (dr[5].SQLObjectGetId() == -1)
				{
					mExcelView.setCellValue(row, 6, 0);
				}
				else
				{
					mExcelView.setCellValue(row, 6, Convert.ToInt16(dr[5]));
				}
				
				// An account name that is empty after trimming becomes "Guest" in the Booked By
				// column.
				if (dr[6].SQLObjectGetString().Trim() == "")
				{
					mExcelView.setCellValue(row, 7, "Guest");
				}
				else
				{
					mExcelView.setCellValue(row, 7, dr[6].SQLObjectGetString());
				}
				
				mExcelView.setCellValue(row, 8, dr[7].SQLObjectGetDecimal());
				mExcelView.setCellValue(row, 9, dr[8].SQLObjectGetDecimal());
				// Columns 10 to 12 take query indexes 10, 11 and then 9, so the creation date is
				// written last even though it comes earlier in the result.
				mExcelView.setCellValue(row, 10, dr[10].SQLObjectGetString());
				mExcelView.setCellValue(row, 11, dr[11].SQLObjectGetString());
				mExcelView.setCellValue(row, 12, dr[9].SQLObjectGetDateTime().ToString());

				// The cursor moves before the totals are updated; the order does not matter here
				// because the totals do not depend on it.
				row++;
				guestBalance += dr[7].SQLObjectGetDecimal();
				companyBalance += dr[8].SQLObjectGetDecimal();
			}
			// Leaves one empty row between the data and the totals. For example, one result in row
			// 2 leaves the cursor at 3, so the totals go on row 4.
			row++;

			mExcelView.setRowFontBold(row);
			// The label goes in column 7, just left of the guest and company totals in columns 8
			// and 9.
			mExcelView.setCellValue(row, 7, "Totals:");
			mExcelView.setCellValue(row, 8, guestBalance);
			mExcelView.setCellValue(row, 9, companyBalance);


			// The range shown with the report is the caller's, not the end-of-day bound sent to
			// the query.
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
