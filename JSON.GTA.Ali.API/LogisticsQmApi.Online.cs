using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 一个线上物流订单（平台的物流订单号）的当前信息：交易订单、运单号（未分配时为空）、物流服务与渠道；
        /// 平台没有这个物流订单时为空。
        /// </summary>
        LogisticsSubmitResult GetOnlineLogisticsInfo(OnlineShop shop, long onlineLogisticsId);

        /// <summary>
        /// 仓库支持的国内快递公司（国内段）
        /// </summary>
        List<JSON.GTA.Entity.Warehouse.WlbDomesticLogistics> QureyWlbDomesticLogisticsCompany(OnlineShop shop);
    }

    public partial class LogisticsQmApi
    {
        public LogisticsSubmitResult GetOnlineLogisticsInfo(OnlineShop shop, long onlineLogisticsId)
        {
            JObject json = Call(shop, "api.getOnlineLogisticsInfo", Params("onlineLogisticsId", onlineLogisticsId));
            return Items(json, "result_list").Select(l => new LogisticsSubmitResult(true, null)
            {
                InsideNo = Str(l, "logistics_order_id"),
                TradeOrderId = Long(l, "trade_order_id"),
                TrackingNo = string.IsNullOrWhiteSpace(Str(l, "international_logistics_num")) ? null : Str(l, "international_logistics_num"),
                ChannelName = Str(l, "international_logistics_type"),
                ChnanelCode = Str(l, "channel_code"),
                LogisticsCompanyCode = Str(l, "lp_number"),
            }).FirstOrDefault();
        }

        public List<JSON.GTA.Entity.Warehouse.WlbDomesticLogistics> QureyWlbDomesticLogisticsCompany(OnlineShop shop)
        {
            JObject json = Call(shop, "api.qureyWlbDomesticLogisticsCompany", Params());
            return Items(json, "result_list").Select(c => new JSON.GTA.Entity.Warehouse.WlbDomesticLogistics(
                Long(c, "company_id"), Str(c, "company_name"), Str(c, "company_code"))).ToList();
        }
    }
}
