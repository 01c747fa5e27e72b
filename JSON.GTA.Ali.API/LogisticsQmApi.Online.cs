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

        /// <summary>
        /// 为一个包裹创建线上物流订单（线上发货）：选定的物流服务、国内段、地址、收件人与申报商品。
        /// 平台拒绝时 Success 为 false，原因在 ErrorMessage（不抛出）。
        /// </summary>
        BatchCreatewarehouseorder CreateWarehouseOrder(OnlineShop shop, JSON.GTA.Entity.Warehouse.WarehouseOrder order);

        /// <summary>
        /// 线上物流包裹的面单（一个 PDF，按运单号）；平台不认识的运单号抛 ApiException
        /// </summary>
        byte[] GetPrintInfos(OnlineShop shop, string[] trackingNumbers);

        /// <summary>
        /// 线上物流包裹面单的下载地址（每个运单号一条；平台取不到时该条带 ErrorMsg）
        /// </summary>
        AliOrderPrintData[] LogisticsGetprintinfosByteOss(OnlineShop shop, params string[] trackingNumbers);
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

        public BatchCreatewarehouseorder CreateWarehouseOrder(OnlineShop shop, JSON.GTA.Entity.Warehouse.WarehouseOrder order)
        {
            var result = new BatchCreatewarehouseorder { OnlineShop = shop, OrderId = order.TradeOrderId, PackageId = order.PacketCode };
            var products = new JArray((order.DeclareProducts ?? new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.Warehouse.DeclareProduct>()).Select(p => new JObject
            {
                { "productId", p.ProductId },
                { "childOrderId", p.ChildId },
                { "categoryCnDesc", p.CategoryCnDesc },
                { "categoryEnDesc", p.CategoryEnDesc },
                { "productNum", p.ProductNum },
                { "productDeclareAmount", p.ProductDeclareAmount },
                { "productWeight", p.ProductWeight },
                { "hsCode", p.HsCode },
                { "isContainsBattery", p.IsContainsBattery ? 1 : 0 },
                { "isOnlyBattery", p.IsOnlyBattery ? 1 : 0 },
                { "isAneroidMarkup", p.IsAneroidMarkup ? 1 : 0 },
                { "isBreakable", p.IsBreakable ? 1 : 0 },
            }));
            var addresses = new JObject
            {
                { "receiver", AddressJson(order.Receiver) },
                { "sender", AddressJson(order.SendAddress) },
                { "refund", AddressJson(order.RefundAddress) },
            };
            if (order.GetIsPickup())
                addresses["pickup"] = AddressJson(order.PickupAddress);
            try
            {
                JObject json = Call(shop, "api.createWarehouseOrder", Params(
                    "tradeOrderId", order.TradeOrderId,
                    "tradeOrderFrom", "ESCROW",
                    "warehouseCarrierService", order.WarehouseCarrierService,
                    "domesticLogisticsCompanyId", order.DomesticLogisticsCompanyId,
                    "domesticLogisticsCompany", order.DomesticLogisticsCompany,
                    "domesticTrackingNo", order.DomesticTrackingNo,
                    "undeliverableDecision", (int)order.IsRefund,
                    "pickupType", (int)order.PickupType,
                    "declareProductDTOs", products,
                    "addressDTOs", addresses));
                result.Success = Bool(json, "success");
                result.WarehouseOrderId = Long(json, "warehouse_order_id");
                result.OutOrderId = Str(json, "out_order_id");
                result.ErrorCode = Str(json, "error_code");
                result.ErrorMessage = result.Success ? null : Str(json, "error_desc");
            }
            catch (JSON.GTA.Exceptions.ApiException ex)
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        public byte[] GetPrintInfos(OnlineShop shop, string[] trackingNumbers)
        {
            var queries = new JArray((trackingNumbers ?? new string[0]).Select(n => new JObject { { "internationalLogisticsId", n } }));
            JObject json = Call(shop, "api.getPrintInfos", Params("warehouseOrderQueryDTOs", queries));
            string body = Str(json, "body");
            if (string.IsNullOrEmpty(body))
                throw new JSON.GTA.Exceptions.ApiException("没有一个有效的物流单号");
            return System.Convert.FromBase64String(body);
        }

        public AliOrderPrintData[] LogisticsGetprintinfosByteOss(OnlineShop shop, params string[] trackingNumbers)
        {
            var queries = new JArray((trackingNumbers ?? new string[0]).Select(n => new JObject { { "internationalLogisticsId", n } }));
            JObject json = Call(shop, "api.getPrintInfosOss", Params("warehouseOrderQueryDTOs", queries));
            return Items(json, "result_list").Select(p => new AliOrderPrintData
            {
                TrackingNo = Str(p, "international_logistics_id"),
                Url = Str(p, "url"),
                OssUrl = Str(p, "oss_url"),
                ErrorMsg = Str(p, "error_msg"),
            }).ToArray();
        }

        private static JToken AddressJson(JSON.GTA.Entity.Warehouse.Address address)
        {
            if (address == null)
                return null;
            return new JObject
            {
                { "addressId", address.AddressId },
                { "name", address.Name },
                { "country", address.Country },
                { "province", address.Province },
                { "city", address.City },
                { "county", address.County },
                { "streetAddress", address.StreetAddress },
                { "postcode", address.Postcode },
                { "phone", address.Phone },
                { "mobile", address.Mobile },
                { "email", address.Email },
                { "fax", address.Fax },
                { "trademanageId", address.TrademanageId },
            };
        }
    }
}
