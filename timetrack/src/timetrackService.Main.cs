using DataLayer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using track.application;
using track.application.Reporting;
using track.composition;

namespace time.track
{
    /// <summary>
    /// One client's service: its database, its settings from App.config and the tick that runs
    /// every job (ProcessService).
    /// </summary>
    internal partial class timetrackService
    {
        public string ClientId { get; }
        public bool UseCloud { get; }
        public string SqlConnectionString { get; }
        public ApplicationLogic Logic { get; }
        public DbMethods DbMethods { get; }
        public global::time.track.framework.Licence Licence { get; } = new global::time.track.framework.Licence();

        public string SaveReportsFiles { get; set; } = Setting("SaveReportsFiles");
        public bool SendAttachEmails { get; set; } = Flag("SendAttachEmails");
        public string SmsBaseUrl { get; set; } = Setting("SmsBaseUrl");
        public string ClientSMS { get; set; } = Setting("ClientSMS");
        public bool ProccessReceivedSMS { get; set; } = Flag("ProccessReceivedSMS");
        public bool NeedToProcessEmployeesDeleted { get; set; } = Flag("NeedToProcessEmployeesDeleted");
        public bool NeedToProcessNotTratedMoviments { get; set; } = Flag("NeedToProcessNotTratedMoviments");
        public bool NeedToProcessNotTratedTaskMoviments { get; set; } = Flag("NeedToProcessNotTratedTaskMoviments");
        public string UManApiUrl { get; set; } = Setting("uManApiUrl");
        public string UManLogin { get; set; } = Setting("uManLogin");
        public string UManPassword { get; set; } = Setting("uManPassword");

        private DateTime lastApproveTaskManagementMovementsAfterXDays = DateTime.MinValue;
        private DataTable _dtEmployeesReport = new DataTable();
        private readonly LogicReportGeneral logicReportGeneral = new LogicReportGeneral();

        /// <summary>
        /// An empty client id is the local database (connection string "timetrack"); any other is
        /// a cloud account whose connection string has its name. An account without the service
        /// gets no logic.
        /// </summary>
        public timetrackService(string clientId, bool withoutService)
        {
            ClientId = clientId;
            UseCloud = clientId != "";
            SqlConnectionString = ConfigurationManager.ConnectionStrings[UseCloud ? clientId : "timetrack"]?.ConnectionString;
            if (withoutService || string.IsNullOrEmpty(SqlConnectionString)) return;
            Logic = LogicFactory.Create(SqlConnectionString, clientId);
            DbMethods = new DbMethods(SqlConnectionString);
            if (SaveReportsFiles != "") Directory.CreateDirectory(SaveReportsFiles);
        }

        /// <summary>The cloud accounts ("account|bool" entries separated by ';'); false when there are none.</summary>
        public static bool CheckCloud(out List<string> accounts)
        {
            accounts = Setting("CloudAccounts").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToList();
            return accounts.Count > 0;
        }

        /// <summary>One tick: every job in turn, each behind its own settings.</summary>
        public void ProcessService()
        {
            LoadParameters();
            CheckNotTratedMovements();
            CheckNotTratedTaskMovements();
            CheckAutomaticalyAppovedTaskMovements();
            CheckAutomaticInsOuts();
            CheckEmployeesDeleted();

            // The report alerts due this minute.
            DateTime now = DateTime.Now;
            _dtEmployeesReport = DbMethods.GetReportAlerts();
            foreach (DataRow row in _dtEmployeesReport.Select().Where(r => !NeedToExecute(r, now))) row.Delete();
            _dtEmployeesReport.AcceptChanges();
            if (_dtEmployeesReport.Rows.Count > 0) ProcessPDFs();

            CheckEmails();
            if (SmsBaseUrl != "") CheckSMS();
            if (UManApiUrl != "" && UManLogin != "" && UManPassword != "") uManImportEmployees(UManApiUrl, UManLogin, UManPassword);
        }

        /// <summary>True in the minute of the row's scheduled time (its scheduledTime column); never for a row without one.</summary>
        public bool NeedToExecute(DataRow row, DateTime time)
        {
            return row["scheduledTime"] is TimeSpan t && t.Hours == time.Hour && t.Minutes == time.Minute;
        }

        private void LoadParameters() => Logic.LoadParameters(ClientId);

        private static string Setting(string key) => ConfigurationManager.AppSettings[key] ?? "";

        private static bool Flag(string key) => Setting(key).Equals("true", StringComparison.OrdinalIgnoreCase);
    }
}
