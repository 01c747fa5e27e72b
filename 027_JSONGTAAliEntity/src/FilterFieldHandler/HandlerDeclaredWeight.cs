/*
 * Filters orders by declared weight: it totals each product's declared weight times its quantity,
 * scales the total by 1000 and tests it against the filter's interval.
 */
namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    using JSON.GTA.Entity.Filter;
    using JSON.GTA.Entity.FilterType;
    using System.Linq;

    /// <summary>
    /// 产品报关重量
    /// </summary>
    public class HandlerDeclaredWeight : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum { get { return FilterFieldType.DeclaredWeight; } }



        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var model = orderFilterItem.ToFilterTypeModel<IntervalTypeModel>();
            // An empty product list gives 0; for example weights 0.2 × 3 and 0.1 × 1 sum to 0.7
            // and compare as 700.
            var val = (double?)aliOrder.OrderProducts.Sum(p => p.DeclaredWeight * p.Quantity) * 1000;
            return model.Compare(val.Value);
        }
    }
}
