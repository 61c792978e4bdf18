-- Made-up seed data of the contacts report and the deposits close report (issue 12): August 2026, ids 12000-12999.
INSERT INTO GarletorContactTypes (ContactTypeID, Name) VALUES (1, 'Customer'), (2, 'Employee'), (3, 'Travel agent'), (4, 'Tour operator'),
 (5, 'Int. tour operator'), (6, 'Company'), (7, 'Other'), (8, 'PCO'), (9, 'Supplier'), (10, 'Internet channel'), (11, 'Reservation');
INSERT INTO SlCountries (CountryID, Name) VALUES (12001, 'South Africa'), (12002, 'Germany'), (12003, 'United Kingdom');
INSERT INTO SdAccounts (AccountID, Name) VALUES (12001, 'Sunset Travel'), (12002, 'Fox Consulting');

-- A customer from South Africa, a red-flagged customer from Germany, an employee, a travel agent from the UK, a company
-- contact from Germany and an inactive customer.
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname, ContactTypeID, AccountID, CountryID, AddressPostalCntryID, AddressPostalCity,
 EmailAddress, TelNumberCell, Birthdate, Comment, RedFlag, IsActive, DateCreated) VALUES
 (12001, 1, 'Peter', 'Adams', 1, NULL, 12001, 12001, 'Cape Town', 'peter@adams.example', '0821234567', '1980-08-15 00:00:00', 'Sea view', 0, 1, '2026-08-01 10:00:00'),
 (12002, 2, 'Anna', 'Berg', 1, NULL, 12002, 12002, 'Hamburg', 'anna@berg.example', '01701234567', NULL, NULL, 1, 1, '2026-08-02 10:00:00'),
 (12003, 1, 'Sam', 'Cole', 2, NULL, 12001, 12001, 'Cape Town', NULL, NULL, NULL, NULL, 0, 1, '2026-08-03 10:00:00'),
 (12004, 2, 'Dina', 'Evans', 3, 12001, 12003, 12003, 'London', 'dina@sunset.example', NULL, NULL, NULL, 0, 1, '2026-08-03 11:00:00'),
 (12005, 3, 'Lee', 'Fox', 6, 12002, 12002, 12002, 'Berlin', 'lee@fox.example', NULL, NULL, NULL, 0, 1, '2026-08-04 10:00:00'),
 (12006, 1, 'Gus', 'Hill', 1, NULL, 12001, 12001, 'Durban', NULL, NULL, NULL, NULL, 0, 0, '2026-08-04 11:00:00');

-- Stays: Peter (booked by Sunset Travel) and Anna arrive in the range 10/08-20/08, Lee after it; Anna's earlier
-- booking 12004 was a no-show.
INSERT INTO SdReservations (ReservationID, ContactID, AccountID, ProductID, ReservationStatusID, DateArrival, DateDepart, DateCreated, NoShow) VALUES
 (12001, 12001, 12001, 1, 1, '2026-08-10 14:00:00', '2026-08-14 10:00:00', '2026-07-20 09:00:00', 0),
 (12002, 12002, NULL, 1, 1, '2026-08-20 14:00:00', '2026-08-25 10:00:00', '2026-07-21 09:00:00', 0),
 (12003, 12005, 12002, 1, 4, '2026-08-25 14:00:00', '2026-08-27 10:00:00', '2026-07-22 09:00:00', 0),
 (12004, 12002, NULL, 1, 1, '2026-08-01 14:00:00', '2026-08-02 10:00:00', '2026-07-01 09:00:00', 1);
INSERT INTO SxReservationContacts (ContactID, ReservationID) VALUES (12001, 12001), (12002, 12002), (12002, 12004), (12005, 12003);

-- Deposits (payments on reservations): 12001 and 12002 exported in close 1 (05/08), 12003 in close 2 (12/08); 12004 is
-- not exported yet. Deposit 12002 is on invoice 12001.
INSERT INTO SdTransactions (TransactionID, DateCreated, BankDate, DateEffective, PaymentTypeID, Amount, ReservationID, AccountID, ContactID, Pastel_ExportID, Comments) VALUES
 (12001, '2026-08-03 09:00:00', '2026-08-04 00:00:00', '2026-08-10 00:00:00', 4, -1500, 12001, 12001, 12001, 1, 'Deposit'),
 (12002, '2026-08-04 09:00:00', '2026-08-04 00:00:00', '2026-08-20 00:00:00', 2, -800, 12002, NULL, 12002, 1, 'Deposit'),
 (12003, '2026-08-08 09:00:00', '2026-08-09 00:00:00', '2026-08-25 00:00:00', 4, -400, 12003, NULL, 12005, 2, 'Deposit'),
 (12004, '2026-08-13 09:00:00', '2026-08-13 00:00:00', '2026-08-22 00:00:00', 4, -100, 12002, NULL, 12002, NULL, 'Deposit');
INSERT INTO SdInvoices (InvoiceID, IssueDate, DateCreated, UserID, ReservationID, AccountID, IsCancelled) VALUES (12001, '2026-08-04 00:00:00', '2026-08-04 09:30:00', 1, 12002, NULL, 0);
INSERT INTO SxInvoiceTransaction (LinkID, InvoiceID, TransactionID, Amount, IsCancelled) VALUES (12001, 12001, 12002, -800, 0);
