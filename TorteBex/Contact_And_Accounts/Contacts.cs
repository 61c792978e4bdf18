/*
 * Builds a contacts report as a spreadsheet. GetContactsReport resets the workbook, the row and
 * column cursor and the description lines, then formats 22 columns. getContacts turns the options
 * in ContactReportModel into SQL join and filter text, and printContacts writes a header row
 * followed by one row per grouped contact. The report converter then wraps the workbook and the
 * description lines into a Report. mRow and mCol are a cursor shared by all these methods, and
 * mStartDate and mEndDate hold the reservation date window only when an arrival or departure
 * filter is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using TorteBex;
using DatabaseHandlers;
using HelperClass = SBase.HelperClass;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace TorteBex.Contact_And_Accounts
{
    /// <summary>
    /// Keeps the state of one report in instance fields. Each GetContactsReport call overwrites
    /// that state, so an instance builds one report at a time.
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// Report options passed by value. An ID of zero or less means that field is not filtered.
        /// If both ArrivalRadioButton and DepartureRadioButton are set, the arrival filter is used,
        /// because getContacts tests it first.
        /// </summary>
        public struct ContactReportModel
        {
            public bool CustomerCheckBox;
            public bool EmployeeCheckBox;
            public bool CountryCheckBox;
            /// <summary>
            /// Read only when CountryCheckBox is set. A value of zero then keeps any contact that
            /// has a postal country at all.
            /// </summary>
            public int CountryID;
            public bool ArrivalRadioButton;
            public bool DepartureRadioButton;
            public bool PayRespRadioButton;
            public bool BookedByRadioButton;
            public bool TravelAgentCheckBox;
            public bool TourOperatorCheckBox;
            public bool IntTourOperatorCheckBox;
            public bool CompanyCheckBox;
            public bool OtherCheckBox;
            public bool PCOCheckBox;
            public bool SupplierCheckBox;
            public bool InternetChannelCheckBox;
            public bool ReservationCheckBox;
            /// <summary>
            /// Matched against SdContacts.ContactText1ID, and only when greater than zero.
            /// ContactText2ID below works the same way.
            /// </summary>
            public int ContactText1ID;
            public int ContactText2ID;
            /// <summary>
            /// When greater than zero, keeps only contacts linked to this profile instance through
            /// SxContactProfileInstance.
            /// </summary>
            public int InstanceID;
            public int ClassID;
            /// <summary>
            /// When set, keeps only rows whose RedFlag is true.
            /// </summary>
            public bool checkBoxBL;
        }

        /// <summary>
        /// pStartDate and pEndDate are used only when an arrival or departure filter is set;
        /// otherwise they are ignored. pActiveVenueID limits the reservations that the date filter
        /// matches.
        /// </summary>
        public Report GetContactsReport(DateTime pStartDate, DateTime pEndDate, int pActiveVenueID, ContactReportModel pParams)
        {
            // Each call starts a new workbook at row 1, column 1, with its own description lines.
            // Formatting is set up before any rows are written.
            mExcelView = new ClosedXML("Contacts");
            mCol = mRow = 1;
            description = new List<String>();
            if (pParams.ArrivalRadioButton || pParams.DepartureRadioButton)
            {
                // Widens the range to whole days. The start becomes midnight and the end becomes
                // 23:59:59 of the end day. For example, an end time of 14:30 on a day becomes
                // 23:59:59 that day, so an arrival late that evening still counts.
                mStartDate = pStartDate.Date;
                mEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);
            }
            setFormatting();
            getContacts(pParams, pActiveVenueID);
            return ReportConverter.Converter.ConvertFromExcel(mExcelView, "Contacts", description, DateTime.Now, DateTime.Now);
        }

        /// <summary>
        /// Builds the WHERE text as a chain of clauses that printContacts appends after its own
        /// IsActive test. Each clause must therefore begin with " AND ". Numeric IDs are written
        /// straight into the text; only the two dates are sent as parameters.
        /// </summary>
        private void getContacts(ContactReportModel pParams, int pActiveVenueID)
        {
            bool hasDateRange = false;

            string whereStr = "";
            string joinStr = "";

            // Always leaves out ContactID 1 and any contact whose last name is 'Out of Service',
            // whatever the other filters are. A contact without a last name stays.
            whereStr = " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID != " + 1 +
                    " AND ISNULL(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Lastname, '') != 'Out of Service'";
            
            // The reservation join and date clauses are added only for an arrival or departure
            // filter.
            if (pParams.ArrivalRadioButton || pParams.DepartureRadioButton)
            {
                hasDateRange = true;
                // The WHERE clauses on SdReservations below drop contacts with no matching
                // reservation. Several matching reservations for one contact end up in a single
                // output row through the GROUP BY in printContacts.
                joinStr = " LEFT OUTER JOIN SdReservations (NOLOCK) ON SdReservations.ContactID = " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID";
                // Only active reservations at the venue passed to GetContactsReport are matched.
                whereStr += " AND SdReservations.IsActive = " + DatabaseHandler.SQLBoolean(true) +
                            " AND SdReservations.VenueID = " + pActiveVenueID.ToString();
                if (pParams.ArrivalRadioButton)
                {
                    // @StartDate and @EndDate are bound in printContacts from mStartDate and
                    // mEndDate. Both bounds are inclusive.
                    whereStr += " AND SdReservations.DateArrival >= @StartDate AND SdReservations.DateArrival <= @EndDate";
                }
                else
                {
                    whereStr += " AND SdReservations.DateDepart >= @StartDate AND SdReservations.DateDepart <= @EndDate";
                }
            }
            if (pParams.ContactText1ID > 0)
            {
                whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactText1ID = " + pParams.ContactText1ID.ToString();
            }
            if (pParams.ContactText2ID > 0)
            {
                whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactText2ID\t = " + pParams.ContactText2ID.ToString();
            }
            // Uses a subquery instead of a join, so a contact with several profile links still
            // appears once before grouping.
            if (pParams.InstanceID > 0)
            {
                whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID IN (SELECT ContactID FROM " + BelraBex.GarletorCache.GetSharedTableName("SxContactProfileInstance") + " (NOLOCK) WHERE ProfileInstanceID = " + pParams.InstanceID.ToString() + ")";
            }
            // Tests the postal country column, while the Nationality column of the report comes
            // from SdContacts.CountryID.
            if (pParams.CountryCheckBox)
            {
                whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".AddressPostalCntryID IS NOT NULL";
                if (pParams.CountryID > 0)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".AddressPostalCntryID = " + pParams.CountryID.ToString();
                }
            }
            if (pParams.checkBoxBL)
            {
                whereStr += " AND RedFlag = " + DatabaseHandler.SQLBoolean(true);
            }
            // When no type box is ticked, every contact type is kept. Once any box is ticked, each
            // unticked type gets its own <> clause. For example, with only Customer and Company
            // ticked, nine exclusions are added and only those two types remain.
            if (pParams.CustomerCheckBox || pParams.EmployeeCheckBox || pParams.TravelAgentCheckBox || pParams.TourOperatorCheckBox || pParams.IntTourOperatorCheckBox || pParams.CompanyCheckBox || pParams.OtherCheckBox || pParams.PCOCheckBox
                || pParams.SupplierCheckBox || pParams.InternetChannelCheckBox || pParams.ReservationCheckBox)
            {
                if (!pParams.CustomerCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Customer).ToString();
                }
                if (!pParams.EmployeeCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Employee).ToString();
                }
                if (!pParams.TravelAgentCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Ta_Agent).ToString();
                }
                if (!pParams.TourOperatorCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.To_TourOperator).ToString();
                }
                if (!pParams.IntTourOperatorCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Ti_TourOperator).ToString();
                }
                if (!pParams.CompanyCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Company).ToString();
                }
                if (!pParams.OtherCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Other).ToString();
                }
                if (!pParams.PCOCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.PCO).ToString();
                }
                if (!pParams.SupplierCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Supplier).ToString();
                }
                if (!pParams.InternetChannelCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.InternetChannel).ToString();
                }
                if (!pParams.ReservationCheckBox)
                {
                    whereStr += " AND " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + Convert.ToInt32(SBase.garletor_SSS_ContactTypes.Reservation).ToString();
                }
            }
            // With a date filter, the join text and the date window are passed on. Without one,
            // the shorter overload supplies sentinel dates, so no parameters are bound.
            if (hasDateRange)
            {
                printContacts(mStartDate, mEndDate, joinStr, whereStr, true);
            }
            else
            {
                printContacts(whereStr, true);
            }
        }

        /// <summary>
        /// Uses SqlDateTime.MinValue for both dates as the marker for "no date filter", and an
        /// empty join.
        /// </summary>
        private void printContacts(String pWhereStr, bool pIsActive)
        {
            printContacts(SqlDateTime.MinValue.Value, SqlDateTime.MinValue.Value, "", pWhereStr, pIsActive);
        }

        /// <summary>
        /// Runs the query and writes the header, then one spreadsheet row per result row starting
        /// from the current mRow. Any failure is rethrown as a new Exception with the same message,
        /// keeping the original as the inner exception.
        /// </summary>
        private void printContacts(DateTime pStartDate, DateTime pEndDate, string pJoinStr, String pWhereStr, bool pIsActive)
        {
            Int32 origRow = 0;
            try
            {
                // Rows are grouped on last name, email and mobile, with nulls treated as empty.
                // Contacts sharing all three become one row, and each other column takes its own
                // MAX over the group. Result positions: 0 ID, 1 title, 2 first name, 3 last name,
                // 4 anniversary, 5 birthday, 6 email, 7 work tel, 8 fax, 9 work address, 10
                // mobile, 11 comment, 12 account, 13 contact type, 14 country, 15 date created, 16
                // home city, 17 postal city, 18 province, 19 visits, 20 ID number, 21 passport.
                string sql = "SELECT MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID),MAX(" + BelraBex.GarletorCache.GetSharedTableName("GarletorTitles") + ".Name),MAX(Firstname) AS Firstname,ISNULL(Lastname, '') AS Lastname,MAX(AnniversaryDate),MAX(Birthdate),ISNULL(EmailAddress, '') AS EmailAddress,MAX(TelNumberWork),MAX(FaxNumberWork),MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".AddressWorkAddress),ISNULL(TelNumberCell, '') AS TelNumberCell,MAX(Comment)," +
                                "(SELECT TOP 1 Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".AccountID))," +
                                "(SELECT TOP 1 Name FROM " + BelraBex.GarletorCache.GetSharedTableName("GarletorContactTypes") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("GarletorContactTypes") + ".ContactTypeID=MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID))," +
                                "(SELECT TOP 1 " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + ".CountryID=MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".CountryID)),MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".DateCreated),MAX(AddressHomeCity),MAX(AddressPostalCity),MAX(AddressPostalProv)," +
                                "(SELECT COUNT(*) FROM SxReservationContacts (NOLOCK) WHERE SxReservationContacts.ContactID=MAX(" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID) AND SxReservationContacts.ReservationID IN (SELECT ReservationID FROM SdReservations (NOLOCK) WHERE SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND NoShow=" + DatabaseHandler.SQLBoolean(false) + "))," +
                                "MAX(IDNo),MAX(PassportNo) FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " INNER JOIN " + BelraBex.GarletorCache.GetSharedTableName("GarletorTitles") + " (NOLOCK) ON " + BelraBex.GarletorCache.GetSharedTableName("GarletorTitles") + ".TitleID=" + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".TitleID " + pJoinStr + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".IsActive=" + DatabaseHandler.SQLBoolean(pIsActive) + pWhereStr +
                                " GROUP BY ISNULL(Lastname, ''), ISNULL(EmailAddress, ''), ISNULL(TelNumberCell, '') ORDER BY Firstname,Lastname ";

                List<BelraBex.Structs.DBParam> lstParams = new List<BelraBex.Structs.DBParam>();
                // Only a real date pair adds parameters. The sentinel pair from the short overload
                // skips them, which matches a WHERE text that has no @StartDate or @EndDate.
                if (pStartDate != SqlDateTime.MinValue.Value && pEndDate != SqlDateTime.MinValue.Value)
                {
                    // Applying this again to mEndDate, which is already 23:59:59, gives the same
                    // value, because .Date removes the time before the day is added back.
                    pEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);
                    BelraBex.Structs.DBParam parStartDate = new BelraBex.Structs.DBParam();
                    parStartDate.Name = "@StartDate";
                    parStartDate.DBType = DbType.DateTime;
                    parStartDate.Value = pStartDate.Date;
                    lstParams.Add(parStartDate);

                    BelraBex.Structs.DBParam parEndDate = new BelraBex.Structs.DBParam();
                    parEndDate.Name = "@EndDate";
                    parEndDate.DBType = DbType.DateTime;
                    parEndDate.Value = pEndDate;
                    lstParams.Add(parEndDate);
                }

                // origRow records the first data row, so the empty-result check below can tell
                // whether any row was written.
                printContactHeader();
                origRow = mRow;

                // The visits value counts the contact's links to active reservations that are not
                // no-shows, at any venue, regardless of the filters.
                foreach (DataRow row in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, lstParams)).Rows)
                {
                    // Every data row restarts at column 1, so each value lines up under the header
                    // written by printContactHeader.
                    mCol = 1;
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetId(row[0]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[1]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[2]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[3]));
                    // A date equal to SqlDateTime.MinValue is treated as empty. The cell stays
                    // blank, but mCol still advances so later values keep their columns.
                    if (SBase.Utils.SQLObjectGetDateTime(row[4]) == SqlDateTime.MinValue)
                    {
                        mCol++;
                    }
                    else
                    {
                        mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetDateTime(row[4]).ToString("dd/MM/yyyy"));
                    }
                    if (SBase.Utils.SQLObjectGetDateTime(row[5]) == SqlDateTime.MinValue)
                    {
                        mCol++;
                    }
                    else
                    {
                        mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetDateTime(row[5]).ToString("dd/MM/yyyy"));
                    }
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[6]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[7]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[8]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[9]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[10]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[11]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[12]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[13]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[14]));
                    // Writing skips from position 14 to 16. Cities, province and visits come
                    // before Date Created (position 15), matching the header order rather than the
                    // query order.
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[16]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[17]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[18]));
                    // COUNT(*) is never null, so the visits value is converted directly to a
                    // number instead of going through a helper.
                    mExcelView.setCellValue(mRow, mCol++, Convert.ToInt32(row[19]));
                    if (SBase.Utils.SQLObjectGetDateTime(row[15]) == SqlDateTime.MinValue)
                    {
                        mCol++;
                    }
                    else
                    {
                        mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetDateTime(row[15]).ToString("dd/MM/yyyy"));
                    }
                    // ID number and passport fill the last two of the 22 columns.
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[20]));
                    mExcelView.setCellValue(mRow, mCol++, SBase.Utils.SQLObjectGetString(row[21]));
                    mRow++;
                }

                // The row counter has not moved past the header, so the query returned nothing.
                // The message goes in the first empty row, in column 2: column 1 (Contact ID) is
                // hidden.
                if (origRow == mRow)
                {
                    mExcelView.setCellValue(mRow, 2, "No results were found!");
                }
            }
            catch (Exception ex)
            {
                // The new exception carries only the message and the inner exception, so callers
                // see Exception rather than the original type.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds the description lines and writes the bold header row of 22 columns. The description
        /// list is cleared only by GetContactsReport, so each report run adds these lines once.
        /// </summary>
        private void printContactHeader()
        {
            description.Add("This report generates a list of contacts and gives the user the option of specifying which contact type the report should display (eg.companies/agents/employees), if not all.");
            description.Add("To only show contacts from a specific country, user is given the option of specifying which countries contacts to display.");
            description.Add("The option is given for users to only display contacts where the arrival or departure dates fall between the user specified time period.");
            description.Add("The contacts are listed in numerical order according to the contact IDs.");
            
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol++, "Contact ID");
            mExcelView.setCellValue(mRow, mCol++, "Title");
            mExcelView.setCellValue(mRow, mCol++, "First Name");
            mExcelView.setCellValue(mRow, mCol++, "Last Name");
            mExcelView.setCellValue(mRow, mCol++, "Anniversary");
            mExcelView.setCellValue(mRow, mCol++, "Birthday");
            mExcelView.setCellValue(mRow, mCol++, "Email Address");
            mExcelView.setCellValue(mRow, mCol++, "Work Tel. No.");
            mExcelView.setCellValue(mRow, mCol++, "Work Fax. No.");
            mExcelView.setCellValue(mRow, mCol++, "Work Address");
            mExcelView.setCellValue(mRow, mCol++, "Mobile");
            mExcelView.setCellValue(mRow, mCol++, "Special Requirement");
            mExcelView.setCellValue(mRow, mCol++, "Company Name");
            mExcelView.setCellValue(mRow, mCol++, "Contact Type");
            mExcelView.setCellValue(mRow, mCol++, "Nationality");
            mExcelView.setCellValue(mRow, mCol++, "Home City");
            mExcelView.setCellValue(mRow, mCol++, "Postal City");
            mExcelView.setCellValue(mRow, mCol++, "Province");
            mExcelView.setCellValue(mRow, mCol++, "Visits");
            mExcelView.setCellValue(mRow, mCol++, "Date Created");
            mExcelView.setCellValue(mRow, mCol++, "ID Number");
            // mRow++ moves the cursor below the header, to the row where data writing starts.
            mExcelView.setCellValue(mRow++, mCol++, "Passport");
            // Column 1 (Contact ID) is written to but hidden.
            mExcelView.setColWidthHidden(1);
            mCol = 1;
        }

        /// <summary>
        /// Sets format, 8-point font, left alignment and width for each of the 22 columns, in the
        /// same order as the header. Each block uses the current mCol and then increments it, so
        /// adding or removing a column means changing this method, the header and the row writer
        /// together.
        /// </summary>
        private void setFormatting()
        {
            mCol = 1;
            // Sets the page orientation for the sheet before any column settings are applied.
            mExcelView.setPageOrientation(true);
            
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 10);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 8);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 10);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);

            // Columns 5 and 6 (Anniversary and Birthday) get a day/month/year format. The row
            // writer puts strings in the same dd/MM/yyyy layout into them.
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 10);


            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 10);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 35);

            // Work Tel. No. and Work Fax. No. use setColFormatText rather than the "@" format
            // string. Mobile, ID Number and Passport do the same further down.
            mExcelView.setColFormatText(mCol);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 16);

            mExcelView.setColFormatText(mCol);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 16);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 30);

            mExcelView.setColFormatText(mCol);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 20);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 30);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 10);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 13);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 12);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            // The Visits column is the narrowest one, because it holds only a count.
            mExcelView.setColWidth(mCol++, 5);

            // Column 20, Date Created, gets the same date format as the anniversary and birthday
            // columns.
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 11);

            mExcelView.setColFormatText(mCol);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);

            mExcelView.setColFormatText(mCol);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol++, 15);
        }
        /// <summary>
        /// The column cursor shared by setFormatting, printContactHeader and the row writer. Each
        /// of them resets it to 1 before use.
        /// </summary>
        Int32 mCol = 1;
        /// <summary>
        /// The row cursor. It starts at 1, moves past the header, then advances once for each data
        /// row.
        /// </summary>
        Int32 mRow = 1;
        /// <summary>
        /// Set only when an arrival or departure filter is chosen. Otherwise it keeps its last or
        /// default value and is not read.
        /// </summary>
        DateTime mStartDate;
        DateTime mEndDate;
        /// <summary>
        /// Created anew on each GetContactsReport call, so rows from an earlier report do not carry
        /// over.
        /// </summary>
        ClosedXML mExcelView;
        /// <summary>
        /// Text lines passed to the report converter as the report's description.
        /// </summary>
        List<String> description = new List<String>();
    }
}
