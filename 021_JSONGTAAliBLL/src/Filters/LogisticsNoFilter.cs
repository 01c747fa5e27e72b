/*
 * Checks the tracking details of each delivery item that has no message from an earlier filter,
 * and writes any problem into Message.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL.Filters
{
    /// <summary>
    /// 物流单号过滤
    /// </summary>
    public class LogisticsNoFilter:IExcuteFilter<SellerDeliveryModel>
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get { return 3; }
        }

        /// <summary>
        /// 过滤数据操作
        /// </summary>
        /// <param name="data">源数据</param>
        /// <param name="config">配置</param>
        /// <returns>好过滤数据</returns>
        public List<SellerDeliveryModel> FilterData(List<SellerDeliveryModel> data, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            foreach (var item in data)
            {
                // An item that already failed an earlier filter keeps its message untouched.
                if(string.IsNullOrWhiteSpace(item.Message))
                {
                    var packageInfoModel = item.OrderPacket as OrderPacketInfo;
                    // A merged order with more than one packet cannot ship as separate packages,
                    // so it is rejected before the packet's own check runs.
                    if (item.ShipOrder.MergeFlag && item.ShipOrder.OrderPacketInfoList.Length > 1)
                    {
                        item.Message = "合并订单不允许拆包发货，请合并包裹后重新提交，或拆分订单发货";
                        continue;
                    }
                    // VeryfyLogistics returns a non-blank remark when the packet fails; a blank
                    // result leaves the item with an empty message.
                    string remark = packageInfoModel.VeryfyLogistics();
                    if (!string.IsNullOrWhiteSpace(remark))
                    {
                        item.Message = remark;
                    }
                    else
                    {
                        item.Message = string.Empty;
                    }
                }
            }
            // The same list is returned with no item removed; failures are recorded only through
            // Message.
            return data;
        }

    }
}
