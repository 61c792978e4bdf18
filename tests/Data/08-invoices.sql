-- Made-up seed data of the invoice reports (issue 8): April 2026, ids 8000-8999.
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (8001, 2, 'Lucy', 'Green'), (8002, 1, 'Tom', 'White');
INSERT INTO SdAccounts (AccountID, Name) VALUES (8001, 'Bluebird Tours');
INSERT INTO SdReservations (ReservationID, ContactID, AccountID, ProductID, ReservationStatusID, DateArrival, DateDepart, DateCreated) VALUES
 (8001, 8001, NULL, 1, 3, '2026-04-03 14:00:00', '2026-04-06 10:00:00', '2026-03-20 09:00:00'),
 (8002, 8002, 8001, 1, 3, '2026-04-08 14:00:00', '2026-04-10 10:00:00', '2026-03-25 09:00:00');

-- Invoices: 8001 of Lucy's stay, 8002 a POS invoice to Bluebird Tours whose effective date was moved on, 8003 after
-- the period, 8004 of Tom's stay, cancelled by Anna.
INSERT INTO SdInvoices (InvoiceID, IssueDate, DateCreated, UserID, ReservationID, AccountID, IsCancelled, CancelDate, Cancel_UserID, CancelReason) VALUES
 (8001, '2026-04-06 00:00:00', '2026-04-06 11:00:00', 1, 8001, NULL, 0, NULL, NULL, NULL),
 (8002, '2026-04-10 00:00:00', '2026-04-08 16:00:00', 3, NULL, 8001, 0, NULL, NULL, NULL),
 (8003, '2026-04-20 00:00:00', '2026-04-20 10:00:00', 1, 8002, 8001, 0, NULL, NULL, NULL),
 (8004, '2026-04-09 00:00:00', '2026-04-09 11:00:00', 2, 8002, NULL, 1, '2026-04-12 15:30:00', 1, 'Billed to the wrong guest');

-- The invoiced rows (already cashed up elsewhere, so no user's open rows). 8005 was cancelled (by 8090); 8007's link
-- to invoice 8001 was cancelled. Credit notes (expense type 24): 8023 after the period, 8024 cancelled (by 8091).
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, ProductID, LevyID, ExpenseTypeID, PaymentTypeID, Quantity, Amount, ReservationID, AccountID, ContactID, CreditNote_InvoiceID, Cancel_TransactionID, Comments) VALUES
 (8001, '2026-04-06 09:00:00', '2026-04-06 09:00:00', 1, NULL, NULL, NULL, 3, 3000, 8001, NULL, NULL, NULL, NULL, 'Room nights'),
 (8002, '2026-04-06 09:00:00', '2026-04-06 09:00:00', NULL, 1, NULL, NULL, 1, 60, 8001, NULL, NULL, NULL, NULL, 'Tourism levy'),
 (8003, '2026-04-06 09:30:00', '2026-04-06 09:30:00', NULL, NULL, 5, NULL, 1, -100, 8001, NULL, NULL, NULL, NULL, 'Discount'),
 (8004, '2026-04-06 10:00:00', '2026-04-06 10:00:00', NULL, NULL, NULL, 2, 1, -2000, 8001, NULL, NULL, NULL, NULL, 'Card'),
 (8005, '2026-04-05 08:00:00', '2026-04-05 08:00:00', 2, NULL, NULL, NULL, 2, 30, 8001, NULL, NULL, NULL, 8090, 'Coffees'),
 (8007, '2026-04-05 20:00:00', '2026-04-05 20:00:00', 3, NULL, NULL, NULL, 2, 40, 8001, NULL, NULL, NULL, NULL, 'Beers'),
 (8010, '2026-04-08 15:00:00', '2026-04-08 15:00:00', 3, NULL, NULL, NULL, 3, 45, NULL, 8001, NULL, NULL, NULL, 'Beers'),
 (8011, '2026-04-08 16:00:00', '2026-04-08 16:00:00', NULL, NULL, NULL, 4, 1, -45, NULL, 8001, NULL, NULL, NULL, 'EFT'),
 (8012, '2026-04-20 09:00:00', '2026-04-20 09:00:00', 1, NULL, NULL, NULL, 1, 1000, 8002, 8001, NULL, NULL, NULL, 'Room night'),
 (8013, '2026-04-09 09:00:00', '2026-04-09 09:00:00', 1, NULL, NULL, NULL, 2, 2000, 8002, NULL, NULL, NULL, NULL, 'Room nights'),
 (8014, '2026-04-09 09:30:00', '2026-04-09 09:30:00', NULL, NULL, 5, NULL, 1, -150, 8002, NULL, NULL, NULL, NULL, 'Discount'),
 (8020, '2026-04-07 09:00:00', '2026-04-07 09:00:00', NULL, NULL, 24, NULL, 1, -200, 8001, NULL, 8001, 8001, NULL, 'Credit note'),
 (8021, '2026-04-11 10:00:00', '2026-04-11 10:00:00', NULL, NULL, 24, NULL, 1, -20, NULL, 8001, NULL, 8002, NULL, 'Credit note'),
 (8022, '2026-04-11 10:00:00', '2026-04-11 10:00:00', NULL, NULL, 24, NULL, 1, -5, NULL, 8001, NULL, 8002, NULL, 'Credit note levy'),
 (8023, '2026-04-22 09:00:00', '2026-04-22 09:00:00', NULL, NULL, 24, NULL, 1, -300, 8002, 8001, 8002, 8003, NULL, 'Credit note'),
 (8024, '2026-04-11 12:00:00', '2026-04-11 12:00:00', NULL, NULL, 24, NULL, 1, -50, NULL, 8001, NULL, 8002, 8091, 'Credit note');
INSERT INTO SxInvoiceTransaction (LinkID, InvoiceID, TransactionID, Amount, IsCancelled) VALUES
 (8001, 8001, 8001, 3000, 0), (8002, 8001, 8002, 60, 0), (8003, 8001, 8003, -100, 0), (8004, 8001, 8004, -2000, 0), (8005, 8001, 8005, 30, 0),
 (8006, 8001, 8007, 40, 1), (8010, 8002, 8010, 45, 0), (8011, 8002, 8011, -45, 0), (8012, 8003, 8012, 1000, 0),
 (8013, 8004, 8013, 2000, 1), (8014, 8004, 8014, -150, 1);
