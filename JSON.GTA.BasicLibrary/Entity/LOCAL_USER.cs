/*
 * Legacy local user row. Its data-annotation metadata comes from LOCAL_USERMetaData through the
 * MetadataType attribute, and the class is partial, so other parts can add members.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Veldeto.Entities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 旧版 User.db 的本地用户（表 LOCAL_USER）。
    /// </summary>
    [MetadataType(typeof(LOCAL_USERMetaData))]
    public partial class LOCAL_USER
    {
        public long USER_ID { get; set; }

        public string USER_NAME { get; set; }

        public string USER_PASSWORD { get; set; }

        public Nullable<long> LAST_SHOP_ID { get; set; }

        /// <summary>
        /// This is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LAST_LOGIN_TIME { get; set; }

        public int MemberId { get; set; }

        public string SecondaryPassword { get; set; }

        public bool IsSupportVeltarix { get; set; }

        public string Phone { get; set; }

        public string QQ { get; set; }

        public string Address { get; set; }
    }
}
