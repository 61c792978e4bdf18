-- The tables, views and procedure the program uses (Microsoft SQL Server, T-SQL).
-- Keys are supplied by the code itself (SdlSequence.GetNextValue, MAX + 1).

CREATE TABLE SdSequences (TableName NVARCHAR(50) PRIMARY KEY, LastValue INT NOT NULL);

CREATE TABLE SdVenues (VenueID INT PRIMARY KEY, Name NVARCHAR(100), YearEnd INT NOT NULL DEFAULT 2, PastelDepositCode NVARCHAR(20),
    Child1Text NVARCHAR(30), Child2Text NVARCHAR(30), Child3Text NVARCHAR(30));

CREATE TABLE SdUsers (UserID INT PRIMARY KEY, Firstname NVARCHAR(50), Lastname NVARCHAR(50), FloatControl BIT NOT NULL DEFAULT 0,
    FloatAmount DECIMAL(19,4) NOT NULL DEFAULT 0, CommPercOnPosSales DECIMAL(19,4) NOT NULL DEFAULT 0, CommPercOnAccomSales DECIMAL(19,4) NOT NULL DEFAULT 0,
    CommPercOnConfSales DECIMAL(19,4) NOT NULL DEFAULT 0, CommDeductCCPerc DECIMAL(19,4) NOT NULL DEFAULT 0, CommCalculateExclTaxes BIT NOT NULL DEFAULT 0,
    CommInclResExtras BIT NOT NULL DEFAULT 0, CommInclConfExtras BIT NOT NULL DEFAULT 0);
CREATE TABLE SdUserTasks (UserID INT NOT NULL, TaskID INT NOT NULL);
CREATE TABLE SdActivityLog (ActivityID INT PRIMARY KEY, Description NVARCHAR(255), CategoryID INT, LinkID INT, UserID INT, DateCreated DATETIME);

CREATE TABLE SdlProductTypes (ProductTypeID INT PRIMARY KEY, Name NVARCHAR(50), ProductTypeType INT NOT NULL DEFAULT 0, IsActive BIT NOT NULL DEFAULT 1, MaxPax INT NOT NULL DEFAULT 2);
CREATE TABLE SdlProducts (ProductID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100), ProductTypeID INT, IsActive BIT NOT NULL DEFAULT 1, IsHidden BIT NOT NULL DEFAULT 0);
CREATE TABLE SdlLevies (LevyID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100));
CREATE TABLE SdlExpenseTypes (ExpenseTypeID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100), IsPayment BIT NOT NULL DEFAULT 0);
CREATE TABLE SdlPaymentTypes (PaymentTypeID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100));
CREATE TABLE SdlReservationStatus (ReservationStatusID INT PRIMARY KEY, Description NVARCHAR(50));
CREATE TABLE SdlCurrencies (CurrencyID INT PRIMARY KEY, Name NVARCHAR(50), Symbol NVARCHAR(5));
CREATE TABLE SdlCashDenominations (CashDenominationID INT PRIMARY KEY, CashDenominationType INT NOT NULL, Value DECIMAL(19,4) NOT NULL, IsActive BIT NOT NULL DEFAULT 1);

CREATE TABLE GarletorTitles (TitleID INT PRIMARY KEY, Name NVARCHAR(20));
CREATE TABLE SdContacts (
    ContactID INT PRIMARY KEY
  , AccountID INT
  , AddressHomeCity NVARCHAR(50)
  , AddressPostalCity NVARCHAR(50)
  , AddressPostalCntryID INT
  , AddressPostalProv NVARCHAR(50)
  , AddressWorkAddress NVARCHAR(255)
  , AnniversaryDate DATETIME
  , Birthdate DATETIME
  , Comment NVARCHAR(255)
  , ContactText1ID INT
  , ContactText2ID INT
  , ContactTypeID INT
  , CountryID INT
  , DateCreated DATETIME
  , EmailAddress NVARCHAR(100)
  , FaxNumberWork NVARCHAR(30)
  , Firstname NVARCHAR(50)
  , IDNo NVARCHAR(30)
  , IsActive BIT NOT NULL DEFAULT 1
  , Lastname NVARCHAR(50)
  , MarketCategoryID INT
  , PassportNo NVARCHAR(30)
  , RedFlag BIT NOT NULL DEFAULT 0
  , TelNumberCell NVARCHAR(30)
  , TelNumberWork NVARCHAR(30)
  , TitleID INT
);
CREATE TABLE SdAccounts (
    AccountID INT PRIMARY KEY
  , IsActive BIT NOT NULL DEFAULT 1
  , Name NVARCHAR(100)
);
CREATE TABLE SdReservations (
    ReservationID INT PRIMARY KEY
  , AccountID INT
  , Adults INT NOT NULL DEFAULT 0
  , Agent_AccountID INT
  , BalanceCompany DECIMAL(19,4) NOT NULL DEFAULT 0
  , BalanceGuest DECIMAL(19,4) NOT NULL DEFAULT 0
  , CancelDate DATETIME
  , CancelReason NVARCHAR(255)
  , Child1 INT NOT NULL DEFAULT 0
  , Child2 INT NOT NULL DEFAULT 0
  , Child3 INT NOT NULL DEFAULT 0
  , Conf_ReservationID INT
  , ConferenceTypeID INT
  , ContactID INT
  , DateArrival DATETIME
  , DateCreated DATETIME
  , DateDepart DATETIME
  , GroupName NVARCHAR(100)
  , IsActive BIT NOT NULL DEFAULT 1
  , IsConference BIT NOT NULL DEFAULT 0
  , IsConfRoom BIT NOT NULL DEFAULT 0
  , NoShow BIT NOT NULL DEFAULT 0
  , Other_AccountID INT
  , ProductID INT
  , ReferalID INT
  , Remarks NVARCHAR(255)
  , ReservationStatusID INT NOT NULL DEFAULT 1
  , ReservationTypeID INT
  , Responsible_UserID INT
  , UserID INT
  , VenueID INT NOT NULL DEFAULT 1
);
CREATE TABLE SdPosTabs (PosTabID INT PRIMARY KEY, Name NVARCHAR(50), UserID INT, Closed BIT NOT NULL DEFAULT 0, ExternalReservationID INT, ExternalAccountID INT);

