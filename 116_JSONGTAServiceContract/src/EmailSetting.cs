/*
 * Host, port and SSL flag returned by IEmail.GetSetting. The constructor stores its arguments
 * without checks, and callers cannot change them afterwards.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class EmailSetting
    {
        [DataMember]
        public string Host { get; private set; }

        [DataMember]
        public int Port { get; private set; }

        [DataMember]
        public bool IsSSL { get; private set; }

        public EmailSetting(string host, int port, bool isSSL)
        {
            Host = host;
            Port = port;
            IsSSL = isSSL;
        }
    }
}
