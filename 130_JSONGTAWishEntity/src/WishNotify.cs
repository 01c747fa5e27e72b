/*
 * Holds one platform notice for a Wish shop, with its id, title, message, link and optional
 * creation time.
 */
using System;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 平台通知、公告、违规信息（所属Wish账号）
    /// </summary>
    public class WishNotify
    {
        /// <summary>
        /// The owning shop is fixed at construction. All other fields can be set.
        /// </summary>
        public WishNotify(WishShop shop)
        {
            this.Shop = shop;
        }

        public WishShop Shop { get; private set; }

        public string Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Url { get; set; }

        public DateTime? CreateTime { get; set; }
    }
}
