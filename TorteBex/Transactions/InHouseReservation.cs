/*
 * Builds a spreadsheet report of transactions posted to active, checked-in accommodation
 * reservations up to a cutoff date, and hands it to Converter.ConvertFromExcel to become a Report.
 * InHouseReport sets up a fresh ClosedXML sheet and the shared write position, then runs four
 * sections in a fixed order: products, levies, payments and expenses. Each section writes a title
 * row and a 13-column header, then one query fills its data rows and a totals row. The row counter
 * is shared and only moves forward, so the sections stack one below another and must run in
 * sequence on the same instance.
 */
using System;
using System.Collections.Generic;
using BelraBex;
using SBase;
using ClosedXML.Excel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using DatabaseHandlers;
using TorteBex.ReportConverter;

namespace TorteBex.Transactions
{
    public class InHouseReservation
    {
        private ClosedXML mExcelView;
        /// <summary>
        /// mRow is the next row to write and only increases within a report; mCol is the next
        /// column and is reset to 1 at the start of each header and each data row.
        /// </summary>
        private int mCol; private int mRow;
        /// <summary>
        /// The cutoff date copied from the caller; it is only passed on to the section queries.
        /// </summary>
        private DateTime mStartDate;
        public Report InHouseReport(DateTime pStartDate)
        {

            // The same name is used for the sheet and as the file name given to the converter.
            string FileN = "InHouseDebDetailed";

            List<string> SubHeader = new List<string>();

            SubHeader.Add("This report generates a list of all transactions recorded starting from the user specified date of all current inhouse reservations.");
            SubHeader.Add("It includes products, levies, payments and expenses and divides these into separate sections in the report.");
            // A new sheet and a position of row 1, column 1 on every call, so a second report from
            // the same instance does not append to the first.
            mExcelView = new ClosedXML("InHouseDebDetailed");
            mCol = 1; mRow = 1;
            mStartDate = pStartDate;
            getInhouseDebtorTransactions(mStartDate);
            // The single cutoff date fills both date arguments of the converter.
            return Converter.ConvertFromExcel(mExcelView, FileN, SubHeader, pStartDate, pStartDate);
        }

        /// <summary>
        /// Each header and query pair gives one section. The second argument adds the item name as
        /// result column 7. The third keeps only transactions whose matching ID column is set.
        /// </summary>
        private void getInhouseDebtorTransactions(DateTime pDate)
        {
            
            printInhouseDebtorTransactionsHdr("Products");
            // The select fragment must end with a comma, because the query appends the Comments
            // column straight after it.
            printInhouseDebtorTransactions(pDate, " (SELECT Name FROM GarletorProducts WITH (NOLOCK) WHERE SdTransactions.ProductID = GarletorProducts.ProductID ), ", " SdTransactions.ProductID     IS NOT NULL ");

            printInhouseDebtorTransactionsHdr("Levies");
            printInhouseDebtorTransactions(pDate, " (SELECT Name FROM GarletorLevies WITH (NOLOCK) WHERE SdTransactions.LevyID = GarletorLevies.LevyID ),", " SdTransactions.LevyID        IS NOT NULL ");


            printInhouseDebtorTransactionsHdr("Payments");

            printInhouseDebtorTransactions(pDate, " (SELECT Name FROM GarletorPaymentTypes WITH (NOLOCK) WHERE SdTransactions.PaymentTypeID = GarletorPaymentTypes.PaymentTypeID ),", " SdTransactions.PaymentTypeID IS NOT NULL ");
            printInhouseDebtorTransactionsHdr("Expenses");
            printInhouseDebtorTransactions(pDate, " (SELECT Name FROM GarletorExpenseTypes WITH (NOLOCK) WHERE SdTransactions.ExpenseTypeID = GarletorExpenseTypes.ExpenseTypeID ),", " SdTransactions.ExpenseTypeID IS NOT NULL ");
        }


        /// <summary>
        /// Writes the section title in bold on one row, then a bold header row of 13 columns,
        /// leaving mRow on the first data row. For example, starting at row 1, the title goes on
        /// row 1, the headers on row 2 and data begins on row 3.
        /// </summary>
        private void printInhouseDebtorTransactionsHdr(string pGLStr)
        {
            mCol = 1; //reset  from last 
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, mCol, pGLStr);


