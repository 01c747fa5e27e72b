/*
 * Holds one account's ID, name and password, set once through the constructor; the private setters
 * let nothing outside the class change them.
 */
namespace MS.Qm.SDK.Common
{
    /// <summary>
    /// 调用网关的本软件账号（账号 ID、账号名、密码）
    /// </summary>
    public class UserInfo
    {
        public UserInfo(int accountId, string accountName, string password)
        {
            AccountId = accountId;
            AccountName = accountName;
            Password = password;
        }

        public int AccountId { get; private set; }

        public string AccountName { get; private set; }

        public string Password { get; private set; }
    }
}
