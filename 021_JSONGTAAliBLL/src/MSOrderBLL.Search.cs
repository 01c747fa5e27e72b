using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Where a search looks (the order's code) and how it matches (exactly).
    /// </summary>
    public enum OrderSearchRules
    {
        /// <summary>精确搜索：关键字与值相同</summary>
        AccuratelySearch,
        /// <summary>按订单号（合并订单的各子订单号也算）</summary>
        OrderCode,
    }

    /// <summary>
    /// What a search looks for: the keyword, how it matches (Rule) and where (Scope).
    /// </summary>
    public class SearchContent
    {
        public OrderSearchRules Rule { get; set; }

        public OrderSearchRules Scope { get; set; }

        public string Keyword { get; set; }
    }

    /// <summary>
    /// A search over the page's orders: the custom filter they must pass and what they must contain.
    /// </summary>
    public class SearchCondition
    {
        public OrderFilter OrderFilter { get; set; }

        public SearchContent OrderSearch { get; set; }
    }

    /// <summary>
    /// Finds orders among those the order page holds (MSOrderBLL.Datas), whatever tab or search the
    /// page shows (the scanner's look-up of a scanned order).
    /// </summary>
    public class SearchOrder
    {
        private readonly MSOrderBLL _orderBLL;

        public SearchOrder(MSOrderBLL orderBLL)
        {
            _orderBLL = orderBLL;
        }

        public AliOrder[] SearchOrderBy(SearchCondition condition)
        {
            var search = condition.OrderSearch;
            return _orderBLL.Datas.ToArray()
                .Where(o => o != null && (condition.OrderFilter == null || condition.OrderFilter.IsMatch(o)))
                .Where(o => search == null || string.IsNullOrWhiteSpace(search.Keyword) || Contains(o, search))
                .ToArray();
        }

        private static bool Contains(AliOrder order, SearchContent search)
        {
            var keyword = search.Keyword.Trim();
            var codes = new[] { order.OrderID.ToString() }
                .Concat((order.ChildOrderIds ?? new long[0]).Select(i => i.ToString()));
            return search.Rule == OrderSearchRules.AccuratelySearch
                ? codes.Any(c => c == keyword)
                : codes.Any(c => c.Contains(keyword));
        }
    }

    public partial class MSOrderBLL
    {
        private SearchOrder _searchOrder;

        /// <summary>
        /// The look-up over all the page's orders.
        /// </summary>
        public SearchOrder searchOrder
        {
            get { return _searchOrder ?? (_searchOrder = new SearchOrder(this)); }
        }
    }
}
