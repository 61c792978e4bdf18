-- The tables, views and procedure the program uses (Microsoft SQL Server, T-SQL).
-- Keys are supplied by the code itself (SdlSequence.GetNextValue, MAX + 1).

CREATE TABLE SdSequences (TableName NVARCHAR(50) PRIMARY KEY, LastValue INT NOT NULL);

CREATE TABLE SdUsers (UserID INT PRIMARY KEY, Firstname NVARCHAR(50), Lastname NVARCHAR(50), FloatControl BIT NOT NULL DEFAULT 0,
    FloatAmount DECIMAL(19,4) NOT NULL DEFAULT 0, CommPercOnPosSales DECIMAL(19,4) NOT NULL DEFAULT 0, CommPercOnAccomSales DECIMAL(19,4) NOT NULL DEFAULT 0,
    CommPercOnConfSales DECIMAL(19,4) NOT NULL DEFAULT 0, CommDeductCCPerc DECIMAL(19,4) NOT NULL DEFAULT 0, CommCalculateExclTaxes BIT NOT NULL DEFAULT 0,
    CommInclResExtras BIT NOT NULL DEFAULT 0, CommInclConfExtras BIT NOT NULL DEFAULT 0);
CREATE TABLE SdUserTasks (UserID INT NOT NULL, TaskID INT NOT NULL);
CREATE TABLE SdActivityLog (ActivityID INT PRIMARY KEY, Description NVARCHAR(255), CategoryID INT, LinkID INT, UserID INT, DateCreated DATETIME);

CREATE TABLE SdlProductTypes (ProductTypeID INT PRIMARY KEY, Name NVARCHAR(50), ProductTypeType INT NOT NULL DEFAULT 0);
CREATE TABLE SdlProducts (ProductID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100), ProductTypeID INT);
CREATE TABLE SdlLevies (LevyID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100));
CREATE TABLE SdlExpenseTypes (ExpenseTypeID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100), IsPayment BIT NOT NULL DEFAULT 0);
CREATE TABLE SdlPaymentTypes (PaymentTypeID INT PRIMARY KEY, Name NVARCHAR(50), Description NVARCHAR(100));
CREATE TABLE SdlCurrencies (CurrencyID INT PRIMARY KEY, Name NVARCHAR(50), Symbol NVARCHAR(5));
CREATE TABLE SdlCashDenominations (CashDenominationID INT PRIMARY KEY, CashDenominationType INT NOT NULL, Value DECIMAL(19,4) NOT NULL, IsActive BIT NOT NULL DEFAULT 1);

CREATE TABLE SdContacts (ContactID INT PRIMARY KEY, Title NVARCHAR(20), Firstname NVARCHAR(50), Surname NVARCHAR(50));
CREATE TABLE SdAccounts (AccountID INT PRIMARY KEY, Name NVARCHAR(100));
CREATE TABLE SdReservations (ReservationID INT PRIMARY KEY, ContactID INT, AccountID INT);
CREATE TABLE SdPosTabs (PosTabID INT PRIMARY KEY, Name NVARCHAR(50), UserID INT, Closed BIT NOT NULL DEFAULT 0, ExternalReservationID INT, ExternalAccountID INT);

CREATE TABLE SdTransactions (TransactionID INT PRIMARY KEY, UserID INT, ChargedByUserID INT, Change_UserID INT, DateCreated DATETIME, DateEffective DATETIME,
    BankDate DATETIME, ProductID INT, LevyID INT, ExpenseTypeID INT, PaymentTypeID INT, Quantity SMALLINT NOT NULL DEFAULT 1,
    Amount DECIMAL(19,4) NOT NULL DEFAULT 0, Tax1 DECIMAL(19,4) NOT NULL DEFAULT 0, ForexCurrencyID INT, ForexAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
    Comments NVARCHAR(255), ReservationID INT, Conf_ReservationID INT, AccountID INT, PosTabID INT, Cancel_TransactionID INT,
    CashUpNumber INT, Reversed_CashUpNumber INT, DateCashedUp DATETIME);
CREATE TABLE SxInvoiceTransaction (LinkID INT PRIMARY KEY, InvoiceID INT, TransactionID INT, Amount DECIMAL(19,4), IsCancelled BIT NOT NULL DEFAULT 0);

CREATE TABLE SxConsCashup (LinkID INT PRIMARY KEY, ConsCashUpNumber INT, CashUpNumber INT, CashUp_UserID INT, DateCashedUp DATETIME);
CREATE TABLE SXCashUps (LinkID INT PRIMARY KEY, CashUpNumber INT, FloatReceived DECIMAL(19,4), Total DECIMAL(19,4));
