/*
 * Pairs one account name with whether that account logs in automatically.
 */
namespace JSON.GTA.BLL
{
    /// <summary>
    /// Settings\AutomaticLogin.txt 中一个账户是否自动登录
    /// </summary>
    public class UserIsAutomaticLogin
    {
        public string AccountName { get; set; }

        public bool AutomaticLogin { get; set; }
    }
}
