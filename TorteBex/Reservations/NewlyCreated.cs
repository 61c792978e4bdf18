/*
 * Produces a report of reservations whose creation date falls in a chosen range. It lists stay
 * dates, guest, party size, booker, balances, user, business source and creation time, then a
 * totals row. The method first sets fonts, widths, alignments and formats for the columns and
 * writes headers on row 1. It then runs one parameterised query whose twelve result columns are
 * copied into the sheet by position. Guest and company balances are summed as rows are written and
 * placed under their columns at the end. The finished sheet goes to ReportConverter with the
 * caller's dates.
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
	public class NewlyCreated
	{
		/// <summary>
		/// Row cursor used for every write in this report; it is reset to 1 at the start of each
		/// call, so earlier runs on the same instance do not shift the layout.
		/// </summary>
		int row = 1;
		private ClosedXML mExcelView;
		private int mCol;
		private int mRow;
		public Report NewlyCreatedReport(DateTime pStartDate, DateTime pEndDate)
		{
			string title = "New Reservations";
			List<string> header = new List<string>();
			header.Add("New Reservations");
			header.Add("This report generates a list of reservations where the date the reservation was created on falls between the user specified time period.");
			header.Add("All details of the listed reservation are displayed on the report.");

			mExcelView = new ClosedXML("New Reservations"); 
			mCol = 1;
			mRow = 1;

			row = 1;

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

			// The two balance sub-queries sum only non-cancelled transactions for the reservation,
			// split by whether AccountID is null (guest) or not (company). The inner join on
			// GarletorReferals leaves out reservations with no matching referral row. Shared table
			// names come from GarletorCache and are spliced into the text.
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
				" WHERE SdReservations.DateCreated>=@DateDepart AND SdReservations.DateCreated<=@DateCreated" +
				" AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) +
				" AND SdReservations.ReservationStatusID <> " + Convert.ToInt32(ReservationStatus.Unknown);
			// @DateDepart carries the start of the range and @DateCreated its end; both bound
			// SdReservations.DateCreated inclusively.
			List<DBParam> parms = new List<DBParam>();
			DBParam param = new DBParam();
			param.Name = "@DateDepart";
			param.DBType = DbType.DateTime;
			param.Value = pStartDate;
			parms.Add(param);
			param = new DBParam();
			param.Name = "@DateCreated";
			param.DBType = DbType.DateTime;
			// The end bound is the last second of the chosen end day, so that whole day is included.
			// For example, an end date of 10/05 14:30 gives 10/05 23:59:59.
			param.Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
			parms.Add(param);

			DataTable table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, parms));
			
			decimal guestBalance = 0m;
			decimal companyBalance = 0m;

			// Result columns are read by position: 0 folio, 1 arrival, 2 departure, 3 guest last
			// name, 4 adults, 5 children, 6 account name, 7 guest balance, 8 company balance, 9
			// date created, 10 username, 11 referral name.
			foreach (DataRow dr in table.Rows)
			{
				mExcelView.setCellValue(row, 1, dr[0].SQLObjectGetId());
				mExcelView.setCellValue(row, 2, dr[1].SQLObjectGetDateTime().ToString());
				mExcelView.setCellValue(row, 3, dr[2].SQLObjectGetDateTime().ToString());
				mExcelView.setCellValue(row, 4, dr[3].SQLObjectGetString());

				// A -1 from SQLObjectGetId is written as 0. Any other value goes through
				// Convert.ToInt16, which throws for values outside the Int16 range.
				if (dr[4].SQLObjectGetId() == -1)
				{
					mExcelView.setCellValue(row, 5, 0);
				}
				else
				{
					mExcelView.setCellValue(row, 5, Convert.ToInt16(dr[4]));
				}
				// Children is the SQL sum of three child columns; in SQL, if any of them is NULL
				// the whole sum is NULL.
				if (dr[5].SQLObjectGetId() == -1)
				{
					mExcelView.setCellValue(row, 6, 0);
				}
				else
				{
					mExcelView.setCellValue(row, 6, Convert.ToInt16(dr[5]));
				}
				
				// A blank or whitespace-only account name is shown as "Guest"; otherwise the name
				// is written as returned.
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

				// The last three sheet columns are filled out of query order: username and
				// referral name go to columns 10 and 11, and DateCreated from index 9 goes to
				// column 12.
				mExcelView.setCellValue(row, 10, dr[10].SQLObjectGetString());
				mExcelView.setCellValue(row, 11, dr[11].SQLObjectGetString());
				mExcelView.setCellValue(row, 12, dr[9].SQLObjectGetDateTime().ToString());

				row++;
				guestBalance += dr[7].SQLObjectGetDecimal();
				companyBalance += dr[8].SQLObjectGetDecimal();
			}
			// This extra step leaves one blank line before the totals. With two results in rows 2
			// and 3, the cursor moves from 4 to 5 and the totals go on row 5.
			row++;

			mExcelView.setRowFontBold(row);
			// The label sits in column 7 so it reads beside the two balance totals in columns 8
			// and 9.
			mExcelView.setCellValue(row, 7, "Totals:");
			mExcelView.setCellValue(row, 8, guestBalance);
			mExcelView.setCellValue(row, 9, companyBalance);

			// The caller's pStartDate and pEndDate are passed on unchanged, not the widened
			// end-of-day bound used in the query.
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
