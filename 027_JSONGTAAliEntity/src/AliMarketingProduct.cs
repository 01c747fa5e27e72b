/*
 * Plain data holder for a product in a marketing listing, with timestamps; its auto-properties
 * raise no change notifications and nothing is validated.
 */
namespace JSON.GTA.Ali.Entity
{
    using System;
    using System.Runtime.CompilerServices;

    public class AliMarketingProduct
    {
        public int ProductID { get; set; }

        public string Title { get; set; }

        public int MarketingID { get; set; }

        public double Price { get; set; }

        public string Url { get; set; }

        public int Uint { get; set; }

        public bool isOnlineDel { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
