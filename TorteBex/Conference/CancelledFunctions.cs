/*
 * Builds a spreadsheet report of cancelled functions for a date range and passes it to the report
 * converter. The public entry stores the range in fields, starts a fresh sheet with the row cursor
 * at 1, and then calls the private builder. The builder writes a header row and fetches rows from
 * the CMSReports stored procedure with the cancelled flag set. It writes one sheet row for each
 * fetched row whose reservation id is positive. The two methods share state through the fields, so
 * the builder depends on the entry having set them first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;
using TorteBex.ReportConverter;

namespace TorteBex.Conference
{
    public	class	CancelledFunctions
    {
        /// <summary>
        /// Sheet being filled; a new one is created on every report call, so rows from an earlier
        /// run on the same instance are not kept.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// Next sheet row to write: row 1 holds the headers, and each written data row moves it
        /// down by one.
        /// </summary>
        private int mRow;
        private DateTime mStartDate;
        private DateTime mEndDate;

        public Report GetCancelledFunctionsReport(DateTime pStartDate, DateTime pEndDate)
        {
            mStartDate = pStartDate;
            mEndDate = pEndDate;

            string mTitle;
            List<string> mInstructions = new List<string>();
            mTitle = "Cancelled Functions";
            mInstructions.Add("");

            mExcelView = new ClosedXML("Cancelled Functions");
            mRow = 1;
            // Must run after the fields above are set, because the builder reads the date range
            // and writes from mRow.
            cancFunc();
            return Converter.ConvertFromExcel(mExcelView,mTitle,mInstructions,pStartDate,pEndDate);
        }

        /// <summary>
        /// Reads procedure columns by position: 0 arrival, 1 reservation id, 2 adults, 3 contact
        /// id, 4 account id, 5 responsible user id, 6 status id, 7 cancel reason, 8 function name,
        /// 9 function type, 10 remarks, 11 venues, 12 cancel date.
        /// </summary>
        private	void	cancFunc()
        {
            string booker;
            string company;
            int reservationid = -1;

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

            // A day/month/year format on column 1 makes the DateTime values written below display
            // without a time part.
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
            mExcelView.setColFormat(10, "dd/MM/yyyy");
            mExcelView.setCellValue(mRow, 10, "Cancelled Date");
            mExcelView.setCellValue(mRow, 11, "Reason");
            mExcelView.setCellValue(mRow, 12, "Remarks");
            mExcelView.setCellValue(mRow, 13, "Venues");
            // A text format on the venue column keeps the joined venue string from being turned
            // into a number or date.
            mExcelView.setColFormat(13, "@");
            mRow++;

            string whereStr = " AND IsActive=" + DatabaseHandler.SQLBoolean(false) + " AND ReservationStatusID <> " + ((int)ReservationStatus.CANCELLED).ToString();

            List<DBParam> dbparams = new List<DBParam>();
            DBParam dbp = new DBParam();
            // Both bounds are passed as midnight of their day through .Date, so any time part of
            // the caller's dates is dropped.
            dbp.Name = "@DateArrivalStart"; dbp.DBType = DbType.DateTime; dbp.Value = mStartDate.Date;
            dbparams.Add(dbp);
            dbp = new DBParam(); dbp.Name = "@DateArrivalEnd"; dbp.DBType = DbType.DateTime; dbp.Value = mEndDate.Date;
            dbparams.Add(dbp);
            dbp = new DBParam(); dbp.Name = "@WhereStr"; dbp.DBType = DbType.String; dbp.Value = whereStr;
            dbparams.Add(dbp);
            List<DataTable> dtables = new List<DataTable>();

            if (true)
            {
                // The cancelled flag set to true selects cancelled functions from the shared
                // CMSReports procedure; the forecast report calls the same procedure with false.
                dbp = new DBParam(); dbp.Name = "@IsCancelled"; dbp.DBType = DbType.Boolean; dbp.Value = true;
                dbparams.Add(dbp);
                DataTable dtable = HelperClass.GetDataSetTable(HelperClass.GetDataSetStoredProcedure2("CMSReports", dbparams));
                dtables.Add(dtable);
            }

            foreach (DataTable dtable in dtables)
            {
                foreach (DataRow r in dtable.Rows)
                {
                    // Rows whose id comes back as 0 or below are skipped and use no sheet row.
                    reservationid = Utils.SQLObjectGetId(r[1]);

                    if (reservationid > 0)
                    {
                        booker = BelraBex.GarletorContact.GetNameSurname(Utils.SQLObjectGetId(r[3]));
                        company = BelraBex.GarletorAccount.GetName(Utils.SQLObjectGetId(r[4]));

                        mExcelView.setCellValue(mRow, 1, Utils.SQLObjectGetDateTime(r[0])); // DateArrival
                        mExcelView.setCellValue(mRow, 2, reservationid); // RefNo.
                        // An empty name or type shows the fallback text.
                        mExcelView.setCellValue(mRow, 3, Utils.SQLObjectGetString(r[8]) == "" ? "Unknown" : Utils.SQLObjectGetString(r[8])); // Function Name
                        mExcelView.setCellValue(mRow, 4, Utils.SQLObjectGetString(r[9]) == "" ? "Unspecified" : Utils.SQLObjectGetString(r[9])); // Function Type;
                        // When the helper yields -1 for adults, Pax shows 0; otherwise the raw
                        // value is converted to a 16-bit integer.
                        if (Utils.SQLObjectGetId(r[2]) == -1)
                            mExcelView.setCellValue(mRow, 5, 0);
                        else
                            mExcelView.setCellValue(mRow, 5, Convert.ToInt16(r[2])); // Adults
                        // An empty booker name shows "Unknown", and an empty company name shows
                        // "<Guest>" in the next cell.
                        mExcelView.setCellValue(mRow, 6, string.IsNullOrEmpty(booker) ? "Unknown" : booker); // Booker
                        mExcelView.setCellValue(mRow, 7, string.IsNullOrEmpty(company) ? "<Guest>" : company); // Company
                        mExcelView.setCellValue(mRow, 8, Utils.SQLObjectGetId(r[5]) <= 0 ? "Unknown" : GarletorCache.GetUserFirstLastName(Utils.SQLObjectGetId(r[5]))); // Responsible User
                        // A status id of -1 leaves the cell blank; any other id is looked up in
                        // the cache for its description.
                        mExcelView.setCellValue(mRow, 9, (Utils.SQLObjectGetId(r[6]) > -1) ? GarletorCache.GetReservationStatus(Utils.SQLObjectGetId(r[6])).Description : ""); // Status
                        // The cancel date is written as already formatted text rather than as a
                        // DateTime value.
                        mExcelView.setCellValue(mRow, 10, Utils.SQLObjectGetDateTime(r[12]).ToString("dd/MM/yyyy"));

                        mExcelView.setCellValue(mRow, 11, Utils.SQLObjectGetString(r[7])); // Cancel Reason
                        mExcelView.setCellValue(mRow, 12, Utils.SQLObjectGetString(r[10])); // Remarks
                        // A leading dash is stripped first and written back into the row, then
                        // every "-" and "/" becomes " and ". For example, "-Hall A/Hall B" becomes
                        // "Hall A and Hall B", without a leading " and ".
                        if (Utils.SQLObjectGetString(r[11]).StartsWith("-"))
                            r[11] = Utils.SQLObjectGetString(r[11]).Substring(1);
                        mExcelView.setCellValue(mRow, 13,Utils.SQLObjectGetString(r[11]).Replace("-", " and ").Replace("/", " and "));//Venue
                        mExcelView.setCellFormatText(mRow, 12);
                        mRow++;
                    }
                }
            }
        }
    }
}
