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
CREATE TABLE movements (
    idMoviments uuid PRIMARY KEY, idEmployee uuid REFERENCES employees, number integer, date timestamp NOT NULL,
    device text, workCode text, latitude text, longitude text, isEntry boolean,
    manualyClassified boolean NOT NULL DEFAULT false, trated boolean NOT NULL DEFAULT false,
    aprovmentLevel integer NOT NULL DEFAULT 0, approved boolean NOT NULL DEFAULT false,
    taskManagement boolean NOT NULL DEFAULT false, processed boolean NOT NULL DEFAULT false
);

CREATE TABLE taskPeriods (idTaskPeriods uuid PRIMARY KEY, idEmployee uuid REFERENCES employees, startDate timestamp, endDate timestamp, workCode text);

ALTER TABLE employees ADD COLUMN automaticInsOuts boolean NOT NULL DEFAULT false;

-- An alert set up for an employee; a report alert's report is its window type ("1;" to "4;").
CREATE TABLE employeesAlerts (
    idEmployeesAlerts uuid PRIMARY KEY, idEmployee uuid REFERENCES employees, idAlertType uuid REFERENCES alertTypes,
    scheduledTime time, onlySendOnScheduledTime boolean NOT NULL DEFAULT false, report text, idSuperior uuid REFERENCES employees,
    superiorSubjectTemplate text, superiorBodyTemplate text, sendToSuperior boolean NOT NULL DEFAULT false, sendToSpecificEmail text
);

CREATE TABLE alertsEmail (
    idAlertsEmail uuid PRIMARY KEY, idEmployeesAlerts uuid REFERENCES employeesAlerts, emailsToSend text, subjecToSend text,
    bodyToSend text, attachPath text, onlySendOnScheduledTime boolean NOT NULL DEFAULT false,
    sent boolean NOT NULL DEFAULT false, deleted boolean NOT NULL DEFAULT false, dateSent timestamp
);

CREATE TABLE alertsSMS (
    idAlertsSMS uuid PRIMARY KEY, idEmployeesAlerts uuid REFERENCES employeesAlerts, numberToSend text, messageToSend text,
    dateSent timestamp, id integer, dateConfirmation timestamp
);

CREATE TABLE manualSMS (idManualSMS uuid PRIMARY KEY, number text, message text, dateSent timestamp, id integer, dateConfirmation timestamp);

CREATE TABLE manualSMSResponses (idManualSMSResponses uuid PRIMARY KEY, idManualSMS uuid REFERENCES manualSMS, number text, message text, date timestamp);

-- The absences panel's tables.
CREATE TABLE reasons (idReasons uuid PRIMARY KEY, code text, name text);
INSERT INTO reasons VALUES ('00000000-0000-0000-0003-000000000001', 'FS', 'Fault (system)');

CREATE TABLE absences (
    idAbsences uuid PRIMARY KEY, idEmployees uuid NOT NULL REFERENCES employees, reason uuid NOT NULL REFERENCES reasons,
    startDate timestamp NOT NULL, endDate timestamp NOT NULL, hours double precision NOT NULL DEFAULT 0, comments text,
    setBySoftware boolean NOT NULL DEFAULT false, approved boolean NOT NULL DEFAULT false
);

CREATE TABLE justificationFiles (idJustificationFiles uuid PRIMARY KEY, idAbsences uuid REFERENCES absences ON DELETE CASCADE, fileName text, content bytea);

CREATE TABLE vacations (
    idVacations uuid PRIMARY KEY, idEmployees uuid REFERENCES employees, dateOfProccess timestamp,
    startDate timestamp, endDate timestamp, numberDays double precision NOT NULL DEFAULT 1
);

CREATE TABLE vacationEntitlements (idEmployees uuid REFERENCES employees, year integer,
    total double precision NOT NULL DEFAULT 0, older double precision NOT NULL DEFAULT 0, PRIMARY KEY (idEmployees, year));

-- One per employee and day: time worked from the movements, hours of absence, the mark of a system absence.
CREATE TABLE workResumes (
    idWorkResumes uuid PRIMARY KEY, idEmployees uuid REFERENCES employees, date timestamp,
    workedHours double precision NOT NULL DEFAULT 0, absenceHours double precision NOT NULL DEFAULT 0,
    systemAbsence boolean NOT NULL DEFAULT false, UNIQUE (idEmployees, date)
);

