-- Made-up seed data: users, look-ups and the transactions of the cash-up.
INSERT INTO SdUsers (UserID, Firstname, Lastname, FloatControl, FloatAmount, CommPercOnPosSales, CommDeductCCPerc) VALUES
 (1, 'Anna', 'Manager', 1, 500, 10, 3), (2, 'Ben', 'Waiter', 0, 0, 0, 0), (3, 'Cara', 'Barkeeper', 0, 0, 0, 0), (4, 'Dan', 'Porter', 0, 0, 0, 0);
INSERT INTO SdUserTasks (UserID, TaskID) VALUES (1, 1), (4, 1);

INSERT INTO SdlProductTypes (ProductTypeID, Name, ProductTypeType) VALUES (1, 'Accommodation', 0), (2, 'Food and beverage', 1), (3, 'Conference', 2);
INSERT INTO SdlProducts (ProductID, Name, Description, ProductTypeID) VALUES (1, 'Room', 'Double room', 1), (2, 'Coffee', 'Cappuccino', 2), (3, 'Beer', 'Draught', 2);
INSERT INTO SdlLevies (LevyID, Name, Description) VALUES (1, 'Tourism', 'Tourism levy');
INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, Description, IsPayment) VALUES (5, 'Discount', 'Discount', 0), (6, 'Transfer', 'Transfer to account', 1),
 (7, 'Breakage', 'Breakage', 0), (19, 'Tips', 'Tips', 0), (21, 'Commission POS', 'Employee commission POS', 0), (22, 'Commission Res', 'Employee commission reservations', 0),
 (23, 'Commission Conf', 'Employee commission conference', 0), (24, 'Credit note', 'Credit note', 0), (26, 'Gratuity', 'Gratuity', 0);
INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description) VALUES (1, 'Cash', 'Cash'), (2, 'Credit Card', 'Credit card'), (3, 'Voucher', 'Voucher'),
 (4, 'EFT', 'Bank transfer'), (20, 'Payout', 'Supplier payout');
INSERT INTO SdlCurrencies (CurrencyID, Name, Symbol) VALUES (1, 'Rand', 'R'), (2, 'Dollar', '$');
INSERT INTO SdlCashDenominations (CashDenominationID, CashDenominationType, Value, IsActive) VALUES
 (1, 0, 10, 1), (2, 0, 20, 1), (3, 0, 50, 1), (4, 0, 100, 1), (5, 0, 200, 1), (6, 1, 1, 1), (7, 1, 2, 1), (8, 1, 5, 1), (9, 1, 0.5, 0);

INSERT INTO SdVenues (VenueID, Name, YearEnd, PastelDepositCode, Child1Text, Child2Text, Child3Text) VALUES (1, 'Seaside Lodge', 2, 'DEP001', 'Child 0-2', 'Child 3-12', 'Child 13-17');
INSERT INTO SdlReservationStatus (ReservationStatusID, Description) VALUES (0, 'Unknown'), (1, 'Confirmed'), (2, 'Checked in'), (3, 'Checked out'), (4, 'Provisional'), (5, 'Cancelled');
INSERT INTO GarletorTitles (TitleID, Name) VALUES (1, 'Mr'), (2, 'Ms'), (3, 'Dr');
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (1, 1, 'John', 'Smith'), (2, 2, 'Mary', 'Jones');
INSERT INTO SdAccounts (AccountID, Name) VALUES (1, 'Acme Travel');
INSERT INTO SdReservations (ReservationID, ContactID, AccountID, ProductID, ReservationStatusID, DateArrival, DateDepart, DateCreated) VALUES
 (1, 1, NULL, 1, 3, '2026-12-11 14:00:00', '2026-12-12 10:00:00', '2026-11-20 09:00:00'), (2, 2, 1, 1, 3, '2026-12-11 14:00:00', '2026-12-12 10:00:00', '2026-11-21 09:00:00');
