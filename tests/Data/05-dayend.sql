-- Made-up seed data of the day ends (sales recons) 5001 (14 Jan 2026) and 5002 (15 Jan 2026).
-- No row is cashed up, so the cash-up numbers of 01-cashup.sql stay as they are; only the cancelled rows carry their user
-- (Cara 3, Dan 4; cancelled by Anna 1), since a user's other rows would be open rows of the cash-up.
INSERT INTO SdSalesRecon (SalesReconID, SalesReconDate) VALUES (5001, '2026-01-14 23:00:00'), (5002, '2026-01-15 23:00:00');
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (5001, 1, 'Peter', 'Brown');
INSERT INTO SdAccounts (AccountID, Name) VALUES (5001, 'Harbour Tours');
INSERT INTO SdReservations (ReservationID, ContactID, AccountID, ReservationStatusID, DateArrival, DateDepart, DateCreated, GroupName) VALUES
 (5001, 5001, 5001, 3, '2026-01-13 14:00:00', '2026-01-15 10:00:00', '2026-01-05 09:00:00', 'Harbour Group');

-- Day end 5001: charges, a levy, expenses, cash, card, a transfer settling invoice 5001 and a supplier payout.
-- 5003 and 5011 were reversed in day end 5002.
INSERT INTO SdTransactions (TransactionID, SalesReconID, UserID, DateCreated, DateEffective, BankDate, ProductID, LevyID, ExpenseTypeID, PaymentTypeID, Quantity, Amount, Tax1, ReservationID, AccountID, Comments, PayoutReason,
                            Cancel_TransactionID, Change_UserID, ChangeReason, DateChanged, Reversed_SalesReconID) VALUES
 (5001, 5001, NULL, '2026-01-14 08:00:00', '2026-01-14 08:00:00', NULL, 2, NULL, NULL, NULL, 2, 30, 3.91, 5001, NULL, 'Coffees', NULL, NULL, NULL, NULL, NULL, NULL),
 (5002, 5001, NULL, '2026-01-14 12:00:00', '2026-01-14 12:00:00', NULL, 3, NULL, NULL, NULL, 3, 75, 9.78, NULL, NULL, 'Beers', NULL, NULL, NULL, NULL, NULL, NULL),
 (5003, 5001, 4, '2026-01-14 12:30:00', '2026-01-14 12:30:00', NULL, 2, NULL, NULL, NULL, 1, 15, 1.96, NULL, NULL, 'Coffee', NULL, 5023, 1, 'Wrong table', '2026-01-15 09:00:00', 5002),
 (5004, 5001, NULL, '2026-01-14 08:05:00', '2026-01-14 08:05:00', NULL, NULL, 1, NULL, NULL, 1, 20, 0, 5001, NULL, 'Tourism levy', NULL, NULL, NULL, NULL, NULL, NULL),
 (5005, 5001, NULL, '2026-01-14 09:00:00', '2026-01-14 09:00:00', NULL, NULL, NULL, 5, NULL, 1, -10, 0, NULL, NULL, 'Discount', NULL, NULL, NULL, NULL, NULL, NULL),
 (5006, 5001, NULL, '2026-01-14 13:00:00', '2026-01-14 13:00:00', NULL, NULL, NULL, 7, NULL, 1, -20, 0, NULL, NULL, 'Broken glass', NULL, NULL, NULL, NULL, NULL, NULL),
 (5007, 5001, NULL, '2026-01-14 10:00:00', '2026-01-14 10:00:00', '2026-01-14 10:00:00', NULL, NULL, NULL, 1, 1, -100, 0, 5001, NULL, 'Cash', NULL, NULL, NULL, NULL, NULL, NULL),
 (5008, 5001, NULL, '2026-01-14 10:10:00', '2026-01-14 10:10:00', '2026-01-16 10:10:00', NULL, NULL, NULL, 2, 1, -50, 0, NULL, NULL, 'Card', NULL, NULL, NULL, NULL, NULL, NULL),
 (5009, 5001, NULL, '2026-01-14 14:00:00', '2026-01-14 14:00:00', '2026-01-14 14:00:00', NULL, NULL, NULL, 20, 1, -60, 0, NULL, 5001, 'Transfer', 'Invoice 5001', NULL, NULL, NULL, NULL, NULL),
 (5010, 5001, NULL, '2026-01-14 14:30:00', '2026-01-14 14:30:00', '2026-01-14 14:30:00', NULL, NULL, NULL, 20, 1, 80, 0, NULL, NULL, 'Transfer', 'Fresh produce', NULL, NULL, NULL, NULL, NULL),
 (5011, 5001, 4, '2026-01-14 15:00:00', '2026-01-14 15:00:00', '2026-01-14 15:00:00', NULL, NULL, NULL, 1, 1, -40, 0, NULL, NULL, 'Cash', NULL, 5024, 1, 'Captured twice', NULL, 5002),
-- Day end 5002: a beer paid in cash, and a beer cancelled twice (5031 and 5032 both link to 5030, which links back to 5031).
 (5020, 5002, NULL, '2026-01-15 10:00:00', '2026-01-15 10:00:00', NULL, 3, NULL, NULL, NULL, 1, 25, 3.26, NULL, NULL, 'Beer', NULL, NULL, NULL, NULL, NULL, NULL),
 (5021, 5002, NULL, '2026-01-15 10:05:00', '2026-01-15 10:05:00', '2026-01-15 10:05:00', NULL, NULL, NULL, 1, 1, -25, 0, NULL, NULL, 'Cash', NULL, NULL, NULL, NULL, NULL, NULL),
 (5030, 5002, 3, '2026-01-15 11:00:00', '2026-01-15 11:00:00', NULL, 3, NULL, NULL, NULL, 1, 25, 3.26, NULL, NULL, 'Beer', NULL, 5031, 1, 'Not served', '2026-01-15 11:05:00', NULL),
 (5031, 5002, 3, '2026-01-15 11:05:00', '2026-01-15 11:05:00', NULL, 3, NULL, NULL, NULL, 1, -25, -3.26, NULL, NULL, 'Beer', NULL, 5030, 1, 'Not served', '2026-01-15 11:05:00', NULL),
 (5032, 5002, 3, '2026-01-15 11:06:00', '2026-01-15 11:06:00', NULL, 3, NULL, NULL, NULL, 1, -25, -3.26, NULL, NULL, 'Beer', NULL, 5030, 1, 'Not served', '2026-01-15 11:06:00', NULL);
INSERT INTO SxInvoiceTransaction (LinkID, InvoiceID, TransactionID, Amount, IsCancelled) VALUES (5001, 5001, 5009, -60, 0);
