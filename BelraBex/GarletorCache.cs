using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The venue's look-up data: users, rights, currencies and expense types. Each call reads the
    /// database, so the answers follow the data.
    /// </summary>
    public class GarletorCache
    {
        /// <summary>
        /// The database that holds the tables shared by several venues (appSetting "SharedDatabase"); none here.
        /// </summary>
        public static string SharedDatabase = ConfigurationManager.AppSettings["SharedDatabase"];

        /// <summary>
        /// The name under which a shared table is reached: the bare name when no shared database is set.
        /// </summary>
        public static string GetSharedTableName(string pTableName)
        {
            return string.IsNullOrEmpty(SharedDatabase) ? pTableName : SharedDatabase + ".dbo." + pTableName;
        }

        /// <summary>
        /// Every user of SdUsers.
        /// </summary>
        public static List<SdlUser> Users
        {
            get
            {
                return rows("SELECT * FROM SdUsers ORDER BY UserID").Select(R => new SdlUser(R)).ToList();
            }
        }

        /// <summary>
        /// Every currency of SdlCurrencies.
        /// </summary>
        public static List<SdhCurrency> Currencies
        {
            get
            {
                return rows("SELECT CurrencyID, Symbol FROM SdlCurrencies")
                       .Select(R => new SdhCurrency { CurrencyID = Utils.SQLObjectGetId(R[0]), Symbol = Utils.SQLObjectGetString(R[1]) }).ToList();
            }
        }

        /// <summary>
        /// The venue of appSetting "VenueID" (SdVenues).
        /// </summary>
        public static GarletorVenueInfo ActiveVenue
        {
            get
            {
                DataRow _row = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT * FROM SdVenues WHERE VenueID=@VenueID",
                                   new List<DBParam> { new DBParam { Name = "@VenueID", DBType = DbType.Int32, Value = int.Parse(ConfigurationManager.AppSettings["VenueID"] ?? "1") } })).Rows[0];
                return new GarletorVenueInfo
                {
                    VenueID = Utils.SQLObjectGetId(_row["VenueID"]), Name = Utils.SQLObjectGetString(_row["Name"]), YearEnd = Utils.SQLObjectGetId(_row["YearEnd"]),
                    PastelDepositCode = Utils.SQLObjectGetString(_row["PastelDepositCode"]), Child1Text = Utils.SQLObjectGetString(_row["Child1Text"]),
                    Child2Text = Utils.SQLObjectGetString(_row["Child2Text"]), Child3Text = Utils.SQLObjectGetString(_row["Child3Text"])
                };
            }
        }

        /// <summary>
        /// Every product of SdlProducts.
        /// </summary>
        public static List<SdhProduct> Products
        {
            get
            {
                return rows("SELECT ProductID, ProductTypeID, Name, Description, IsActive, IsHidden FROM SdlProducts ORDER BY ProductID")
                       .Select(R => new SdhProduct { ProductID = Utils.SQLObjectGetId(R[0]), ProductTypeID = Utils.SQLObjectGetId(R[1]), Name = Utils.SQLObjectGetString(R[2]),
                                                     Description = Utils.SQLObjectGetString(R[3]), IsActive = Utils.SQLObjectGetId(R[4]) == 1, IsHidden = Utils.SQLObjectGetId(R[5]) == 1 }).ToList();
            }
        }

        /// <summary>
        /// Every product type of SdlProductTypes.
        /// </summary>
        public static List<SdhProductType> ProductTypes
        {
            get
            {
                return rows("SELECT ProductTypeID, Name, ProductTypeType, IsActive, MaxPax FROM SdlProductTypes ORDER BY ProductTypeID")
                       .Select(R => new SdhProductType { ProductTypeID = Utils.SQLObjectGetId(R[0]), Name = Utils.SQLObjectGetString(R[1]), ProductTypeType = Utils.SQLObjectGetId(R[2]),
                                                         IsActive = Utils.SQLObjectGetId(R[3]) == 1, MaxPax = Utils.SQLObjectGetId(R[4]) }).ToList();
            }
        }

        /// <summary>
        /// Every levy of SdlLevies.
        /// </summary>
        public static List<LevyInfo> Levies
        {
            get
            {
                return rows("SELECT LevyID, Name FROM SdlLevies ORDER BY LevyID")
                       .Select(R => new LevyInfo { mLevyID = Utils.SQLObjectGetId(R[0]), mName = Utils.SQLObjectGetString(R[1]) }).ToList();
            }
        }

        /// <summary>
        /// Every payment type of SdlPaymentTypes.
        /// </summary>
        public static List<GarletorPaymentType> PaymentTypes
        {
            get
            {
                return rows("SELECT PaymentTypeID, Name FROM SdlPaymentTypes ORDER BY PaymentTypeID")
                       .Select(R => new GarletorPaymentType { PaymentTypeID = Utils.SQLObjectGetId(R[0]), Name = Utils.SQLObjectGetString(R[1]) }).ToList();
            }
        }

        /// <summary>
        /// Every expense type of SdlExpenseTypes.
        /// </summary>
        public static List<GarletorExpenseType> ExpenseTypes
        {
            get
            {
                return rows("SELECT ExpenseTypeID, Name FROM SdlExpenseTypes ORDER BY ExpenseTypeID")
                       .Select(R => new GarletorExpenseType { ExpenseTypeID = Utils.SQLObjectGetId(R[0]), Name = Utils.SQLObjectGetString(R[1]) }).ToList();
            }
        }

        /// <summary>
        /// The SQL test (no leading AND) of a deposit among the rows of pTableName: a payment on a
        /// reservation that is banked on a day before the day it takes effect.
        /// </summary>
        public static string GetIsDepositString(string pTableName)
        {
            return pTableName + ".PaymentTypeID IS NOT NULL AND " + pTableName + ".ReservationID IS NOT NULL AND "
                   + Utils.SQLSetDateNoTimeStr(pTableName + ".DateEffective") + " > " + Utils.SQLSetDateNoTimeStr(pTableName + ".BankDate");
        }

        /// <summary>
        /// Whether the product is of an accommodation type (ProductTypeType 0).
        /// </summary>
        public static bool IsAccommodation(int pProductID)
        {
            return isOfProductTypeType(pProductID, 0);
        }

        /// <summary>
        /// Whether the product is of a general expense type (ProductTypeType 3): bought in for the
        /// venue's own use, not for sale.
        /// </summary>
        public static bool IsGeneralExpense(int pProductID)
        {
            return isOfProductTypeType(pProductID, 3);
        }

        /// <summary>
        /// The reservation status with its description (SdlReservationStatus).
        /// </summary>
        public static TypeStruct GetReservationStatus(int pStatusID)
        {
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT Description FROM SdlReservationStatus WHERE ReservationStatusID=@StatusID",
                                   new List<DBParam> { new DBParam { Name = "@StatusID", DBType = DbType.Int32, Value = pStatusID } }));
            return new TypeStruct { TypeID = pStatusID, Description = _table.Rows.Count > 0 ? Utils.SQLObjectGetString(_table.Rows[0][0]) : "" };
        }

        /// <summary>
        /// The user with that id, or null.
        /// </summary>
        public static SdlUser GetUserFromUserID(int pUserID)
        {
            return Users.FirstOrDefault(U => U.UserID == pUserID);
        }

        /// <summary>
        /// First name and last name of the user; "" for an unknown user.
        /// </summary>
        public static string UserDisplayName(int pUserID)
        {
            return UserDisplayName(GetUserFromUserID(pUserID));
        }

        public static string UserDisplayName(SdlUser pUser)
        {
            return pUser == null ? "" : (pUser.Firstname + " " + pUser.Lastname).Trim();
        }

        public static string GetUserFirstLastName(int pUserID)
        {
            return UserDisplayName(pUserID);
        }

        /// <summary>
        /// Whether the user has been given the right pTaskID (Enums.ExecutableTasks).
        /// </summary>
        public static bool UserMayExecute(int pUserID, int pTaskID)
        {
            List<DBParam> _params = new List<DBParam>
            {
                new DBParam { Name = "@UserID", DBType = DbType.Int32, Value = pUserID },
                new DBParam { Name = "@TaskID", DBType = DbType.Int32, Value = pTaskID }
            };
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet2("SELECT UserID FROM SdUserTasks WHERE UserID=@UserID AND TaskID=@TaskID", _params)).Rows.Count > 0;
        }

        /// <summary>
        /// The expense types that are payments, as an SQL list such as "(6)"; "(-1)" when there are none.
        /// </summary>
        public static string GetExpensePayments()
        {
            List<string> _ids = rows("SELECT ExpenseTypeID FROM SdlExpenseTypes WHERE IsPayment=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true))
                                .Select(R => Utils.SQLObjectGetId(R[0]).ToString()).ToList();
            return "(" + (_ids.Count > 0 ? string.Join(",", _ids) : "-1") + ")";
        }

        /// <summary>
        /// The currency with that id in pCurrencies, or null.
        /// </summary>
        public static SdhCurrency GetCurrency(int pCurrencyID, List<SdhCurrency> pCurrencies)
        {
            return pCurrencies?.Find(C => C.CurrencyID == pCurrencyID);
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count == 0;
        }

        /// <summary>
        /// A copy of pObject that shares no object with it (its types are [Serializable]).
        /// </summary>
        public static T DeepCopy<T>(T pObject)
        {
            using (MemoryStream _stream = new MemoryStream())
            {
                BinaryFormatter _formatter = new BinaryFormatter();
                _formatter.Serialize(_stream, pObject);
                _stream.Position = 0;
                return (T)_formatter.Deserialize(_stream);
            }
        }

        /// <summary>
        /// Whether the amount is zero.
        /// </summary>
        public static bool IsZero(decimal pAmount)
        {
            return pAmount == 0m;
        }

        /// <summary>
        /// Whether the product's type is of the kind pProductTypeType (SdlProductTypes.ProductTypeType).
        /// </summary>
        private static bool isOfProductTypeType(int pProductID, int pProductTypeType)
        {
            SdhProduct _product = Products.Find(P => P.ProductID == pProductID);
            return _product != null && ProductTypes.Exists(T => T.ProductTypeID == _product.ProductTypeID && T.ProductTypeType == pProductTypeType);
        }

        /// <summary>
        /// The rows of pSQL, a query without parameters on the default database.
        /// </summary>
        private static IEnumerable<DataRow> rows(string pSQL)
        {
            return HelperClass.GetDataSetTable(HelperClass.GetDataSet1(pSQL, "")).Rows.Cast<DataRow>();
        }
    }

    /// <summary>
    /// The cache under the name the cash-up code uses.
    /// </summary>
    public class SdlCache : GarletorCache { }
}
