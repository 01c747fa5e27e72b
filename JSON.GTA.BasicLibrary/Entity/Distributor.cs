/*
 * Holds the access token, refresh token and user name for one local distribution account,
 * identified by LocalId.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 分销账号的授权令牌（本地账号一条）。
    /// </summary>
    public class Distributor
    {
        public int LocalId { get; set; }

        public string Access_token { get; set; }

        public string Refresh_token { get; set; }

        public string DRPUserName { get; set; }
    }
}
