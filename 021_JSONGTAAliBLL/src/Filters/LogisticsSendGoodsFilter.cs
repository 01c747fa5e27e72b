/*
 * Keeps only delivery items whose packet is sent by the seller or by a warehouse. When the shop
 * setting enables warehouses, it also keeps items sent through the Cainiao international
 * warehouse. All other items are left out of the returned list.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL.Filters
{
    /// <summary>
    /// 发货物流
    /// </summary>
    public class LogisticsSendGoodsFilter : IExcuteFilter<SellerDeliveryModel>
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get { return 2; }
        }


        /// <summary>
        /// 过滤数据操作
        /// </summary>
        /// <param name="data">源数据</param>
        /// <param name="config">配置</param>
        /// <returns>好过滤数据</returns>
        public List<SellerDeliveryModel> FilterData(List<SellerDeliveryModel> data, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            // The first item's shop setting is used for every item, so the list is assumed to come
            // from one shop; an empty list makes First throw.
            var shopSetting = data.First().ShipOrder.CurrentShop.Setting as AliShopSetting;
            List<SellerDeliveryModel> filterData = new List<SellerDeliveryModel>();
            foreach (var item in data)
            {
                var shipPackage = item.OrderPacket as OrderPacketInfo;
                if (shipPackage.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || shipPackage.SendGoodsOperator == SendGoodsOperator.WAREHOUSE_SEND_GOODS)
                {
                    filterData.Add(item);
                }

                // The operator value tested here differs from the two above, so an item is added
                // at most once.
                if (shopSetting != null 
                    && shopSetting.IsOpenWarehouse 
                    && shipPackage.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse)
                {
                    filterData.Add(item);
                }
            }
            // Unlike the other filters, this returns a new list, so any item left out is gone from
            // the data after this step.
            return filterData;
        }



    }
}
