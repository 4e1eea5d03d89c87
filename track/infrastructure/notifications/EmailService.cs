using System.Net;
using System.Net.Mail;

namespace track.infrastructure.notifications
{
    /// <summary>The SMTP settings of the parameters.</summary>
    public class SmtpConfig
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public bool Relay { get; set; }
        public bool UseCredentials { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public int Timeout { get; set; }
        public bool SendInHtml { get; set; }
    }

    /// <summary>Sends e-mails through SMTP.</summary>
    public static class EmailService
    {
        /// <summary>Sends the mail to the addresses separated by ';', with the file attached when a path is given.</summary>
        public static void SendEmail(SmtpConfig config, string subject, string body, string addresses, string attachPath)
        {
            // Disposing the message also disposes its attachments, which releases the attached
            // file once the send is done.
            using (var mail = new MailMessage { From = new MailAddress(config.Email, config.Name), Subject = subject, Body = body, IsBodyHtml = config.SendInHtml })
            using (var client = new SmtpClient(config.Server, config.Port) { EnableSsl = config.Ssl, Timeout = config.Timeout })
            {
                foreach (string address in addresses.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    mail.To.Add(address.Trim());
                }
                if (!string.IsNullOrEmpty(attachPath))
                {
                    mail.Attachments.Add(new Attachment(attachPath));
                }
                // Without this flag no credentials are set on the client.
                if (config.UseCredentials)
                {
                    client.Credentials = new NetworkCredential(config.Login, config.Password);
                }
                // The send is synchronous and throws when it fails. Timeout is in milliseconds.
                client.Send(mail);
            }
        }
    }
}
