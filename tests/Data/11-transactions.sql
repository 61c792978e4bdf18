-- Made-up seed data of the transaction reports (issue 11): July 2026, ids 11000-11999. Reservations 11001 (guest) and
-- 11002 (booked by account 11001) are in-house on the accommodation product 1; 11003 has checked out. Payments 11006 and
-- 11014 are deposits (banked before they take effect); 11013 is cancelled; 11018 is paid by the account alone. The rows
-- have no user, so they are no open rows of a cash-up.
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (11001, 1, 'Peter', 'Walker'), (11002, 2, 'Susan', 'Green');
INSERT INTO SdAccounts (AccountID, Name) VALUES (11001, 'Coastal Tours');
INSERT INTO SdReservations (ReservationID, ContactID, AccountID, ProductID, ReservationStatusID, DateArrival, DateDepart, DateCreated) VALUES
 (11001, 11001, NULL, 1, 2, '2026-07-10 14:00:00', '2026-07-14 10:00:00', '2026-07-01 09:00:00'),
 (11002, 11002, 11001, 1, 2, '2026-07-11 14:00:00', '2026-07-13 10:00:00', '2026-07-02 09:00:00'),
 (11003, 11002, NULL, 1, 3, '2026-07-05 14:00:00', '2026-07-07 10:00:00', '2026-07-03 09:00:00');
INSERT INTO GarletorGLCodes (GLCodeID, GLAccount, ProductID, LevyID, PaymentTypeID, ExpenseTypeID) VALUES (11000, 'ACC4000', 1, NULL, NULL, NULL), (11001, 'LEV2200', NULL, 1, NULL, NULL), (11002, 'BNK8400', NULL, NULL, 4, NULL);
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, BankDate, ProductID, LevyID, PaymentTypeID, ExpenseTypeID, Quantity, Amount, Tax1, ReservationID, AccountID, Comments, IsCashSale, CategoryID, ForexCurrencyID, ForexAmount, Cancel_TransactionID, Change_UserID, ChangeReason) VALUES
 (11001, '2026-07-10 22:00:00', '2026-07-10 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11001, NULL, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11002, '2026-07-11 22:00:00', '2026-07-11 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11001, NULL, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11003, '2026-07-12 22:00:00', '2026-07-12 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11001, NULL, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11004, '2026-07-10 22:00:00', '2026-07-10 22:00:00', NULL, NULL, 1, NULL, NULL, 1, 15, 0, 11001, NULL, 'Tourism levy', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11005, '2026-07-11 09:00:00', '2026-07-11 09:00:00', NULL, 2, NULL, NULL, NULL, 2, 60, 7.83, 11001, NULL, 'Coffees at the bar', 1, NULL, NULL, 0, NULL, NULL, NULL),
 (11006, '2026-07-02 10:00:00', '2026-07-10 14:00:00', '2026-07-02 10:00:00', NULL, NULL, 4, NULL, 1, -1000, 0, 11001, NULL, 'Deposit', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11007, '2026-07-12 10:00:00', '2026-07-12 10:00:00', NULL, NULL, NULL, NULL, 5, 1, -100, 0, 11001, NULL, 'Discount', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11008, '2026-07-12 11:00:00', '2026-07-12 11:00:00', '2026-07-12 11:00:00', NULL, NULL, 1, NULL, 1, -500, 0, 11001, NULL, 'Dollars', 0, NULL, 2, -30, NULL, NULL, NULL),
 (11009, '2026-07-11 22:00:00', '2026-07-11 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11002, 11001, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11010, '2026-07-12 22:00:00', '2026-07-12 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11002, 11001, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11011, '2026-07-11 22:00:00', '2026-07-11 22:00:00', NULL, NULL, 1, NULL, NULL, 1, 15, 0, 11002, NULL, 'Tourism levy', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11012, '2026-07-11 20:00:00', '2026-07-11 20:00:00', NULL, 3, NULL, NULL, NULL, 4, 100, 13.04, 11002, NULL, 'Conference dinner beers', 0, 3, NULL, 0, NULL, NULL, NULL),
 (11013, '2026-07-11 21:00:00', '2026-07-11 21:00:00', NULL, 3, NULL, NULL, NULL, 2, 50, 6.52, 11002, NULL, 'Beers', 0, NULL, NULL, 0, 11099, 1, 'Wrong room'),
 (11014, '2026-07-09 12:00:00', '2026-07-11 14:00:00', '2026-07-09 12:00:00', NULL, NULL, 2, NULL, 1, -1150, 0, 11002, 11001, 'Deposit', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11016, '2026-07-05 22:00:00', '2026-07-05 22:00:00', NULL, 1, NULL, NULL, NULL, 1, 1150, 150, 11003, NULL, 'Room night', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11017, '2026-07-07 09:00:00', '2026-07-07 09:00:00', '2026-07-08 09:00:00', NULL, NULL, 2, NULL, 1, -1150, 0, 11003, NULL, 'Card', 0, NULL, NULL, 0, NULL, NULL, NULL),
 (11018, '2026-07-15 10:00:00', '2026-07-15 10:00:00', '2026-07-16 10:00:00', NULL, NULL, 4, NULL, 1, -2300, 0, NULL, 11001, 'Settlement', 0, NULL, NULL, 0, NULL, NULL, NULL);
