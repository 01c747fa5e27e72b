/*
 * Applies an include-or-exclude filter to the logistics SeqId of each packet in
 * OrderPacketInfoList.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerSellerLogistics : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.SellerLogistics; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            // A missing packet list counts as no match, so it fails when including and passes when
            // excluding.
            if (aliOrder.OrderPacketInfoList == null)
                return !filterModel.IsContains;
            foreach (var item in aliOrder.OrderPacketInfoList)
            {
                // Packets without Logistics are skipped. The first match returns true in include
                // mode and false in exclude mode.
                if (null != item.Logistics)
                {
                    var isMatch = filterModel.Compare(item.Logistics.SeqId.ToString());
                    if (filterModel.IsContains && isMatch)
                        return true;
                    else if (!filterModel.IsContains && isMatch)
                        return false;
                }
            }
            // With no match, the result is the opposite of IsContains.
            return !filterModel.IsContains;
        }
    }
}
