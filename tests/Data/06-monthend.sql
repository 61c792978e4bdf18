-- Made-up seed data of the month-end export: month end 6000 (closed 27 Feb 2026) and the earlier 6001.
INSERT INTO SdMonthEnds (MonthEndID, CloseDate, Debtor) VALUES (6000, '2026-02-27 18:30:00', 'CASH01'), (6001, '2026-02-13 18:00:00', 'CASH01');
INSERT INTO SdlProductTypes (ProductTypeID, Name, ProductTypeType) VALUES (6000, 'Cleaning materials', 3);
INSERT INTO SdlProducts (ProductID, Name, Description, ProductTypeID) VALUES (6000, 'Pastry', 'Croissant', 2), (6001, 'Bread', 'Brown bread', 2), (6002, 'Detergent', 'Detergent', 6000);
INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, Description) VALUES (6000, 'Staff meals', 'Staff meals');
INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description) VALUES (6000, 'Card', 'Card machine');
INSERT INTO GarletorGLCodes (GLCodeID, GLAccount, Description, ProductID, ExpenseTypeID, PaymentTypeID) VALUES (6000, '1000', 'Food sales', 6000, NULL, NULL),
 (6001, '1000', 'Food sales', 6001, NULL, NULL), (6002, '5000', 'Staff meals', NULL, 6000, NULL), (6003, '8400', 'Bank', NULL, NULL, 6000), (6004, '8400', 'Bank', NULL, NULL, 20);
-- A bed levy at 15 % and a credit note (expense type 24) giving it back, both on GL 2200.
INSERT INTO SdlLevies (LevyID, Name, Description) VALUES (6000, 'Bed levy', 'Bed levy');
INSERT INTO GarletorGLCodes (GLCodeID, GLAccount, Description, LevyID, ExpenseTypeID) VALUES (6005, '2200', 'Levies', 6000, NULL), (6006, '2200', 'Levies', NULL, 24);
INSERT INTO SdAccounts (AccountID, Name) VALUES (6000, 'Fresh Foods'), (6001, 'Clean Co');
INSERT INTO SdReservations (ReservationID, ReservationStatusID, DateArrival, DateCreated) VALUES (6000, 1, '2026-02-28 14:00:00', '2026-02-09 10:00:00');

-- Sales at 15 % and 0 %, an expense, card receipts (6009 on the close day after the close), a payout, a deposit for 28 Feb; 6007 belongs to 6001, 6008 is reversed in 6000.
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, BankDate, ProductID, ExpenseTypeID, PaymentTypeID, Amount, Tax1, TaxPercentage, ReservationID, MonthEndID, Reversed_MonthEndID, Comments) VALUES
 (6000, '2026-02-10 12:00:00', '2026-02-10 12:00:00', NULL, 6000, NULL, NULL, 115, 15, 15, NULL, 6000, NULL, 'Pastries'),
 (6001, '2026-02-11 12:00:00', '2026-02-11 12:00:00', NULL, 6000, NULL, NULL, 230, 30, 15, NULL, 6000, NULL, 'Pastries'),
 (6002, '2026-02-12 12:00:00', '2026-02-12 12:00:00', NULL, 6001, NULL, NULL, 50, 0, 0, NULL, 6000, NULL, 'Bread'),
 (6003, '2026-02-15 13:00:00', '2026-02-15 13:00:00', NULL, NULL, 6000, NULL, -40, 0, 0, NULL, 6000, NULL, 'Staff lunch'),
 (6004, '2026-02-16 09:00:00', '2026-02-16 09:00:00', '2026-02-17 09:00:00', NULL, NULL, 6000, -345, 0, 0, NULL, 6000, NULL, 'Card'),
 (6005, '2026-02-18 10:00:00', '2026-02-18 10:00:00', '2026-02-18 10:00:00', NULL, NULL, 20, 100, 0, 0, NULL, 6000, NULL, 'Supplier payout'),
 (6006, '2026-02-20 11:00:00', '2026-02-28 14:00:00', '2026-02-20 11:00:00', NULL, NULL, 6000, -300, 0, 0, 6000, 6000, NULL, 'Deposit'),
 (6007, '2026-02-05 12:00:00', '2026-02-05 12:00:00', NULL, 6000, NULL, NULL, 115, 15, 15, NULL, 6001, NULL, 'Pastries'),
 (6008, '2026-02-06 12:00:00', '2026-02-06 12:00:00', NULL, 6000, NULL, NULL, 57.5, 7.5, 15, NULL, 6001, 6000, 'Pastries'),
 (6009, '2026-02-27 21:00:00', '2026-02-27 21:00:00', '2026-02-28 09:00:00', NULL, NULL, 6000, -80, 0, 0, NULL, 6000, NULL, 'Card');
-- 6010: a duplicated cancel the day end zeroed and excluded from month ends.
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, ProductID, Amount, Tax1, TaxPercentage, MonthEndID, ExcludeMonthEnds, Comments) VALUES
 (6010, '2026-02-12 13:00:00', '2026-02-12 13:00:00', 6001, 0, 0, 0, 6000, 1, 'Bread');
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, LevyID, ExpenseTypeID, Amount, Tax1, TaxPercentage, MonthEndID, Comments) VALUES
 (6011, '2026-02-14 10:00:00', '2026-02-14 10:00:00', 6000, NULL, 23, 3, 15, 6000, 'Bed levy'), (6012, '2026-02-14 11:00:00', '2026-02-14 11:00:00', NULL, 24, -23, 0, 0, 6000, 'Levy credited');

-- GRV invoices of 6000: Fresh Foods (taxed and zero-rated stock, delivery fee, discount) and Clean Co (a general expense); 6002 is of 6001.
INSERT INTO SdGRVInvoices (GRVInvoiceID, SupplierID, MonthEndID, Amount, DeliveryFee, Discount) VALUES (6000, 6000, 6000, 136, 25, -10), (6001, 6001, 6000, 115, 0, 0), (6002, 6000, 6001, 30, 30, 0);
INSERT INTO SdGRVInvoiceDetails (GRVInvoiceDetailID, GRVInvoiceID, ProductID, UnitPrice, UnitsReceived, UnitsReturned, Discount, TaxPercentage) VALUES
 (6000, 6000, 6000, 10, 5, 1, 0, 15), (6001, 6000, 6001, 8, 10, 0, -5, 0), (6002, 6001, 6002, 20, 5, 0, 0, 15);
