-- Made-up seed data of the occupancy graph: rooms and stays over the week of 2 to 8 March 2026.
-- Rooms: product 1 'Room' (type 1, 2 beds) and 7001-7003 below; 7004 is closed. Stays are kept as dates (midnight):
-- a stay is in house from its arrival day up to the day before departure, a same-day stay on its day.
INSERT INTO SdlProductTypes (ProductTypeID, Name, ProductTypeType, MaxPax) VALUES (7001, 'Family suite', 0, 4);
INSERT INTO SdlProducts (ProductID, Name, Description, ProductTypeID, IsActive) VALUES
 (7001, 'Room 101', 'Double room', 1, 1), (7002, 'Room 102', 'Double room', 1, 1), (7003, 'Suite 201', 'Family suite', 7001, 1), (7004, 'Room 103', 'Closed', 1, 0);
INSERT INTO SdlReservationTypes (ReservationTypeID, Name, IsComplimentary) VALUES (7001, 'Standard', 0), (7002, 'Complimentary', 1);
INSERT INTO SlCountries (CountryID, Name) VALUES (7001, 'South Africa'), (7002, 'Germany');
INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname, CountryID) VALUES (7001, 1, 'Piet', 'Botha', 7001), (7002, 2, 'Greta', 'Weber', 7002);
INSERT INTO SdAccounts (AccountID, Name) VALUES (7001, 'Coast Tours');
-- 7003 is complimentary, 7004 cancelled, 7005 a no-show; 7006 stays on 7 March only.
INSERT INTO SdReservations (ReservationID, ContactID, ProductID, ReservationTypeID, ReservationStatusID, NoShow, Adults, Child1, Child2, Child3, Other_AccountID, Agent_AccountID, DateArrival, DateDepart, DateCreated) VALUES
 (7001, 7001, 7001, 7001, 3, 0, 2, 0, 0, 0, 7001, NULL, '2026-03-02 00:00:00', '2026-03-05 00:00:00', '2026-03-01 09:00:00'),
 (7002, 7002, 7003, 7001, 3, 0, 2, 1, 1, 0, NULL, NULL, '2026-03-03 00:00:00', '2026-03-07 00:00:00', '2026-03-01 09:00:00'),
 (7003, 7001, 1, 7002, 3, 0, 1, 0, 0, 0, NULL, NULL, '2026-03-04 00:00:00', '2026-03-06 00:00:00', '2026-03-01 09:00:00'),
 (7004, 7001, 7002, 7001, 5, 0, 2, 0, 0, 0, NULL, NULL, '2026-03-02 00:00:00', '2026-03-08 00:00:00', '2026-03-01 09:00:00'),
 (7005, 7002, 7002, 7001, 4, 1, 2, 0, 0, 0, NULL, NULL, '2026-03-06 00:00:00', '2026-03-07 00:00:00', '2026-03-01 09:00:00'),
 (7006, 7002, 7002, 7001, 4, 0, 1, 0, 0, 1, NULL, NULL, '2026-03-07 00:00:00', '2026-03-07 00:00:00', '2026-03-01 09:00:00'),
 (7008, 7002, 7001, 7001, 1, 0, 2, 0, 0, 0, NULL, 7001, '2026-03-06 00:00:00', '2026-03-09 00:00:00', '2026-03-01 09:00:00');
-- Room charges of the night audit (no user, not cashed up); 7004 was cancelled, 7005 is of the no-show, 7006 a levy.
INSERT INTO SdTransactions (TransactionID, DateCreated, DateEffective, ProductID, LevyID, Quantity, Amount, ReservationID, Comments, Cancel_TransactionID) VALUES
 (7001, '2026-03-02 23:00:00', '2026-03-02 00:00:00', 7001, NULL, 1, 800, 7001, 'Room night', NULL),
 (7002, '2026-03-03 23:00:00', '2026-03-03 00:00:00', 7001, NULL, 1, 800, 7001, 'Room night', NULL),
 (7003, '2026-03-03 23:00:00', '2026-03-03 00:00:00', 7003, NULL, 1, 1500, 7002, 'Suite night', NULL),
 (7004, '2026-03-04 23:00:00', '2026-03-04 00:00:00', 7003, NULL, 1, 1500, 7002, 'Suite night', 7009),
 (7005, '2026-03-06 23:00:00', '2026-03-06 00:00:00', 7002, NULL, 1, 600, 7005, 'Room night', NULL),
 (7006, '2026-03-02 23:00:00', '2026-03-02 00:00:00', NULL, 1, 1, 20, 7001, 'Tourism levy', NULL),
 (7007, '2026-03-06 23:00:00', '2026-03-06 00:00:00', 7001, NULL, 1, 900, 7008, 'Room night', NULL);
