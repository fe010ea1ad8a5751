/*
 * Runs a fake SMTP server on loopback port 25 and checks what EmailBase.SendEmail delivers to it.
 * ReceiveOneMail is started first so an accept is pending, the send runs through Task.Run so both
 * sides progress at once, and the test then checks the returned envelope, headers and body.
 */
using Dev.Common.Email;
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class EmailTests
    {
        /// <summary>Receives one mail on 127.0.0.1:25 (SmtpClient's port, which EmailBase keeps) and returns its envelope and raw data.</summary>
        static async Task<(string from, string to, string data)> ReceiveOneMail(TcpListener listener)
        {
            // Only one connection is accepted, so a second mail from the client would find no
            // reader.
            using var client = await listener.AcceptTcpClientAsync();
            using var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.ASCII);
            using var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            string from = null, to = null;
            var data = new StringBuilder();
            // The client waits for this greeting before sending any command.
            await writer.WriteLineAsync("220 localhost");
            // Every command gets 250; DATA first gets 354, and its 250 is sent only after the
            // terminating dot line.
            for (string line; (line = await reader.ReadLineAsync()) != null;)
            {
                if (line.StartsWith("MAIL FROM:")) from = line.Substring(10);
                // With several RCPT lines, only the last one is kept.
                if (line.StartsWith("RCPT TO:")) to = line.Substring(8);
                if (line == "DATA")
                {
                    await writer.WriteLineAsync("354 go on");
                    while ((line = await reader.ReadLineAsync()) != ".") data.Append(line).Append("\r\n");
                }
                await writer.WriteLineAsync("250 OK");
                // SmtpClient keeps the connection open after a mail, so the end of the data ends the talk.
                if (line == ".") break;
            }
            return (from, to, data.ToString());
        }

        [Fact]
        public async Task SendEmail_ReachesSmtpServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 25);
            listener.Start();
            try
            {
                // The task is kept unawaited so the listener is already accepting when SendEmail
                // connects.
                var received = ReceiveOneMail(listener);
                await Task.Run(() => EmailBase.SendEmail(
                    new MailInformation { FromAddress = "diary@sender.example", FromDisplayName = "Diary", Subject = "验证码", Body = "<p>123456</p>", ToAddress = "user@mail.example" },
                    new ClientInformation { Host = "127.0.0.1", EnableSsl = false, Account = "diary", Password = "secret" }));
                var (from, to, data) = await received;

                Assert.Equal("<diary@sender.example>", from);
                Assert.Equal("<user@mail.example>", to);
                // The first blank line, CRLF CRLF, separates the headers from the body.
                var headersEnd = data.IndexOf("\r\n\r\n");
                var headers = data.Substring(0, headersEnd);
                // The non-ASCII subject must arrive as a UTF-8 Base64 encoded word, and the
                // expected text is built the same way.
                Assert.Contains("Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("验证码")) + "?=", headers);
                Assert.Contains("Content-Type: text/html; charset=utf-8", headers);
                // Adding 4 skips the blank line, and Trim drops the CRLF left before the dot
                // terminator.
                var body = data.Substring(headersEnd + 4).Trim();
                // The body is decoded only when the transfer encoding is Base64, so a plain-text
                // body also passes.
                if (headers.Contains("Content-Transfer-Encoding: base64"))
                    body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
                Assert.Equal("<p>123456</p>", body);
            }
            finally
            {
                // Stopping the listener frees port 25 even when an assertion fails.
                listener.Stop();
            }
        }
    }
}
