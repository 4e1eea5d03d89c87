-- Example rows for trying the portal and the service by hand (README, "Try it"): an administrator
-- "admin" who is employee 1, two absences on 2026-12-10 (one with a justification file), an
-- untreated movement, a queued alert e-mail and a queued manual SMS; SMTP on the stand-in.
INSERT INTO roles VALUES ('e0000000-0000-0000-0000-000000000001', 'Administrator', true);
INSERT INTO employees (idEmployees, number, name, idDepartment, companyEmail)
    VALUES ('e0000000-0000-0000-0000-000000000002', 1, 'Ana Silva', '00000000-0000-0000-0000-000000000002', 'ana@example.com');
INSERT INTO users VALUES ('e0000000-0000-0000-0000-000000000003', 'admin', 'e0000000-0000-0000-0000-000000000002', 'e0000000-0000-0000-0000-000000000001');
INSERT INTO reasons VALUES ('e0000000-0000-0000-0000-000000000004', 'DR', 'Doctor'), ('e0000000-0000-0000-0000-000000000005', 'FA', 'Family');
INSERT INTO absences (idAbsences, idEmployees, reason, startDate, endDate, hours, comments) VALUES
    ('e0000000-0000-0000-0000-000000000006', 'e0000000-0000-0000-0000-000000000002', 'e0000000-0000-0000-0000-000000000004', '2026-12-10 09:00', '2026-12-10 18:00', 8, 'flu'),
    ('e0000000-0000-0000-0000-000000000007', 'e0000000-0000-0000-0000-000000000002', 'e0000000-0000-0000-0000-000000000005', '2026-12-10 16:00', '2026-12-10 18:00', 2, '');
INSERT INTO justificationFiles VALUES ('e0000000-0000-0000-0000-000000000008', 'e0000000-0000-0000-0000-000000000006', 'note.txt', 'Doctor''s note'::bytea);
INSERT INTO vacationEntitlements VALUES ('e0000000-0000-0000-0000-000000000002', 2026, 22, 0);
UPDATE parameters SET smtpServer = '127.0.0.1', smtpPort = 2525, smtpEmail = 'timetrack@example.com', smtpName = 'Timetrack';
INSERT INTO movements (idMoviments, idEmployee, number, date, device)
    VALUES ('e0000000-0000-0000-0000-000000000009', 'e0000000-0000-0000-0000-000000000002', 1, '2026-12-10 08:58', 'door');
INSERT INTO alertsEmail (idAlertsEmail, emailsToSend, subjecToSend, bodyToSend, attachPath)
    VALUES ('e0000000-0000-0000-0000-00000000000a', 'ana@example.com', 'Late', 'Ana was late today.', '');
INSERT INTO manualSMS (idManualSMS, number, message) VALUES ('e0000000-0000-0000-0000-00000000000b', '+351900000000', 'Hello');
