/*
 * Runs the service's periodic background jobs, each of which catches and logs its own errors
 * except the daily task-approval check. The jobs export per-superior Excel reports and queue them
 * as alert emails, then send due alert emails and SMS within licence quotas. They also poll the
 * SMS gateway for delivery confirmations and replies, and reprocess untreated movements and
 * automatic ins and outs. Most state lives in the database through DbMethods, while quotas come
 * from the licence controller and options from Logic.Parameters. The one field changed here is the
 * next-run time for automatic task approval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using track.application;
using track.application.Helpers;
using track.application.Logic;
using track.application.Reporting;
using track.composition;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;
using track.infrastructure.notifications;
using track.infrastructure.reporting.XtraReports;

namespace time.track
{
    partial class timetrackService
    {
        /// <summary>
        /// Groups the rows of _dtEmployeesReport by superior and builds one report per superior
        /// over a period chosen by the report type. The report is exported to an .xlsx file in
        /// SaveReportsFiles, and an alert email carrying that file is recorded for the superior
        /// and/or a fixed address. Any exception ends the whole run and is logged once at the
        /// bottom.
        /// </summary>
        private void ProcessPDFs()
        {
            try
            {
                // Distinct superior ids, in the order they first appear in the table; each entry
                // produces one report pass.
                List<String> lstSetor = new List<string>();
                // Defaults to 1 (the previous-day period) when the table is empty or the first
                // row's report value cannot be parsed.
                int reportType = 1;

                for (int i = 0; i < _dtEmployeesReport.Rows.Count; i++)
                {
                    // Only the first row's report value sets the type for every superior in this
                    // run.
                    if (i == 0)
                    {
                        try
                        {
                            String rep = _dtEmployeesReport.Rows[i]["report"].ToString();
                            if (rep.EndsWith(";"))
                            {
                                // Strips one trailing semicolon so a value such as "3;" parses as
                                // 3; any other text makes Convert.ToInt32 throw, the error is
                                // logged, and reportType keeps its previous value.
                                rep = rep.Remove(rep.Length - 1);
                            }
                            reportType = Convert.ToInt32(rep);
                        }
                        catch (Exception ex)
                        {
                            AppLog.Log.Error(String.Format("{0} ", UseCloud ? ClientId : ""), ex);
                        }
                    }
                    // Contains is a linear scan, so building the list is quadratic in the row
                    // count; equal ids compare as strings.
                    if (!lstSetor.Contains(_dtEmployeesReport.Rows[i]["idSuperior"].ToString()))
                    {
                        lstSetor.Add(_dtEmployeesReport.Rows[i]["idSuperior"].ToString());
                    }
                }
                
                // Default period is the seven days ending yesterday. For a run on 15 March this
                // gives 8 March 00:00:00 to 14 March 23:59:59.
                DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                startDate = startDate.AddDays(-7);
                DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                endDate = endDate.AddDays(-1);

                // Type 1 or 4 covers yesterday only: on 15 March, 14 March 00:00:00 to 14 March
                // 23:59:59.
                if (reportType == 1 || reportType == 4)
                {
                    startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    startDate = startDate.AddDays(-1);
                    endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                    endDate = endDate.AddDays(-1);
                }
                else if (reportType == 2)
                {
                    // Type 2 recomputes the same seven-day period as the default above.
                    startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    startDate = startDate.AddDays(-7);
                    endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                    endDate = endDate.AddDays(-1);
                }
                else if (reportType == 3)
                {
                    // Type 3 goes back one day and then one month. On 15 March this gives 14
                    // February 00:00:00 to 14 March 23:59:59. AddMonths clamps the day, so 31
                    // March gives 28 or 29 February.
                    startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    startDate = startDate.AddDays(-1).AddMonths(-1);
                    endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                    endDate = endDate.AddDays(-1);
                }

                // These tables are created once and reused for every superior; ConsultData fills
                // them through ref parameters.
                DataTable dtData = new DataTable();
                DataTable dtSec = new DataTable();
                DataTable dtPresence = new DataTable();
                DataTable dtDevice = new DataTable();
                DataTable dtAbsences = new DataTable();
                DataTable dtScheduleTable = new DataTable();
                DataTable dtDataPeriod = new DataTable();
                DataTable dtSecPeriod = new DataTable();
                DataTable dtPresencePeriod = new DataTable();
                DataTable dtDevicePeriod = new DataTable();
                DataTable dtAbsencesPeriod = new DataTable();

                for (int i = 0; i < lstSetor.Count; i++)
                {
                    try
                    {
                        // Pauses one second before each superior. Each pass therefore builds its
                        // file name at least one second after the previous pass, so the
                        // second-resolution timestamps in the names differ.
                        Thread.Sleep(1000);
                    }
                    catch { }

                    // Only these two tables are emptied here; the rows they get for this superior
                    // come from the following ConsultData call.
                    dtData.Rows.Clear();
                    dtScheduleTable.Rows.Clear();
                    // Picks this superior's employee rows. The id is placed between single quotes
                    // in the filter expression, and the match is never empty because the id was
                    // taken from this same table.
                    DataRow[] drSetor = _dtEmployeesReport.Select(String.Format("idSuperior = '{0}' ", lstSetor[i]));
                    ArrayList employeesIds = new ArrayList();
                    for (int j = 0; j < drSetor.Length; j++)
                    {
                        employeesIds.Add(drSetor[j]["idEmployees"].ToString());
                    }

                    AppLog.Log.Debug(String.Format("{0} Process report {1}, on dates {2} and {3} to superior {4} ", UseCloud ? ClientId : "", reportType, DateTimeHelper.DateTimeToString(startDate), DateTimeHelper.DateTimeToString(endDate), lstSetor[i]));

                    // Loads attendance data for this superior's employees over the chosen period
                    // into the ref tables. The absence-colour option comes from the loaded
                    // parameters, and every other flag is passed as false.
                    logicReportGeneral.ConsultData(Logic, employeesIds, startDate, endDate, Logic.Parameters.ParametersDto.ShowAbsencesColor, false, false, false, false, false, ref dtData, ref dtSec, ref dtPresence, ref dtDevice, ref dtAbsences, ref dtScheduleTable, ref dtDataPeriod, ref dtSecPeriod, ref dtPresencePeriod, ref dtDevicePeriod, ref dtAbsencesPeriod, false, false, false, false, false, false, false, false);

                    // The report works on copies, so sorting and swapping tables below do not
                    // alter the tables that ConsultData refills on the next pass.
                    DataTable dtD = dtData.Copy();
                    DataTable dtScheduleTableCopy = dtScheduleTable.Copy();

                    // Types 1 to 3 report from dtData with dtScheduleTable. Type 4 reports from
                    // the absences table paired with dtDevicePeriod. Any other type falls through
                    // and keeps dtData.
                    switch (reportType)
                    {
                        case 1:
                        case 2:
                        case 3:
                            break;
                        case 4:
                            dtD = dtAbsences.Copy();
                            dtScheduleTableCopy = dtDevicePeriod.Copy();
                            break;
                    }

                    // Nothing is exported or emailed for a superior unless both the data table and
                    // its paired table have rows.
                    if (dtD.Rows.Count > 0 && dtScheduleTableCopy.Rows.Count > 0)
                    {
                        AppLog.Log.Debug(String.Format("{0} Report has data to process", UseCloud ? ClientId : ""));
                        EmplDayResumeMovsXtraReport report = new EmplDayResumeMovsXtraReport(Logic);
                        DataView dv = dtD.DefaultView;
                        // Sorts rows by the number column ascending; ToTable materialises that
                        // order, because the report receives a table and not the view.
                        dv.Sort = "number asc";
                        dtD = dv.ToTable();
                        report.addData(dtScheduleTableCopy, dtD.Copy(), startDate, endDate, "", false);

                        AppLog.Log.Debug(String.Format("{0} Save file to folder {1} ", UseCloud ? ClientId : "", SaveReportsFiles));

                        // An empty SaveReportsFiles skips both the file export and the email for
                        // every superior.
                        if (SaveReportsFiles != "")
                        {
                            // Builds a name such as Relatorio_20240315_063000.xlsx, with a
                            // backslash inserted between the folder and the name.
                            String filePath = SaveReportsFiles + "\\Relatorio_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
                            report.ExportToXlsx(filePath);

                            // The subject, body, recipients and alert id all come from the
                            // superior group's first row, so they are assumed to be the same on
                            // every row of the group.
                            String subject = drSetor[0]["superiorSubjectTemplate"].ToString();
                            String body = drSetor[0]["superiorBodyTemplate"].ToString();
                            String emailsSend = "";

                            // When sendToSuperior is set, the superior is looked up as an employee
                            // by the superior id to find an address.
                            if (Convert.ToBoolean(drSetor[0]["sendToSuperior"]))
                            {
                                AppLog.Log.Debug(String.Format("{0} Need to send to superior ", UseCloud ? ClientId : ""));

                                DataTable dtEmpl = DbMethods.getEmployee(lstSetor[i], true);
                                if (dtEmpl != null && dtEmpl.Rows.Count > 0)
                                {
                                    String emailEmpl = dtEmpl.Rows[0]["companyEmail"].ToString();
                                    // Falls back to the personal email when the company email is
                                    // empty or under six characters long. The result is used only
                                    // if it is at least six characters; otherwise the superior is
                                    // skipped.
                                    if (emailEmpl == "" || emailEmpl.Length < 6)
                                    {
                                        emailEmpl = dtEmpl.Rows[0]["personalEmail"].ToString();
                                    }
                                    
                                    if (emailEmpl != "" && emailEmpl.Length >= 6)
                                    {
                                        emailsSend += emailEmpl + ";";
                                    }
                                }
                            }

                            if (drSetor[0]["sendToSpecificEmail"].ToString() != "")
                            {
                                emailsSend += drSetor[0]["sendToSpecificEmail"] + ";";
                            }

                            AppLog.Log.Debug(String.Format("{0} Emails to send: {1} ", UseCloud ? ClientId : "", emailsSend));

                            // With no recipients, the exported file is still written but no email
                            // record is added.
                            if (emailsSend != "")
                            {
                                // Records the email with the exported file as its attachment path
                                // instead of sending it here.
                                DbMethods.AddAlertsEmail(drSetor[0]["idEmployeesAlerts"].ToString(), emailsSend, subject, body, filePath, false, false, false);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                AppLog.Log.Error(String.Format("{0} Error in worker send email: ", UseCloud ? ClientId : ""), ex);
            }
        }

        /// <summary>
        /// Walks the pending alert emails and sends each one that is due. The SMTP settings are
        /// rebuilt from the loaded parameters for each email, and each due row is then marked with
        /// the current time.
        /// </summary>
        private void CheckEmails()
        {
            try
            {
                DataTable dt = DbMethods.getEmailsToSend();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    bool needtosend = false;

                    // Rows flagged onlySendOnScheduledTime are decided solely by NeedToExecute for
                    // the current time, ignoring the 08:00 rule below.
                    bool onlyonsetemailtime = Convert.ToBoolean(dt.Rows[i]["onlySendOnScheduledTime"]);

                    if (onlyonsetemailtime)
                    {
                        needtosend = NeedToExecute(dt.Rows[i], DateTime.Now);
                    }
                    else if (DateTime.Now.Hour >= 8)
                    {
                        needtosend = true;
                    }
                    else
                    {
                        try
                        {
                            // Compares the row's type id as text against each listed identifier. A
                            // match on any one of these thirteen types allows sending before
                            // 08:00.
                            if (dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeAccessOnUnauthorizedDoors.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeVisitorRegister.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateLate.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeNetworkFailure.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeTemperature.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeReportsAvailaible.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateWhenMovementsOutsideSchedule.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateWhenMissingMovementsOnSchedule.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeDocumentsEnding.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypePackageHoursAvailable.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeDocumentsNotFilled.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeInfoOfSchedule.ToString()
                                || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeEntryExitDependencies.ToString())
                            {
                                needtosend = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            AppLog.Log.Error(String.Format("{0} ", UseCloud ? ClientId : ""), ex);
                        }
                    }

                    if (needtosend)
                    {

                        bool needtoUpdate = true;

                        // When attachment emails are disabled, a row with an attachment path is
                        // not sent. It still reaches UpdateAlertsEmail below.
                        if (!SendAttachEmails)
                        {
                            if (dt.Rows[i]["attachPath"].ToString() != "")
                            {
                                needtoUpdate = false;
                            }
                        }


                        if (needtoUpdate)
                        {
                            AppLog.Log.Debug(String.Format("{0} SendEmail", UseCloud ? ClientId : ""));

                            SmtpConfig smtpConfig = new SmtpConfig() {
                                Server = Logic.Parameters.ParametersDto.SmtpServer,
                                Port = Logic.Parameters.ParametersDto.SmtpPort,
                                Ssl = Logic.Parameters.ParametersDto.SmtpSsl,
                                Relay = Logic.Parameters.ParametersDto.SmtpRelay,
                                UseCredentials = Logic.Parameters.ParametersDto.SmtpUseCredentials,
                                Login = Logic.Parameters.ParametersDto.SmtpLogin,
                                Password = Logic.Parameters.ParametersDto.SmtpPassword,
                                Email = Logic.Parameters.ParametersDto.SmtpEmail,
                                Name = Logic.Parameters.ParametersDto.SmtpName,
                                Timeout = Logic.Parameters.ParametersDto.SmtpTimeout,
                                SendInHtml = Logic.Parameters.ParametersDto.SendEmailsInHtml
                            };


                            // The attachment path is passed even when empty. The send result is
                            // not checked here.
                            EmailService.SendEmail(smtpConfig,
                                                  dt.Rows[i]["subjecToSend"].ToString(),
                                                  dt.Rows[i]["bodyToSend"].ToString(),
                                                  dt.Rows[i]["emailsToSend"].ToString(),
                                                  dt.Rows[i]["attachPath"].ToString());

                        }

                        // Runs for every due row, whether the send step was skipped or attempted.
                        DbMethods.UpdateAlertsEmail(dt.Rows[i]["idAlertsEmail"].ToString(), DateTime.Now);
                    }
                }
            } catch (Exception ex) {
                AppLog.Log.Error((UseCloud ? ClientId : "") + " Error sendEmails: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Sends queued alert SMS, then records delivery confirmations for manual and alert SMS. It
        /// then sends queued manual SMS and finally stores replies to manual SMS. An exception at
        /// any step skips all later steps until the next call.
        /// </summary>
        private void CheckSMS() {
            // Holds the gateway id of the most recent successful send; only the manual SMS branch
            // stores it.
            int idSMS = 0;

            try
            {
                DataTable dt = DbMethods.GetSMSToSend();
                global::time.track.framework.Licence licenceControler;
                global::track.application.Logic.Version licence;

                if (dt != null && dt.Rows.Count > 0)
                {

                    // The licence is read, refreshed from the executable's folder and read again
                    // when the refresh reports a change. This happens only when alert SMS are
                    // waiting, so NumberSms reflects the latest licence file.
                    licenceControler = new global::time.track.framework.Licence();
                    licence = licenceControler.GetLicenceInfo("Service");

                    if (licenceControler.UpdateLicence(GetCurrentDirectory()))
                    { 
                        AppLog.Log.Debug(String.Format("{0} licence updated", UseCloud ? ClientId : ""));
                        licence = licenceControler.GetLicenceInfo("Service");
                    }

                    AppLog.Log.Debug(String.Format("{0} numberOfSMS available: {1}", UseCloud ? ClientId : "", licenceControler.NumberSms));

                    if (UseCloud)
                    {
                        // In cloud mode, the client's cloud licence is also loaded, which supplies
                        // the separate NumberSMSCloud quota checked below.
                        licence = licenceControler.GetLicenceInfoCloud(ClientId, Logic, "Service");                        
                        AppLog.Log.Debug(String.Format("{0} numberOfSMS CLOUD available: {1}", UseCloud ? ClientId : "", licenceControler.NumberSMSCloud));
                    }



                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        bool needtosend = false;
                        // The sent total is read again for every row, so sends earlier in this
                        // loop count against the quota. For example, with NumberSms 100 and 99
                        // already sent, one more goes out and the remaining rows are then deleted.
                        int totSMSSended = DbMethods.GetTotalOfSMSSended();

                        if (totSMSSended >= licenceControler.NumberSms)
                        {
                            AppLog.Log.Debug(String.Format("{0} No SMS from licence available", UseCloud ? ClientId : ""));

                            // A queued alert that exceeds the quota is deleted rather than kept
                            // for later, so it is never sent.
                            DbMethods.DeleteAlertsSMS(dt.Rows[i]["idAlertsSMS"].ToString());
                            continue;
                        }

                        // Cloud clients must also stay under the cloud quota, and the same sent
                        // total is compared against both limits.
                        if (UseCloud && totSMSSended >= licenceControler.NumberSMSCloud)
                        {
                            AppLog.Log.Debug(String.Format("{0} No SMS from CLOUD available", UseCloud ? ClientId : ""));

                            DbMethods.DeleteAlertsSMS(dt.Rows[i]["idAlertsSMS"].ToString());
                            continue;
                        }

                        // Same time rule as emails: send from 08:00 on, and before 08:00 only for
                        // the same thirteen immediate alert types.
                        if (DateTime.Now.Hour >= 8)
                        {
                            needtosend = true;
                        }
                        else
                        {
                            try
                            {
                                if (dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeAccessOnUnauthorizedDoors.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeVisitorRegister.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateLate.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeNetworkFailure.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeTemperature.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateWhenMovementsOutsideSchedule.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeImmediateWhenMissingMovementsOnSchedule.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeDocumentsEnding.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypePackageHoursAvailable.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeReportsAvailaible.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeDocumentsNotFilled.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeInfoOfSchedule.ToString()
                                    || dt.Rows[i]["idAlertType"].ToString() == AppIdentifiers.idAlertsTypeEntryExitDependencies.ToString())
                                {
                                    needtosend = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                AppLog.Log.Error(String.Format("{0} ", UseCloud ? ClientId : ""), ex);
                            }
                        }

                        if (needtosend)
                        {
                            AppLog.Log.Debug(String.Format("{0} SendSMS", UseCloud ? ClientId : ""));

                            // Only a successful gateway send records the message against the
                            // licence and stamps the alert as sent. A failed send leaves the row
                            // queued for the next call.
                            if (SmsService.SendSMS(SmsBaseUrl,
                                                  dt.Rows[i]["numberToSend"].ToString(),
                                                  dt.Rows[i]["messageToSend"].ToString(), ClientSMS, ref idSMS)) { 
                                Licence.AddMessage("time Alert SMS", dt.Rows[i]["numberToSend"].ToString(), dt.Rows[i]["messageToSend"].ToString(), ClientSMS);
                                DbMethods.UpdateAlertsSMS(dt.Rows[i]["idAlertsSMS"].ToString(), DateTime.Now);
                            }
                        }
                    }
                }

                // For manual SMS awaiting confirmation, asks the gateway about each stored message
                // id. The delivery date is recorded only once the gateway reports one; otherwise
                // the row stays pending.
                dt = DbMethods.GetManualSMSPendingConfirmation();
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        SmsService.SmsMessageOut smsOut = SmsService.GetMessageOut(SmsBaseUrl, Convert.ToInt32(dt.Rows[i]["id"]));
                        if (smsOut.dateSend.HasValue)
                        {
                            DbMethods.UpdateManualSMSConfirmation(dt.Rows[i]["idManualSMS"].ToString(), smsOut.dateSend.Value);
                        }
                    }
                }

                // Same confirmation polling for alert SMS, keyed by the gateway id in each row's
                // id column.
                dt = DbMethods.GetAlertsSMSPendingConfirmation();
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        SmsService.SmsMessageOut smsOut = SmsService.GetMessageOut(SmsBaseUrl, Convert.ToInt32(dt.Rows[i]["id"]));
                        if (smsOut.dateSend.HasValue)
                        {
                            DbMethods.UpdateAlertsSMSConfirmation(dt.Rows[i]["idAlertsSMS"].ToString(), smsOut.dateSend.Value);
                        }
                    }
                }

                // Manual SMS use the same licence refresh and the same per-message quota checks as
                // alert SMS, but they have no time-of-day rule.
                dt = DbMethods.GetManualSMSToSend();

                if (dt != null && dt.Rows.Count > 0)
                {
                    licenceControler = new global::time.track.framework.Licence();
                    licence = licenceControler.GetLicenceInfo("Service");

                    if (licenceControler.UpdateLicence(GetCurrentDirectory()))
                    {
                        AppLog.Log.Debug(String.Format("{0} licence updated", UseCloud ? ClientId : ""));
                        licence = licenceControler.GetLicenceInfo("Service");
                    }

                    AppLog.Log.Debug(String.Format("{0} numberOfSMS available: {1}", UseCloud ? ClientId : "", licenceControler.NumberSms));

                    if (UseCloud)
                    {
                        licence = licenceControler.GetLicenceInfoCloud(ClientId, Logic, "Service");
                        AppLog.Log.Debug(String.Format("{0} numberOfSMS CLOUD available: {1}", UseCloud ? ClientId : "", licenceControler.NumberSMSCloud));
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int totSMSSended = DbMethods.GetTotalOfSMSSended();
                        if (totSMSSended >= licenceControler.NumberSms)
                        {
                            AppLog.Log.Debug(String.Format("{0} No SMS from licence available", UseCloud ? ClientId : ""));

                            DbMethods.DeleteManualSMS(dt.Rows[i]["idManualSMS"].ToString());
                            continue;
                        }

                        if (UseCloud && totSMSSended >= licenceControler.NumberSMSCloud)
                        {
                            AppLog.Log.Debug(String.Format("{0} No SMS from CLOUD available", UseCloud ? ClientId : ""));

                            DbMethods.DeleteManualSMS(dt.Rows[i]["idManualSMS"].ToString());
                            continue;
                        }

                        AppLog.Log.Debug(String.Format("{0} Send manual SMS", UseCloud ? ClientId : ""));
                        // On success the gateway id returned in idSMS is saved with the manual
                        // SMS, which the confirmation polling above later uses.
                        if (SmsService.SendSMS(SmsBaseUrl, dt.Rows[i]["number"].ToString(), dt.Rows[i]["message"].ToString(), ClientSMS, ref idSMS)) { 
                            Licence.AddMessage("time Manual SMS", dt.Rows[i]["number"].ToString(), dt.Rows[i]["message"].ToString(), ClientSMS);
                            DbMethods.UpdateManualSMS(dt.Rows[i]["idManualSMS"].ToString(), DateTime.Now, idSMS); 
                        }
                    }
                }

                // Incoming SMS are matched to a manual SMS by phone number, and only the first
                // matching row takes the reply.
                if (ProccessReceivedSMS) { 
                    List<SmsService.SmsMessageIn> lstSMSInMessages = SmsService.GetMessagesIn(SmsBaseUrl);
                    foreach (SmsService.SmsMessageIn smsIn in lstSMSInMessages)
                    { 
                        DataTable dtSMS = DbMethods.GetManualSMSByNumber(smsIn.number);
                        if (dtSMS != null && dtSMS.Rows.Count > 0)
                        {
                            // Stores the reply and then marks the gateway message as processed for
                            // this client, so it is not fetched again. A missing createdAt throws
                            // here and ends the run.
                            DbMethods.AddManualSMSResponses(dtSMS.Rows[0]["idManualSMS"].ToString(), smsIn.number, smsIn.message, smsIn.createdAt.Value);
                            smsIn.dateProcessed = DateTime.Now;
                            smsIn.client = ClientSMS;
                            SmsService.UpdateMessageIn(SmsBaseUrl, smsIn);
                        }
                        else
                        {
                            // Unmatched replies from today stay unprocessed in case a matching
                            // manual SMS appears later. Unmatched replies from earlier days are
                            // marked processed without being stored.
                            if (smsIn.createdAt.Value < DateTime.Now.Date)
                            {
                                smsIn.dateProcessed = DateTime.Now;
                                smsIn.client = ClientSMS;
                                SmsService.UpdateMessageIn(SmsBaseUrl, smsIn);
                            }
                        }
                    }
                }
            }
            catch (Exception ex){
                AppLog.Log.Error(String.Format("{0} Error sendSMS: {1}", UseCloud ? ClientId : "", ex.Message), ex);
            }

        }

        /// <summary>
        /// Returns the folder holding the executing assembly with a trailing backslash, for example
        /// "C:\svc" becomes "C:\svc\". The licence refresh reads from this folder.
        /// </summary>
        public static String GetCurrentDirectory()
        {
            String currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!(currentPath.EndsWith("\\")))
            {
                currentPath += "\\";
            }

            return currentPath;
        }

        private void CheckEmployeesDeleted()
        {
            
            try
            {
                if (NeedToProcessEmployeesDeleted)
                {
                  
                    // Runs when called between 00:00 and 00:05 inclusive. Every call in that
                    // window repeats the update, so the number of runs per night depends on the
                    // caller's interval.
                    if (DateTime.Now.Hour == 0 && DateTime.Now.Minute <= 5)
                    {
                        DbMethods.UpdateInactiveUsersInAccess();
                    }
                } 
            }
            catch (Exception ex)
            {
                AppLog.Log.Error((UseCloud ? ClientId : "") + " Error update employees deleted: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reprocesses movements still marked as untreated, then sets each one's approval level to
        /// 1.
        /// </summary>
        private void CheckNotTratedMovements() {
             
            try
            {
                if (NeedToProcessNotTratedMoviments)
                {

                    DataTable dt = DbMethods.GetMovimentsNotTrated();

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        AppLog.Log.Info((UseCloud ? ClientId : "") + " Moviments not trated: " + dt.Rows.Count);

                        // Reloads parameters once before the loop, so AutomaticAnalyseMovs and the
                        // other settings used below are current.
                        LoadParameters();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (Logic.Parameters.ParametersDto.AutomaticAnalyseMovs)
                            {
                                // Movements not manually classified are fed back through
                                // NewMoviment as if newly read from the device. Manually
                                // classified ones only have their parameters rechecked, with their
                                // coordinates passed as text.
                                if (!Convert.ToBoolean(dt.Rows[i]["manualyClassified"]))
                                {
                                    Logic.Core.NewMoviment(
                                                            dt.Rows[i]["device"].ToString(),
                                                            0,
                                                            Convert.ToDateTime(dt.Rows[i]["date"]),
                                                            Convert.ToInt32(dt.Rows[i]["number"]),
                                                            0, false,
                                                            dt.Rows[i]["workCode"].ToString(), true, -1,
                                                            dt.Rows[i]["idEmployee"].ToString(),
                                                            dt.Rows[i]["name"].ToString());
                                }
                                else
                                {
                                    Logic.Core.CheckMovementsParameters(
                                                            dt.Rows[i]["idEmployee"].ToString(),
                                                            dt.Rows[i]["workCode"].ToString(),
                                                            Convert.ToDateTime(dt.Rows[i]["date"]),
                                                            dt.Rows[i]["device"].ToString(),
                                                            dt.Rows[i]["latitude"].ToString(),
                                                            dt.Rows[i]["longitude"].ToString(),
                                                            null,
                                                            true);
                                }
                            }

                            // Runs for every row, whether or not automatic analysis is on. A
                            // malformed id makes Guid.Parse throw, which skips the remaining rows
                            // until the next call.
                            Guid idMov = Guid.Parse(dt.Rows[i]["idMoviments"].ToString());
                            MovementDto movement = Logic.CrudService.Get<MovementDto>(idMov);
                            if (movement != null)
                            {
                                // Approval level 1 is set only when the movement still exists.
                                movement.AprovmentLevel = 1;
                                Logic.CrudService.Update<MovementDto>(movement);
                            }
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                AppLog.Log.Error((UseCloud ? ClientId : "") + " Error need to process not trated moviments: " + ex.Message, ex);
            }
        }        

        private void CheckAutomaticInsOuts()
        {
            try
            {
                // Runs only from 03:00 to 07:59, since hours 3 through 7 pass the check.
                if (DateTime.Now.Hour > 2 && DateTime.Now.Hour < 8)
                {
                    bool needtoprocess = true;

                    // In cloud demo mode processing stops once the movement count exceeds the demo
                    // limit. A count of -1 is treated as unknown and does not block processing.
                    if (this.UseCloud && Licence.CloudDemo)
                    {
                        int movsCounted = DbMethods.getMovimentsCount();
                        if (movsCounted != -1)
                        {
                            if (movsCounted > Licence.CloudDemoMovsLimit)
                            {
                                AppLog.Log.Warn("Service in cloud demo mode, movement limit reached: " + Licence.CloudDemoMovsLimit);
                                needtoprocess = false;
                            }
                        }
                    }
                    if (needtoprocess)
                    {
                        Logic.Core.CheckAutomaticInsOuts();
                    }
                }

            }
            catch (Exception ex)
            {
                AppLog.Log.Error((UseCloud ? ClientId : "") + " Error process automatic ins and outs files: " + ex.Message, ex);
            }
        }

        private void CheckNotTratedTaskMovements()
        {

            try
            {
                if (NeedToProcessNotTratedTaskMoviments)
                {
                    // Parameters are reloaded before each run so processTaskMoviments sees the
                    // current settings.
                    LoadParameters();
                    Logic.Core.processTaskMoviments();
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error((UseCloud ? ClientId : "") + " Error need to process not trated moviments: " + ex.Message, ex);
            }
        }


        

        /// <summary>
        /// Auto-approves task-management movements older than the configured number of days, at
        /// most once per day. There is no try/catch here, so exceptions reach the caller, and the
        /// next-run time is not advanced and the check retries on the next call.
        /// </summary>
        private void CheckAutomaticalyAppovedTaskMovements() {

            // The field holds the earliest time the next run may start; after a run it is set to
            // the following midnight.
            if (this.lastApproveTaskManagementMovementsAfterXDays < DateTime.Now)
            { 
            
                this.Logic.LoadParameters("");
                

                // A setting of 0 or less disables approval, but the next-run time below is still
                // advanced.
                if (Logic.Parameters.ParametersDto.AutomaticallyApproveTaskManagementMovementsAfterXDays > 0)
                {
                    // Uses a cutoff of today's midnight minus X days. With X = 3 on 10 March the
                    // cutoff is 7 March 00:00, and the query selects by that date.
                    DataTable dt = DbMethods.GetTaskManagementMovementsToApprove("", DateTime.Now.Date.AddDays(-Logic.Parameters.ParametersDto.AutomaticallyApproveTaskManagementMovementsAfterXDays));
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach(DataRow row in dt.Rows)
                        {
                            // Each movement is loaded by id and saved with Approved set. Ids that
                            // no longer resolve are skipped.
                            var movement = Logic.CrudService.Get<MovementDto>(Guid.Parse(row["idMoviments"].ToString()));
                            if (movement != null)
                            {
                                movement.Approved = true;
                                Logic.CrudService.Update<MovementDto>(movement);
                            }
                        }
                    }
                }

                // Sets the next run to tomorrow at 00:00, so later calls today do nothing.
                this.lastApproveTaskManagementMovementsAfterXDays = DateTime.Now.AddDays(1).Date;
            }
        }
    }
}