INSERT INTO SdPosTabs (PosTabID, Name, UserID, Closed, ExternalReservationID) VALUES (1, 'Table 4', 3, 0, NULL), (2, 'Table 1', 1, 1, NULL), (3, 'Table 2', 1, 1, NULL);

-- Cash-ups 1 (Anna) and 2 (Ben), consolidated as 1; transaction 1 was cancelled by Anna afterwards.
INSERT INTO SdTransactions (TransactionID, UserID, DateCreated, DateEffective, BankDate, ProductID, LevyID, PaymentTypeID, Quantity, Amount, Tax1, ReservationID, Comments, CashUpNumber, DateCashedUp, Change_UserID, Cancel_TransactionID) VALUES
 (1, 1, '2026-12-01 09:00:00', '2026-12-01 09:00:00', NULL, 2, NULL, NULL, 2, 30, 3.91, NULL, 'Coffee', 1, '2026-12-01 18:00:00', 1, 60),
 (2, 1, '2026-12-01 10:00:00', '2026-12-01 10:00:00', NULL, NULL, 1, NULL, 1, 10, 0, 1, 'Levy', 1, '2026-12-01 18:00:00', NULL, NULL),
 (3, 1, '2026-12-01 11:00:00', '2026-12-01 11:00:00', '2026-12-01 11:00:00', NULL, NULL, 1, 1, -40, 0, NULL, 'Cash', 1, '2026-12-01 18:00:00', NULL, NULL),
 (4, 2, '2026-12-01 12:00:00', '2026-12-01 12:00:00', NULL, 3, NULL, NULL, 2, 50, 6.52, NULL, 'Beer', 2, '2026-12-01 18:30:00', NULL, NULL),
 (5, 2, '2026-12-01 12:30:00', '2026-12-01 12:30:00', '2026-12-01 12:30:00', NULL, NULL, 2, 1, -50, 0, NULL, 'Card', 2, '2026-12-01 18:30:00', NULL, NULL);
INSERT INTO SxConsCashup (LinkID, ConsCashUpNumber, CashUpNumber, CashUp_UserID, DateCashedUp) VALUES (1, 1, 1, 1, '2026-12-01 19:00:00'), (2, 1, 2, 1, '2026-12-01 19:00:00');
INSERT INTO SXCashUps (LinkID, CashUpNumber, FloatReceived, Total) VALUES (1, 1, 300, 340);

