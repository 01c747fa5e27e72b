/*
 * Partial entity for a legacy user-to-shop row holding the shop's tokens and a nullable Expired
 * flag; validation metadata comes from USER_SHOPMetaData through MetadataType.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Veldeto.Entities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 旧版 User.db 中用户与店铺的关联及授权令牌（表 USER_SHOP）。
    /// </summary>
    [MetadataType(typeof(USER_SHOPMetaData))]
    public partial class USER_SHOP
    {
        public long SHOP_ID { get; set; }

        public long USER_ID { get; set; }

        public Nullable<bool> Expired { get; set; }

        public string SHOP_RefreshToken { get; set; }

        public string SHOP_AccessToken { get; set; }
    }
}