            mExcelView.setRowFontBold(mRow);
            // Each column's font size, format, alignment and width are set before its header text
            // is written. mCol advances only in that write, so all these calls hit the same
            // column.
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 9);
            mExcelView.setCellValue(mRow, mCol++, "Folio");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setCellValue(mRow, mCol++, "Arrival");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Departure");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Guest");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setCellValue(mRow, mCol++, "Pay Resp");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 15);
           
            mExcelView.setCellValue(mRow, mCol++, "Effective");
            mExcelView.setColFontSize(mCol, 8);
            // Column 7 holds the creation time, so it alone gets a format that shows time of day;
            // columns 2, 3 and 6 are set to show dates only.
            mExcelView.setColFormat(mCol, "dd mmm yy hh mm am/pm");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 17);
            
            mExcelView.setCellValue(mRow, mCol++, "Captured");


            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 8);
            mExcelView.setCellValue(mRow, mCol++, "Name");


            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Description");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Type");

            mExcelView.setColFontSize(mCol, 8);
            // Tax and Amount use the sheet's currency format and right alignment; these are
            // columns 11 and 12, which the totals row fills.
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setCellValue(mRow, mCol++, "Tax");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());

            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setCellValue(mRow, mCol++, "Amount");

            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 12);
            mExcelView.setCellValue(mRow, mCol++, "User");

            // Moves past the header row so data starts directly beneath it.
            mRow++;
        }

        /// <summary>
        /// Runs one query for the section and writes one row per transaction, then a bold totals
        /// row and a blank row. pSelectStr is spliced in as the item-name column and pWhereStr as
        /// the first WHERE condition, so both are raw SQL fragments.
        /// </summary>
        private void printInhouseDebtorTransactions(DateTime pDate, string pSelectStr, string pWhereStr)
        {
            // Running sums over the section's rows; an empty result leaves both at 0, and a totals
            // row is still written.
            decimal _TotAmount = 0;
            decimal _TotTax = 0;
   
            mCol = 1;
            try
            {
             
                // Result columns are read by position below: 0 reservation ID, 1 arrival, 2
                // departure, 3 contact name, 4 account name, 5 effective date, 6 creation date, 7
                // item name from pSelectStr, 8 comments, 9 cash-sale flag, 10 tax, 11 amount, 12
                // user name. Rows with a Cancel_TransactionID, rows from other venues, and rows
                // whose reservation is not active, not checked in or not of an accommodation-type
                // product are left out. Adding or moving a column here shifts every index.
                String query = "SELECT  SdTransactions.ReservationID, " +
                                  "(SELECT DateArrival FROM SdReservations WITH (NOLOCK) WHERE SdReservations.ReservationID = SdTransactions.ReservationID) , " +
                                    "(SELECT DateDepart  FROM SdReservations WITH (NOLOCK) WHERE SdReservations.ReservationID = SdTransactions.ReservationID) , " +
                               "(SELECT (" + GarletorCache.GetSharedTableName("SdContacts") + ".Firstname"
							   + "   + ' ' + " + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname) FROM " + GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = (SELECT ContactID FROM SdReservations WITH (NOLOCK) WHERE SdReservations.ReservationID = SdTransactions.ReservationID)), " +
                               "(SELECT  " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID), " +
                               "SdTransactions.DateEffective, SdTransactions.DateCreated," + pSelectStr + " " +
                               "SdTransactions.Comments, " +
                               "SdTransactions.IsCashSale, " +
                               "(SdTransactions.Tax1),  " +
                               "SdTransactions.Amount,  " +
                               "(SELECT (SdUsers.Firstname" +
                               "   + ' ' + SdUsers.Lastname) FROM SdUsers WITH (NOLOCK) WHERE SdUsers.UserID = SdTransactions.UserID )  " +
                               "FROM SdTransactions " +
                               "WHERE " + pWhereStr + " " +
                               "AND SdTransactions.DateEffective <= @DateEffective " +
                               "AND SdTransactions.Cancel_TransactionID IS NULL " +
                               "AND SdTransactions.VenueID=" + Convert.ToString(GarletorCache.ActiveVenue.VenueID) + " " +
                               "AND SdTransactions.ReservationID IN " +
                               " (SELECT ReservationID FROM SdReservations WITH (NOLOCK) WHERE " +
                               " IsActive = " + DatabaseHandler.SQLBoolean(true) + " " +
                               "     AND ReservationStatusID = " + ((int)BelraBex.SdlDBEnums.ReservationStatus.CheckedIn) +  //only inhouse, really
                               "     AND ProductID IN (SELECT ProductID FROM GarletorProducts WITH (NOLOCK) " +
                               "                       RIGHT OUTER JOIN GarletorProductTypes WITH (NOLOCK) ON GarletorProducts.ProductTypeID"+
							   " = GarletorProductTypes.ProductTypeID " +
                               "                       WHERE GarletorProductTypes.ProductTypeType" +
							   " = " + ((int)TorteBex.ReportHandler.Filters.Enums.PRODUCT_TYPE.Accomodation) + " " +
                               "                       AND GarletorProducts.ProductID IS NOT NULL))";

                // The cutoff is the only bound parameter; the venue ID and enum values are written
                // into the query text as numbers.
                List<BelraBex.Structs.DBParam> param = new List<BelraBex.Structs.DBParam>();
                BelraBex.Structs.DBParam _param = new BelraBex.Structs.DBParam();

                _param.Name = "@DateEffective";
                _param.DBType = DbType.DateTime;
                // The last second of the cutoff day, so with "<=" a transaction effective at any
                // time on the cutoff day is included.
                _param.Value = pDate.Date.AddDays(1).AddSeconds(-1);
                param.Add(_param);

                DataRowCollection _Rows = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(query, param)).Rows;


                // for finding totals
                foreach (System.Data.DataRow dr in _Rows)
                {
                    // Totals use the same decimal conversions that are written to columns 11 and
                    // 12, so the totals row matches the listed rows; for example, amounts of 100
                    // and 50 give 150.
                    _TotTax += dr[10].SQLObjectGetDecimal();
                    _TotAmount += dr[11].SQLObjectGetDecimal();

                    // When SQLObjectGetId yields -1, the folio cell gets 0 instead of the raw
                    // value.
                    mExcelView.setCellValue(mRow, mCol++, dr[0].SQLObjectGetId() == -1 ? 0 : Convert.ToInt32(dr[0]));
                    mExcelView.setCellValue(mRow, mCol++, dr[1].SQLObjectGetDateTime().ToString());
                    mExcelView.setCellValue(mRow, mCol++, dr[2].SQLObjectGetDateTime().ToString());
                    mExcelView.setCellValue(mRow, mCol++, dr[3].SQLObjectGetString());
                    // An empty account name is shown as <Guest>.
                    mExcelView.setCellValue(mRow, mCol++, ((dr[4].SQLObjectGetString() == "") ? "<Guest>" : dr[4].SQLObjectGetString()));

                    mExcelView.setCellValue(mRow, mCol++, dr[5].SQLObjectGetDateTime().ToString());
                    mExcelView.setCellValue(mRow, mCol++, dr[6].SQLObjectGetDateTime().ToString());
                    mExcelView.setCellValue(mRow, mCol++, dr[7].SQLObjectGetString());
                    mExcelView.setCellValue(mRow, mCol++, dr[8].SQLObjectGetString());

                    // The Type column gets text only for cash sales; otherwise mCol is still
                    // advanced so tax and amount stay in columns 11 and 12.
                    if (Convert.ToBoolean(dr[9]))
                    {
                        mExcelView.setCellValue(mRow, mCol++, "Casual Sales");
                    }
                    else { mCol++; }

                    mExcelView.setCellValue(mRow, mCol++, dr[10].SQLObjectGetDecimal());
                    mExcelView.setCellValue(mRow, mCol++, dr[11].SQLObjectGetDecimal());


                    mExcelView.setCellValue(mRow, mCol++, dr[12].SQLObjectGetString());

                    // Moves to the next row and back to column 1 for the next transaction.
                    mRow++;
                    mCol = 1;
                }

                // The totals row puts its label in column 10, the Type column, with tax and amount
                // under their headers in columns 11 and 12.
                mExcelView.setRowFontBold(mRow); //totals
                mExcelView.setCellAlignment(mRow, 10, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, 10, "Total");
                mExcelView.setCellValue(mRow, 11, _TotTax);
                mExcelView.setCellValue(mRow++, 12, _TotAmount);

                // Leaves one blank row before the next section's title. With data on rows 3 and 4,
                // the totals land on row 5 and the next title on row 7.
                mRow++;
                               
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception with the same message and the first error as
                // InnerException, so callers see the type Exception.
                throw new Exception(e.Message , e);
            }
            


        }
    }
}
