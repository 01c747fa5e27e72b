/*
 * Plain row for an account remembered on this machine, holding its member id, last shop and
 * optional last login time.
 */
using System;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 本机登录过的账号（User.db 的 LocalAccounts 表）。
    /// </summary>
    public class LocalAccount
    {
        public int LocalId { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// 未记住密码时为空
        /// </summary>
        public string AccountPassword { get; set; }

        public int LastShopId { get; set; }

        public int MemberId { get; set; }

        public DateTime? LastLoginTime { get; set; }
    }
}
