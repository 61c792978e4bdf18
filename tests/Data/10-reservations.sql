-- Made-up seed data of the reservation reports (June 2026): in-house guests owing and settled, reservations created and
-- no-shows in and out of the period. The stored balances agree with the transactions; the transactions carry no
-- DateEffective and no user, so they stay out of the cash-up and of other reports' in-house cut-offs.
INSERT INTO GarletorReferals (ReferalID, Name) VALUES (10001, 'Website'), (10002, 'Travel agent');
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (10001, 1, 'Sipho', 'Dlamini'), (10002, 2, 'Anne', 'Meyer'),
 (10003, 1, 'Karl', 'Berg'), (10004, 2, 'Nomsa', 'Zulu');
INSERT INTO SdAccounts (AccountID, Name) VALUES (10001, 'Coastline Tours');
INSERT INTO SdReservations (ReservationID, ReservationStatusID, IsActive, NoShow, ProductID, ContactID, Other_AccountID, Adults, Child1, Child2, Child3,
 UserID, ReferalID, DateCreated, DateArrival, DateDepart, BalanceGuest, BalanceCompany) VALUES
-- In house: 10001 the guest owes, 10002 the company owes, 10003 settled, 10004 balances that cancel out.
 (10001, 2, 1, 0, 1, 10001, NULL, 2, 0, 0, 0, 1, 10001, '2026-06-01 09:00:00', '2026-06-01 14:00:00', '2026-06-05 10:00:00', 1500, 0),
 (10002, 2, 1, 0, 1, 10002, 10001, 1, 0, 0, 0, 1, 10002, '2026-06-01 10:00:00', '2026-06-02 14:00:00', '2026-06-06 10:00:00', 0, 2400),
 (10003, 2, 1, 0, 1, 10003, NULL, 1, 0, 0, 0, 1, 10001, '2026-06-01 11:00:00', '2026-06-02 15:00:00', '2026-06-04 10:00:00', 0, 0),
 (10004, 2, 1, 0, 1, 10004, 10001, 2, 0, 0, 0, 1, 10001, '2026-06-01 12:00:00', '2026-06-03 14:00:00', '2026-06-07 10:00:00', 750, -750),
-- Created in the middle of June: 10005 confirmed with a company, 10006 provisional on the last day, 10007 of unknown status.
 (10005, 1, 1, 0, 1, 10003, 10001, 2, 1, 0, 1, 2, 10001, '2026-06-10 11:00:00', '2026-06-20 14:00:00', '2026-06-22 10:00:00', -500, 300),
 (10006, 4, 1, 0, 1, 10004, NULL, 1, 0, 0, 0, 3, 10002, '2026-06-20 17:00:00', '2026-06-27 14:00:00', '2026-06-28 10:00:00', 0, 0),
 (10007, 0, 1, 0, 1, 10001, NULL, 1, 0, 0, 0, 2, 10001, '2026-06-15 08:00:00', '2026-06-29 14:00:00', '2026-06-30 10:00:00', 0, 0),
-- No-shows: 10008 arriving early in June (charged a fee), 10009 late in June.
 (10008, 1, 1, 1, 1, 10002, NULL, 2, 0, 0, 0, 4, 10001, '2026-06-02 08:00:00', '2026-06-08 14:00:00', '2026-06-09 10:00:00', 900, 0),
 (10009, 1, 1, 1, 1, 10003, NULL, 1, 0, 0, 0, 4, 10002, '2026-06-03 08:00:00', '2026-06-25 14:00:00', '2026-06-26 10:00:00', 0, 0);
INSERT INTO SdTransactions (TransactionID, ReservationID, AccountID, ProductID, PaymentTypeID, Quantity, Amount, Cancel_TransactionID, DateCreated, Comments) VALUES
 (10001, 10001, NULL, 1, NULL, 3, 1500, NULL, '2026-06-01 14:00:00', 'Room'),
 (10002, 10002, 10001, 1, NULL, 4, 2400, NULL, '2026-06-02 14:00:00', 'Room'),
 (10003, 10003, NULL, 1, NULL, 2, 800, NULL, '2026-06-02 15:00:00', 'Room'),
 (10004, 10003, NULL, NULL, 1, 1, -800, NULL, '2026-06-02 15:10:00', 'Cash'),
 (10005, 10004, NULL, 1, NULL, 1, 750, NULL, '2026-06-03 14:00:00', 'Room'),
 (10006, 10004, 10001, NULL, 4, 1, -750, NULL, '2026-06-03 14:10:00', 'EFT'),
 (10007, 10005, NULL, NULL, 2, 1, -500, NULL, '2026-06-10 11:00:00', 'Deposit'),
 (10008, 10005, 10001, 1, NULL, 1, 300, NULL, '2026-06-10 11:10:00', 'Room'),
 (10009, 10008, NULL, 1, NULL, 1, 900, NULL, '2026-06-08 18:00:00', 'No-show fee');
