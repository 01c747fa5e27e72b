/*
 * Builds the chain of delivery filters and runs it over the delivery models. Every read of
 * ExcuteFilters creates four new filter instances, and FilterDatas passes them, together with the
 * data, config and order logic, to ExcuteFilterHelper.Filter.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL.Filters
{
    internal class FilterManager
    {
        public static List<IExcuteFilter<SellerDeliveryModel>> ExcuteFilters
        {
            get
            {
                // The filters are listed in the order of their Sort values, 1 to 4, and no
                // instance is shared between calls.
                return new List<IExcuteFilter<SellerDeliveryModel>>(){
                    new LogisticsPaymentFilter()
                    , new LogisticsSendGoodsFilter()
                    , new LogisticsNoFilter()
                    , new LogisticsOutInventoryFilter()
                    
                    };
            }
        }

        /// <summary>
        /// 按设置的发货动作顺序，全部数据依次按方法过滤
        /// </summary>
        /// <param name="data"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static List<SellerDeliveryModel> FilterDatas(List<SellerDeliveryModel> data, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            return ExcuteFilterHelper.Filter<SellerDeliveryModel>(ExcuteFilters, data, config, orderBLL);
        }

    }
}
