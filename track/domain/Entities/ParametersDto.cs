using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    /// <summary>The one row of the parameters table: SMTP and the processing switches.</summary>
    [Table("parameters")]
    public class ParametersDto
    {
        [Key]
        public Guid IdParameters { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public bool SmtpSsl { get; set; }
        public bool SmtpRelay { get; set; }
        public bool SmtpUseCredentials { get; set; }
        public string SmtpLogin { get; set; }
        public string SmtpPassword { get; set; }
        public string SmtpEmail { get; set; }
        public string SmtpName { get; set; }
        public int SmtpTimeout { get; set; }
        public bool SendEmailsInHtml { get; set; }
        public bool ShowAbsencesColor { get; set; }
        public bool AutomaticAnalyseMovs { get; set; }
        public int AutomaticallyApproveTaskManagementMovementsAfterXDays { get; set; }
        public bool AutomaticRecalcData { get; set; }
    }
}
