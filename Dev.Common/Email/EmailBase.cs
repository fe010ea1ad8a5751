/*
 * Sends one HTML email synchronously over SMTP. The message comes from MailInformation and the
 * client from ClientInformation, and both are disposed when the method returns.
 */
using System.Text;
using System.Net.Mail;
using System.Net;

namespace Dev.Common.Email
{
    public class EmailBase
    {
        public static void SendEmail(MailInformation mailInformation, ClientInformation clientInformation)
        {
            using var mailMessage = new MailMessage
            {
                From = new MailAddress(mailInformation.FromAddress, mailInformation.FromDisplayName),
                Subject = mailInformation.Subject,
                SubjectEncoding = Encoding.UTF8,
                Body = mailInformation.Body,
                BodyEncoding = Encoding.UTF8,
                IsBodyHtml = true,
            };

            // Add with a string accepts a comma-separated list, so ToAddress may name several
            // recipients.
            mailMessage.To.Add(mailInformation.ToAddress);

            // Port is not set, so the client's default port applies.
            using var smtpClient = new SmtpClient
            {
                Host = clientInformation.Host,
                EnableSsl = clientInformation.EnableSsl,
                Credentials = new NetworkCredential(clientInformation.Account, clientInformation.Password)
            };
            // Blocks until sent. SMTP or authentication failures propagate to the caller because
            // nothing is caught.
            smtpClient.Send(mailMessage);
        }
    }
}
