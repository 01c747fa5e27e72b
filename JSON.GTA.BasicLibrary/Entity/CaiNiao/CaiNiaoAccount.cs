/*
 * Authorization record for a CaiNiao cloud printing account: granting shop, account, API id,
 * access token and an optional expiry date.
 */
using System;

namespace JSON.GTA.Entity.CaiNiao
{
    /// <summary>
    /// 菜鸟云打印的授权账号。
    /// </summary>
    public class CaiNiaoAccount
    {
        /// <summary>
        /// 授权方（店铺）
        /// </summary>
        public string GrantBy { get; set; }

        public string CnAccount { get; set; }

        public string ApiId { get; set; }

        public DateTime? ExpireDate { get; set; }

        public string AccessToken { get; set; }
    }
}