CREATE TABLE SdTransactions (
    TransactionID INT PRIMARY KEY
  , AccountID INT
  , Amount DECIMAL(19,4) NOT NULL DEFAULT 0
  , BankDate DATETIME
  , Cancel_TransactionID INT
  , CashUpNumber INT
  , CategoryID INT
  , ChangeReason NVARCHAR(255)
  , Change_UserID INT
  , ChargedByUserID INT
  , Comments NVARCHAR(255)
  , Conf_ReservationID INT
  , ContactID INT
  , CreditNote_InvoiceID INT
  , DateCashedUp DATETIME
  , DateChanged DATETIME
  , DateCreated DATETIME
  , DateEffective DATETIME
  , ExcludeMonthEnds BIT NOT NULL DEFAULT 0
  , ExpenseTypeID INT
  , ForexAmount DECIMAL(19,4) NOT NULL DEFAULT 0
  , ForexCurrencyID INT
  , ForexSymbol NVARCHAR(5)
  , IsCashSale BIT NOT NULL DEFAULT 0
  , LevyID INT
  , MonthEndID INT
  , Pastel_ExportID INT
  , PaymentTypeID INT
  , PayoutReason NVARCHAR(255)
  , POSReceipt NVARCHAR(50)
  , POSRevenueID INT
  , PosTabID INT
  , ProductID INT
  , Quantity SMALLINT NOT NULL DEFAULT 1
  , ReservationID INT
  , Reversed_CashUpNumber INT
  , Reversed_MonthEndID INT
  , Reversed_SalesReconID INT
  , SalesReconID INT
  , Tax DECIMAL(19,4) NOT NULL DEFAULT 0
  , Tax1 DECIMAL(19,4) NOT NULL DEFAULT 0
  , Tax2 DECIMAL(19,4) NOT NULL DEFAULT 0
  , Tax3 DECIMAL(19,4) NOT NULL DEFAULT 0
  , Tax4 DECIMAL(19,4) NOT NULL DEFAULT 0
  , Tax5 DECIMAL(19,4) NOT NULL DEFAULT 0
  , TaxPercentage DECIMAL(19,4) NOT NULL DEFAULT 0
  , UserID INT
  , VenueID INT NOT NULL DEFAULT 1
);
CREATE TABLE SxInvoiceTransaction (LinkID INT PRIMARY KEY, InvoiceID INT, TransactionID INT, Amount DECIMAL(19,4), IsCancelled BIT NOT NULL DEFAULT 0);

CREATE TABLE SxConsCashup (LinkID INT PRIMARY KEY, ConsCashUpNumber INT, CashUpNumber INT, CashUp_UserID INT, DateCashedUp DATETIME);
CREATE TABLE SXCashUps (LinkID INT PRIMARY KEY, CashUpNumber INT, FloatReceived DECIMAL(19,4), Total DECIMAL(19,4));
CREATE TABLE GarletorPOSRevenueCentres (POSRevenueID INT PRIMARY KEY, Name NVARCHAR(50));

CREATE TABLE SdlReservationTypes (ReservationTypeID INT PRIMARY KEY, Name NVARCHAR(50), IsComplimentary BIT NOT NULL DEFAULT 0, IsActive BIT NOT NULL DEFAULT 1);
CREATE TABLE SlCountries (CountryID INT PRIMARY KEY, Name NVARCHAR(50));
CREATE TABLE SdlMarketCategories (MarketCategoryID INT PRIMARY KEY, Name NVARCHAR(50));
CREATE TABLE SdSalesRecon (SalesReconID INT PRIMARY KEY, SalesReconDate DATETIME);
CREATE TABLE GarletorConferenceTypes (ConferenceTypeID INT PRIMARY KEY, Name NVARCHAR(50));
CREATE TABLE GarletorReferals (ReferalID INT PRIMARY KEY, Name NVARCHAR(50));

