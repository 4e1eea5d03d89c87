using System;
using System.Data;
using track.domain;

namespace DataLayer
{
    /// <summary>The service's queries: employees, movements, alert e-mails, SMS and report alerts.</summary>
    public partial class DbMethods
    {
        public DataTable getAllEmployeesDetails(string idUser, bool includeDisabled, bool orderByName)
        {
            // With orderByName false the CASE is null for every row, so the order falls to number
            // alone. The LEFT JOIN keeps employees with no department, whose departmentName is
            // then null.
            return db.Query(@"SELECT e.*, d.name AS departmentName FROM employees e LEFT JOIN departments d ON d.idDepartment = e.idDepartment
                WHERE @p0 OR e.enable ORDER BY CASE WHEN @p1 THEN e.name END, e.number", includeDisabled, orderByName);
        }

        public DataTable getEmployee(string idEmployee, bool includeDisabled)
        {
            // A string that is not a uuid makes PostgreSQL reject the cast and the query fail.
            return db.Query("SELECT * FROM employees WHERE idEmployees = @p0::uuid AND (@p1 OR enable)", idEmployee, includeDisabled);
        }

        /// <summary>Disables the employees whose exit date has passed (an exit date of today is their last day).</summary>
        public void UpdateInactiveUsersInAccess()
        {
            // Only enabled rows are touched, so running this again the same day changes nothing
            // more.
            db.Execute("UPDATE employees SET enable = false WHERE enable AND exitDateDecrypt < @p0", DateTime.Today);
        }

        public DataTable GetMovimentsNotTrated()
        {
            // Oldest first, so movements are handled in the order they happened. The inner join
            // drops movements whose employee row is gone.
            return db.Query(@"SELECT m.idMoviments, m.idEmployee, m.date, m.device, m.workCode, m.latitude, m.longitude, m.manualyClassified,
                e.number, e.name FROM movements m JOIN employees e ON e.idEmployees = m.idEmployee
                WHERE NOT m.trated AND NOT m.taskManagement ORDER BY m.date");
        }

        public int getMovimentsCount()
        {
            return Convert.ToInt32(db.Scalar("SELECT count(*) FROM movements"));
        }

        /// <summary>Task-management movements before the date not yet approved; an empty id means every employee.</summary>
        public DataTable GetTaskManagementMovementsToApprove(string idEmployee, DateTime date)
        {
            // Comparing as text lets the empty id mean every employee without a uuid cast, which
            // would fail on ''. The date bound is strict.
            return db.Query("SELECT idMoviments FROM movements WHERE taskManagement AND NOT approved AND date < @p1 AND (@p0 = '' OR idEmployee::text = @p0)",
                idEmployee, date);
        }

        /// <summary>The report alerts (type ReportsAvailaible) of enabled employees, one row per employee.</summary>
        public DataTable GetReportAlerts()
        {
            // Ids come back as text and a missing specific e-mail as '', so callers read plain
            // strings.
            return db.Query(@"SELECT a.idEmployeesAlerts::text, a.idEmployee::text AS idEmployees, a.idSuperior::text, a.report, a.scheduledTime,
                a.superiorSubjectTemplate, a.superiorBodyTemplate, a.sendToSuperior, coalesce(a.sendToSpecificEmail, '') AS sendToSpecificEmail
                FROM employeesAlerts a JOIN employees e ON e.idEmployees = a.idEmployee WHERE a.idAlertType = @p0 AND e.enable",
                AppIdentifiers.idAlertsTypeReportsAvailaible);
        }

        public DataTable getEmailsToSend()
        {
            // The LEFT JOIN keeps e-mails with no alert row; their idAlertType and scheduledTime
            // are then null.
            return db.Query(@"SELECT m.*, a.idAlertType, a.scheduledTime FROM alertsEmail m
                LEFT JOIN employeesAlerts a ON a.idEmployeesAlerts = m.idEmployeesAlerts WHERE NOT m.sent AND NOT m.deleted");
        }

        public void AddAlertsEmail(string idEmployeesAlerts, string emails, string subject, string body, string attachPath,
            bool onlySendOnScheduledTime, bool sent, bool deleted)
        {
            // Every call gets a new id, so calling twice queues the e-mail twice.
            db.Execute(@"INSERT INTO alertsEmail (idAlertsEmail, idEmployeesAlerts, emailsToSend, subjecToSend, bodyToSend, attachPath,
                onlySendOnScheduledTime, sent, deleted) VALUES (@p0, @p1::uuid, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                Guid.NewGuid(), idEmployeesAlerts, emails, subject, body, attachPath, onlySendOnScheduledTime, sent, deleted);
        }

        public void UpdateAlertsEmail(string idAlertsEmail, DateTime date)
        {
            db.Execute("UPDATE alertsEmail SET sent = true, dateSent = @p1 WHERE idAlertsEmail = @p0::uuid", idAlertsEmail, date);
        }

        public DataTable GetSMSToSend()
        {
            // Setting dateSent through UpdateAlertsSMS is what takes a row off this list.
            return db.Query(@"SELECT s.*, a.idAlertType FROM alertsSMS s
                LEFT JOIN employeesAlerts a ON a.idEmployeesAlerts = s.idEmployeesAlerts WHERE s.dateSent IS NULL");
        }

        public void UpdateAlertsSMS(string idAlertsSMS, DateTime date)
        {
            db.Execute("UPDATE alertsSMS SET dateSent = @p1 WHERE idAlertsSMS = @p0::uuid", idAlertsSMS, date);
        }

        public void DeleteAlertsSMS(string idAlertsSMS)
        {
            db.Execute("DELETE FROM alertsSMS WHERE idAlertsSMS = @p0::uuid", idAlertsSMS);
        }

        public DataTable GetAlertsSMSPendingConfirmation()
        {
            // Rows without an id stay out of confirmation polling.
            return db.Query("SELECT * FROM alertsSMS WHERE dateSent IS NOT NULL AND dateConfirmation IS NULL AND id IS NOT NULL");
        }

        public void UpdateAlertsSMSConfirmation(string idAlertsSMS, DateTime date)
        {
            db.Execute("UPDATE alertsSMS SET dateConfirmation = @p1 WHERE idAlertsSMS = @p0::uuid", idAlertsSMS, date);
        }

        /// <summary>SMS sent so far, alert and manual: what counts against the licence quota.</summary>
        public int GetTotalOfSMSSended()
        {
            // Unsent rows of either table are not counted.
            return Convert.ToInt32(db.Scalar(@"SELECT (SELECT count(*) FROM alertsSMS WHERE dateSent IS NOT NULL)
                + (SELECT count(*) FROM manualSMS WHERE dateSent IS NOT NULL)"));
        }

        public DataTable GetManualSMSToSend()
        {
            return db.Query("SELECT * FROM manualSMS WHERE dateSent IS NULL");
        }

        public void DeleteManualSMS(string idManualSMS)
        {
            db.Execute("DELETE FROM manualSMS WHERE idManualSMS = @p0::uuid", idManualSMS);
        }

        public void UpdateManualSMS(string idManualSMS, DateTime date, int id)
        {
            // Setting dateSent and id together moves the row from the send list to the
            // confirmation list.
            db.Execute("UPDATE manualSMS SET dateSent = @p1, id = @p2 WHERE idManualSMS = @p0::uuid", idManualSMS, date, id);
        }

        public DataTable GetManualSMSPendingConfirmation()
        {
            return db.Query("SELECT * FROM manualSMS WHERE dateSent IS NOT NULL AND dateConfirmation IS NULL AND id IS NOT NULL");
        }

        public void UpdateManualSMSConfirmation(string idManualSMS, DateTime date)
        {
            db.Execute("UPDATE manualSMS SET dateConfirmation = @p1 WHERE idManualSMS = @p0::uuid", idManualSMS, date);
        }

        /// <summary>The manual SMS sent to the number, the latest first.</summary>
        public DataTable GetManualSMSByNumber(string number)
        {
            return db.Query("SELECT * FROM manualSMS WHERE number = @p0 AND dateSent IS NOT NULL ORDER BY dateSent DESC", number);
        }

        public void AddManualSMSResponses(string idManualSMS, string number, string message, DateTime date)
        {
            // With no column list, the values must follow the table's column order.
            db.Execute("INSERT INTO manualSMSResponses VALUES (@p0, @p1::uuid, @p2, @p3, @p4)", Guid.NewGuid(), idManualSMS, number, message, date);
        }
    }
}
