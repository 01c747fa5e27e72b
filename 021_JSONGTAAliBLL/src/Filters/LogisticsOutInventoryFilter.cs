/*
 * When the config enables Inventory, sends each still-valid package to the inventory service as a
 * delivery request and records the outcome on the item. An item is marked as not inventoried and
 * skipped if it has a message or if its order already has the async-logistics-success mark. After
 * a successful call, the package's delivery count is increased in the database and on the object.
 * A false result or an exception sets Message and a failed status, and an exception also adds the
 * failure mark. Orders that succeed then lose the failure mark and gain the success mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Logistics;

namespace JSON.GTA.Ali.BLL.Filters
{
    /// <summary>
    /// 出库过滤
    /// </summary>
    public class LogisticsOutInventoryFilter : IExcuteFilter<SellerDeliveryModel>
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get { return 4; }
        }

        /// <summary>
        /// 过滤数据操作
        /// </summary>
        /// <param name="datas">源数据</param>
        /// <param name="config">配置</param>
        /// <returns>好过滤数据</returns>
        public List<SellerDeliveryModel> FilterData(List<SellerDeliveryModel> datas, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            // When Inventory is off, the list passes through unchanged and OutInventoryResult is
            // not set.
            if (config.Inventory)
            {
                // The DAL and the inventory client are created once and reused for every item.
                var aliDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();
                var client = ApiClient.GetInventoryClient();
                foreach (var item in datas)
                {
                    // An existing message means an earlier filter rejected the item, and the
                    // success mark means the order was already sent, so it is not pushed again.
                    if (!string.IsNullOrWhiteSpace(item.Message) || (item.ShipOrder.Marks != null && item.ShipOrder.Marks.Contains(c => c.SeqId == (int)MarkEnum.AsyncWuliuSuccess)))
                    {
                        item.OutInventoryResult = OutInventoryStatus.NotInventoty;
                    }
                    else
                    {
                        // The product price total of the orders from GetShipOrders is passed to
                        // every detail line built below, and the same orders go into ShipOrders.
                        var orders = MSOrderBLL.GetShipOrders(item.ShipOrder);
                        var productPriceSum = MSOrderBLL.GetProductPriceSum(orders);
                        var shipPackage = item.OrderPacket as OrderPacketInfo;
                        ShipModel ship = new ShipModel();
                        ship.Package = new global::JSON.GTA.API.Contract.Package();
                        ship.Package.LogisticsNo = shipPackage.TrackingNumber;
                        if (shipPackage.Logistics != null)
                        {
                            ship.Package.LogisticsChannel = shipPackage.Logistics.DisplayName;
                        }
                        // Weight and freight are copied only when they are above zero; a null or
                        // zero value leaves the package field at its default.
                        if (shipPackage.Weight > 0)
                        {
                            ship.Package.Weight = (decimal)shipPackage.Weight.Value;
                        }
                        if (shipPackage.Freight > 0)
                        {
                            ship.Package.LogisticsCosts = (decimal)shipPackage.Freight.Value;
                        }
                        ship.Package.IsPre = false;
                        ship.Package.PackageNo = shipPackage.PackageCode;
                        // When ThirdpartyLogistics equals the online-shipping literal, the
                        // packet's own LogisticsCompany is changed to Alipay, so the packet itself
                        // changes as well as the request.
                        if (shipPackage.ThirdpartyLogistics == "线上发货")
                        {
                            shipPackage.LogisticsCompany = LogisticsCompany.Alipay;
                        }
                        ship.Package.LogisticsCompany = (int)shipPackage.LogisticsCompany;
                        if (shipPackage.PacketOrderProductList != null)
                        {
                            List<PackageDetail> packageDetails = new List<PackageDetail>();
                            foreach (var productItem in shipPackage.PacketOrderProductList)
                            {
                                PackageDetail package = MSOrderBLL.GetPackageDetail(productItem, productPriceSum, false);
                                packageDetails.Add(package);
                            }
                            ship.Package.PackageDetails = packageDetails.ToArray();
                        }
                        ship.Package.EShopId = item.ShipOrder.CurrentShop.ShopId;
                        ship.ShipOrders = orders.ToArray();
                        try
                        {
                            // IsCheckQuantity is passed on to the service; a false return with no
                            // exception is treated as an unknown failure.
                            bool result = client.Delivery(ship, config.IsCheckQuantity);
                            if (result)
                            {
                                // The new count is written to the database and then to the packet,
                                // so a count of 2 becomes 3 in both; the packet's error is cleared
                                // as well.
                                int deliveryCount = shipPackage.DeliveryCount + 1;
                                aliDAL.UpdatePackageDeliveryCount(item.ShipOrder.CurrentShop, shipPackage.PackageID, deliveryCount, string.Empty);
                                shipPackage.DeliveryCount = deliveryCount;
                                shipPackage.ErrorMessage = string.Empty;
                                item.OutInventoryResult = OutInventoryStatus.InventotySuccess;
                            }
                            else
                            {
                                item.OutInventoryResult = OutInventoryStatus.InventotyFail;
                                item.Message = "出库时出现未知错误！";
                            }
                        }
                        catch (Exception ex)
                        {
                            // On an exception, the order gets the async-logistics-failed mark and
                            // the exception text becomes the item's message.
                            var marks = new List<MemberMark>();
                            marks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)MarkEnum.AsyncWuliuFailed));
                            if (marks != null)
                            {
                                orderBLL.AddMark(new AliOrder[] { item.ShipOrder }, marks.ToArray());
                            }
                            item.OutInventoryResult = OutInventoryStatus.InventotyFail;
                            item.Message = "出库失败：" + ex.Message;
                        }
                    }
                }

                // 增加线下物流成功标记，目前仅限出库成功的订单才打标记
                var successOutInventoryDatas = datas.Where(s => string.IsNullOrWhiteSpace(s.Message) && s.OutInventoryResult == OutInventoryStatus.InventotySuccess);
                // Only items that still have no message and have InventotySuccess count here, and
                // their orders are deduplicated before marking.
                if (successOutInventoryDatas.Any())
                {
                    // 先移除不成功发货标记
                    orderBLL.RemoveMark(successOutInventoryDatas.Select(s => s.ShipOrder).Distinct().ToArray(),
                        MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)MarkEnum.AsyncWuliuFailed));

                    // The success mark is added only if it exists among MarkBLL's items; once
                    // added, later runs skip these orders through the check at the top of the
                    // loop.
                    var succMarkInfo = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)MarkEnum.AsyncWuliuSuccess);
                    if (succMarkInfo != null)
                    {
                        orderBLL.AddMark(successOutInventoryDatas.Select(s => s.ShipOrder).Distinct().ToArray(), succMarkInfo);
                    }
                }
            }
            // Every item is returned, whether or not it was sent.
            return datas;
        }
    }
}