-- Open rows of Anna (1): sales, a posted sale on a tab of reservation 2, expenses, a gratuity and payments of each kind.
INSERT INTO SdTransactions (TransactionID, UserID, DateCreated, DateEffective, BankDate, ProductID, LevyID, ExpenseTypeID, PaymentTypeID, Quantity, Amount, Tax1, ForexCurrencyID, ForexAmount, ReservationID, AccountID, PosTabID, Comments) VALUES
 (10, 1, '2026-12-12 08:00:00', '2026-12-12 08:00:00', NULL, 2, NULL, NULL, NULL, 4, 60, 7.83, NULL, 0, NULL, NULL, 2, 'Coffees'),
 (11, 1, '2026-12-12 08:10:00', '2026-12-12 08:10:00', NULL, 1, NULL, NULL, NULL, 1, 1000, 130.43, NULL, 0, 1, NULL, NULL, 'Room night'),
 (12, 1, '2026-12-12 08:10:00', '2026-12-12 08:10:00', NULL, NULL, 1, NULL, NULL, 1, 20, 0, NULL, 0, 1, NULL, NULL, 'Tourism levy'),
 (13, 1, '2026-12-12 09:00:00', '2026-12-12 09:00:00', NULL, NULL, NULL, 5, NULL, 1, -50, 0, NULL, 0, NULL, NULL, NULL, 'Discount'),
 (14, 1, '2026-12-12 09:10:00', '2026-12-12 09:10:00', NULL, NULL, NULL, 7, NULL, 1, -30, 0, NULL, 0, NULL, NULL, NULL, 'Broken glass'),
 (15, 1, '2026-12-12 09:20:00', '2026-12-12 09:20:00', NULL, NULL, NULL, 26, NULL, 1, -15, 0, NULL, 0, NULL, NULL, NULL, 'Gratuity'),
 (16, 1, '2026-12-12 10:00:00', '2026-12-12 10:00:00', '2026-12-12 10:00:00', NULL, NULL, NULL, 1, 1, -600, 0, NULL, 0, 1, NULL, NULL, 'Cash'),
 (17, 1, '2026-12-12 10:10:00', '2026-12-12 10:10:00', '2026-12-13 10:10:00', NULL, NULL, NULL, 2, 1, -500, 0, NULL, 0, 1, NULL, NULL, 'Card'),
 (18, 1, '2026-12-12 10:20:00', '2026-12-12 10:20:00', '2026-12-14 10:20:00', NULL, NULL, NULL, 4, 1, -200, 0, NULL, 0, NULL, 1, NULL, 'EFT'),
 (19, 1, '2026-12-12 10:30:00', '2026-12-12 10:30:00', '2026-12-12 10:30:00', NULL, NULL, NULL, 20, 1, 100, 0, NULL, 0, NULL, NULL, NULL, 'Supplier'),
 (20, 1, '2026-12-12 10:40:00', '2026-12-12 10:40:00', '2026-12-12 10:40:00', NULL, NULL, NULL, 3, 1, -50, 0, NULL, 0, NULL, NULL, NULL, 'Voucher'),
 (21, 1, '2026-12-12 10:50:00', '2026-12-12 10:50:00', '2026-12-12 10:50:00', NULL, NULL, NULL, 1, 1, -150, 0, 2, -10, NULL, NULL, NULL, 'Dollars'),
 (22, 1, '2026-12-12 11:00:00', '2026-12-12 11:00:00', NULL, 3, NULL, NULL, NULL, 2, 40, 5.22, NULL, 0, 2, NULL, 3, 'Beers to room'),
-- Open rows of Ben (2), Cara (3, on the open tab 1) and Dan (4).
 (30, 2, '2026-12-12 12:00:00', '2026-12-12 12:00:00', NULL, 3, NULL, NULL, NULL, 1, 25, 3.26, NULL, 0, NULL, NULL, NULL, 'Beer'),
 (31, 2, '2026-12-12 12:05:00', '2026-12-12 12:05:00', NULL, NULL, NULL, 19, NULL, 1, -5, 0, NULL, 0, NULL, NULL, NULL, 'Tips'),
 (32, 2, '2026-12-12 12:10:00', '2026-12-12 12:10:00', '2026-12-12 12:10:00', NULL, NULL, NULL, 1, 1, -25, 0, NULL, 0, NULL, NULL, NULL, 'Cash'),
 (40, 3, '2026-12-12 13:00:00', '2026-12-12 13:00:00', NULL, 2, NULL, NULL, NULL, 1, 15, 1.96, NULL, 0, NULL, NULL, 1, 'Coffee'),
 (50, 4, '2026-12-12 14:00:00', '2026-12-12 14:00:00', NULL, 2, NULL, NULL, NULL, 3, 45, 5.87, NULL, 0, NULL, NULL, NULL, 'Coffees'),
 (51, 4, '2026-12-12 14:10:00', '2026-12-12 14:10:00', '2026-12-12 14:10:00', NULL, NULL, NULL, 1, 1, -45, 0, NULL, 0, NULL, NULL, NULL, 'Cash');
INSERT INTO SxInvoiceTransaction (LinkID, InvoiceID, TransactionID, Amount, IsCancelled) VALUES (1, 7, 11, 1000, 0);
INSERT INTO SdSequences (TableName, LastValue) VALUES ('SdTransactions', 100), ('SxConsCashup', 2), ('SXCashUps', 1);
