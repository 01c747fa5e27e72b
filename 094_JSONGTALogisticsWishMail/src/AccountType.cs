/*
 * Holds one account's access and refresh tokens, and the constructor also sets the name and
 * selection flag, which are members of the Accounts base.
 */
namespace JSON.GTA.Logistics.WishMail
{
    /// <summary>
    /// 账户类型
    /// </summary>
    public class AccountType : Accounts
    {
        public AccountType(string accessToken, string refreshToken, string name,bool isSelected)
        {
            this.Name = name;
            this.AccessToken = accessToken;
            this.RefreshToken = refreshToken;
            this.IsSelected = isSelected;
        }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
