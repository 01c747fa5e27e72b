/*
 * Carries the data of one eBay product for the ICrossPlatform contract: listing text, category,
 * prices, bids, timing, quantities, payment, location, and a list of Property entries that map
 * each key to a list of values. Unlike the other entities it raises no change notifications.
 * ShopType is fixed to Ebay, and Image reads the first entry of ImageList.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayProduct : ICrossPlatform
    {
        public ShopType ShopType { get { return ShopType.Ebay; } }

        public ShopType? FromShopType { get; set; }

        /// <summary>
        /// Explicit interface member that shows the nullable enum to the contract as a nullable
        /// int. Null maps to null in both directions, and the cast from int does not check that the
        /// number is a defined ShopType.
        /// </summary>
        int? ICrossPlatform.FromShopType { get { return (int?)FromShopType; } set { FromShopType = (ShopType?)value; } }

        public long ProductID { get; set; }

        public string Subject { get; set; }

        public int CategoryID { get; set; }

        public string CategoryName { get; set; }

        public int SecondaryCategoryID { get; set; }

        /// <summary>
        /// 产品分组
        /// GroupID = *** : 分组
        /// GroupID = 0 : 未分组
        /// GroupID = -1 : 已下载Ebay中在线产品
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// 图片URL图片，图片文件存储到本地图片服务器，上传到官方服务器
        /// OSS全部保存本地OSS文件名
        /// </summary>
        public IList<string> ImageList { get; set; }

        public decimal Price { get; set; }

        public int BidCount { get; set; }

        public string Descrption { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Quantiry { get; set; }

        /// <summary>
        /// 自定义分组字段，用于分组，线下支持
        /// </summary>
        public string ApplicationData { get; set; }

        public decimal BINPrice { get; set; }

        public object HighBidder { get; set; }

        public int QuantitySold { get; set; }

        public ListingTypeCodeType ListType { get; set; }

        public bool BestOfferEnabled { get; set; }

        public int BESTOfferCount { get; set; }

        public string PaypalEmailAddress { get; set; }

        public EbaySiteCodeType Site { get; set; }

        public List<Property> CustomerProperty { get; set; }

        public string Location { get; set; }

        public string[] PayMethod { get; set; }

        public string PostCode { get; set; }

        public object Source { get; set; }

        public string ErrorMessage { get; set; }

        public string Image
        {
            get 
            {
                // A null list and an empty list both give an empty string, so callers always get a
                // non-null string; otherwise the first entry is returned, e.g. ["a.jpg","b.jpg"]
                // gives "a.jpg".
                if (ImageList != null && ImageList.Count > 0)
                {
                    return ImageList[0];
                }
                return string.Empty;
            }
        }

   
        public DateTime UpdateTime { get; set; }

        public string GetProductOnlineId()
        {
            // Returns an empty string whatever ProductID holds.
            return string.Empty;
        }
    }

    /// <summary>
    /// Pairs a key with a list of string values, in the form stored in CustomerProperty.
    /// </summary>
    public class Property
    {
        public string key { get; set; }
        public List<string> value { get; set; }
    }
}
