/*
 * Keeps one shared list of shipping services on top of BasicDataBLL, under the "Logistics" key.
 * The services marked checked are exposed as ShowDatas. Carriers are queried through the order
 * API, and carrier codes are mapped to tracking logistics types. GetOnlineList hands back the data
 * already held, so no online fetch happens through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using JSON.Trackers.Entity;

namespace JSON.GTA.Wish.BLL
{
    public class ShippingTypeBLL : BasicDataBLL<WishShippingService>
    {
        private OrderAPI orderAPI;
        private ShippingTypeBLL() : base("Logistics")
        {
            DatasChanged += this.ShippingTypeBLL_DatasChanged;
            orderAPI = new OrderAPI();
        }

        /// <summary>
        /// Whenever the base data changes, announces ShowDatas as changed so bindings re-read the
        /// checked services.
        /// </summary>
        private void ShippingTypeBLL_DatasChanged(object sender, EventArgs e)
        {
            var datas = _instance.Datas;
            this.OnPropertyChanged("ShowDatas");
        }

        /// <summary>
        /// With the private constructor, this is the only instance.
        /// </summary>
        static readonly ShippingTypeBLL _instance = new ShippingTypeBLL();

        public static ShippingTypeBLL Instance
        {
            get { return _instance; }
        }

        public WishShippingService[] ShowDatas
        {
            get
            {
                return
                    _instance.Datas.Where(s => s.IsCheck)
                        .ToArray();
            }
        }

        /// <summary>
        /// Returns a copy of the current data instead of contacting any service.
        /// </summary>
        protected override WishShippingService[] GetOnlineList(OnlineShop currentShop)
        {
            return _instance.Datas.ToArray();
        }

        public List<WishShippingService> GetShippingCarriers(WishShop shop)
        {
            return orderAPI.GetShippingCarriers(shop);
        }

        /// <summary>
        /// 转换为跟踪号物流类型
        /// </summary>
        /// <param name="logistics">物流名称</param>
        /// <param name="type">物流跟踪类型</param>
        /// <returns></returns>
        public static bool TryGetLogisticsType(string logistics, out LogisticsType type)
        {
            // Returns false only for null or blank input. Any other name returns true, and names
            // not listed map to Other. Matching is case-sensitive, so "fedex" gives Other. ARAMEX
            // is mapped to UPS as well.
            if (!string.IsNullOrWhiteSpace(logistics))
            {
                switch (logistics)
                {
                    case "FEDEX_IE":
                    case "FEDEX":
                        type = LogisticsType.Fedex;
                        return true;
                    case "TNT":
                        type = LogisticsType.TNT;
                        return true;
                    case "DHL":
                        type = LogisticsType.DHL;
                        return true;
                    case "UPS":
                    case "UPSE":
                        type = LogisticsType.UPS;
                        return true;
                    case "ARAMEX":
                        type = LogisticsType.UPS;
                        return true;
                    default:
                        type = LogisticsType.Other;
                        return true;
                }
            }
            type = LogisticsType.Other;
            return false;
        }
    }
}
