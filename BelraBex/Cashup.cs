/*
 * Gathers each user's transactions that have not been cashed up yet from SdTransactions, shows
 * them as summary lines or as sectioned detail views, and closes them out by stamping a new
 * cash-up number on them. getNewCashupString is the shared SQL filter for pending rows. Pending
 * rows are either open rows or reversals of rows from an earlier cash-up, and the counts and
 * queries for an open cash-up use it; a closed cash-up is selected by its CashUpNumber instead.
 * LoadCashUpTransNew fills the static mDisplayItems and mReportTotals section by section, and
 * PrintCashupTransSubItemData reads those statics back, so it has to run afterwards. The cash-up
 * path runs CashupButtonMessage to choose the users and build the confirmation text, then
 * CashupButton to check permission and open POS tabs, then DoCashUp to write the number, and
 * finally saveEmpCommTrans to add commission expenses.
 */
using DatabaseHandlers.DatabaseInterface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// Every member is static, and the report views keep their state in static fields, so each
    /// LoadCashUpTransNew call replaces what the previous one left in mDisplayItems, mReportTotals
    /// and mConsCashupWhereStr. The nested models are mostly structs, so copies taken from lists or
    /// fields are independent of their source. Some methods depend on that when they reuse one
    /// local variable to build several rows.
    /// </summary>
    public class Cashup
    {
        /// <summary>
        /// One entry of the user pick list. LoadCashUpUsers fills UserID and the trimmed display
        /// name and leaves UserSelected at its default of false. CashupButtonMessage reads only
        /// UserID from the entries it is given.
        /// </summary>
        public struct UsersModel
        {
            public Int32 UserID { get; set; }
            public string Username { get; set; }
            public bool UserSelected { get; set; }
        }
        /// <summary>
        /// One line of the flat summary built by LoadCashupTransactions. The first entry carries
        /// only UserLabel, the title. Every later entry names a product, levy, expense or payment
        /// with its amount, or is a block total. Tag holds the user ID on item lines. Qty is set
        /// only for product and levy lines in detail mode. TransTypeID tells item lines apart from
        /// the totalsales, totalexpenses, totalpayments, totalgratuities and
        /// totalalteredtransactions total lines.
        /// </summary>
        public struct TransactionModel
        {
            public Int32 Tag { get; set; }
            public string Product { get; set; }
            public string Description { get; set; }
            public string Qty { get; set; }
            public decimal Amount { get; set; }
            public bool CodeReturned { get; set; }
            public string UserLabel { get; set; }
            public Cashup.tranType TransTypeID { get; set; }
        }
        /// <summary>
        /// One entry of the cash-up history built by LoadHistoryCashups. Tag is the cash-up number.
        /// CashupText shows that number and the cash-up date, plus a suffix with the consolidated
        /// number when the cash-up belongs to a consolidation. UserID and UserName stay at 0 and
        /// empty when the transaction's user is not among SdlCache.Users.
        /// </summary>
        public struct HistoryCashupModel
        {
            public Int32 Tag { get; set; }
            public Int32 UserID { get; set; }
            public string CashupText { get; set; }
            public string UserName { get; set; }
        }
        /// <summary>
        /// Entry of the user search drop-down. The first entry built by
        /// loadCashupSearchUserComboBox has ID -1. LoadHistoryCashups treats that as no user
        /// filter, because it filters only on user IDs above zero.
        /// </summary>
        public struct SearchUserComboModel
        {
            public Int32 ID { get; set; }
            public string Description { get; set; }
        }
        public struct cashupcheckModel
        {
            public bool doCashupChecked { get; set; }
            public Int32 cashUpID { get; set; }
        }
        /// <summary>
        /// One row of the cash-on-hand grid. It pairs the note value and the coin value of the same
        /// rank, both lists sorted in ascending order. When one kind has fewer denominations than
        /// the other, its side of the extra rows is an empty string.
        /// </summary>
        public struct CashOnHandModel
        {
            public string NotesValue { get; set; }
            public string CoinsValue { get; set; }
        }
        /// <summary>
        /// What LoadCashUpTransNew returns. DropDownItems is the same DisplayData instance as the
        /// static mDisplayItems, so a later load also changes the sections seen through an earlier
        /// result. ReportTotals is a struct, so it is a copy taken when the load finished.
        /// HeaderRows is a new list on each load.
        /// </summary>
        public class CashUpContentModel
        {
            public DisplayData DropDownItems;
            public List<CashUpHeadingModel> HeaderRows;
            public DisplayFinalTotal ReportTotals;
        }
        /// <summary>
        /// Detail rows for each report section; PrintCashupTransSubItemData picks a section by its
        /// name. After LoadCashUpTransNew, Sales, Expenses and Gratuities hold their non-posted
        /// rows followed by the posted rows. PostedSales, PostedExpenses and PostedGratuities hold
        /// the posted rows alone, so posted rows appear in two sections.
        /// </summary>
        public class DisplayData
        {
            public DataModel Sales;
            public DataModel Expenses;
            public DataModel Revenue;
            public DataModel PostedSales;
            public DataModel PostedExpenses;
            public DataModel Cash;
            public DataModel CreditCard;
            public DataModel Payout;
            public DataModel Transfer;
            public DataModel OtherTotalPayment;
            public DataModel PostedPayments;
            public DataModel Gratuities;
            public DataModel PostedGratuities;
            public DataModel EmployeeCommissions;
        }
        /// <summary>
        /// Rows and total of one section. Item stays null until cashupDetails fills it, which is
        /// why PrintCashupTransSubItemData checks for null before counting. TotalAmount is the sum
        /// of the Amount of every row cashupDetails added, plus any posted total that
        /// LoadCashUpTransNew adds afterwards.
        /// </summary>
        public struct DataModel
        {
            public TransTagStruct tag;
            public List<TransCashupItem> Item { get; set; }
            public decimal TotalAmount { get; set; }
        }
        /// <summary>
        /// One detail row, already formatted for display. cashupDetails sets CaptDate to the full
        /// creation date and time and EffDate to the long form of the effective date. BankDate is
        /// set as yyyy/MM/dd only for payment sections. Table holds the POS tab name, Invoice the
        /// first non-cancelled invoice number, UserName the row's user and OriginalUser the
        /// charged-by user. ForexCurrSymbol and ForexAmount are filled only when the foreign amount
        /// is not zero. ForeColor is set on the copies that PrintCashupTransSubItemData makes.
        /// </summary>
        public struct TransCashupItem
        {
            public string CaptDate { get; set; }
            public string EffDate { get; set; }
            public string BankDate { get; set; }
            public string ReservationID { get; set; }
            public Int32 AccountID { get; set; }
            public string Table { get; set; }
            public string ProductName { get; set; }
            public string DescriptionComments { get; set; }
            public decimal Amount { get; set; }
            public string ForexCurrSymbol { get; set; }
            public decimal ForexAmount { get; set; }
            public string Guest { get; set; }
            public string UserName { get; set; }
            public string OriginalUser { get; set; }
            public string Invoice { get; set; }
            public Int32 TransactionID { get; set; }
            public string Font { get; set; }
            public string ForeColor { get; set; }
            public TransTagStruct Tag { get; set; }
        }
        /// <summary>
        /// One heading line of the cash-up view: its colours, the section name, and a Row whose
        /// Amount holds the section total. PrintCashupTransSubItemData compares Tag.Description to
        /// section names to list a section's detail rows. Headings with no matching section there,
        /// such as Revenue, Cash On Hand, Total or Balance, yield no detail rows.
        /// </summary>
        public struct CashUpHeadingModel
        {
            public string BackColor;
            public string ForeColor;
            public bool FontBold;
            public string Header;
            public TransTagStruct Tag;
            public TransCashupItem Row;
        }
        /// <summary>
        /// Kind of section or row, carried in TransTagStruct.pType. PrintCashupTransSubItemData
        /// copies Sales rows only when the tag passed in has Charge. The other sections ignore the
        /// incoming pType and set their own pType on each row they return.
        /// </summary>
        public enum CashupTranType
        {
            Charge = 0,
            Expense = 1,
            Payment = 2,
        }
        /// <summary>
        /// Figures for the report footer, filled by LoadCashUpTransNew. FloatReceived and ShortOver
        /// are not set there and stay zero in its result.
        /// </summary>
        public struct DisplayFinalTotal
        {
            public decimal TotalSales;
            public decimal TotalExpense;
            public decimal TotalRevenue;
            public decimal TotalPostedSales;
            public decimal TotalPostedExpenses;
            public decimal TotalCash;
            public decimal TotalCreditCard;
            public decimal TotalPayout;
            public decimal TotalTransfer;
            public decimal TotalOtherTotalPayment;
            public decimal totalPayment;
            public decimal TotalPostedPayments;
            public decimal TotalGratuities;
            public decimal TotalPostedGratuities;
            public decimal TotalEmployeeCommissions;
            public decimal TotalBalance;
            public decimal FloatReceived;
            public decimal ShortOver;
            public decimal GrandTotal;
        }
        /// <summary>
        /// Chooses the parts of the filter that getNewCashupString builds. Active selects the
        /// user's rows that are not yet cashed up. Reversals selects rows cancelled after an
        /// earlier cash-up whose reversal has not been cashed up yet. All selects both, joined by
        /// OR.
        /// </summary>
        internal enum TranType
        {
            All = 0,
            Active = 1,
            Reversals = 2,
        }
        /// <summary>
        /// Identifies a section or a detail row. On a heading, Description is the section name. On
        /// a detail row, PrintCashupTransSubItemData sets it to the section name, a dash and the
        /// transaction ID, for example Cash - 1234, and copies the row's AccountID into the tag.
        /// </summary>
        public struct TransTagStruct
        {
            public CashupTranType pType;
            public Int32 AccountID;
            public string Description;
        }
        /// <summary>
        /// Which payment rows cashupPayments keeps. Cash, CreditCard, Transfer, OtherTotalPayments
        /// and PayoutPayments each add their own PaymentTypeID condition; AllPayments adds none.
        /// </summary>
        internal enum paymentTranType
        {
            Cash = 0,
            CreditCard = 1,
            Transfer = 2,
            OtherTotalPayments = 3,
            PayoutPayments = 4,
            AllPayments = 5,
        }
        /// <summary>
        /// Labels the lines of LoadCashupTransactions. For charges, levies, payments, forex and
        /// expenses it also picks the ID column that getTransactionTotal filters on.
        /// </summary>
        public enum tranType
        {
            charges = 0,
            levies = 1,
            payments = 2,
            expenses = 3,
            forex = 4,
            alteredtransactions = 5,
            totalgratuities = 6,
            totalpayments = 7,
            totalalteredtransactions = 8,
            totalsales = 9,
            totalexpenses = 10,
        }

        /// <summary>
        /// Totals from the most recent LoadCashUpTransNew call, kept for later readers.
        /// </summary>
        internal static Cashup.DisplayFinalTotal mReportTotals;
        /// <summary>
        /// Condition fragment, beginning with AND, that limits rows to the member cash-ups of a
        /// consolidation. LoadCashUpTransNew sets it at the start of a consolidated load, before
        /// the section loaders read it. A non-consolidated load leaves the old value in place, and
        /// those loaders then do not read it.
        /// </summary>
        internal static string mConsCashupWhereStr = "";
        /// <summary>
        /// One shared instance, filled section by section by LoadCashUpTransNew and read by
        /// PrintCashupTransSubItemData.
        /// </summary>
        public static BelraBex.Cashup.DisplayData mDisplayItems = new DisplayData();
        #region Public Methods

        /// <summary>
        /// Lists the users who have transactions not yet cashed up, one entry per UserID, each with
        /// a display name made from first and last name. Any failure is rethrown wrapped with the
        /// message Could not load Users.
        /// </summary>
        public static List<UsersModel> LoadCashUpUsers()
        {
            List<UsersModel> _users = new List<UsersModel>();

            try
            {
                // With user -1, getNewCashupString takes its any-user branch and, with the default
                // Active type, matches open rows of every user in SdUsers. ISNULL stops a missing
                // first or last name from turning the whole name NULL. The Trim below removes the
                // space left over when one part is missing.
                string _sql = "SELECT " +
                              " SdTransactions.UserID," +
                              "(SELECT ISNULL(U.Firstname,'') + ' ' + ISNULL(U.Lastname,'') FROM SdUsers U WITH (NOLOCK) WHERE U.UserID = SdTransactions.UserID) " +
                              "FROM SdTransactions WITH (NOLOCK) " +
                              getNewCashupString("WHERE", "SdTransactions", -1) +
                              " GROUP BY SdTransactions.UserID";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            UsersModel _tmpUserModel = new UsersModel();

                            _tmpUserModel.UserID = _db.SQLGetId(_dr, 0);

                            // Rows whose user ID does not read as a positive number are skipped.
                            if (_tmpUserModel.UserID > 0)
                            {
                                _tmpUserModel.Username = _db.SQLGetString(_dr, 1).Trim();
                                _users.Add(_tmpUserModel);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load Users", e);
            }

            return _users;
        }
        /// <summary>
        /// Counts the user's pending rows of both kinds, open and reversals, so the button is
        /// enabled when either kind exists. The empty table name leaves the column names
        /// unqualified, and the count over SdTransactions resolves them against that table.
        /// </summary>
        public static bool CashupButtonEnabled(Int32 pUserID)
        {
            try
            {
                return SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.All)) > 0;
            }
            catch (Exception e)
            {
                throw new Exception("cashupbutton", e);
            }
        }

        /// <summary>
        /// True when the cash-up number appears as a member row of any consolidation.
        /// </summary>
        public static bool HasCashupNumber(int pCashupID)
        {
            return SBase.Utils.CountRows("SxConsCashup", "WHERE CashUpNumber=" + pCashupID) > 0;
        }
        /// <summary>
        /// Looks up the consolidated number that a cash-up belongs to. If several rows match, the
        /// last one read wins; if none match, the result is -1.
        /// </summary>
        public static int GetConsCashUpID(int pCashUpID)
        {
            int _consCashupID = -1;
            string _sql = "";

            try
            {
                _sql = "SELECT ConsCashUpNumber " +
                                   "FROM SxConsCashup " +
                                   "WHERE CashUpNumber=" + pCashUpID;


                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _consCashupID = _db.SQLGetId(_dr, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get IDs", e);
            }
            return _consCashupID;
        }

        #region Nieuwe Cashup Methode

        /// <summary>
        /// Builds the SQL condition for transactions still waiting to be cashed up. The condition
        /// is wrapped in parentheses and preceded by pWhere, which callers pass as WHERE, AND or an
        /// empty string. A non-empty pTableName qualifies most column names, but
        /// Reversed_CashUpNumber is always written as SdTransactions.Reversed_CashUpNumber, so the
        /// text fits only queries that have SdTransactions in scope. Example: (AND, SdTransactions,
        /// 7) gives AND ((SdTransactions.UserID = 7 AND SdTransactions.CashUpNumber IS NULL AND
        /// SdTransactions.Reversed_CashUpNumber IS NULL AND SdTransactions.Cancel_TransactionID IS
        /// NULL)).
        /// </summary>
        internal static string getNewCashupString(string pWhere, string pTableName, int pUserID, TranType pTranType = TranType.Active)
        {
            // The leading space lets callers append the result straight after other SQL text. An
            // empty pWhere leaves a bare parenthesised condition, which callers use when they
            // write WHERE themselves.
            string _str = " " + pWhere + " (";
            // A positive user ID limits rows to that one user. Zero or below selects rows of any
            // user who exists in SdUsers.
            if (pUserID > 0)
            {
                // Open rows: the user's own rows with no cash-up number, no reversal cash-up
                // number and no cancelling transaction.
                if (pTranType == TranType.All || pTranType == TranType.Active)
                    _str += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID = " + pUserID + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";

                // With All, both groups are written and joined by OR, so a row matches when it is
                // either open or a pending reversal.
                if (pTranType == TranType.All)
                    _str += " OR ";

                // Pending reversals: rows that already have a cash-up number, have since been
                // cancelled by this user as Change_UserID, and have not yet been given a reversal
                // cash-up number. DoCashUp and saveEmpCommTrans set Reversed_CashUpNumber on them,
                // which takes them out of this group.
                if (pTranType == TranType.All || pTranType == TranType.Reversals)
                    _str += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID = " + pUserID + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
            }
            else
            {
                // The same open-row test as above, but for any user present in SdUsers.
                if (pTranType == TranType.All || pTranType == TranType.Active)
                    _str += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";

                if (pTranType == TranType.All)
                    _str += " OR ";

                if (pTranType == TranType.All || pTranType == TranType.Reversals)
                    _str += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
            }

            // Closes the outer parenthesis so the OR inside stays grouped when callers add more
            // conditions with AND.
            _str += ")";

            return _str;
        }

        #endregion

        /// <summary>
        /// Finds the user of a cash-up. For a consolidated number it reads CashUp_UserID from the
        /// consolidation rows; otherwise it reads the distinct user IDs on that cash-up's
        /// transactions. When several values come back, the last one read is returned; when none
        /// do, the result is -1.
        /// </summary>
        public static Int32 GetUserID(int pCashUpID, Boolean pConsolidated)
        {
            int _userID = -1;
            string _sql = "";

            try
            {
                if (pConsolidated)
                {
                    _sql = "SELECT CashUp_UserID FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;
                }
                else
                {
                    _sql = "SELECT DISTINCT(UserID) " +
                                   "FROM SdTransactions " +
                                   "WHERE CashUpNumber=" + pCashUpID;
                }

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _userID = _db.SQLGetId(_dr, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get user", e);
            }
            return _userID;
        }
        /// <summary>
        /// Builds the flat summary list for one user. A positive pCashUpID reads the rows of that
        /// closed cash-up; otherwise the user's open rows are read. The list starts with a title
        /// row. Next comes either the exclude-mode expense block or the product, levy and expense
        /// blocks, then payments and altered transactions, each block followed by a total row.
        /// pDetailRadioButton gives one line per transaction with its own amount; otherwise
        /// getTransactionTotal supplies one sum per type. pSummaryRadioButton adds GROUP BY to the
        /// item queries.
        /// </summary>
        public static List<TransactionModel> LoadCashupTransactions(Int32 pUserID, Int32 pCashUpID, bool pExcludeCheckBox, bool pDetailRadioButton, bool pSummaryRadioButton)
        {
            // Running sums for the block totals; _transAmount holds the amount of the line being
            // built.
            decimal _transAmount = 0, _payAmount = 0, _expAmount = 0, _totalSales = 0, _totalReversal = 0;
            // Keeps the three employee commission expense types out of the expense block.
            // saveEmpCommTrans writes those types as expense transactions during a cash-up.
            String _expenseChkSql = " AND SdTransactions.ExpenseTypeID NOT IN (" + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionPos) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionRes) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionConf) + ")";
            String _cashUpTitle;
            String _sql = "";
            List<TransactionModel> _transactions = new List<TransactionModel>();

            #region Checks

            // With no user the list is returned empty, without even a title row.
            if (pUserID <= 0)
            {
                return _transactions;
            }

            // An open cash-up with no pending open rows also returns an empty list. Pending
            // reversals alone do not count here, because the filter uses the default Active type.
            if (pCashUpID <= 0)
            {
                if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID)) <= 0)
                {
                    return _transactions;
                }
            }

            // The title of a closed cash-up includes its number and date; GetCashUpDate reads the
            // date from the transactions.
            if (pCashUpID > 0)
            {
                _cashUpTitle = "Cash Up " + pCashUpID + " - " + GetCashUpDate(pCashUpID, false).ToShortDateString() + " - " + (SdlCache.UserDisplayName(pUserID));
            }
            else
            {
                _cashUpTitle = "Cash Up " + (SdlCache.UserDisplayName(pUserID));
            }

            #endregion

            // Title row: only UserLabel is set, Amount is 0 and TransTypeID keeps its default
            // value, charges. Consumers therefore recognise the title by its position or its
            // label, not by TransTypeID.
            TransactionModel _tmpTrans = new TransactionModel();
            _tmpTrans.UserLabel = _cashUpTitle;
            _transactions.Add(_tmpTrans);

            try
            {
                #region EXPENSES

                // Exclude mode lists only the single expense type named in this IN clause and
                // skips products, levies and every other expense type. The total row for this
                // block carries the texts written below it.
                if (pExcludeCheckBox)
                {
                    _sql = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (pDetailRadioButton ? ",SdTransactions.Amount" : "") + " " +
                                   "FROM SdTransactions INNER JOIN " +
                                   "SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID " +
                                   "WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN (" + 26 + ")";
                    // A closed cash-up is selected by its number; an open one goes through the
                    // shared pending-row filter for this user.
                    if (pCashUpID > 0)
                    {
                        _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                    // Summary mode groups the rows so each expense type comes back once, and its
                    // amount then comes from getTransactionTotal.
                    if (pSummaryRadioButton)
                    {
                        _sql = _sql + " " +
                                   "GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    }


                    using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                    {
                        _db.CreateCommand(_sql, null);

                        using (DbDataReader _dr = _db.ExecuteReader())
                        {
                            while (_dr.Read())
                            {
                                _tmpTrans = new TransactionModel();

                                // Detail mode reads the Amount column, which the SELECT adds as
                                // column 3 only in detail mode. Summary mode asks
                                // getTransactionTotal for the sum of every row of this expense
                                // type in the same cash-up scope; for example, rows of 10, 20 and
                                // 5 give one line of 35.
                                if (pDetailRadioButton)
                                    _transAmount = _db.SQLGetDecimal(_dr, 3);
                                else
                                    _transAmount = getTransactionTotal(tranType.expenses, pCashUpID, _db.SQLGetId(_dr, 0), pUserID);
                                _tmpTrans.Product = _db.SQLGetString(_dr, 1).Trim();
                                _tmpTrans.Description = _db.SQLGetString(_dr, 2).Trim();
                                _tmpTrans.Amount = _transAmount;
                                _tmpTrans.Tag = pUserID;
                                _tmpTrans.TransTypeID = tranType.expenses;

                                _transactions.Add(_tmpTrans);

                                // The running sum feeds the block's total row.
                                _expAmount = _expAmount + _transAmount;
                            }
                            // The total row is added even when no rows were read, in which case
                            // its Amount is 0.
                            _tmpTrans = new TransactionModel();
                            _tmpTrans.Product = "Expenses";
                            _tmpTrans.Description = "Total Gratuities";
                            _tmpTrans.Amount = _expAmount;
                            _tmpTrans.TransTypeID = tranType.totalgratuities;
                            _transactions.Add(_tmpTrans);
                        }
                    }
                }
                else
                {
                    // Products block: rows that carry a product, joined to SdlProducts for name
                    // and description. In detail mode the query also selects Amount and Quantity
                    // as columns 3 and 4.
                    _sql = "SELECT SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description" + (pDetailRadioButton ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " " +
                              "FROM SdTransactions INNER JOIN " +
                              "SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID " +
                              "WHERE SdTransactions.ProductID IS NOT NULL";
                    if (pCashUpID > 0)
                    {
                        _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                    if (pSummaryRadioButton)
                    {
                        _sql = _sql + " " +
                                      "GROUP BY SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description";
                    }


                    using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                    {
                        _db.CreateCommand(_sql, null);

                        using (DbDataReader _dr = _db.ExecuteReader())
                        {
                            while (_dr.Read())
                            {
                                _tmpTrans = new TransactionModel();

                                if (pDetailRadioButton)
                                    _transAmount = _db.SQLGetDecimal(_dr, 3);
                                else
                                    _transAmount = getTransactionTotal(tranType.charges, pCashUpID, _db.SQLGetId(_dr, 0), pUserID);
                                _tmpTrans.Product = _db.SQLGetString(_dr, 1).Trim();
                                _tmpTrans.Description = _db.SQLGetString(_dr, 2).Trim();
                                // GetInt16 reads the quantity as a 16-bit integer, so a NULL
                                // quantity or a column of another type makes the call throw.
                                if (pDetailRadioButton)
                                {
                                    _tmpTrans.Qty = _dr.GetInt16(4).ToString();
                                }
                                _tmpTrans.Amount = _transAmount;
                                _tmpTrans.Tag = pUserID;
                                _tmpTrans.TransTypeID = tranType.charges;

                                _transactions.Add(_tmpTrans);

                                // Products and levies share _totalSales, so the Total Sales row
                                // covers both.
                                _totalSales = _totalSales + _transAmount;
                            }
                        }
                    }

                    // Levies block, built like the products block but joined to SdlLevies.
                    _sql = "SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description" + (pDetailRadioButton ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " " +
                                       "FROM SdTransactions INNER JOIN " +
                                       "SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID " +
                                       "WHERE SdTransactions.LevyID IS NOT NULL";
                    if (pCashUpID > 0)
                    {
                        _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                    if (pSummaryRadioButton)
                    {
                        _sql = _sql + " " +
                                       "GROUP BY SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description";
                    }

                    using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                    {
                        _db.CreateCommand(_sql, null);

                        using (DbDataReader _dr = _db.ExecuteReader())
                        {
                            while (_dr.Read())
                            {
                                _tmpTrans = new TransactionModel();

                                if (pDetailRadioButton)
                                    _transAmount = _db.SQLGetDecimal(_dr, 3);
                                else
                                    _transAmount = getTransactionTotal(tranType.levies, pCashUpID, _db.SQLGetId(_dr, 0), pUserID);
                                _tmpTrans.Product = _db.SQLGetString(_dr, 1).Trim();
                                _tmpTrans.Description = _db.SQLGetString(_dr, 2).Trim();
                                if (pDetailRadioButton)
                                {
                                    _tmpTrans.Qty = _dr.GetInt16(4).ToString();
                                }
                                _tmpTrans.Amount = _transAmount;
                                _tmpTrans.Tag = pUserID;
                                // Levy lines are marked as charges, like product lines, so both
                                // kinds read as sales lines.
                                _tmpTrans.TransTypeID = tranType.charges;

                                _transactions.Add(_tmpTrans);

                                _totalSales = _totalSales + _transAmount;
                            }
                            // Total Sales row after products and levies. For product lines of 100
                            // and 50 and a levy of 15 it shows 165.
                            _tmpTrans = new TransactionModel();
                            _tmpTrans.Product = "Sales";
                            _tmpTrans.Description = "Total Sales ";
                            _tmpTrans.Amount = _totalSales;
                            _tmpTrans.TransTypeID = tranType.totalsales;
                            _transactions.Add(_tmpTrans);
                        }
                    }

                    // Expenses block: every expense type except those SdlCache.GetExpensePayments
                    // lists, which are reported under payments, and except the commission types.
                    // GetExpensePayments is placed directly after NOT IN, so it has to return a
                    // parenthesised list.
                    _sql = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (pDetailRadioButton ? ",SdTransactions.Amount" : "") + " " +
                               "FROM SdTransactions INNER JOIN " +
                               "SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID " +
                               "WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + _expenseChkSql;
                    if (pCashUpID > 0)
                    {
                        _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                    if (pSummaryRadioButton)
                    {
                        _sql = _sql + " " +
                                   "GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    }


                    using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                    {
                        _db.CreateCommand(_sql, null);

                        using (DbDataReader _dr = _db.ExecuteReader())
                        {
                            while (_dr.Read())
                            {
                                _tmpTrans = new TransactionModel();

                                if (pDetailRadioButton)
                                    _transAmount = _db.SQLGetDecimal(_dr, 3);
                                else
                                    _transAmount = getTransactionTotal(tranType.expenses, pCashUpID, _db.SQLGetId(_dr, 0), pUserID);
                                _tmpTrans.Product = _db.SQLGetString(_dr, 1).Trim();
                                _tmpTrans.Description = _db.SQLGetString(_dr, 2).Trim();
                                _tmpTrans.Amount = _transAmount;
                                _tmpTrans.Tag = pUserID;
                                _tmpTrans.TransTypeID = tranType.expenses;

                                _transactions.Add(_tmpTrans);

                                // In this branch _expAmount starts at 0, because the exclude
                                // branch, which also adds to it, did not run.
                                _expAmount = _expAmount + _transAmount;
                            }
                            _tmpTrans = new TransactionModel();
                            _tmpTrans.Product = "Expenses";
                            _tmpTrans.Description = "Total Expenses ";
                            _tmpTrans.Amount = _expAmount;
                            _tmpTrans.TransTypeID = tranType.totalexpenses;
                            _transactions.Add(_tmpTrans);
                        }
                    }
                }
                #endregion

                #region PAYMENTS

                // Payments block: rows that have a payment type, or an expense type that
                // GetExpensePayments counts as a payment. Both lookups are LEFT JOINs, and ISNULL
                // takes the payment type's name and description when present, else the expense
                // type's. This GROUP BY is applied regardless of the detail and summary flags, so
                // each distinct pair of payment type and expense type forms one line.
                _sql = "SELECT SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID, isnull(SdlPaymentTypes.Name,SdlExpenseTypes.Name), isnull(SdlPaymentTypes.Description,SdlExpenseTypes.Description) " +
                       "FROM SdTransactions " +
                       "LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID " +
                       "LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID " +
                       "WHERE (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))";

                if (pCashUpID > 0)
                {
                    _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                }
                else
                {
                    _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
                }

                _sql = _sql + " GROUP BY SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description, SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _tmpTrans = new TransactionModel();

                            Int32 paymentTypeID = _db.SQLGetId(_dr, 0);
                            Int32 expTypeID = _db.SQLGetId(_dr, 1);
                            // A line with a positive payment type is summed by PaymentTypeID; any
                            // other line is summed by its ExpenseTypeID. Both kinds are labelled
                            // payments and added to Total Payments Received.
                            if (paymentTypeID > 0)
                            {
                                _transAmount = getTransactionTotal(tranType.payments, pCashUpID, paymentTypeID, pUserID);
                            }
                            else
                            {
                                _transAmount = getTransactionTotal(tranType.expenses, pCashUpID, expTypeID, pUserID);
                            }

                            _tmpTrans.Product = _db.SQLGetString(_dr, 2).Trim();
                            _tmpTrans.Description = _db.SQLGetString(_dr, 3).Trim();
                            _tmpTrans.Amount = _transAmount;
                            _tmpTrans.Tag = pUserID;
                            _tmpTrans.TransTypeID = tranType.payments;

                            _transactions.Add(_tmpTrans);

                            _payAmount = _payAmount + _transAmount;
                        }
                        _tmpTrans = new TransactionModel();
                        _tmpTrans.Product = "Payments";
                        _tmpTrans.Description = "Total Payments Received";
                        _tmpTrans.Amount = _payAmount;
                        _tmpTrans.TransTypeID = tranType.totalpayments;
                        _transactions.Add(_tmpTrans);
                    }
                }

                // Altered transactions: the sum of rows whose reversal belongs to this cash-up or,
                // for an open cash-up, the user's pending reversals. SUM without GROUP BY returns
                // a single row.
                _sql = "SELECT SUM(SdTransactions.Amount) FROM SdTransactions";

                if (pCashUpID > 0)
                {
                    _sql = _sql + " WHERE SdTransactions.Reversed_CashUpNumber = " + pCashUpID;
                }
                else
                {
                    _sql = _sql + getNewCashupString("WHERE", "SdTransactions", pUserID, TranType.Reversals);
                }

                // In exclude mode only reversed payment rows are summed.
                if (pExcludeCheckBox)
                {
                    _sql = _sql + " AND SdTransactions.PaymentTypeID IS NOT NULL";
                }

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _tmpTrans = new TransactionModel();

                            _transAmount = _db.SQLGetDecimal(_dr, 0);

                            // A zero sum adds no line; only the total row below is added.
                            if (_transAmount != 0)
                            {
                                _tmpTrans.Product = "Altered Transactions";
                                _tmpTrans.Description = "";
                                _tmpTrans.Amount = _transAmount;
                                _tmpTrans.Tag = pUserID;
                                _tmpTrans.TransTypeID = tranType.alteredtransactions;

                                _transactions.Add(_tmpTrans);

                                _totalReversal = _totalReversal + _transAmount;
                            }
                        }
                        // _tmpTrans is reused for the total row. TransactionModel is a struct, so
                        // the line added above is a separate copy and does not change here. If
                        // that line was added, the total keeps its Tag of the user ID; otherwise
                        // Tag is 0.
                        _tmpTrans.Product = "Altered Transactions";
                        _tmpTrans.Description = "Total Altered Transactions";
                        _tmpTrans.Amount = _totalReversal;
                        _tmpTrans.TransTypeID = tranType.totalalteredtransactions;
                        _transactions.Add(_tmpTrans);
                    }
                }

                #endregion
            }
            catch (Exception e)
            {
                throw new Exception("Could not load transactions", e);
            }

            return _transactions;
        }

        /// <summary>
        /// Sums one column over the rows of one product, levy, payment type, forex currency or
        /// expense type. The rows are limited to a closed cash-up by its number, or to the user's
        /// open rows. The forex case sums ForexAmount; the other cases sum Amount. Failures are
        /// rethrown wrapped.
        /// </summary>
        private static decimal getTransactionTotal(tranType pType, int pCashUpID, int pTypeID, int pUserID)
        {
            String _sql = "";
            decimal _total = 0;

            switch (pType)
            {
                case tranType.charges:
                    _sql = "SELECT sum(SdTransactions.Amount) " +
                          "FROM SdTransactions " +
                          "WHERE SdTransactions.ProductID=" + pTypeID;
                    break;
                case tranType.levies:
                    _sql = "SELECT sum(SdTransactions.Amount) " +
                          "FROM SdTransactions " +
                          "WHERE SdTransactions.LevyID=" + pTypeID;
                    break;
                case tranType.payments:
                    _sql = "SELECT sum(SdTransactions.Amount) " +
                          "FROM SdTransactions " +
                          "WHERE SdTransactions.PaymentTypeID=" + pTypeID;
                    break;
                case tranType.forex:
                    _sql = "SELECT sum(SdTransactions.ForexAmount) " +
                          "FROM SdTransactions " +
                          "WHERE SdTransactions.ForexCurrencyID=" + pTypeID;
                    break;
                case tranType.expenses:
                    _sql = "SELECT sum(SdTransactions.Amount) " +
                          "FROM SdTransactions " +
                          "WHERE SdTransactions.ExpenseTypeID=" + pTypeID;
                    break;
                default:
                    break;
            }

            // The scope is appended with AND because each switch branch already ends with a WHERE
            // condition.
            if (pCashUpID > 0)
            {
                _sql = _sql + " AND SdTransactions.CashUpNumber=" + pCashUpID;
            }
            else
            {
                _sql = _sql + getNewCashupString("AND", "SdTransactions", pUserID);
            }

            try
            {
                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        // SUM without GROUP BY yields one row, so this loop reads a single value.
                        while (_dr.Read())
                        {
                            _total = _db.SQLGetDecimal(_dr, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get cash up transactions", e);
            }

            return _total;
        }
        /// <summary>
        /// Reads the date a cash-up was made: from the consolidation table for a consolidated
        /// number, otherwise from the transactions. If no row comes back, the current time is
        /// returned; with several distinct dates, the last one read wins.
        /// </summary>
        public static DateTime GetCashUpDate(int pCashUpID, Boolean consolidated)
        {
            DateTime _dateTime = DateTime.Now;
            string _sql = "";

            try
            {
                if (consolidated)
                {
                    _sql = "SELECT DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;
                }
                else
                {
                    _sql = "SELECT DISTINCT(DateCashedUp) " +
                                   "FROM SdTransactions " +
                                   "WHERE CashUpNumber=" + pCashUpID;
                }


                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _dateTime = _db.SQLGetDateTime(_dr, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get date", e);
            }
            return _dateTime;
        }

        /// <summary>
        /// Builds the history list with the newest cash-up first. pIgnore returns an empty list
        /// without querying. A positive pCashUpSearchID filters CashUpNumber with LIKE, and a
        /// positive pUserIDSearch filters UserID, so -1 from the search combo means no filter.
        /// </summary>
        public static List<HistoryCashupModel> LoadHistoryCashups(bool pIgnore, int pCashUpSearchID, int pUserIDSearch)
        {
            List<HistoryCashupModel> _list = new List<HistoryCashupModel>();

            if (pIgnore)
            {
                return _list;
            }

            Int32 _cashUpID = -1, _userID = -1, _consCashUpID = -1;
            String _sql = "", _str = "", _userName = "";

            try
            {
                // DISTINCT applies to the whole row of number, date, user and consolidation
                // number, so a cash-up with rows from two users or two dates gives one entry for
                // each. The subquery has to return at most one consolidation number per cash-up;
                // SQL Server raises an error when it returns more.
                _sql = "SELECT DISTINCT(CashUpNumber),DateCashedUp,UserID,(SELECT DISTINCT(SxConsCashup.ConsCashUpNumber) FROM SxConsCashup (NOLOCK) WHERE SxConsCashup.CashUpNumber=SdTransactions.CashUpNumber) " +
                       "FROM SdTransactions (NOLOCK) WHERE CashUpNumber IS NOT NULL" +
                       (pCashUpSearchID > 0 ? " AND CashUpNumber LIKE "
                       + "'" + SBase.Utils.SQLSetIdParm(pCashUpSearchID) + "'" : "") +
                       (pUserIDSearch > 0 ? " AND UserID=" + SBase.Utils.SQLSetIdStr(pUserIDSearch) : "") +
                       " ORDER BY CashUpNumber DESC";


                HistoryCashupModel _tmpHistory;

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _tmpHistory = new HistoryCashupModel();
                            _cashUpID = _db.SQLGetId(_dr, 0);
                            // Produces text such as 42 followed by the date in the current
                            // culture's default format, with (Consolidated - 7) added when the
                            // cash-up belongs to consolidation 7.
                            _str = _cashUpID + " - " + _db.SQLGetDateTime(_dr, 1).ToString().Trim();
                            _userID = _db.SQLGetId(_dr, 2);
                            _consCashUpID = _db.SQLGetId(_dr, 3);
                            if (_consCashUpID > 0)
                            {
                                _str = _str + " (Consolidated - " + _consCashUpID + ")";
                            }

                            _userName = "";
                            // The user is found by a linear scan of the cached users, and the loop
                            // stops at the first match.
                            foreach (SdlUser _user in SdlCache.Users)
                            {
                                if (_user.UserID == _userID)
                                {
                                    _tmpHistory.UserID = _user.UserID;
                                    _userName = SdlCache.UserDisplayName(_user);
                                    break;
                                }
                            }

                            _tmpHistory.CashupText = _str;
                            _tmpHistory.UserName = _userName.Trim();
                            _tmpHistory.Tag = _cashUpID;
                            _list.Add(_tmpHistory);
                        }
                    }
                }

                return _list;
            }
            catch (Exception e)
            {
                throw new Exception("Could not load history", e);
            }
        }

        /// <summary>
        /// Builds the user search list: an ALL entry with ID -1 first, then one entry per cached
        /// user, named by first and last name, in cache order.
        /// </summary>
        public static List<SearchUserComboModel> loadCashupSearchUserComboBox()
        {
            List<SearchUserComboModel> _users = new List<SearchUserComboModel>();

            SearchUserComboModel _tmpModel = new SearchUserComboModel();
            _tmpModel.ID = -1; _tmpModel.Description = "< ALL >"; _users.Add(_tmpModel);

            foreach (SdlUser _user in SdlCache.Users)
            {

                _tmpModel = new SearchUserComboModel();
                _tmpModel.ID = _user.UserID;
                _tmpModel.Description = _user.Firstname + " " + _user.Lastname;
                _users.Add(_tmpModel);
            }

            return _users;
        }

        /// <summary>
        /// Works out which users a cash-up will cover and the confirmation text to show. In
        /// multi-user mode, each selected user with pending open or reversal rows is kept. If that
        /// leaves no one and pUserID is positive, pUserID alone is used, without checking its rows.
        /// Covering more than one user, or one user other than the active user, requires the active
        /// user to hold CASHUP_OTHERS. Result is true on every return path; a refusal shows as an
        /// empty MessageText while UserIDs still lists the chosen users.
        /// </summary>
        public static Structs.CashUpResponseStruct CashupButtonMessage(List<UsersModel> pUsersSelected, bool pSingleUser, Int32 pActiveUserID, Int32 pUserID)
        {
            try
            {
                Structs.CashUpResponseStruct _result = new Structs.CashUpResponseStruct();
                List<int> _selectedUSerIDs = new List<int>();

                _result.ID = pUserID;
                _result.UserIDs = _selectedUSerIDs;
                _result.Result = true;
                _result.MessageText = string.Empty;
                _result.CaptionText = string.Empty;

                // Selected users are considered only when pSingleUser is false, and users with
                // nothing pending are left out.
                if (!pSingleUser && pUsersSelected.Count > 0)
                {
                    for (int i = 0; i < pUsersSelected.Count; i++)
                    {
                        if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUsersSelected[i].UserID, TranType.All)) > 0)
                        {
                            _selectedUSerIDs.Add(pUsersSelected[i].UserID);
                            _result.UserIDs = _selectedUSerIDs;
                        }

                    }
                }

                // Falls back to the single user ID when the selection produced no users.
                if (pUserID > 0)
                {
                    if (SdlCache.ListIsNullOrEmpty(_selectedUSerIDs))
                    {
                        _selectedUSerIDs.Add(pUserID);
                        _result.UserIDs = _selectedUSerIDs;
                    }

                }

                if (_selectedUSerIDs.Count > 0)
                {
                    List<String> _cashupUserList = new List<string>();
                    bool _authenticationRequired = false;

                    // With two or more users, the permission is checked once here; once it is
                    // granted, the per-user check below is skipped.
                    if (_selectedUSerIDs.Count > 1)
                    {
                        if (!SdlCache.UserMayExecute(pActiveUserID, (int)Enums.ExecutableTasks.CASHUP_OTHERS))
                        {
                            return _result;
                        }
                        _authenticationRequired = true;
                    }

                    for (int i = 0; i < _selectedUSerIDs.Count; i++)
                    {
                        // With a single user, the permission check runs only when that user is not
                        // the active user. For example, active user 3 cashing up user 3 needs no
                        // permission, while cashing up user 5 does.
                        if (!_authenticationRequired)
                        {
                            if (_selectedUSerIDs[i] != pActiveUserID)
                            {
                                if (!SdlCache.UserMayExecute(pActiveUserID, (int)Enums.ExecutableTasks.CASHUP_OTHERS))
                                {
                                    return _result;
                                }
                                _authenticationRequired = true;
                            }
                        }
                        _cashupUserList.Add(SdlCache.UserDisplayName(_selectedUSerIDs[i]));
                    }

                    string _msgBoxText = string.Empty;

                    // One name gives a singular heading; several give a plural heading with one
                    // name per line. An empty name list returns with no message.
                    if (_cashupUserList.Count == 1)
                    {
                        _msgBoxText = "The following user will now be cashed-up:\r\n" + _cashupUserList[0];
                    }
                    else if (_cashupUserList.Count > 1)
                    {
                        _msgBoxText = "The following users will now be cashed-up:";
                        for (int i = 0; i < _cashupUserList.Count; i++)
                        {
                            _msgBoxText = _msgBoxText + "\r\n" + _cashupUserList[i];
                        }
                    }
                    else
                    {
                        return _result;
                    }

                    // The warning that the action cannot be reversed follows a blank line.
                    _result.MessageText = _msgBoxText + "\r\n" + "\r\nNOTE: Once action is performed it cannot be reversed.";
                }

                return _result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cashes up one user after two checks. The active user needs CASHUP_OTHERS to cash up
        /// someone else, and the user must have no POS tab with Closed set to false. On success it
        /// logs an activity, sets Result to true and returns the new cash-up number in ID. If
        /// DoCashUp returns false, Result stays false with an empty message, and that empty text is
        /// still written to the log.
        /// </summary>
        public static Structs.ResponseStruct CashupButton(List<int> pUserIDs, Int32 pActiveUserID, Int32 pUserID, decimal ptotalCashOnHand)
        {
            Structs.ResponseStruct _result = new Structs.ResponseStruct();
            Int32 _cashUpID = -1;
            _result.ID = -1;
            _result.Result = false;
            _result.MessageText = string.Empty;
            _result.CaptionText = string.Empty;

            try
            {
                if (pUserID != pActiveUserID)
                {
                    if (!SdlCache.UserMayExecute(pActiveUserID, (int)Enums.ExecutableTasks.CASHUP_OTHERS))
                    {
                        _result.Result = false;
                        _result.MessageText = "User May not Procceed Cashups";
                        _result.CaptionText = "User May not Procceed Cashups";
                        return _result;
                    }
                }

                // Open POS tabs stop the cash-up; the caller gets Result false with the caption
                // and message set.
                if (SBase.Utils.CountRows("SdPOSTabs", "WHERE UserID=" + SBase.Utils.SQLSetIdParm(pUserID) +
                                           " AND Closed=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false)) > 0)
                {
                    _result.MessageText = SdlCache.UserDisplayName(pUserID) + "has open tables in POS.\nPlease close the tables before continuing.";
                    _result.CaptionText = "Please Close Open tables in pos";
                    _result.MessageText = "Please Close Open tables in pos";
                    _result.Result = false;
                    return _result;
                }

                // DoCashUp logs its own errors and does not rethrow them, so a failure there comes
                // back as false rather than as an exception.
                if (DoCashUp(pUserID, ptotalCashOnHand, out _cashUpID))
                {
                    SdlActivityLog.AddActivity("User cashed up: " + SdlCache.UserDisplayName(pUserID), Enums.ActivityCategory.System, -1, pActiveUserID);
                    _result.Result = true;
                    _result.ID = _cashUpID;
                    _result.MessageText = "User Successfully Cashed Up";
                }
                SBase.Utils.WriteLog(_result.MessageText, SBase.Utils.LogType.SYSTEM);
                return _result;
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                throw e;
            }
        }


        /// <summary>
        /// Closes out a user's pending rows under a new cash-up number and returns that number
        /// through pCashUpID. It returns false without writing anything when the user ID is not
        /// positive or the user has no open rows; pending reversals alone do not start a cash-up
        /// here. One SQL batch picks the number, stamps the open rows with it and the cash-up date,
        /// stamps the pending reversals with it as their reversal number, and, for float-controlled
        /// users, records the float. Commission expenses follow the batch.
        /// </summary>
        public static Boolean DoCashUp(Int32 pUserID, decimal ptotalCashOnHand, out Int32 pCashUpID)
        {
            Boolean _return = false;
            pCashUpID = -1;

            if (pUserID <= 0)
            {
                return _return;
            }

            if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID)) <= 0)
            {
                return _return;
            }

            try
            {

                // If no user is found and null comes back, the property reads below throw; the
                // catch then logs the error and false is returned.
                SdlUser _user = SdlCache.GetUserFromUserID(pUserID);

                decimal _currentFloat = 0;
                // For float-controlled users, the counted cash on hand becomes the Total of the
                // SXCashUps record.
                if (_user.FloatControl)
                {
                    _currentFloat = ptotalCashOnHand;
                    SBase.Utils.WriteLog(_currentFloat.ToString(), SBase.Utils.LogType.SYSTEM);
                }

                // The new cash-up number is the highest CashUpNumber on any transaction plus one,
                // worked out inside the same batch as the updates that use it. If the table holds
                // no cash-up numbers yet, MAX returns NULL and the first number is 1.
                string _sql = " Declare @LatestCashupID int = (SELECT ISNULL(MAX(T.CashUpNumber), 0) + 1 FROM SdTransactions T)";
                // Open rows are stamped first. The rows it stamps have no cancelling transaction,
                // so they do not match the reversal filter in the next statement and are not
                // stamped twice.
                _sql += " UPDATE SdTransactions SET CashUpNumber=@LatestCashupID,DateCashedUp=@DateCashedUp" +
                            getNewCashupString("WHERE", "", _user.UserID) + ";";
                _sql += " UPDATE SdTransactions SET Reversed_CashUpNumber=@LatestCashupID" +
                            getNewCashupString("WHERE", "", _user.UserID, TranType.Reversals) + ";";

                if (_user.FloatControl)
                {
                    // GetNextValue runs while the SQL text is being built, before the batch
                    // executes, so its key is used up even if the batch later fails.
                    _sql +=
                        " INSERT INTO SXCashUps ( LinkID, CashUpNumber, FloatReceived, Total ) VALUES ( " +
                        SdlSequence.GetNextValue("SXCashUps") + ", @LatestCashupID, @FloatReceived, @Total);";
                }

                // The final SELECT returns the number that was used; the reader below picks it up
                // as the batch's result.
                _sql = _sql + " SELECT @LatestCashupID";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);
                    _db.AddParameter("@DateCashedUp", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    if (_user.FloatControl)
                    {
                        // A negative float amount is recorded as 0. After a successful cash-up the
                        // user's FloatAmount is set to -1 below, so the next cash-up records 0
                        // unless the float is set again.
                        _db.AddParameter("@FloatReceived", DbType.Decimal, (_user.FloatAmount < 0) ? 0m : _user.FloatAmount, ParameterDirection.Input);
                        _db.AddParameter("@Total", DbType.Decimal, _currentFloat, ParameterDirection.Input);
                    }

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        if (_dr.HasRows && _dr.Read())
                        {
                            pCashUpID = _db.SQLGetId(_dr, 0);
                        }
                    }
                }

                // Success means the batch returned a positive cash-up number.
                _return = pCashUpID > 0;

                if (_return && _user.FloatControl)
                {
                    _user.FloatAmount = -1;
                    _user.Save();
                }

                if (_return == true)
                {
                    // Commissions are worked out after the rows carry the new number, because
                    // getEmployeeCommissions selects rows by that CashUpNumber.
                    saveEmpCommTrans(pCashUpID, _user);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown. If the failure happens after the batch ran,
                // the rows are already stamped and pCashUpID holds the number, even though false
                // is returned.
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
            }

            return _return;
        }

        /// <summary>
        /// Next consolidation number: the largest ConsCashUpNumber plus one, read without taking
        /// any lock on the table.
        /// </summary>
        public static int getNewConsID()
        {
            Int32 _newID = 1;
            String _sql = "";

            try
            {
                _sql = "SELECT MAX(ConsCashUpNumber) FROM SxConsCashup";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        if (_dr.Read())
                        {
                            _newID = _db.SQLGetId(_dr, 0);
                            _newID = _newID + 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get cashup numbers", e);
            }
            // Keeps the result at 1 or more whatever the MAX read returned.
            if (_newID <= 0)
            {
                _newID = 1;
            }
            return _newID;
        }
        /// <summary>
        /// Adds one member row to a consolidation, holding the consolidation number, the member
        /// cash-up number, the active user and the current time. Consolidating several cash-ups
        /// takes one call per member with the same pConsCashUpID. Non-positive numbers return
        /// without writing, and errors are only logged.
        /// </summary>
        public static void addConsolidatedID(int pConsCashUpID, int pCashUpID, Int32 pActiveUserID)
        {
            Int32 _consolidatedKey = -1;

            if (pConsCashUpID <= 0)
            {
                return;
            }
            if (pCashUpID <= 0)
            {
                return;
            }

            try
            {
                _consolidatedKey = SdlSequence.GetNextValue("SxConsCashup");

                String _sql = "INSERT INTO SxConsCashup (LinkID,ConsCashUpNumber,CashUpNumber,CashUp_UserID,DateCashedUp) VALUES (" +
                                  SBase.Utils.SQLSetIdStr(_consolidatedKey) + "," + SBase.Utils.SQLSetIdStr(pConsCashUpID) + "," + SBase.Utils.SQLSetIdStr(pCashUpID) + "," + SBase.Utils.SQLSetIdStr(pActiveUserID) + ",@DateCashedUp)";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);
                    _db.AddParameter("@DateCashedUp", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    _db.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
            }
        }

        /// <summary>
        /// For each commission kind it checks three things: the user has a positive percentage,
        /// getEmployeeCommissions returns true, and the commission due is positive. When all three
        /// hold, it saves an expense transaction whose comments name the kind and the user. It
        /// returns true when the run completes and false when an error is caught. The finally block
        /// then stamps the user's pending reversals with pCashUpID.
        /// </summary>
        private static bool saveEmpCommTrans(int pCashUpID, SdlUser pUser)
        {
            try
            {
                if (pUser == null || pUser.UserID <= 0)
                {
                    return false;
                }

                Structs.EmployeeCommStruct _empStruct = new Structs.EmployeeCommStruct();
                string _userText = SdlCache.UserDisplayName(pUser);

                ////POS Commissions
                if (pUser.CommPercOnPosSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionPos, out _empStruct))
                {
                    // For example, a due of 80 saves one expense of 80 for the user; a due of 0 or
                    // less saves nothing.
                    if (_empStruct.CommissionDue > 0)
                    {
                        SdhTransaction _commTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                        _commTran.Amount = _empStruct.CommissionDue;
                        _commTran.ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionPos;
                        _commTran.Comments = "Employee Commission - POS - " + _userText;
                        _commTran.UserID = pUser.UserID;

                        SdhTransaction.SaveNewTransaction(_commTran, -1, -1, -1, -1, true, pUser.UserID);
                    }
                }

                ////Reservation Commissions
                if (pUser.CommPercOnAccomSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionRes, out _empStruct))
                {
                    if (_empStruct.CommissionDue > 0)
                    {
                        SdhTransaction _commTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                        _commTran.Amount = _empStruct.CommissionDue;
                        _commTran.ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionRes;
                        _commTran.Comments = "Employee Commission - Reservations - " + _userText;
                        _commTran.UserID = pUser.UserID;

                        SdhTransaction.SaveNewTransaction(_commTran, -1, -1, -1, -1, true, pUser.UserID);
                    }
                }

                ////Conference Commissions
                if (pUser.CommPercOnConfSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionConf, out _empStruct))
                {
                    if (_empStruct.CommissionDue > 0)
                    {
                        SdhTransaction _commTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                        _commTran.Amount = _empStruct.CommissionDue;
                        _commTran.ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionConf;
                        _commTran.Comments = "Employee Commission - Conference - " + _userText;
                        _commTran.UserID = pUser.UserID;

                        SdhTransaction.SaveNewTransaction(_commTran, -1, -1, -1, -1, true, pUser.UserID);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                return false;
            }
            finally
            {
                // The finally block runs on every exit, including early returns and after a caught
                // error. Pending reversals present at this point therefore get this cash-up number
                // as their reversal number.
                string _sql = "UPDATE SdTransactions SET Reversed_CashUpNumber=@CashUpNumber" +
                                getNewCashupString("WHERE", "", pUser.UserID, TranType.Reversals);
                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);
                    _db.AddParameter("@CashUpNumber", DbType.Int32, pCashUpID, ParameterDirection.Input);
                    _db.AddParameter("@DateCashedUp", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    _db.ExecuteNonQuery();
                }
            }
        }

        private static int getNewID()
        {
            Int32 _newID = 1;
            String _sql = "";

            try
            {
                _sql = "SELECT MAX(CashUpNumber) FROM SdTransactions";

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        if (_dr.Read())
                        {
                            _newID = _db.SQLGetId(_dr, 0);
                            _newID = _newID + 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not set cashup numbers", e);
            }
            if (_newID <= 0)
            {
                _newID = 1;
            }
            return _newID;
        }
        /// <summary>
        /// Works out a user's commission for one cash-up, within the scope of one commission kind.
        /// The query returns four sums: sales from product and levy rows, with Tax1 subtracted when
        /// CommCalculateExclTaxes is set; rows of the expense type compared against 5; all other
        /// expense rows; and rows of payment type 2. Commission expense types are left out of both
        /// expense sums. The figures go out through outEmpStruct, and the return value tells
        /// whether a row was read.
        /// </summary>
        private static Boolean getEmployeeCommissions(int pCashUpID, SdlUser pUser, Enums.ExpenseTypeConsts pExpenseType, out Structs.EmployeeCommStruct outEmpStruct)
        {
            try
            {
                string _expenseChkSql = " AND SdTransactions.ExpenseTypeID NOT IN (" + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionPos) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionRes) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionConf) + ")";
                string _sql = "";

                outEmpStruct = new Structs.EmployeeCommStruct();

                if (pExpenseType == Enums.ExpenseTypeConsts.EmployeeCommissionRes || pExpenseType == Enums.ExpenseTypeConsts.EmployeeCommissionConf)
                {
                    return false;
                }
                if (pUser == null)
                {
                    return false;
                }
                else
                {
                    if (pUser.UserID <= 0)
                        return false;
                }

                // A positive cash-up number selects that cash-up's rows; otherwise the user's open
                // rows are selected. The scope condition for the kind is then appended with AND.
                _sql = "SELECT SUM(CASE WHEN(ProductID IS NOT NULL OR LevyID IS NOT NULL) THEN Amount" +
                              (pUser.CommCalculateExclTaxes ? " - Tax1" : "") + " ELSE 0 END) as Sales " +
                              ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID=" + 5 + _expenseChkSql + ") THEN Amount ELSE 0 END) as Discount " +
                              ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID<>" + 5 + _expenseChkSql + ") THEN Amount ELSE 0 END) as Expenses " +
                              ",SUM(CASE WHEN(PaymentTypeID IS NOT NULL AND PaymentTypeID=" + 2 + ") THEN Amount ELSE 0 END) as CCPayments " +
                              "FROM SdTransactions" + (pCashUpID > 0 ? " WHERE SdTransactions.CashUpNumber=" + pCashUpID : getNewCashupString("WHERE", "SdTransactions", pUser.UserID));

                switch (pExpenseType)
                {
                    case Enums.ExpenseTypeConsts.EmployeeCommissionPos:
                        // The POS kind counts only rows that belong to a POS tab.
                        _sql = _sql + " AND PosTabID IS NOT NULL";
                        break;
                    case Enums.ExpenseTypeConsts.EmployeeCommissionRes:
                        _sql = _sql + " AND PosTabID IS NULL" +
                                      " AND ReservationID IS NOT NULL" +
                                      " AND Conf_ReservationID IS NULL";
                        if (!pUser.CommInclResExtras)
                        {
                            //Extras not to be included
                            _sql = _sql + " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + 0 + "))";
                        }
                        break;
                    case Enums.ExpenseTypeConsts.EmployeeCommissionConf:
                        _sql = _sql + " AND PosTabID IS NULL" +
                                      " AND Conf_ReservationID IS NOT NULL";
                        if (!pUser.CommInclConfExtras)
                        {
                            _sql = _sql + " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + 2 + "))";
                        }
                        break;
                    default:
                        break;
                }


                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        if (_dr.Read())
                        {
                            // Commission arithmetic, using CommPercOnPosSales as the rate.
                            // Example: sales 1000, discount -50, expenses -30, payment-type-2 rows
                            // -400, rate 10 and CommDeductCCPerc 3. Expenses total -80,
                            // commissionable is 1000 - 80 = 920, commission 92, fees -400 * 3 /
                            // 100 = -12, and due is 92 - 12 = 80. Math.Abs makes both deductions
                            // the same whatever their sign.
                            decimal _sales = _db.SQLGetDecimal(_dr, 0), _discount = _db.SQLGetDecimal(_dr, 1), _expenses = _db.SQLGetDecimal(_dr, 2), _ccPayments = _db.SQLGetDecimal(_dr, 3);
                            decimal _expensesTotal = _discount + _expenses;
                            decimal _commissionable = _sales - Math.Abs(_expensesTotal);
                            decimal _comission = _commissionable * Convert.ToDecimal(pUser.CommPercOnPosSales) / 100;
                            decimal _ccFees = 0;
                            // Fees are deducted only when those payments sum below zero and the
                            // user has a positive deduction percentage; otherwise fees stay 0.
                            if (_ccPayments < 0 && pUser.CommDeductCCPerc > 0)
                            {
                                _ccFees = _ccPayments * Convert.ToDecimal(pUser.CommDeductCCPerc) / 100;
                            }
                            decimal _CommissionDue = _comission - Math.Abs(_ccFees);

                            outEmpStruct = new Structs.EmployeeCommStruct()
                            {
                                Sales = _sales, Expenses = _expensesTotal, Commissionable = _commissionable, Commission = _comission, 
                                    CCFees = _ccFees, CommissionDue = _CommissionDue
                            };

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown, so the catch in saveEmpCommTrans ends that
                // commission run.
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                throw e;
            }
            // When no row is read the method returns false, leaving outEmpStruct empty.
            return false;
        }
        #region Import Cash

        /// <summary>
        /// Builds the cash-on-hand grid from the active cash denominations. Coins and notes are
        /// sorted separately by ascending value and then paired by rank. The row count is the
        /// length of the longer list. For example, notes 10, 20, 50 and coins 1, 2 give rows (10,
        /// 1), (20, 2) and (50, empty).
        /// </summary>
        public static List<CashOnHandModel> PopulateCashOnHand()
        {
            try
            {
                List<CashOnHandModel> _cashDenoms = new List<CashOnHandModel>();
                List<SdlCashDenominations> _cashDem = LoadAllCashDemoninations(false);
                List<SdlCashDenominations> _cashCoinsList = new List<SdlCashDenominations>();
                List<SdlCashDenominations> _cashNotesList = new List<SdlCashDenominations>();

                if (_cashDem != null)
                {
                    // A null denomination list leaves both lists empty, and the grid comes back
                    // with no rows.
                    _cashCoinsList = _cashDem.Where(D => D.CashDenominationType == (int)Enums.CashDenominationType.Coin)
                    .OrderBy(D => D.Value).ToList();
                    _cashNotesList = _cashDem.Where(D => D.CashDenominationType == (int)Enums.CashDenominationType.Note)
                    .OrderBy(D => D.Value).ToList();
                }
                int _count = (_cashNotesList != null) ? _cashNotesList.Count : 0;
                if (_cashCoinsList != null && _cashCoinsList.Count > _count)
                {
                    _count = _cashCoinsList.Count;
                }
                for (int i = 0; i < _count; i++)
                {

                    CashOnHandModel _cashOnHandDenom = new CashOnHandModel();
                    // The side with fewer entries is padded with empty strings; values are turned
                    // into text in the current culture's format.
                    _cashOnHandDenom.NotesValue = _cashNotesList.Count > i ? _cashNotesList[i].Value.ToString() : string.Empty;
                    _cashOnHandDenom.CoinsValue = _cashCoinsList.Count > i ? _cashCoinsList[i].Value.ToString() : string.Empty;
                    _cashDenoms.Add(_cashOnHandDenom);
                }
                return _cashDenoms;
            }

            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                throw e;
            }
        }
        /// <summary>
        /// Loads the denominations through SdlCashDenominations.LoadAll; false excludes inactive
        /// ones. Errors are logged and rethrown.
        /// </summary>
        private static List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive)
        {
            try
            {
                SdlCashDenominations _cs = new SdlCashDenominations();
                return _cs.LoadAll(pIncludeInActive);
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                throw e;
            }
        }
        #endregion Import Cash

        /// <summary>
        /// Checks whether a user has open rows; if so, it returns a prompt asking whether to cash
        /// up now, with Result set to true. It does not cash anything up itself; DoCashUp, with a
        /// capital D, does. Non-positive user IDs give Result false.
        /// </summary>
        public static Structs.ResponseStruct doCashUp(Int32 pUserID)
        {
            try
            {
                Structs.ResponseStruct _results = new Structs.ResponseStruct();
                _results.ID = pUserID;
                _results.Result = false;
                _results.MessageText = string.Empty;
                _results.CaptionText = string.Empty;

                if (pUserID <= 0)
                {
                    return _results;
                }

                if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID)) > 0)
                {
                    _results.MessageText = "You have an outstanding cashup\n Do you want to cashup now ?";
                    _results.CaptionText = "Outstanding cashup";
                    _results.Result = true;
                }
                else
                {
                    _results.Result = false;
                }
                return _results;
            }

            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SYSTEM);
                throw e;
            }
        }
        /// <summary>
        /// True when any open rows exist. The default of -1 checks every user in SdUsers.
        /// </summary>
        public static bool AnyOutstandingCashups(Int32 pUserID = -1)
        {
            return SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID)) > 0;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Member cash-up numbers of one consolidation, in the order the database returns them;
        /// failures are rethrown wrapped.
        /// </summary>
        internal static List<int> getConsCashUpIDs(int pCashUpID)
        {
            List<int> _IDs = new List<int>();
            String _sql = "";

            try
            {
                _sql = "SELECT CashUpNumber FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _IDs.Add(_db.SQLGetId(_dr, 0));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get IDs", e);
            }
            return _IDs;
        }

        /// <summary>
        /// Loads the sales rows for the view. The condition is built with no leading WHERE or AND,
        /// because cashupDetails writes WHERE in front of it. Non-posted sales are product or levy
        /// rows that either have no POS tab, or sit on a tab with no reservation or account on the
        /// row and no external reservation or account on the tab. Posted sales are product or levy
        /// rows on a POS tab where the tab has an external reservation or account, or the row has a
        /// reservation or account.
        /// </summary>
        internal static DataModel getChargeDataForCashUpView(Int32 pUserID, Int32 pCashUpID, bool pPosted, Boolean pIsConsolidated = false)
        {
            DataModel _retData;

            try
            {
                string _cashupWhereStr = "";
                string _consCashupStr = "";

                // Non-consolidated: a positive number selects that closed cash-up; otherwise the
                // user's open rows are used, through the filter with an empty pWhere.
                if (!pIsConsolidated)
                {
                    if (pCashUpID > 0)
                    {
                        _cashupWhereStr = _cashupWhereStr + " SdTransactions.CashUpNumber= " + pCashUpID;
                    }
                    else
                    {
                        _cashupWhereStr = _cashupWhereStr + getNewCashupString("", "SdTransactions", pUserID);
                    }
                }
                else
                {
                    string _cashUpIDs = "";
                    List<int> _cashupIDList = getConsCashUpIDs(pCashUpID);

                    if (_cashupIDList.Count > 0)
                    {
                        // Joins the member numbers into an IN list. For members 12 and 15 the text
                        // is 12 ,15 , and the trailing comma is then removed.
                        for (int i = 0; i < _cashupIDList.Count; i++)
                        {
                            _cashUpIDs = _cashUpIDs + _cashupIDList[i].ToString() + " ,";
                        }
                        _cashUpIDs = _cashUpIDs.Remove((_cashUpIDs.Length - 1), 1);
                        _consCashupStr = " SdTransactions.CashUpNumber IN ( " + _cashUpIDs + " ) ";
                    }
                    else
                    {
                        // With no member cash-ups, the view falls back to the open rows of all
                        // users.
                        _consCashupStr = getNewCashupString("", "SdTransactions", -1);
                    }

                    _cashupWhereStr = _cashupWhereStr + _consCashupStr;
                }

                if (!pPosted)
                {
                    // SdDE43096 - Added NULL checks below for ExternalReservationID and ExternalAccountID.
                    _retData = cashupCharges(_cashupWhereStr +
                        "AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) " +
                        "AND (SdTransactions.PosTabID IS NULL OR SdTransactions.ReservationID IS NULL) " +
                        "AND (SdTransactions.PosTabID IS NULL OR SdTransactions.AccountID IS NULL) " +
                        "AND((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) " +
                        "AND((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL)", pPosted);
                }
                else
                {
                    // Posted rows require a POS tab, and then either an external link on the tab
                    // or a reservation or account on the row itself.
                    _retData = cashupCharges(_cashupWhereStr +
                        "AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) " +
                        "AND SdTransactions.PosTabID IS NOT NULL " +
                        "AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR " +
                        "(((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR " +
                            "(SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL)))", pPosted);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return _retData;
        }
        /// <summary>
        /// Adds the product column and the grouping for sales. The product column is Name -
        /// Description looked up by ProductID, so levy rows, which have no ProductID, get NULL
        /// there. Grouping includes TransactionID, so each transaction gives its own row; rows are
        /// ordered by user, then product.
        /// </summary>
        private static DataModel cashupCharges(string pCashupWhereStr, bool pPosted)
        {
            string _selectStr = "";
            string _whereStr = "";

            _selectStr = " (SELECT (SdlProducts.Name + ' - ' + SdlProducts.Description) FROM SdlProducts WHERE SdlProducts.ProductID = SdTransactions.ProductID) AS AccProduct , ";

            _whereStr = pCashupWhereStr;
            _whereStr = _whereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ProductID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            _whereStr = _whereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ProductID";

            return cashupDetails(_selectStr, _whereStr);
        }



        /// <summary>
        /// Loads expense rows for the view. The scope condition starts with AND because
        /// cashupExpenses writes its type filter first. For a consolidated view it uses
        /// mConsCashupWhereStr, so LoadCashUpTransNew must already have set it for the same
        /// consolidation.
        /// </summary>
        internal static DataModel getExpenseDataForCashUpView(Int32 pUserID, Int32 pCashUpID, bool pPosted, Boolean pIsConsolidated = false)
        {
            DataModel _retData;

            try
            {
                string _cashupWhereStr = "";

                if (!pIsConsolidated)
                {
                    if (pCashUpID > 0)
                    {
                        _cashupWhereStr = _cashupWhereStr + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _cashupWhereStr = _cashupWhereStr + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                }
                else
                {
                    _cashupWhereStr = _cashupWhereStr + mConsCashupWhereStr;
                }



                // Non-posted expenses have no POS tab, or sit on a tab with no reservation or
                // account on the row and no external link on the tab. The posted variant passes
                // only the scope, because cashupExpenses adds the posted test itself.
                if (!pPosted)
                {
                    _retData = cashupExpenses(_cashupWhereStr + " AND (SdTransactions.PosTabID IS NULL OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND SdTransactions.AccountID IS NULL)))", pPosted);
                }
                else
                {
                    _retData = cashupExpenses(_cashupWhereStr, pPosted);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return _retData;
        }
        /// <summary>
        /// Expense-section rows: every expense type except those listed. The listed types are the
        /// ones the other sections pick up: type 6 in Transfer, 19, 17, 18 and 26 in Gratuities,
        /// and the three commission types in Employee Comissions. The posted variant also requires
        /// a POS tab linked to a reservation or account, either directly or through the tab's
        /// external IDs.
        /// </summary>
        private static DataModel cashupExpenses(string pCashupWhereStr, bool pPosted)
        {
            string _selectStr = "";
            string _whereStr = "";

            _selectStr = "(SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID) As Expense, ";

            if (!pPosted)
            {
                _whereStr = " SdTransactions.ExpenseTypeID IS NOT NULL " +
                        "AND SdTransactions.ExpenseTypeID NOT IN (6," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionPos) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionRes) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionConf) + ",19,17,18,26)" +
                        pCashupWhereStr;
            }
            else
            {
                _whereStr = "SdTransactions.ExpenseTypeID IS NOT NULL " +
                        "AND SdTransactions.ExpenseTypeID NOT IN (6," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionPos) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionRes) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionConf) + ",19,17,18,26) " +
                        "AND SdTransactions.PosTabID IS NOT NULL " +
                        "AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR " +
                           "(((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL)))" +
                        pCashupWhereStr;
            }
            _whereStr = _whereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            _whereStr = _whereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ExpenseTypeID";

            return cashupDetails(_selectStr, _whereStr);
        }



        /// <summary>
        /// Gratuity rows for the view, scoped and split into posted and non-posted in the same way
        /// as the expense loader, then passed to the string overload.
        /// </summary>
        internal static DataModel getGratuitiesDataForCashUpView(Int32 pUserID, Int32 pCashUpID, bool pPosted, Boolean pIsConsolidated = false)
        {
            DataModel _retData;

            try
            {

                string _cashupWhereStr = "";

                if (!pIsConsolidated)
                {
                    if (pCashUpID > 0)
                    {
                        _cashupWhereStr = _cashupWhereStr + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _cashupWhereStr = _cashupWhereStr + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                }
                else
                {
                    _cashupWhereStr = _cashupWhereStr + mConsCashupWhereStr;
                }



                if (!pPosted)
                {
                    _retData = getGratuitiesDataForCashUpView(_cashupWhereStr + " AND (SdTransactions.PosTabID IS NULL OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND SdTransactions.AccountID IS NULL)))");
                }
                else
                {
                    _retData = getGratuitiesDataForCashUpView(_cashupWhereStr + " AND SdTransactions.PosTabID IS NOT NULL AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL)))");
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return _retData;
        }
        /// <summary>
        /// Selects rows of expense types 19, 17, 18 and 26 within the given scope, grouped per
        /// transaction and ordered by user and expense type.
        /// </summary>
        private static DataModel getGratuitiesDataForCashUpView(string pCashupWhereStr)
        {

            string _selectStr = "";
            string _whereStr = "";

            _selectStr = "(SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID) As Expense, ";

            _whereStr = " SdTransactions.ExpenseTypeID IS NOT NULL " +
                    "AND ((SdTransactions.ExpenseTypeID IN (19,17,18,26)))" +
                    pCashupWhereStr;

            _whereStr = _whereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            _whereStr = _whereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ExpenseTypeID";

            return cashupDetails(_selectStr, _whereStr);
        }


        /// <summary>
        /// Commission expense rows for the view. It applies only the non-posted filter, so
        /// commission rows on linked POS tabs are not part of this section.
        /// </summary>
        internal static DataModel getEmployeeCommissionsDataForCashUpView(Int32 pUserID, Int32 pCashUpID, Boolean pIsConsolidated = false)
        {
            DataModel _retData;

            try
            {

                string _cashupWhereStr = "";

                if (!pIsConsolidated)
                {
                    if (pCashUpID > 0)
                    {
                        _cashupWhereStr = _cashupWhereStr + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _cashupWhereStr = _cashupWhereStr + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                }
                else
                {
                    _cashupWhereStr = _cashupWhereStr + mConsCashupWhereStr;
                }

                _retData = getEmployeeCommissionsDataForCashUpView(_cashupWhereStr + " AND (SdTransactions.PosTabID IS NULL OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND SdTransactions.AccountID IS NULL)))");

            }
            catch (Exception e)
            {
                throw e;
            }

            return _retData;
        }
        /// <summary>
        /// Selects rows of the three commission expense types within the given scope, grouped per
        /// transaction like the other sections.
        /// </summary>
        private static DataModel getEmployeeCommissionsDataForCashUpView(string pCashupWhereStr)
        {
            string _selectStr = "";
            string _whereStr = "";

            _selectStr = "(SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID) As Expense, ";

            _whereStr = " SdTransactions.ExpenseTypeID IS NOT NULL " +
                    "AND ((SdTransactions.ExpenseTypeID  IN (" + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionPos) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionConf) + "," + ((int)Enums.ExpenseTypeConsts.EmployeeCommissionRes) + ")))" +
                    pCashupWhereStr;

            _whereStr = _whereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            _whereStr = _whereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ExpenseTypeID";

            return cashupDetails(_selectStr, _whereStr);
        }



        /// <summary>
        /// Payment rows of one kind for the view, scoped like the other loaders and then filtered
        /// by kind in cashupPayments.
        /// </summary>
        internal static DataModel getPaymentDataForCashUpView(Int32 pUserID, Int32 pCashUpID, bool pPosted, paymentTranType pPaymentType, Boolean pIsConsolidated = false)
        {
            DataModel _retData;

            try
            {
                string _cashupWhereStr = "";

                if (!pIsConsolidated)
                {
                    if (pCashUpID > 0)
                    {
                        _cashupWhereStr = _cashupWhereStr + " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        _cashupWhereStr = _cashupWhereStr + getNewCashupString("AND", "SdTransactions", pUserID);
                    }
                }
                else
                {
                    _cashupWhereStr = _cashupWhereStr + mConsCashupWhereStr;
                }


                _retData = cashupPayments(_cashupWhereStr, pPosted, pPaymentType);
            }
            catch (Exception e)
            {
                throw e;
            }

            return _retData;
        }
        /// <summary>
        /// Non-posted mode takes every payment row, posted or not, plus expense rows of the types
        /// GetExpensePayments lists. Posted mode takes only payment rows on a POS tab linked to a
        /// reservation or account. The pPaymentType condition then narrows the rows by
        /// PaymentTypeID, and the bank date is added as an extra column.
        /// </summary>
        private static DataModel cashupPayments(string pCashupWhereStr, bool pPosted, paymentTranType pPaymentType)
        {
            string _selectStr = "";
            string _whereStr = "";

            string _bankDate = ",SdTransactions.BankDate";

            _selectStr = "isnull((SELECT SdlPaymentTypes.Name FROM SdlPaymentTypes WHERE SdlPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID), (SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID)) AS Payment, ";
            if (!pPosted)
            {
                _whereStr = " (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))" +
                        pCashupWhereStr;
            }
            else
            {
                _whereStr = "(SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PosTabID IS NOT NULL AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR " +
                    "(((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR " +
                        "(SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL))))" +
                    pCashupWhereStr;
            }
            if (pPaymentType == paymentTranType.Cash)
            {
                _whereStr = _whereStr + "AND ((SdTransactions.PaymentTypeID=1))";
            }
            else if (pPaymentType == paymentTranType.PayoutPayments)
            {
                _whereStr = _whereStr + "AND ((SdTransactions.PaymentTypeID IN (20)))";
            }
            else if (pPaymentType == paymentTranType.CreditCard)
            {
                _whereStr = _whereStr + "AND ((SdTransactions.PaymentTypeID IN (2,17)))";
            }
            else if (pPaymentType == paymentTranType.Transfer)
            {
                // Transfer is the only payment kind that also takes expense rows, those of type 6.
                _whereStr = _whereStr + "AND ((SdTransactions.PaymentTypeID IN (4,8,9)) OR (SdTransactions.ExpenseTypeID IN (6)))";
            }
            else if (pPaymentType == paymentTranType.OtherTotalPayments)
            {
                // NOT IN does not match rows whose PaymentTypeID is NULL, so expense-based payment
                // rows never appear under Other Total Payment.
                _whereStr = _whereStr + "AND (SdTransactions.PaymentTypeID NOT IN (1,2,17,4,8,9,20))";
            }
            _whereStr = _whereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.PaymentTypeID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.ChargedByUserID";
            _whereStr = _whereStr + " ORDER BY SdTransactions.UserID,SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID";

            return cashupDetails(_selectStr, _whereStr, true, _bankDate);
        }


        /// <summary>
        /// Overload for the non-payment sections; it passes pIsPayment as false.
        /// </summary>
        private static DataModel cashupDetails(string pSelectStr, string pWhereStr, string pBankDateStr = "")
        {
            return cashupDetails(pSelectStr, pWhereStr, false, pBankDateStr);
        }
        /// <summary>
        /// Runs one section query and turns each result row into a TransCashupItem, adding up the
        /// amounts into TotalAmount. pSelectStr must supply exactly one column ending in a comma,
        /// because the reads below depend on fixed positions. pReversals negates each amount.
        /// Failures are rethrown wrapped.
        /// </summary>
        private static DataModel cashupDetails(string pSelectStr, string pWhereStr, bool pIsPayment, string pBankDateStr, bool pReversals = false)
        {
            String _sql = "", _Description = "", _comments = "", _userName = "", _paymentName = "", _guestName = "", _user = "", _bankDateStr = "";
            Int32 _reservationID = -1, _accountID = -1, _externalResID = -1;
            Int32 _invoiceNumber = -1;
            Int32 _chargedByUserID = -1;
            DateTime _tranDate = DateTime.Now, _effDate = DateTime.Now;

            decimal _totalAmount = 0;

            DataModel _data = new DataModel();
            List<TransCashupItem> _TransCashupItems = new List<TransCashupItem>();

            try
            {
                // Column positions: 0 created, 1 effective, 2 reservation, 3 account, 4 the
                // caller's column, 5 comments, 6 amount sum, 7 user, 8 cancel ID, 9 forex
                // currency, 10 forex sum, 11 tab name, 12 invoice, 13 charged-by user, 14 external
                // reservation, 15 transaction ID, and 16 bank date when requested.
                _sql = "SELECT SdTransactions.DateCreated,SdTransactions.DateEffective,SdTransactions.ReservationID,SdTransactions.AccountID," +
                           pSelectStr +
                       "SdTransactions.Comments,SUM(SdTransactions.Amount),SdTransactions.UserID,SdTransactions.Cancel_TransactionID," +
                       "SdTransactions.ForexCurrencyID,SUM(SdTransactions.ForexAmount),(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=SdTransactions.PosTabID)," +
                       "(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + "), " +
                       "SdTransactions.ChargedByUserID,(SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID)," +
                       "SdTransactions.TransactionID" + pBankDateStr + " " +
                       "FROM SdTransactions WHERE " + pWhereStr;

                // The currency list is read from the cache once, before the loop, and reused for
                // every row.
                List<SdhCurrency> _tmpCurrencies = SdlCache.Currencies;

                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql, null);

                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            _user = "";
                            TransCashupItem _Row = new TransCashupItem();
                            _tranDate = _db.SQLGetDateTime(_dr, 0);
                            _effDate = _db.SQLGetDateTime(_dr, 1);
                            _reservationID = _db.SQLGetId(_dr, 2);
                            _accountID = _db.SQLGetId(_dr, 3);
                            _Row.AccountID = _db.SQLGetId(_dr, 3);
                            _Description = _db.SQLGetString(_dr, 4);
                            _comments = _db.SQLGetString(_dr, 5);
                            _Row.Amount = pReversals ? _db.SQLGetDecimal(_dr, 6) * -1 : _db.SQLGetDecimal(_dr, 6);
                            _userName = SdlCache.UserDisplayName(_db.SQLGetId(_dr, 7));
                            _paymentName = _db.SQLGetString(_dr, 11);
                            _invoiceNumber = _db.SQLGetId(_dr, 12);
                            _chargedByUserID = _db.SQLGetId(_dr, 13);
                            _externalResID = _db.SQLGetId(_dr, 14);
                            _Row.TransactionID = _db.SQLGetId(_dr, 15);
                            // The bank date is read only when the caller requested that extra
                            // column; without it, the row's BankDate stays empty.
                            if (!string.IsNullOrEmpty(pBankDateStr))
                            {
                                _bankDateStr = _db.SQLGetDateTime(_dr, 16).ToString("yyyy/MM/dd");
                            }

                            // OriginalUser is filled only when a charged-by user is set; otherwise
                            // it stays empty.
                            if (_chargedByUserID > 0)
                            {
                                _user = SdlCache.UserDisplayName(_chargedByUserID);
                            }

                            _Row.CaptDate = _tranDate.ToString();
                            _Row.EffDate = _effDate.Date.ToLongDateString();
                            _Row.BankDate = _bankDateStr;

                            // A missing reservation shows as an empty string rather than a number.
                            if (_reservationID <= 0)
                            {
                                _Row.ReservationID = "";
                            }
                            else
                            {
                                _Row.ReservationID = _reservationID.ToString();
                            }

                            _Row.Table = _paymentName.Trim();
                            // Invoice shows the number only when it is positive.
                            _Row.Invoice = _invoiceNumber > 0 ? _invoiceNumber + "" : "";
                            _Row.ProductName = _Description.Trim();
                            _Row.DescriptionComments = _comments;

                            // Forex fields are filled only when the foreign amount is not zero; a
                            // currency that cannot be found gives an empty symbol.
                            if (_db.SQLGetDecimal(_dr, 10) != 0)
                            {
                                SdhCurrency curr = SdlCache.GetCurrency(_db.SQLGetId(_dr, 9), _tmpCurrencies);
                                string _symbol = (curr != null) ? curr.Symbol : "";
                                _Row.ForexCurrSymbol = _symbol;
                                _Row.ForexAmount = _db.SQLGetDecimal(_dr, 10);
                            }

                            _guestName = string.Empty;
                            // Guest is chosen in order. No reservation, account or external
                            // reservation gives Casual Sale. A reservation without an external one
                            // gives the contact's title and surname. An external reservation gives
                            // the POS tab name. Otherwise an account gives the account name. For
                            // example, reservation 0, account 42 and external 0 show the name of
                            // account 42.
                            if (_reservationID <= 0 && _accountID <= 0 && _externalResID <= 0)
                            {
                                _guestName = "Casual Sale";
                            }
                            else if (_reservationID > 0 && _externalResID <= 0)
                            {
                                _guestName = SdlContact.GetTitleSurname(SdhReservation.GetContactID(_reservationID));
                            }
                            else if (_externalResID > 0)
                            {
                                _guestName = _paymentName.Trim();
                            }
                            else if (_accountID > 0)
                            {
                                _guestName = SdlAccount.GetName(_accountID);
                            }

                            _Row.Guest = _guestName;
                            _Row.UserName = _userName;
                            _Row.OriginalUser = _user;

                            // The section total adds the amounts as stored on the rows, so a
                            // negated reversal amount is added negated.
                            _totalAmount = _totalAmount + _Row.Amount;
                            _TransCashupItems.Add(_Row);
                        }
                    }
                }

                _data.TotalAmount = _totalAmount;
                _data.Item = _TransCashupItems;
            }
            catch (Exception e)
            {
                throw new Exception("Could not load cashup transactions", e);
            }

            return _data;
        }

        /// <summary>
        /// Load _transactions for CashUPView to display
        /// </summary>
        public static BelraBex.Cashup.CashUpContentModel LoadCashUpTransNew(Int32 pUserID, Int32 pCashUpID, Boolean pIsConsolidated = false)
        {

            try
            {
                // For a consolidated view, mConsCashupWhereStr is set here, before the expense,
                // gratuity, commission and payment loaders read it. The sales loader builds its
                // own member list.
                if (pIsConsolidated)
                {
                    string _cashUpIDs = "";
                    List<int> _cashupIDList = getConsCashUpIDs(pCashUpID);

                    if (_cashupIDList.Count > 0)
                    {
                        for (int i = 0; i < _cashupIDList.Count; i++)
                        {
                            _cashUpIDs = _cashUpIDs + _cashupIDList[i].ToString() + " ,";
                        }
                        _cashUpIDs = _cashUpIDs.Remove((_cashUpIDs.Length - 1), 1);
                        // With members 12 and 15 this gives AND SdTransactions.CashUpNumber IN (
                        // 12 ,15 ).
                        mConsCashupWhereStr = " AND SdTransactions.CashUpNumber IN ( " + _cashUpIDs + " ) ";
                    }
                    else
                    {
                        // A consolidation with no members falls back to the open rows of all
                        // users.
                        mConsCashupWhereStr = getNewCashupString("AND", "SdTransactions", -1);
                    }
                }

                Cashup.CashUpContentModel _CashUpData = new Cashup.CashUpContentModel();
                List<CashUpHeadingModel> _HeaderRows = new List<CashUpHeadingModel>();
                Cashup.DisplayFinalTotal _reportTotals = new DisplayFinalTotal();
                CashUpHeadingModel _sumTotal = new CashUpHeadingModel();

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Sales";
                _sumTotal.Tag = new TransTagStruct() { Description = "Sales", pType = CashupTranType.Charge };
                _sumTotal.FontBold = false;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Green";

                // Sales is a struct field of the shared DisplayData, so AddRange and += below
                // change the stored section directly. After these steps Sales holds the non-posted
                // rows followed by the posted ones, and its total includes the posted total.
                mDisplayItems.Sales = getChargeDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);
                mDisplayItems.PostedSales = getChargeDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);
                mDisplayItems.Sales.Item.AddRange(mDisplayItems.PostedSales.Item);
                mDisplayItems.Sales.TotalAmount += mDisplayItems.PostedSales.TotalAmount;
                _reportTotals.TotalPostedSales = mDisplayItems.PostedSales.TotalAmount;

                _reportTotals.TotalSales = mDisplayItems.Sales.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                // Each heading's Row carries only the section total in Amount; its text fields are
                // set to empty strings.
                _sumTotal.Row.Amount = mDisplayItems.Sales.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);


                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Expenses";
                _sumTotal.Tag = new TransTagStruct() { Description="Expenses" , pType = CashupTranType.Expense};
                _sumTotal.FontBold = false;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Orange";

                // Expenses is merged with PostedExpenses in the same way as sales, so the expense
                // total includes the posted total.
                mDisplayItems.Expenses = getExpenseDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);

                mDisplayItems.PostedExpenses = getExpenseDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);

                mDisplayItems.Expenses.Item.AddRange(mDisplayItems.PostedExpenses.Item);

                mDisplayItems.Expenses.TotalAmount += mDisplayItems.PostedExpenses.TotalAmount;

                _reportTotals.TotalExpense = mDisplayItems.Expenses.TotalAmount;

                _reportTotals.TotalPostedExpenses = mDisplayItems.PostedExpenses.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.Expenses.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                // Revenue is the merged sales total plus the merged expense total; for sales of
                // 1500 and expenses of -200 it shows 1300.
                decimal _tmpTotal = mDisplayItems.Sales.TotalAmount + mDisplayItems.Expenses.TotalAmount;

                _reportTotals.TotalRevenue = _tmpTotal;

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Revenue";
                _sumTotal.Tag = new TransTagStruct() { Description="Revenue"};
                _sumTotal.FontBold = true;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Total Revenue";
                _sumTotal.Row.Amount = _tmpTotal;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                // Posted Sales repeats the posted total as its own heading; those rows are also
                // counted inside the Sales heading.
                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Posted Sales";
                TransTagStruct _tag = new TransTagStruct();
                _tag.Description = "Posted Sales";
                _tag.pType = CashupTranType.Charge;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Green";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Posted Sales";
                _sumTotal.Row.Amount = mDisplayItems.PostedSales.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Posted Expenses";
                _tag = new TransTagStruct();
                _tag.Description = "Posted Expenses";
                _tag.pType = CashupTranType.Expense;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Orange";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Posted Expenses";
                _sumTotal.Row.Amount = mDisplayItems.PostedExpenses.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Cash";
                _tag = new TransTagStruct();
                _tag.Description = "Cash";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Non-posted payment sections: the filter passed on by getPaymentDataForCashUpView
                // still lets in posted payment rows.
                mDisplayItems.Cash = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.Cash, pIsConsolidated);

                _reportTotals.TotalCash = mDisplayItems.Cash.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.Cash.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Payout";
                _tag = new TransTagStruct();
                _tag.Description = "Payout";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Payout is loaded here because the Cash On Hand line below depends on it.
                mDisplayItems.Payout = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.PayoutPayments, pIsConsolidated);

                _reportTotals.TotalPayout = mDisplayItems.Payout.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.Payout.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Cash On Hand";
                _tag = new TransTagStruct();
                _tag.Description = "Cash On Hand";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = true;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Total Cash On Hand";
                // Cash On Hand is the absolute cash total minus the payout total. A cash total of
                // -800 or of 800, with a payout total of 50, shows 750.
                _sumTotal.Row.Amount = System.Math.Abs(mDisplayItems.Cash.TotalAmount) - mDisplayItems.Payout.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Credit Card";
                _tag = new TransTagStruct();
                _tag.Description = "Credit Card";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;
                _sumTotal.Tag = _tag;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";

                // Credit card rows use the payment types listed in the CreditCard branch of
                // cashupPayments.
                mDisplayItems.CreditCard = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.CreditCard, pIsConsolidated);

                _reportTotals.TotalCreditCard = mDisplayItems.CreditCard.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.CreditCard.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Transfer";
                _tag = new TransTagStruct();
                _tag.Description = "Transfer";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Transfer also carries expense rows of type 6.
                mDisplayItems.Transfer = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.Transfer, pIsConsolidated);

                _reportTotals.TotalTransfer = mDisplayItems.Transfer.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.Transfer.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Other Total Payment";
                _tag = new TransTagStruct();
                _tag.Description = "Other Total Payment";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Other Total Payment covers every payment type not handled by Cash, CreditCard,
                // Transfer or Payout.
                mDisplayItems.OtherTotalPayment = getPaymentDataForCashUpView(pUserID, pCashUpID, false, paymentTranType.OtherTotalPayments, pIsConsolidated);

                _reportTotals.TotalOtherTotalPayment = mDisplayItems.OtherTotalPayment.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.OtherTotalPayment.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                // The payment total adds Cash, Credit Card, Transfer and Other and leaves Payout
                // out. Payout's type is excluded from Other, so payout rows count here in none of
                // the four sections.
                _tmpTotal = mDisplayItems.OtherTotalPayment.TotalAmount + mDisplayItems.Cash.TotalAmount + mDisplayItems.CreditCard.TotalAmount + mDisplayItems.Transfer.TotalAmount;

                _reportTotals.totalPayment = _tmpTotal;

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Total";
                _tag = new TransTagStruct();
                _tag.Description = "Total Payments";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.FontBold = true;
                _sumTotal.Tag = _tag;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Total Payments";
                _sumTotal.Row.Amount = _tmpTotal;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Posted Payments";
                _tag = new TransTagStruct();
                _tag.Description = "Posted Payments";
                _tag.pType = CashupTranType.Payment;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Blue";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // AllPayments adds no type filter, so this section holds every posted payment row.
                mDisplayItems.PostedPayments = getPaymentDataForCashUpView(pUserID, pCashUpID, true, paymentTranType.AllPayments, pIsConsolidated);

                _reportTotals.TotalPostedPayments = mDisplayItems.PostedPayments.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Posted Payments";
                _sumTotal.Row.Amount = mDisplayItems.PostedPayments.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);


                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Gratuities";
                _tag = new TransTagStruct();
                _tag.Description = "Gratuities";
                _tag.pType = CashupTranType.Expense;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Orange";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Gratuities is merged with PostedGratuities like sales and expenses. The posted
                // total is captured first and then added to the gratuity total.
                mDisplayItems.Gratuities = getGratuitiesDataForCashUpView(pUserID, pCashUpID, false, pIsConsolidated);

                mDisplayItems.PostedGratuities = getGratuitiesDataForCashUpView(pUserID, pCashUpID, true, pIsConsolidated);
                _reportTotals.TotalPostedGratuities = mDisplayItems.PostedGratuities.TotalAmount;
                mDisplayItems.Gratuities.Item.AddRange(mDisplayItems.PostedGratuities.Item);
                mDisplayItems.Gratuities.TotalAmount += mDisplayItems.PostedGratuities.TotalAmount;

                _reportTotals.TotalGratuities = mDisplayItems.Gratuities.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.Gratuities.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Posted Gratuities";
                _tag = new TransTagStruct();
                _tag.Description = "Posted Gratuities";
                _tag.pType = CashupTranType.Expense;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Orange";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Posted Gratuities";
                _sumTotal.Row.Amount = mDisplayItems.PostedGratuities.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                // Balance = revenue + payments + payouts + gratuities - all posted amounts. Posted
                // sales, expenses and gratuities are part of the revenue and gratuity totals
                // (merged in above), so subtracting them leaves only the amounts settled on the
                // spot. Posted payments are in the payments total too: its queries take posted rows.
                _tmpTotal = _reportTotals.TotalRevenue + _reportTotals.totalPayment
                                       + mDisplayItems.Payout.TotalAmount
                                       + mDisplayItems.Gratuities.TotalAmount
                                       - (mDisplayItems.PostedSales.TotalAmount
                                       + mDisplayItems.PostedExpenses.TotalAmount
                                       + mDisplayItems.PostedPayments.TotalAmount
                                       + mDisplayItems.PostedGratuities.TotalAmount);

                _reportTotals.TotalBalance = _tmpTotal;

                _sumTotal = new CashUpHeadingModel();
                _sumTotal.Header = "Balance";
                _tag = new TransTagStruct();
                _tag.Description = "Balance";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = true;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = "Total Balance";
                _sumTotal.Row.Amount = _tmpTotal;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                //--Employee Commissions
                _sumTotal = new CashUpHeadingModel();
                // The heading name must match the Employee Comissions spelling that
                // PrintCashupTransSubItemData compares against, or the section will not expand.
                _sumTotal.Header = "Employee Comissions";
                _tag = new TransTagStruct();
                _tag.Description = "Employee Comissions";
                _tag.pType = CashupTranType.Expense;
                _sumTotal.ForeColor = "White";
                _sumTotal.BackColor = "Orange";
                _sumTotal.Tag = _tag;
                _sumTotal.FontBold = false;

                // Commission rows use only the non-posted scope, so they have no posted
                // counterpart to merge.
                mDisplayItems.EmployeeCommissions = getEmployeeCommissionsDataForCashUpView(pUserID, pCashUpID, pIsConsolidated);

                _reportTotals.TotalEmployeeCommissions = mDisplayItems.EmployeeCommissions.TotalAmount;

                _sumTotal.Row.CaptDate = string.Empty;
                _sumTotal.Row.EffDate = string.Empty;
                _sumTotal.Row.BankDate = string.Empty;
                _sumTotal.Row.ReservationID = string.Empty;
                _sumTotal.Row.Table = string.Empty;
                _sumTotal.Row.Invoice = string.Empty;
                _sumTotal.Row.ProductName = string.Empty;
                _sumTotal.Row.DescriptionComments = string.Empty;
                _sumTotal.Row.Amount = mDisplayItems.EmployeeCommissions.TotalAmount;
                _sumTotal.Row.ForexAmount = 0;
                _sumTotal.Row.Guest = string.Empty;
                _sumTotal.Row.UserName = string.Empty;
                _sumTotal.Row.OriginalUser = string.Empty;
                _HeaderRows.Add(_sumTotal);

                // GrandTotal adds revenue, the payment total and commissions, and leaves out
                // payouts and gratuities. With revenue 1300, payments -1100 and commissions -80 it
                // is 120.
                _reportTotals.GrandTotal = _reportTotals.TotalRevenue + _reportTotals.totalPayment + _reportTotals.TotalEmployeeCommissions;

                // The totals are stored in the static field before being copied into the result,
                // so later readers see the same figures.
                mReportTotals = _reportTotals;
                _CashUpData.DropDownItems = mDisplayItems;
                _CashUpData.ReportTotals = mReportTotals;
                _CashUpData.HeaderRows = _HeaderRows;

                return _CashUpData;
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Returns display copies of the detail rows of the section named by pTag.Description, read
        /// from mDisplayItems. Call LoadCashUpTransNew first: before that, each section's Item is
        /// null and the result is empty. Each copy gets a two-space prefix on CaptDate, a colour
        /// for its section, and a tag of the section name, a dash and the transaction ID, carrying
        /// the row's AccountID. A name that matches no section, or Sales with a pType other than
        /// Charge, yields an empty list.
        /// </summary>
        public static List<BelraBex.Cashup.TransCashupItem> PrintCashupTransSubItemData(TransTagStruct pTag) {

            
            List<BelraBex.Cashup.TransCashupItem> _Item = new List<BelraBex.Cashup.TransCashupItem>();
            BelraBex.Cashup.TransCashupItem _Row = new BelraBex.Cashup.TransCashupItem();
            TransTagStruct _tag = pTag;

                if (pTag.Description == _tag.Description)
                {                    
                    int i;

                    // Sales rows are copied only when the incoming tag's pType is Charge. Because
                    // Sales already includes the posted rows, they appear here as well as under
                    // Posted Sales.
                    if (mDisplayItems.Sales.Item != null && mDisplayItems.Sales.Item.Count > 0 && _tag.Description == "Sales")
                    {
                        for (i = 0; i < mDisplayItems.Sales.Item.Count; i++)
                        {
                            if (_tag.pType == CashupTranType.Charge)
                            {
                                _Row = new BelraBex.Cashup.TransCashupItem();
                                _Row.CaptDate = "  " + (mDisplayItems.Sales.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Sales.Item[i].CaptDate);
                                _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Sales.Item[i].TransactionID, pType = CashupTranType.Charge, AccountID = mDisplayItems.Sales.Item[i].AccountID };
                                _Row.EffDate = mDisplayItems.Sales.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Sales.Item[i].EffDate;
                                _Row.BankDate = mDisplayItems.Sales.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Sales.Item[i].BankDate;
                                _Row.ReservationID = mDisplayItems.Sales.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Sales.Item[i].ReservationID;
                                _Row.Table = mDisplayItems.Sales.Item[i].Table == "" ? string.Empty : mDisplayItems.Sales.Item[i].Table;
                                _Row.Invoice = mDisplayItems.Sales.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Sales.Item[i].Invoice;
                                _Row.ProductName = mDisplayItems.Sales.Item[i].ProductName;
                                _Row.DescriptionComments = mDisplayItems.Sales.Item[i].DescriptionComments;
                                _Row.Amount = mDisplayItems.Sales.Item[i].Amount;
                                _Row.ForexCurrSymbol = mDisplayItems.Sales.Item[i].ForexCurrSymbol;
                                _Row.ForexAmount = mDisplayItems.Sales.Item[i].ForexAmount;
                                _Row.Guest = mDisplayItems.Sales.Item[i].Guest;
                                _Row.UserName = mDisplayItems.Sales.Item[i].UserName;
                                _Row.OriginalUser = mDisplayItems.Sales.Item[i].OriginalUser;
                                _Row.ForeColor = "Green";
                                _Item.Add(_Row);
                            }
                        }
                    }

                    // Expenses also holds the posted expense rows merged in by LoadCashUpTransNew;
                    // its rows are coloured orange.
                    if (mDisplayItems.Expenses.Item != null && mDisplayItems.Expenses.Item.Count > 0 && _tag.Description == "Expenses")
                    {
                        for (i = 0; i < mDisplayItems.Expenses.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.Expenses.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Expenses.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Expenses.Item[i].TransactionID, pType = CashupTranType.Expense, AccountID = mDisplayItems.Expenses.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.Expenses.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Expenses.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.Expenses.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Expenses.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.Expenses.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Expenses.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.Expenses.Item[i].Table == "" ? string.Empty : mDisplayItems.Expenses.Item[i].Table;
                            _Row.Invoice = mDisplayItems.Expenses.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Expenses.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.Expenses.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.Expenses.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.Expenses.Item[i].Amount;
                            _Row.ForexAmount = mDisplayItems.Expenses.Item[i].ForexAmount;
                            _Row.ForexCurrSymbol = mDisplayItems.Expenses.Item[i].ForexCurrSymbol;
                            _Row.Guest = mDisplayItems.Expenses.Item[i].Guest;
                            _Row.UserName = mDisplayItems.Expenses.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.Expenses.Item[i].OriginalUser;
                            _Row.ForeColor = "Orange";
                            _Item.Add(_Row);
                        }
                    }

                    // Gratuities includes the posted gratuity rows as well.
                    if (mDisplayItems.Gratuities.Item != null && mDisplayItems.Gratuities.Item.Count > 0 && _tag.Description == "Gratuities")
                    {
                        for (i = 0; i < mDisplayItems.Gratuities.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.Gratuities.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Gratuities.Item[i].TransactionID, pType = CashupTranType.Expense, AccountID = mDisplayItems.Gratuities.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.Gratuities.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.Gratuities.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.Gratuities.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.Gratuities.Item[i].Table == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].Table;
                            _Row.Invoice = mDisplayItems.Gratuities.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Gratuities.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.Gratuities.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.Gratuities.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.Gratuities.Item[i].Amount;
                            _Row.ForexAmount = mDisplayItems.Gratuities.Item[i].ForexAmount;
                            _Row.ForexCurrSymbol = mDisplayItems.Gratuities.Item[i].ForexCurrSymbol;
                            _Row.Guest = mDisplayItems.Gratuities.Item[i].Guest;
                            _Row.UserName = mDisplayItems.Gratuities.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.Gratuities.Item[i].OriginalUser;
                            _Row.ForeColor = "Orange";
                            _Item.Add(_Row);
                        }
                    }

                    // Employee Comissions is matched with this exact spelling, the same text
                    // LoadCashUpTransNew gives the heading.
                    if (mDisplayItems.EmployeeCommissions.Item != null && mDisplayItems.EmployeeCommissions.Item.Count > 0 && _tag.Description == "Employee Comissions")
                    {
                        for (i = 0; i < mDisplayItems.EmployeeCommissions.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.EmployeeCommissions.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.EmployeeCommissions.Item[i].TransactionID, pType = CashupTranType.Expense, AccountID = mDisplayItems.EmployeeCommissions.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.EmployeeCommissions.Item[i].EffDate == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.EmployeeCommissions.Item[i].BankDate == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.EmployeeCommissions.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.EmployeeCommissions.Item[i].Table == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].Table;
                            _Row.Invoice = mDisplayItems.EmployeeCommissions.Item[i].Invoice == "" ? string.Empty : mDisplayItems.EmployeeCommissions.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.EmployeeCommissions.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.EmployeeCommissions.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.EmployeeCommissions.Item[i].Amount;
                            _Row.ForexAmount = mDisplayItems.EmployeeCommissions.Item[i].ForexAmount;
                            _Row.ForexCurrSymbol = mDisplayItems.EmployeeCommissions.Item[i].ForexCurrSymbol;
                            _Row.Guest = mDisplayItems.EmployeeCommissions.Item[i].Guest;
                            _Row.UserName = mDisplayItems.EmployeeCommissions.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.EmployeeCommissions.Item[i].OriginalUser;
                            _Row.ForeColor = "Orange";
                            _Item.Add(_Row);
                        }
                    }

                    // Posted Sales rows are coloured green, like the Sales section that also
                    // contains them.
                    if (mDisplayItems.PostedSales.Item != null && mDisplayItems.PostedSales.Item.Count > 0  && _tag.Description == "Posted Sales")
                    {
                        for (i = 0; i < mDisplayItems.PostedSales.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.PostedSales.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.PostedSales.Item[i].TransactionID, pType = CashupTranType.Charge, AccountID = mDisplayItems.PostedSales.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.PostedSales.Item[i].EffDate == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.PostedSales.Item[i].BankDate == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.PostedSales.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.PostedSales.Item[i].Table == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].Table;
                            _Row.Invoice = mDisplayItems.PostedSales.Item[i].Invoice == "" ? string.Empty : mDisplayItems.PostedSales.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.PostedSales.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.PostedSales.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.PostedSales.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.PostedSales.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.PostedSales.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.PostedSales.Item[i].Guest;
                            _Row.UserName = mDisplayItems.PostedSales.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.PostedSales.Item[i].OriginalUser;
                            _Row.ForeColor = "Green";
                            _Item.Add(_Row);
                        }
                    }

                    // Posted Expenses copies only the posted expense rows.
                    if (mDisplayItems.PostedExpenses.Item != null && mDisplayItems.PostedExpenses.Item.Count > 0 && _tag.Description == "Posted Expenses")
                    {
                        for (i = 0; i < mDisplayItems.PostedExpenses.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.PostedExpenses.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.PostedExpenses.Item[i].TransactionID, AccountID = mDisplayItems.PostedExpenses.Item[i].AccountID, pType = CashupTranType.Expense };
                            _Row.EffDate = mDisplayItems.PostedExpenses.Item[i].EffDate == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.PostedExpenses.Item[i].BankDate == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.PostedExpenses.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.PostedExpenses.Item[i].Table == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].Table;
                            _Row.Invoice = mDisplayItems.PostedExpenses.Item[i].Invoice == "" ? string.Empty : mDisplayItems.PostedExpenses.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.PostedExpenses.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.PostedExpenses.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.PostedExpenses.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.PostedExpenses.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.PostedExpenses.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.PostedExpenses.Item[i].Guest;
                            _Row.UserName = mDisplayItems.PostedExpenses.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.PostedExpenses.Item[i].OriginalUser;
                            _Row.ForeColor = "Orange";
                            _Item.Add(_Row);
                        }
                    }

                    // Posted Payments holds every posted payment row, whatever its type.
                    if (mDisplayItems.PostedPayments.Item != null && mDisplayItems.PostedPayments.Item.Count > 0 && _tag.Description == "Posted Payments")
                    {
                        for (i = 0; i < mDisplayItems.PostedPayments.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.PostedPayments.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.PostedPayments.Item[i].TransactionID, pType = CashupTranType.Payment, AccountID = mDisplayItems.PostedPayments.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.PostedPayments.Item[i].EffDate == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.PostedPayments.Item[i].BankDate == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.PostedPayments.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.PostedPayments.Item[i].Table == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].Table;
                            _Row.Invoice = mDisplayItems.PostedPayments.Item[i].Invoice == "" ? string.Empty : mDisplayItems.PostedPayments.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.PostedPayments.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.PostedPayments.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.PostedPayments.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.PostedPayments.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.PostedPayments.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.PostedPayments.Item[i].Guest;
                            _Row.UserName = mDisplayItems.PostedPayments.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.PostedPayments.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }

                    // Posted Gratuities copies only the posted gratuity rows.
                    if (mDisplayItems.PostedGratuities.Item != null && mDisplayItems.PostedGratuities.Item.Count > 0 && _tag.Description == "Posted Gratuities")
                    {
                        for (i = 0; i < mDisplayItems.PostedGratuities.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.PostedGratuities.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.PostedGratuities.Item[i].TransactionID, pType = CashupTranType.Expense, AccountID = mDisplayItems.PostedGratuities.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.PostedGratuities.Item[i].EffDate == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.PostedGratuities.Item[i].BankDate == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.PostedGratuities.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.PostedGratuities.Item[i].Table == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].Table;
                            _Row.Invoice = mDisplayItems.PostedGratuities.Item[i].Invoice == "" ? string.Empty : mDisplayItems.PostedGratuities.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.PostedGratuities.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.PostedGratuities.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.PostedGratuities.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.PostedGratuities.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.PostedGratuities.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.PostedGratuities.Item[i].Guest;
                            _Row.UserName = mDisplayItems.PostedGratuities.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.PostedGratuities.Item[i].OriginalUser;
                            _Row.ForeColor = "Orange";
                            _Item.Add(_Row);
                        }
                    }

                    // Payment sections, starting with Cash, are coloured blue; their BankDate was
                    // filled by cashupDetails.
                    if (mDisplayItems.Cash.Item != null && mDisplayItems.Cash.Item.Count > 0 && _tag.Description == "Cash")
                    {
                        for (i = 0; i < mDisplayItems.Cash.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.Cash.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Cash.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Cash.Item[i].TransactionID, pType = CashupTranType.Payment, AccountID = mDisplayItems.Cash.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.Cash.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Cash.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.Cash.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Cash.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.Cash.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Cash.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.Cash.Item[i].Table == "" ? string.Empty : mDisplayItems.Cash.Item[i].Table;
                            _Row.Invoice = mDisplayItems.Cash.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Cash.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.Cash.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.Cash.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.Cash.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.Cash.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.Cash.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.Cash.Item[i].Guest;
                            _Row.UserName = mDisplayItems.Cash.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.Cash.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }

                    // Payout rows are those of the payout payment type.
                    if (mDisplayItems.Payout.Item != null && mDisplayItems.Payout.Item.Count > 0 && _tag.Description == "Payout")
                    {
                        for (i = 0; i < mDisplayItems.Payout.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.Payout.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Payout.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Payout.Item[i].TransactionID, pType = CashupTranType.Payment, AccountID = mDisplayItems.Payout.Item[i].AccountID };
                            _Row.EffDate = mDisplayItems.Payout.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Payout.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.Payout.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Payout.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.Payout.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Payout.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.Payout.Item[i].Table == "" ? string.Empty : mDisplayItems.Payout.Item[i].Table;
                            _Row.Invoice = mDisplayItems.Payout.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Payout.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.Payout.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.Payout.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.Payout.Item[i].Amount;
                            _Row.ForexAmount = mDisplayItems.Payout.Item[i].ForexAmount;
                            _Row.ForexCurrSymbol = mDisplayItems.Payout.Item[i].ForexCurrSymbol;
                            _Row.Guest = mDisplayItems.Payout.Item[i].Guest;
                            _Row.UserName = mDisplayItems.Payout.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.Payout.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }

                    // Credit Card rows come from the CreditCard filter in cashupPayments.
                    if (mDisplayItems.CreditCard.Item != null && mDisplayItems.CreditCard.Item.Count > 0 && _tag.Description == "Credit Card")
                    {
                        for (i = 0; i < mDisplayItems.CreditCard.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.CreditCard.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.CreditCard.Item[i].TransactionID, AccountID = mDisplayItems.CreditCard.Item[i].AccountID, pType = CashupTranType.Payment };
                            _Row.EffDate = mDisplayItems.CreditCard.Item[i].EffDate == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.CreditCard.Item[i].BankDate == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.CreditCard.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.CreditCard.Item[i].Table == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].Table;
                            _Row.Invoice = mDisplayItems.CreditCard.Item[i].Invoice == "" ? string.Empty : mDisplayItems.CreditCard.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.CreditCard.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.CreditCard.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.CreditCard.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.CreditCard.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.CreditCard.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.CreditCard.Item[i].Guest;
                            _Row.UserName = mDisplayItems.CreditCard.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.CreditCard.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }

                    // Transfer rows include the expense rows of type 6 picked up by the Transfer
                    // filter.
                    if (mDisplayItems.Transfer.Item != null && mDisplayItems.Transfer.Item.Count > 0 && _tag.Description == "Transfer")
                    {
                        for (i = 0; i < mDisplayItems.Transfer.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.Transfer.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.Transfer.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.Transfer.Item[i].TransactionID, AccountID = mDisplayItems.Transfer.Item[i].AccountID, pType = CashupTranType.Payment };
                            _Row.EffDate = mDisplayItems.Transfer.Item[i].EffDate == "" ? string.Empty : mDisplayItems.Transfer.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.Transfer.Item[i].BankDate == "" ? string.Empty : mDisplayItems.Transfer.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.Transfer.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.Transfer.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.Transfer.Item[i].Table == "" ? string.Empty : mDisplayItems.Transfer.Item[i].Table;
                            _Row.Invoice = mDisplayItems.Transfer.Item[i].Invoice == "" ? string.Empty : mDisplayItems.Transfer.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.Transfer.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.Transfer.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.Transfer.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.Transfer.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.Transfer.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.Transfer.Item[i].Guest;
                            _Row.UserName = mDisplayItems.Transfer.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.Transfer.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }

                    // Other Total Payment rows are the payment rows not claimed by the other
                    // payment sections.
                    if (mDisplayItems.OtherTotalPayment.Item != null && mDisplayItems.OtherTotalPayment.Item.Count > 0 && _tag.Description == "Other Total Payment")
                    {
                        for (i = 0; i < mDisplayItems.OtherTotalPayment.Item.Count; i++)
                        {
                            _Row = new BelraBex.Cashup.TransCashupItem();
                            _Row.CaptDate = "  " + (mDisplayItems.OtherTotalPayment.Item[i].CaptDate == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].CaptDate);
                            _Row.Tag = new TransTagStruct() { Description = _tag.Description + " - " + mDisplayItems.OtherTotalPayment.Item[i].TransactionID, AccountID = mDisplayItems.OtherTotalPayment.Item[i].AccountID, pType = CashupTranType.Payment };
                            _Row.EffDate = mDisplayItems.OtherTotalPayment.Item[i].EffDate == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].EffDate;
                            _Row.BankDate = mDisplayItems.OtherTotalPayment.Item[i].BankDate == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].BankDate;
                            _Row.ReservationID = mDisplayItems.OtherTotalPayment.Item[i].ReservationID == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].ReservationID;
                            _Row.Table = mDisplayItems.OtherTotalPayment.Item[i].Table == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].Table;
                            _Row.Invoice = mDisplayItems.OtherTotalPayment.Item[i].Invoice == "" ? string.Empty : mDisplayItems.OtherTotalPayment.Item[i].Invoice;
                            _Row.ProductName = mDisplayItems.OtherTotalPayment.Item[i].ProductName;
                            _Row.DescriptionComments = mDisplayItems.OtherTotalPayment.Item[i].DescriptionComments;
                            _Row.Amount = mDisplayItems.OtherTotalPayment.Item[i].Amount;
                            _Row.ForexCurrSymbol = mDisplayItems.OtherTotalPayment.Item[i].ForexCurrSymbol;
                            _Row.ForexAmount = mDisplayItems.OtherTotalPayment.Item[i].ForexAmount;
                            _Row.Guest = mDisplayItems.OtherTotalPayment.Item[i].Guest;
                            _Row.UserName = mDisplayItems.OtherTotalPayment.Item[i].UserName;
                            _Row.OriginalUser = mDisplayItems.OtherTotalPayment.Item[i].OriginalUser;
                            _Row.ForeColor = "Blue";
                            _Item.Add(_Row);
                        }
                    }
                }

                // The list is empty when the description matched no section or the matched section
                // had no rows.
                return _Item;
        }
        #endregion Private Methods
    }
}
