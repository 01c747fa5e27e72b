/*
 * Builds and submits Cainiao handover orders for AliExpress shops through Call, and queries their
 * parcels, big bags and PDF slips. Each method uses the shop it is given and falls back to the
 * default shop the instance was made with. Parameters are sent in snake_case. Fields are read from
 * the data node of the response, or from the whole response when that node is absent. The commit
 * returns the ids that the later subbag, query and PDF calls take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 菜鸟揽收交接单（大包）接口
    /// </summary>
    public interface ICaiNiaoHandoverOrderApi
    {
        /// <summary>
        /// 以交接单的包裹（物流单号）、揽收/退件地址、预约方式创建交接单并提交
        /// </summary>
        CaiNiaoHandoverData CaiNiaoHandoverCommit(AliReceiptRecord aliReceiptRecord);

        /// <summary>
        /// 批次预约的交接单追加大包数量
        /// </summary>
        bool CainiaoHandoverContentSubbagAdd(string handoverContentCode, int Quantity, OnlineShop CurrentShop, string topUserKey);

        /// <summary>
        /// 物流单号的解析：转运仓编码、转运仓名称、能否组包（"True"/"False"）、揽收方式
        /// </summary>
        string[] CaiNiaoParcelQuery(string LpCode, OnlineShop shop);

        bool CaiNiaoHandoverCancel(long handoverOrderId, OnlineShop shop);

        /// <summary>
        /// 交接单的大包信息（状态、重量、费用、运单号、各小包状态）
        /// </summary>
        CaiNiaoHandoverContent CaiNiaoHandoverContentQuery(string LpCode, OnlineShop shop);

        /// <summary>
        /// 交接单（码单）PDF
        /// </summary>
        byte[] CainiaoHandoverPdfGet(long handoverContentId, OnlineShop shop);
    }

    public class CaiNiaoHandoverOrderApi : QmApiBase, ICaiNiaoHandoverOrderApi
    {
        /// <summary>
        /// Default shop, used when a call gets no shop or, on commit, when no package has a shop.
        /// </summary>
        private readonly OnlineShop _shop;

        private CaiNiaoHandoverOrderApi(OnlineShop shop)
        {
            _shop = shop;
        }

        /// <summary>
        /// 以给定店铺为默认店铺（提交交接单时包裹没有店铺则用它）
        /// </summary>
        public static ICaiNiaoHandoverOrderApi EnsureInstance(OnlineShop shop)
        {
            // Creates a new instance on every call; nothing is cached.
            return new CaiNiaoHandoverOrderApi(shop);
        }

        public CaiNiaoHandoverData CaiNiaoHandoverCommit(AliReceiptRecord aliReceiptRecord)
        {
            if (aliReceiptRecord == null)
                throw new ArgumentNullException("aliReceiptRecord");
            // A record with no packages is still submitted, with an empty list of order codes.
            var packages = aliReceiptRecord.PackageRecords ?? new PackageRecord[0];
            // The shop of the first package that has one is used; the shops of any later packages
            // are ignored.
            var shop = packages.Select(p => p.CurrentShop).FirstOrDefault(s => s != null) ?? _shop;
            // Only the first package's LanShouWarehouse sets the type for the whole order.
            var type = packages.Select(p => p.LanShouWarehouse).FirstOrDefault();
            // The weight is multiplied by 1000 and rounded to whole grams, so 0.35 becomes 350.
            // The logistics company fields and the user info become null when the record lacks a
            // company or a user key.
            var json = Call(shop, "cainiao.global.handover.commit", Params(
                "order_code_list", new JArray(packages.Select(p => p.LPLNumber)),
                "type", type.ToString(),
                "weight", Math.Round(aliReceiptRecord.EstimateWeight * 1000),
                "weight_unit", "g",
                "pickup_info", AddressJson(aliReceiptRecord.PickupAddress),
                "return_info", AddressJson(aliReceiptRecord.ReturnAddress),
                "appointment_type", aliReceiptRecord.AppointmentType.ToString(),
                "domestic_tracking_no", aliReceiptRecord.DomesticTrackingNo,
                "domestic_logistics_company_id", aliReceiptRecord.WlbDomesticLogistic == null ? null : (object)aliReceiptRecord.WlbDomesticLogistic.Id,
                "domestic_logistics_company", aliReceiptRecord.WlbDomesticLogistic == null ? null : aliReceiptRecord.WlbDomesticLogistic.Name,
                "user_info", aliReceiptRecord.TopUserKey == null ? null : new JObject { { "top_user_key", aliReceiptRecord.TopUserKey } }));
            // The result may sit under data or at the top level, and both shapes are read.
            var data = json["data"] ?? json;
            return new CaiNiaoHandoverData
            {
                HandoverOrderId = Long(data, "handover_order_id"),
                HandoverContentCode = Str(data, "handover_content_code"),
                HandoverContentId = Long(data, "handover_content_id"),
            };
        }

        public bool CainiaoHandoverContentSubbagAdd(string handoverContentCode, int Quantity, OnlineShop CurrentShop, string topUserKey)
        {
            // Quantity is sent as number. The user info object is built only when a user key is
            // given.
            var json = Call(CurrentShop ?? _shop, "cainiao.global.handover.content.subbag.add", Params(
                "handover_content_code", handoverContentCode, "number", Quantity,
                "user_info", topUserKey == null ? null : new JObject { { "top_user_key", topUserKey } }));
            return Bool(json, "success");
        }

        public string[] CaiNiaoParcelQuery(string LpCode, OnlineShop shop)
        {
            var json = Call(shop ?? _shop, "cainiao.global.handover.parcel.query", Params("tracking_number", LpCode));
            var data = json["data"] ?? json;
            // The four strings are the warehouse code, the warehouse name, can_bag as "True" or
            // "False", and the handover type, in that order.
            return new[] { Str(data, "warehouse_code"), Str(data, "warehouse_name"), Bool(data, "can_bag").ToString(), Str(data, "handover_type") };
        }

        public bool CaiNiaoHandoverCancel(long handoverOrderId, OnlineShop shop)
        {
            return Bool(Call(shop ?? _shop, "cainiao.global.handover.cancel", Params("handover_order_id", handoverOrderId)), "success");
        }

        public CaiNiaoHandoverContent CaiNiaoHandoverContentQuery(string LpCode, OnlineShop shop)
        {
            var json = Call(shop ?? _shop, "cainiao.global.handover.content.query", Params("order_code", LpCode));
            var data = json["data"] ?? json;
            // Weights and fees are kept as strings. If small_packs or slave_bigbags is missing or
            // is not an array, the list comes back empty.
            return new CaiNiaoHandoverContent
            {
                Status = Enum(data, "status", CaiNiaoHandoverBigPackState.none),
                EstimateWeight = Str(data, "estimate_weight"),
                ActualWeight = Str(data, "actual_weight"),
                WeightUnit = Str(data, "weight_unit"),
                EstimateFee = Str(data, "estimate_fee"),
                ActualFee = Str(data, "actual_fee"),
                FeeCurrency = Str(data, "fee_currency"),
                FeeUnit = Str(data, "fee_unit"),
                TrackingNumber = Str(data, "tracking_number"),
                OrderCode = Str(data, "order_code"),
                SamllPacks = (data["small_packs"] as JArray ?? new JArray()).Select(p =>
                    new CaiNiaoHandoverSmallPack { OrderCode = Str(p, "order_code"), ExceptionCode = Str(p, "exception_code"), Status = Enum(p, "status", CaiNiaoHandoverSmallPackState.none) }).ToList(),
                SlaveBigbags = (data["slave_bigbags"] as JArray ?? new JArray()).Select(b => b.ToObject<CaiNiaoHandoverSlaveBigbag>()).ToList(),
            };
        }

        public byte[] CainiaoHandoverPdfGet(long handoverContentId, OnlineShop shop)
        {
            var json = Call(shop ?? _shop, "cainiao.global.handover.pdf.get", Params("handover_content_id", handoverContentId));
            string pdf = Str(json["data"] ?? json, "pdf");
            // An empty or missing pdf field gives an empty array and no decode error; otherwise
            // the base64 text is decoded into the file bytes.
            return string.IsNullOrEmpty(pdf) ? new byte[0] : Convert.FromBase64String(pdf);
        }

        private static JObject AddressJson(Address address)
        {
            // A null address is sent as null; otherwise Json.NET turns the public properties of
            // the address into JSON fields.
            return address == null ? null : JObject.FromObject(address);
        }
    }
}
