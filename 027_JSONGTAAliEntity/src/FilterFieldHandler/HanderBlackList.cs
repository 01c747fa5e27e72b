/*
 * Evaluates the blacklist filter field for one order by looking up the buyer's login id in
 * ErpMethods.CreateInstance().Datas1.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    class HanderBlackList : IFieldHandler
    {
        public JSON.GTA.Entity.Filter.FilterFieldType FilterFieldEnum
        {
            get
            {
                return JSON.GTA.Entity.Filter.FilterFieldType.BlackList;
            }
        }

        public bool Handler(AliOrder aliOrder, JSON.GTA.Entity.Filter.OrderFilterItemModel orderFilterItem)
        {
            var model = orderFilterItem.ToFilterTypeModel<JSON.GTA.Entity.FilterType.StringArrayTypeModel>();
            // The lookup result becomes the text "True" or "False" through bool.ToString, and a
            // null Datas1 gives "False"; Handler returns true only when Datas contains that text.
            var result = model.Datas.Contains((ErpMethods.CreateInstance().Datas1?.FirstOrDefault(o => o.BuyerLoginId == aliOrder.BuyerInfo.LoginId) != null).ToString());

            return result;
        }
    }
}