-- Month ends and what they export to the accounting system: GL codes of products, levies, payment and expense types,
-- and the suppliers' GRV invoices (discounts are negative).
CREATE TABLE SdMonthEnds (MonthEndID INT PRIMARY KEY, CloseDate DATETIME, Debtor NVARCHAR(20));
CREATE TABLE GarletorGLCodes (GLCodeID INT PRIMARY KEY, GLAccount NVARCHAR(20), Description NVARCHAR(100), ProductID INT, LevyID INT, PaymentTypeID INT, ExpenseTypeID INT);
CREATE TABLE SdGRVInvoices (GRVInvoiceID INT PRIMARY KEY, SupplierID INT, MonthEndID INT, Amount DECIMAL(19,4) NOT NULL DEFAULT 0,
    DeliveryFee DECIMAL(19,4) NOT NULL DEFAULT 0, Discount DECIMAL(19,4) NOT NULL DEFAULT 0);
CREATE TABLE SdGRVInvoiceDetails (GRVInvoiceDetailID INT PRIMARY KEY, GRVInvoiceID INT, ProductID INT, UnitPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    UnitsReceived DECIMAL(19,4) NOT NULL DEFAULT 0, UnitsReturned DECIMAL(19,4) NOT NULL DEFAULT 0, Discount DECIMAL(19,4) NOT NULL DEFAULT 0,
    TaxPercentage DECIMAL(19,4) NOT NULL DEFAULT 0);

CREATE TABLE SdInvoices (InvoiceID INT PRIMARY KEY, IssueDate DATETIME, DateCreated DATETIME, UserID INT, ReservationID INT, AccountID INT,
    IsCancelled BIT NOT NULL DEFAULT 0, CancelDate DATETIME, Cancel_UserID INT, CancelReason NVARCHAR(255));
CREATE TABLE GarletorContactTypes (ContactTypeID INT PRIMARY KEY, Name NVARCHAR(50));
CREATE TABLE SxContactProfileInstance (ContactID INT NOT NULL, ProfileInstanceID INT NOT NULL);
CREATE TABLE SxReservationContacts (ContactID INT NOT NULL, ReservationID INT NOT NULL);

-- The look-up tables under the names the reports use.
CREATE VIEW GarletorProductTypes AS SELECT * FROM SdlProductTypes;
CREATE VIEW GarletorProducts AS SELECT * FROM SdlProducts;
CREATE VIEW GarletorLevies AS SELECT * FROM SdlLevies;
CREATE VIEW GarletorExpenseTypes AS SELECT * FROM SdlExpenseTypes;
CREATE VIEW GarletorPaymentTypes AS SELECT * FROM SdlPaymentTypes;
GO

-- The conference functions (IsConference rows) arriving from @DateArrivalStart to @DateArrivalEnd, both whole days:
-- the cancelled (inactive) ones for @IsCancelled 1, the active ones for 0, further filtered by @WhereStr (" AND ...",
-- on the function's own columns). One row a function; column 11 holds its conference rooms as "-Hall-Foyer".
CREATE PROCEDURE CMSReports
    @DateArrivalStart DATETIME,
    @DateArrivalEnd DATETIME,
    @WhereStr NVARCHAR(MAX) = '',
    @IsCancelled BIT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql NVARCHAR(MAX);
    SET @sql = N'SELECT R.DateArrival, R.Conf_ReservationID, R.Adults, R.ContactID, R.Other_AccountID, R.Responsible_UserID, R.ReservationStatusID, R.CancelReason, R.GroupName,'
        + N' (SELECT T.Name FROM GarletorConferenceTypes T WHERE T.ConferenceTypeID = R.ConferenceTypeID),'
        + N' R.Remarks,'
        + N' (SELECT ''-'' + prod.Name FROM SdReservations p INNER JOIN GarletorProducts prod ON prod.ProductID = p.ProductID'
        + N' WHERE p.Conf_ReservationID = R.ReservationID AND p.IsConference = 0 AND p.IsConfRoom = 1 ORDER BY p.ReservationID FOR XML PATH('''')),'
        + N' R.CancelDate'
        + N' FROM SdReservations R WHERE R.IsConference = 1 AND R.IsActive <> @IsCancelled'
        + N' AND CONVERT(VARCHAR(10), R.DateArrival, 120) >= CONVERT(VARCHAR(10), @DateArrivalStart, 120)'
        + N' AND CONVERT(VARCHAR(10), R.DateArrival, 120) <= CONVERT(VARCHAR(10), @DateArrivalEnd, 120)'
        + ISNULL(@WhereStr, N'')
        + N' ORDER BY R.DateArrival, R.Conf_ReservationID';
    EXEC sp_executesql @sql, N'@DateArrivalStart DATETIME, @DateArrivalEnd DATETIME, @IsCancelled BIT', @DateArrivalStart, @DateArrivalEnd, @IsCancelled;
END
GO
