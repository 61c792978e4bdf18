-- Made-up seed data of the conference reports (May 2026). A function is an IsConference row whose Conf_ReservationID is
-- its own id; its lines (rooms IsConfRoom 1, other items 0) point at it. A cancelled function is inactive.
INSERT INTO GarletorConferenceTypes (ConferenceTypeID, Name) VALUES (9001, 'Conference'), (9002, 'Workshop'), (9003, 'Wedding');
INSERT INTO SdlProducts (ProductID, Name, Description, ProductTypeID) VALUES (9001, 'Hall', 'Main hall', 3), (9002, 'Foyer', 'Foyer', 3),
 (9003, 'Boardroom', 'Boardroom', 3), (9004, 'Projector', 'Data projector', 3);
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname) VALUES (9001, 2, 'Lerato', 'Mokoena'), (9002, 1, 'Tom', 'Baker');
INSERT INTO SdAccounts (AccountID, Name) VALUES (9001, 'Bright Events');
INSERT INTO SdReservations (ReservationID, Conf_ReservationID, IsConference, IsConfRoom, IsActive, ReservationStatusID, ProductID, GroupName, ConferenceTypeID,
 Adults, ContactID, Other_AccountID, Responsible_UserID, DateArrival, DateDepart, CancelDate, CancelReason, Remarks) VALUES
 (9001, 9001, 1, 0, 1, 1, NULL, 'Annual Conference', 9001, 120, 9001, 9001, 1, '2026-05-10 09:00:00', '2026-05-11 17:00:00', NULL, NULL, 'Lunch on both days'),
 (9011, 9001, 0, 1, 1, 1, 9001, 'Annual Conference', NULL, 120, 9001, 9001, 1, '2026-05-10 09:00:00', '2026-05-11 17:00:00', NULL, NULL, NULL),
 (9012, 9001, 0, 1, 1, 1, 9002, 'Annual Conference', NULL, 120, 9001, 9001, 1, '2026-05-10 08:00:00', '2026-05-10 12:00:00', NULL, NULL, NULL),
 (9013, 9001, 0, 0, 1, 1, 9004, 'Annual Conference', NULL, 120, 9001, 9001, 1, '2026-05-10 09:00:00', '2026-05-11 17:00:00', NULL, NULL, 'Hired in'),
 (9002, 9002, 1, 0, 1, 4, NULL, 'Sales Workshop', 9002, 25, 9002, NULL, NULL, '2026-05-20 14:00:00', '2026-05-20 17:00:00', NULL, NULL, NULL),
 (9021, 9002, 0, 1, 1, 4, 9003, 'Sales Workshop', NULL, 25, 9002, NULL, NULL, '2026-05-20 14:00:00', '2026-05-20 17:00:00', NULL, NULL, NULL),
 (9003, 9003, 1, 0, 0, 1, NULL, 'Spring Wedding', 9003, 80, 1, 1, 2, '2026-05-16 15:00:00', '2026-05-16 23:00:00', '2026-05-02 10:00:00', 'Date moved', 'Deposit refunded'),
 (9031, 9003, 0, 1, 0, 1, 9001, 'Spring Wedding', NULL, 80, 1, 1, 2, '2026-05-16 15:00:00', '2026-05-16 23:00:00', NULL, NULL, NULL),
 (9032, 9003, 0, 1, 0, 1, 9002, 'Spring Wedding', NULL, 80, 1, 1, 2, '2026-05-16 15:00:00', '2026-05-16 23:00:00', NULL, NULL, NULL),
 (9004, 9004, 1, 0, 1, 3, NULL, NULL, NULL, 0, 9001, 9001, 1, '2026-05-05 10:00:00', '2026-05-05 12:00:00', NULL, NULL, 'Quarterly board'),
 (9041, 9004, 0, 1, 1, 3, 9003, NULL, NULL, 0, 9001, 9001, 1, '2026-05-05 10:00:00', '2026-05-05 12:00:00', NULL, NULL, NULL),
 (9005, 9005, 1, 0, 0, 5, NULL, 'Gala Dinner', 9001, 200, 9002, NULL, 3, '2026-05-12 19:00:00', '2026-05-12 23:00:00', '2026-05-01 09:00:00', 'Client withdrew', NULL),
 (9007, 9007, 1, 0, 0, 4, NULL, 'Product Launch', 9001, 40, NULL, NULL, NULL, '2026-05-28 11:00:00', '2026-05-28 14:00:00', '2026-05-20 16:00:00', 'Budget cut', NULL),
-- The hall out of service: the cancelled booking 9061 of the room, a line of the cancelled entry 9006 (April).
 (9006, 9006, 1, 0, 0, 5, NULL, 'Out of service', NULL, 0, NULL, NULL, 4, '2026-04-30 07:00:00', '2026-04-30 18:00:00', NULL, NULL, NULL),
 (9061, 9006, 0, 1, 1, 5, 9001, 'Out of service', NULL, 0, NULL, NULL, 4, '2026-05-12 07:00:00', '2026-05-13 18:00:00', NULL, NULL, 'Floor sanding');
-- Charges on the functions: 9001 1000 + 200 (a projector charge and its reversal cancel out, a payment is no charge), 9002 850.50, 9004 400.
INSERT INTO SdTransactions (TransactionID, Conf_ReservationID, ProductID, PaymentTypeID, Quantity, Amount, Cancel_TransactionID, DateCreated, DateEffective, Comments) VALUES
 (9001, 9001, 9001, NULL, 1, 1000, NULL, '2026-05-10 09:00:00', '2026-05-10 09:00:00', 'Hall'),
 (9002, 9001, 9002, NULL, 1, 200, NULL, '2026-05-10 09:00:00', '2026-05-10 09:00:00', 'Foyer'),
 (9003, 9001, 9004, NULL, 1, 150, 9004, '2026-05-10 09:00:00', '2026-05-10 09:00:00', 'Projector'),
 (9004, 9001, 9004, NULL, 1, -150, 9003, '2026-05-10 09:30:00', '2026-05-10 09:30:00', 'Projector cancelled'),
 (9005, 9001, NULL, 4, 1, -500, NULL, '2026-05-08 12:00:00', '2026-05-08 12:00:00', 'Deposit'),
 (9006, 9002, 9003, NULL, 1, 850.50, NULL, '2026-05-20 14:00:00', '2026-05-20 14:00:00', 'Boardroom'),
 (9007, 9004, 9003, NULL, 1, 400, NULL, '2026-05-05 10:00:00', '2026-05-05 10:00:00', 'Boardroom');