-- The hours of each reason an employee used in a year.
CREATE TABLE contingentValues (idEmployees uuid, idReasons uuid, year integer, used double precision, PRIMARY KEY (idEmployees, idReasons, year));

-- The request that tracks a record of a table: approved or deleted, by whom and when.
CREATE TABLE trackingRequests (
    idRecord uuid PRIMARY KEY, tableName text, idEmployees uuid, approved boolean, deleted boolean,
    idEmployeeChanged uuid, changedDate timestamp
);

-- The TSR import's tables (schedules, breaks, profiles' month schedules, audit).
CREATE TABLE systemAudit (
    idSystemAudit uuid PRIMARY KEY, idSystemAuditType uuid REFERENCES systemAuditTypes, date timestamp,
    messagePT text, messageEN text, messageFR text, messageES text, idUser uuid, application text
);

CREATE TABLE schedules (
    idSchedules uuid PRIMARY KEY, name text, minWorkHours timestamp, entryHour timestamp, exitHour timestamp,
    startEntryHour timestamp, stopEntryHour timestamp, startExitHour timestamp, stopExitHour timestamp,
    isento boolean, color text, minEmpQuant integer, maxEmpQuant integer, abbreviation text, textColor text,
    ignoreBreakHours boolean, weekSchedule boolean, minWeekWorkHours timestamp, hourToChangeDay timestamp,
    startPreviousDay boolean, code text, isentoBreakTime timestamp, fixed1 boolean, fixedStart1 timestamp,
    fixedStop1 timestamp, fixed2 boolean, fixedStart2 timestamp, fixedStop2 timestamp,
    notDiscountBreakIfWorkLessThan timestamp, availableToAllDepartments boolean, enabled boolean,
    weeklyComplementaryBreak boolean, weeklyRequiredBreak boolean, toleranceWeekIsento timestamp,
    monthIsento boolean, minMonthWorkHours timestamp, toleranceMonthIsento timestamp, countAsNightHours boolean
);

CREATE TABLE breakTypes (idBreakTypes uuid PRIMARY KEY, name text);
INSERT INTO breakTypes VALUES ('00000000-0000-0000-0000-000000000004', 'Lunch');

CREATE TABLE breaks (
    idBreaks uuid PRIMARY KEY, idSchedules uuid REFERENCES schedules, breakType uuid REFERENCES breakTypes,
    duration timestamp, entryHour timestamp, exitHour timestamp, startExitHour timestamp, stopExitHour timestamp,
    startEntryHour timestamp, stopEntryHour timestamp, countToRemoveLunchHour boolean, proccessTimeAndMovs boolean
);

CREATE TABLE scheduleBreaks (idScheduleBreaks uuid PRIMARY KEY, idSchedules uuid REFERENCES schedules, idBreaks uuid REFERENCES breaks);

CREATE TABLE employeeProfiles (
    idEmployeeProfiles uuid PRIMARY KEY, idEmployee uuid REFERENCES employees, idProfile uuid REFERENCES profiles,
    dataInit timestamp, dataEnd timestamp
);

CREATE TABLE monthSchedules (
    idMonthSchedules uuid PRIMARY KEY,
    day1 uuid, day2 uuid, day3 uuid, day4 uuid, day5 uuid, day6 uuid, day7 uuid, day8 uuid, day9 uuid, day10 uuid,
    day11 uuid, day12 uuid, day13 uuid, day14 uuid, day15 uuid, day16 uuid, day17 uuid, day18 uuid, day19 uuid,
    day20 uuid, day21 uuid, day22 uuid, day23 uuid, day24 uuid, day25 uuid, day26 uuid, day27 uuid, day28 uuid,
    day29 uuid, day30 uuid, day31 uuid
);

CREATE TABLE profileMonthSchedules (
    idProfileMonthSchedules uuid PRIMARY KEY, idProfile uuid REFERENCES profiles, year integer, month integer,
    idMonthSchedules uuid REFERENCES monthSchedules
);

-- The Unikpeople export's tables (vacations, extra hours, meal allowances).
CREATE TABLE extraHours (
    idExtraHours uuid PRIMARY KEY, idEmployees uuid REFERENCES employees, date date,
    entryDateTime timestamp, exitDateTime timestamp, code text, quantity interval
);

CREATE TABLE mealAllowances (idMealAllowances uuid PRIMARY KEY, idEmployees uuid REFERENCES employees, date date, quantity integer NOT NULL DEFAULT 1);
