/*
 * Holds a mail server's host, port and whether SSL is used, as plain settable properties.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 邮箱服务器的设置（按邮箱地址自动填写账户时使用）
    /// </summary>
    public class EmailAccountConfig
    {
        public string Host { get; set; }

        public bool IsSSL { get; set; }

        public int Port { get; set; }
    }
}
