/*
 * Sends one mail per call over SMTP from a single account. The constructor keeps host, port, SSL
 * flag, address and password. Send builds a message from that address to one recipient, logs in
 * with the same address and password, and disposes both message and client.
 */
using System.Net;
using System.Net.Mail;

namespace JSON.Email
{
    /// <summary>
    /// 用一个邮箱账户经 SMTP 发信
    /// </summary>
    public class Sender
    {
        private readonly string _host;
        private readonly string _displayName;
        private readonly string _email;
        private readonly string _password;
        private readonly bool _isSSL;
        private readonly int _port;

        public Sender(string host, string displayName, string email, string password, bool isSSL, int port)
        {
            _host = host;
            _displayName = displayName;
            _email = email;
            _password = password;
            _isSSL = isSSL;
            _port = port;
        }

        /// <summary>
        /// 发送邮件，失败时抛出 SmtpException
        /// </summary>
        public void Send(string to, string subject, string body, bool isBodyHtml)
        {
            // MailAddress throws for a null, empty or malformed recipient before any connection is
            // made.
            using (var message = new MailMessage(new MailAddress(_email, _displayName), new MailAddress(to)))
            using (var client = new SmtpClient(_host, _port))
            {
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = isBodyHtml;
                client.EnableSsl = _isSSL;
                client.Credentials = new NetworkCredential(_email, _password);
                client.Send(message);
            }
        }
    }
}
