/*
 * Plain settable data for one message: sender address and name, subject, body and one recipient.
 */
namespace Dev.Common.Email
{
    public class MailInformation
    {
        public string FromAddress { get; set; }
        public string FromDisplayName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string ToAddress { get; set; }
    }
}
