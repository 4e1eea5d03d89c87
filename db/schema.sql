-- The database of the service and the portal: the tables the code reads and writes and the
-- fixed rows that track.domain.AppIdentifiers names. Loaded by db/setup.sh.

CREATE TABLE parameters (
    idParameters uuid PRIMARY KEY,
    smtpServer text, smtpPort integer NOT NULL DEFAULT 25, smtpSsl boolean NOT NULL DEFAULT false,
    smtpRelay boolean NOT NULL DEFAULT false, smtpUseCredentials boolean NOT NULL DEFAULT false,
    smtpLogin text, smtpPassword text, smtpEmail text, smtpName text,
    smtpTimeout integer NOT NULL DEFAULT 30000, sendEmailsInHtml boolean NOT NULL DEFAULT false,
    showAbsencesColor boolean NOT NULL DEFAULT false, automaticAnalyseMovs boolean NOT NULL DEFAULT true,
    automaticallyApproveTaskManagementMovementsAfterXDays integer NOT NULL DEFAULT 0,
    automaticRecalcData boolean NOT NULL DEFAULT true
);

CREATE TABLE roles (idRoles uuid PRIMARY KEY, name text, isAdmin boolean NOT NULL DEFAULT false);

CREATE TABLE departments (idDepartment uuid PRIMARY KEY, code text, name text, idFather uuid);

CREATE TABLE profiles (idProfile uuid PRIMARY KEY, name text);

CREATE TABLE employees (
    idEmployees uuid PRIMARY KEY, number integer NOT NULL, rhEmployeeNumber text, name text,
    idDepartment uuid REFERENCES departments, idProfile uuid,
    joinDateDecrypt timestamp NOT NULL DEFAULT '2000-01-01', exitDateDecrypt timestamp NOT NULL DEFAULT '2100-12-31',
    companyNumber text, companyName text, companyEmail text, personalEmail text,
    enable boolean NOT NULL DEFAULT true
);

CREATE TABLE users (idUsers uuid PRIMARY KEY, login text UNIQUE, idEmployee uuid REFERENCES employees, idRole uuid REFERENCES roles);

CREATE TABLE systemAuditTypes (idSystemAuditTypes uuid PRIMARY KEY, name text);

CREATE TABLE alertTypes (idAlertTypes uuid PRIMARY KEY, name text);

INSERT INTO parameters (idParameters) VALUES ('00000000-0000-0000-0000-0000000000ff');
INSERT INTO departments VALUES ('00000000-0000-0000-0000-000000000002', '0', 'Company', NULL);
INSERT INTO profiles VALUES ('00000000-0000-0000-0000-000000000003', 'Default');
INSERT INTO users (idUsers, login) VALUES ('00000000-0000-0000-0000-000000000001', 'system');
INSERT INTO systemAuditTypes VALUES
    ('00000000-0000-0000-0001-000000000001', 'Create'), ('00000000-0000-0000-0001-000000000002', 'Update'),
    ('00000000-0000-0000-0001-000000000003', 'Delete'), ('00000000-0000-0000-0001-000000000004', 'Action'),
    ('00000000-0000-0000-0001-000000000005', 'View');
INSERT INTO alertTypes VALUES
    ('00000000-0000-0000-0002-000000000001', 'AccessOnUnauthorizedDoors'), ('00000000-0000-0000-0002-000000000002', 'VisitorRegister'),
    ('00000000-0000-0000-0002-000000000003', 'ImmediateLate'), ('00000000-0000-0000-0002-000000000004', 'NetworkFailure'),
    ('00000000-0000-0000-0002-000000000005', 'Temperature'), ('00000000-0000-0000-0002-000000000006', 'ReportsAvailaible'),
    ('00000000-0000-0000-0002-000000000007', 'ImmediateWhenMovementsOutsideSchedule'),
    ('00000000-0000-0000-0002-000000000008', 'ImmediateWhenMissingMovementsOnSchedule'),
    ('00000000-0000-0000-0002-000000000009', 'DocumentsEnding'), ('00000000-0000-0000-0002-000000000010', 'PackageHoursAvailable'),
    ('00000000-0000-0000-0002-000000000011', 'DocumentsNotFilled'), ('00000000-0000-0000-0002-000000000012', 'InfoOfSchedule'),
    ('00000000-0000-0000-0002-000000000013', 'EntryExitDependencies');

-- The service's tables (movements, alerts, SMS, reports).

-- The absences panel's tables.

-- The TSR import's tables (schedules, breaks, profiles' month schedules, audit).

-- The Unikpeople export's tables (vacations, extra hours, meal allowances).
