/*
 * Builds a function forecast spreadsheet for a date range in one of two layouts chosen by a status
 * value, and passes it to the report converter. With status 1 it runs a direct SQL query that
 * lists each non-conference line of the matching conferences, one venue per row, with start and
 * end dates. Otherwise it calls the CMSReports stored procedure for non-cancelled functions and
 * can append cancelled conference-room bookings as out-of-service rows. In that layout it prices
 * each reservation, keeps a running total, and, for status 0, writes a bold total row. The entry
 * sets all fields before the builder reads them, and the builder shares the row cursor across
 * header, data and total rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;
using TorteBex.ReportConverter;

namespace TorteBex.Conference
{
    public class FunctionForecast
    {
        private ClosedXML mExcelView;
        private int mRow;
        private DateTime mStartDate;
        private DateTime mEndDate;
        private int mSelectedStatus;
        /// <summary>
        /// Adds cancelled conference-room bookings to the valued layout; it has no effect when the
        /// status is 1.
        /// </summary>
        private bool mInclOutOfService;
        
        public Report FunctionForecastReport(DateTime pStartDate, DateTime pEndDate,bool pOutOfService,int pSelectedStatus)
        {

            mInclOutOfService = pOutOfService;
            mSelectedStatus = pSelectedStatus;
            mStartDate = pStartDate;
            // Widens the end to the last second of its day: an end of 00:00:00 becomes 23:59:59 on
            // the same day, so arrivals at any time on that day fall inside the inclusive range.
            // The start is passed as given.
            mEndDate = pEndDate.AddDays(1).AddSeconds(-1);

            string mTitle;
            List<string> mInstructions = new List<string>();
            mTitle = "Function Forecast";
            mInstructions.Add("");

            mExcelView = new ClosedXML("Function Forecast");
            mRow = 1;
            Func();
            // The converter receives the caller's original end date, not the widened one.
            return Converter.ConvertFromExcel(mExcelView,mTitle,mInstructions,pStartDate,pEndDate);
        }

        private	void	Func()
        {
            // Accumulates only in the valued layout and is written to the total row at the end.
            decimal totalAmount=0;
            decimal roomCharge=0;
            string booker;
            string company;
            int reservationid = -1;

            // The header layout has to match the column positions the data loop writes to in the
            // same branch below.
            if (mSelectedStatus == 1)
            {
                mExcelView.setColWidth(1, 15);
                mExcelView.setColWidth(2, 15);
                mExcelView.setColWidth(3, 10);
                mExcelView.setColWidth(4, 15);
                mExcelView.setColWidth(5, 15);
                mExcelView.setColWidth(6, 15);
                mExcelView.setColWidth(7, 10);
                mExcelView.setColWidth(8, 20);
                mExcelView.setColWidth(9, 20);
                mExcelView.setColWidth(10, 20);
                mExcelView.setColWidth(11, 20);
                mExcelView.setColWidth(12, 30);
                mExcelView.setColWidth(13, 30);
                mExcelView.setColAlignment(1, HorizontalAlignment.Left);
                mExcelView.setColAlignment(2, HorizontalAlignment.Left);
                mExcelView.setColAlignment(3, HorizontalAlignment.Left);
                mExcelView.setColAlignment(7, HorizontalAlignment.Center);
                // Start and end dates both get a day/month/year display format, because the
                // per-venue layout writes DateTime values to columns 1 and 2.
                mExcelView.setColFormat(1, "dd/MM/yyyy");
                mExcelView.setColFormat(2, "dd/MM/yyyy");
                mExcelView.setCellValue(mRow, 1, "Function Start Date");
                mExcelView.setCellValue(mRow, 2, "Function End Date");
                mExcelView.setCellValue(mRow, 3, "Ref no.");
                mExcelView.setCellValue(mRow, 4, "Function Name");
                mExcelView.setCellValue(mRow, 5, "Function Venue");
                mExcelView.setCellValue(mRow, 6, "Function Type");
                mExcelView.setCellValue(mRow, 7, "Pax");
                mExcelView.setCellValue(mRow, 8, "Booked By Contact");
                mExcelView.setCellValue(mRow, 9, "Booked By Company");
                mExcelView.setCellValue(mRow, 10, "Co-Ordinator");
                mExcelView.setCellValue(mRow, 11, "Status");
                mExcelView.setCellValue(mRow, 12, "Remarks");
            }
            else
            {
                // Valued layout: twelve headers, with Value in column 10 holding the computed
                // charge.
                mExcelView.setColWidth(1, 15);
                mExcelView.setColWidth(2, 10);
                mExcelView.setColWidth(3, 15);
                mExcelView.setColWidth(4, 15);
                mExcelView.setColWidth(5, 10);
                mExcelView.setColWidth(6, 20);
                mExcelView.setColWidth(7, 20);
                mExcelView.setColWidth(8, 20);
                mExcelView.setColWidth(9, 20);
                mExcelView.setColWidth(10, 20);
                mExcelView.setColWidth(11, 30);
                mExcelView.setColWidth(12, 30);
                mExcelView.setColWidth(13, 20);

                mExcelView.setColAlignment(1, HorizontalAlignment.Left);
                mExcelView.setColAlignment(2, HorizontalAlignment.Left);
                mExcelView.setColAlignment(5, HorizontalAlignment.Center);
                mExcelView.setColAlignment(10, HorizontalAlignment.Left);
                mExcelView.setColAlignment(13, HorizontalAlignment.Left);
                mExcelView.setColAlignment(10, HorizontalAlignment.Right);

                mExcelView.setColFormat(1, "dd/MM/yyyy");
                mExcelView.setCellValue(mRow, 1, "Function Date");
                mExcelView.setCellValue(mRow, 2, "Ref no.");
                mExcelView.setCellValue(mRow, 3, "Function Name");
                mExcelView.setCellValue(mRow, 4, "Function Type");
                mExcelView.setCellValue(mRow, 5, "Pax");
                mExcelView.setCellValue(mRow, 6, "Booked By Contact");
                mExcelView.setCellValue(mRow, 7, "Booked By Company");
                mExcelView.setCellValue(mRow, 8, "Co-Ordinator");
                mExcelView.setCellValue(mRow, 9, "Status");
                mExcelView.setCellValue(mRow, 10, "Value");
                mExcelView.setCellValue(mRow, 11, "Remarks");
                mExcelView.setCellValue(mRow, 12, "Venues");
                // A text format on the venue column keeps the joined venue string from being
                // turned into a number or date.
                mExcelView.setColFormat(12, "@");
            }

            // Moves past the header row shared by both layouts.
            mRow++;
            // Keeps active reservations that are not cancelled and are either confirmed or
            // provisional.
            string whereStr = " AND IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND ReservationStatusID <> " + ((int)ReservationStatus.CANCELLED).ToString();
            whereStr += " AND (ReservationStatusID=" + ((int)ReservationStatus.CONFIRMED).ToString() + " OR ReservationStatusID=" + ((int)ReservationStatus.PROVISIONAL).ToString() + ")";
            List<DBParam> dbparams = new List<DBParam>();

            DBParam dbp = new DBParam();
            dbp.Name = "@DateArrivalStart";dbp.DBType = DbType.DateTime;dbp.Value = mStartDate;
            dbparams.Add(dbp);
            dbp = new DBParam();dbp.Name = "@DateArrivalEnd";dbp.DBType = DbType.DateTime;dbp.Value = mEndDate;
            dbparams.Add(dbp);

            // Only status 0 hands the filter to the procedure as a parameter; status 1
            // concatenates it into its own SQL below.
            if (mSelectedStatus == 0)
            {
                 dbp = new DBParam(); dbp.Name = "@WhereStr"; dbp.DBType = DbType.String; dbp.Value = whereStr;
                 dbparams.Add(dbp);
            }

            DataTable dtable;
            DataTable dtOutOfService;
            List<DataTable> dtables = new List<DataTable>();

            if (mSelectedStatus == 1)
            {
                // Selects non-conference lines whose conference id belongs to a conference that
                // arrives in the range and passes the filter; a null @DateArrivalEnd would match
                // only arrivals equal to the start. Column 11 is the product name used as the
                // venue, 12 is DateDepart and 13 is CancelDate. Remarks come from the parent
                // conference when the line is a conference room. Ordering by conference id keeps
                // lines of one conference together.
                dtable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(
                    "SELECT DateArrival,Conf_ReservationID,Adults,ContactID,Other_AccountID,R.Responsible_UserID,ReservationStatusID,CancelReason,GroupName,(SELECT (SELECT Name FROM GarletorConferenceTypes (NOLOCK) WHERE GarletorConferenceTypes.ConferenceTypeID = SdReservations.ConferenceTypeID) FROM SdReservations (NOLOCK) WHERE ReservationID = R.Conf_ReservationID),(CASE WHEN R.IsConfRoom = " + DatabaseHandler.SQLBoolean(true) + " THEN (SELECT Remarks FROM SdReservations WHERE ReservationID=R.Conf_ReservationID) ELSE (R.Remarks) END),prod.Name,DateDepart,R.CancelDate FROM SdReservations R (NOLOCK) INNER JOIN GarletorProducts prod (NOLOCK) ON prod.ProductID = R.ProductID "
                + "WHERE R.IsConference = " + DatabaseHandler.SQLBoolean(false) + " AND R.Conf_ReservationID in  "
                + "(SELECT Conf_ReservationID FROM SdReservations (NOLOCK) WHERE IsConference = " + DatabaseHandler.SQLBoolean(true)
                + " AND((@DateArrivalEnd IS NULL AND  DateArrival = '' + CONVERT(VARCHAR, @DateArrivalStart, 120) + '') "
                + "OR (@DateArrivalEnd IS NOT NULL AND  DateArrival >= '' + CONVERT(VARCHAR, @DateArrivalStart, 120) + '' "
                + "AND DateArrival <= '' + CONVERT(VARCHAR, @DateArrivalEnd, 120) + ''))"
                + whereStr + ") ORDER BY R.Conf_ReservationID", dbparams));
                dtables.Add(dtable);
            }
            else
            {
                // A false cancelled flag asks CMSReports for non-cancelled functions; the
                // cancelled report sends true.
                dbp = new DBParam(); dbp.Name = "@IsCancelled"; dbp.DBType = DbType.Boolean; dbp.Value = false;
                dbparams.Add(dbp);
                dtable = HelperClass.GetDataSetTable(HelperClass.GetDataSetStoredProcedure2("CMSReports", dbparams));
                dtables.Add(dtable);


                if (mInclOutOfService)
                {
                    // Reuses the whereStr variable to hold a full query that finds cancelled
                    // conference-room bookings in the range, listed as out-of-service rooms.
                    // Columns are ordered to line up with the same indexes as the procedure
                    // output. The venue is the room booked on the row itself.
                    whereStr = "SELECT R.DateArrival,R.Conf_ReservationID,R.Adults,R.ContactID,R.Other_AccountID,R.Responsible_UserID,R.ReservationStatusID,R.CancelReason,R.GroupName,"
                        + "(SELECT Name FROM GarletorConferenceTypes WHERE GarletorConferenceTypes.ConferenceTypeID = R.ConferenceTypeID),"
                        + "R.Remarks,"
                        + "(SELECT prod.Name FROM GarletorProducts AS prod WHERE prod.ProductID = R.ProductID),"
                        + "R.CancelDate "
                        + "FROM SdReservations R WHERE R.ReservationStatusID =" + ((int)ReservationStatus.CANCELLED).ToString() + " AND R.IsConfRoom = " + DatabaseHandler.SQLBoolean(true)
                        + " AND R.DateArrival >= @DateArrivalStart AND R.DateArrival <= @DateArrivalEnd";
                    // Runs with the same parameter list, which at this point also holds
                    // @IsCancelled, and @WhereStr when the status is 0, alongside the two date
                    // bounds.
                    dtOutOfService = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(whereStr, dbparams));
                    // The out-of-service table is added only when the helper returns one.
                    if (dtOutOfService != null)  
                        dtables.Add(dtOutOfService);
                }
            }

            // Tables are walked in the order they were added, so out-of-service rows follow all
            // procedure rows and are included in the total.
            foreach (DataTable dtTable in dtables)
            {
                foreach (DataRow r in dtTable.Rows)
                {
                    reservationid = Utils.SQLObjectGetId(r[1]);

                    // Rows whose id comes back as 0 or below are skipped and use no sheet row.
                    if (reservationid > 0)
                    {
                        booker = BelraBex.GarletorContact.GetNameSurname(Utils.SQLObjectGetId(r[3]));
                        company = BelraBex.GarletorAccount.GetName(Utils.SQLObjectGetId(r[4]));
                        // Each branch must write to the columns its header branch above defined.
                        if (mSelectedStatus == 1)
                        {
                            mExcelView.setCellValue(mRow, 1, Utils.SQLObjectGetDateTime(r[0])); // DateArrival
                            mExcelView.setCellValue(mRow, 3, reservationid); // RefNo.
                            mExcelView.setCellValue(mRow, 4, Utils.SQLObjectGetString(r[8]) == "" ? "Unknown" : Utils.SQLObjectGetString(r[8])); // Function Name
                            mExcelView.setCellValue(mRow, 5, Utils.SQLObjectGetString(r[11])); // Venue
                            mExcelView.setCellValue(mRow, 6, Utils.SQLObjectGetString(r[9]) == "" ? "Unspecified" : Utils.SQLObjectGetString(r[9])); // Function Type;
                            if (Utils.SQLObjectGetId(r[2]) == -1)
                                mExcelView.setCellValue(mRow, 7, 0);
                            else
                                mExcelView.setCellValue(mRow, 7, Convert.ToInt16(r[2])); // Adults
                            mExcelView.setCellValue(mRow, 8, string.IsNullOrEmpty(booker) ? "Unknown" : booker); // Booker
                            mExcelView.setCellValue(mRow, 9, string.IsNullOrEmpty(company) ? "<Guest>" : company); // Company
                            mExcelView.setCellValue(mRow, 10, Utils.SQLObjectGetId(r[5]) <= 0 ? "Unknown" : GarletorCache.GetUserFirstLastName(Utils.SQLObjectGetId(r[5]))); // Responsible User
                            mExcelView.setCellValue(mRow, 11, (Utils.SQLObjectGetId(r[6]) > -1) ? GarletorCache.GetReservationStatus(Utils.SQLObjectGetId(r[6])).Description : ""); // Status
                            mExcelView.setCellValue(mRow, 12, Utils.SQLObjectGetString(r[10])); // Remarks
                            mExcelView.setRowWrapText(mRow);
                            mExcelView.setRowContentAlignment(mRow, ContentAlignment.TopLeft);

                            // In the direct query, index 12 is DateDepart, which fills the
                            // Function End Date column.
                            mExcelView.setCellValue(mRow, 2, Utils.SQLObjectGetDateTime(r[12]));//DateExit
                        }
                        else
                        {
                            mExcelView.setCellValue(mRow, 1, Utils.SQLObjectGetDateTime(r[0])); // DateArrival
                            mExcelView.setCellValue(mRow, 2, reservationid); // RefNo.
                            mExcelView.setCellValue(mRow, 3, Utils.SQLObjectGetString(r[8]) == "" ? "Unknown" : Utils.SQLObjectGetString(r[8])); // Function Name
                            mExcelView.setCellValue(mRow, 4, Utils.SQLObjectGetString(r[9]) == "" ? "Unspecified" : Utils.SQLObjectGetString(r[9])); // Function Type;
                            if (Utils.SQLObjectGetId(r[2]) == -1)
                                mExcelView.setCellValue(mRow, 5, 0);
                            else
                                mExcelView.setCellValue(mRow, 5, Convert.ToInt16(r[2])); // Adults
                            mExcelView.setCellValue(mRow, 6, string.IsNullOrEmpty(booker) ? "Unknown" : booker); // Booker
                            mExcelView.setCellValue(mRow, 7, string.IsNullOrEmpty(company) ? "<Guest>" : company); // Company
                            mExcelView.setCellValue(mRow, 8, Utils.SQLObjectGetId(r[5]) <= 0 ? "Unknown" : GarletorCache.GetUserFirstLastName(Utils.SQLObjectGetId(r[5]))); // Responsible User
                            mExcelView.setCellValue(mRow, 9, (Utils.SQLObjectGetId(r[6]) > -1) ? GarletorCache.GetReservationStatus(Utils.SQLObjectGetId(r[6])).Description : ""); // Status

                            // The charge is computed separately for each row, including
                            // out-of-service rows, and added to the running total before being
                            // shown.
                            roomCharge = BelraBex.SdhReservation.CalcChargesOnConference(reservationid);
                            totalAmount += roomCharge;
                            mExcelView.setCellValue(mRow, 10, roomCharge); // Room Charge
                            // Each value cell gets the currency format, and the total cell below
                            // does the same.
                            mExcelView.setCellFormat(mRow, 10, mExcelView.getCurrencyFormat());
                            mExcelView.setCellValue(mRow, 11, Utils.SQLObjectGetString(r[10])); // Remarks
                            mExcelView.setRowWrapText(mRow);
                            mExcelView.setRowContentAlignment(mRow, ContentAlignment.TopLeft);
                            mExcelView.setColAlignment(10, HorizontalAlignment.Right);

                            // A leading dash is stripped first and written back into the row, then
                            // every "-" and "/" becomes " and ". For example, "-Room 1-Room 2"
                            // becomes "Room 1 and Room 2".
                            if (Utils.SQLObjectGetString(r[11]).StartsWith("-"))
                                r[11] = Utils.SQLObjectGetString(r[11]).Substring(1);
                            mExcelView.setCellValue(mRow, 12, Utils.SQLObjectGetString(r[11]).Replace("-", " and ").Replace("/"," and "));
                            mExcelView.setCellFormatText(mRow, 12);
                        }
                        mRow++;
                    }
                }
            }

            // The total goes on the row just below the last data row. With no data rows it lands
            // on row 2 with a value of 0.
            if (mSelectedStatus == 0)
            {
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, 9, "Total");
                mExcelView.setCellValue(mRow, 10, totalAmount); // Room Charge
                mExcelView.setCellFormat(mRow, 10, mExcelView.getCurrencyFormat());
            }
        }
    }
}
