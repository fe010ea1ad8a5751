/*
 * Plain settable data: a host, an SSL flag, an account and its password.
 */
namespace Dev.Common.Email
{
    public class ClientInformation
    {
        public string Host { get; set; }
        public bool EnableSsl { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
