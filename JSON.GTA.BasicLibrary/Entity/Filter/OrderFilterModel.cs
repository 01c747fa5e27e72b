/*
 * Models saved order filters and the rules built on them. OrderFilterModel carries a filter's
 * settings and its field conditions. Each condition is an OrderFilterItemModel whose JSON text is
 * turned into a typed condition on demand. SetOrderFileterConverter builds the model from the
 * server's OrderFilterInfo. OrderRuleModel pairs a filter with the actions to apply and keeps a
 * readable summary of those actions up to date as they are replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using Newtonsoft.Json;

namespace JSON.GTA.Entity.Filter
{
    /// <summary>
    /// 筛选条件中的一项：字段与它的条件（JSON，形如对应的 *TypeModel）
    /// </summary>
    public class OrderFilterItemModel
    {
        public FilterFieldType FilterField { get; set; }

        public string FilterJson { get; set; }

        /// <summary>
        /// 条件读成 T；没有条件时为 null
        /// </summary>
        public T ToFilterTypeModel<T>() where T : IOrderFilterInterface
        {
            // Null or empty text gives default(T), which is null for class types, so callers can
            // fall back with ??; malformed JSON makes Json.NET throw.
            if (string.IsNullOrEmpty(FilterJson))
                return default(T);
            return JsonConvert.DeserializeObject<T>(FilterJson);
        }
    }

    /// <summary>
    /// 订单筛选条件（服务器的 OrderFilterInfo），或由多个条件组成、满足其一即可的组合条件
    /// </summary>
    public class OrderFilterModel : NotifyEntity
    {
        /// <summary>
        /// 列表首项“全部订单”：不筛选
        /// </summary>
        public static OrderFilterModel Empty { get; } = new OrderFilterModel { IsEmpty = true, IsEnable = true };

        /// <summary>
        /// IsEmpty marks the shared Empty instance; that instance is static, so a change to it is
        /// seen everywhere it is used.
        /// </summary>
        public bool IsEmpty { get; set; }

        public int Id { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public ShopType ShopType { get; set; }

        private int _sort;
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; OnPropertyChanged("Sort"); }
        }

        public bool IsCombination { get; set; }

        private bool _isOftened;
        /// <summary>
        /// 常用条件
        /// </summary>
        public bool IsOftened
        {
            get { return _isOftened; }
            set { _isOftened = value; OnPropertyChanged("IsOftened"); }
        }

        private bool _isEnable = true;
        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; OnPropertyChanged("IsEnable"); }
        }

        /// <summary>
        /// ChildFilter holds the member filters of a combination filter.
        /// </summary>
        public OrderFilterModel[] ChildFilter { get; set; }

        public DateTime? CreateTime { get; set; }

        public DateTime? UpdateTime { get; set; }

        public OrderFilterItemModel[] OrderFilterItems { get; set; }

        public override string ToString()
        {
            // Combination filters get a prefix in lists, for example [组合]Big orders.
            return IsCombination ? "[组合]" + Name : Name;
        }

        public static OrderFilterModel SetOrderFileterConverter(OrderFilterInfo filter)
        {
            // A missing item list is treated as empty and null items are skipped. Each FieldId is
            // cast straight to FilterFieldType, so an unknown id yields an unnamed value rather
            // than an error.
            var items = (filter.OrderFilterItems ?? new List<OrderFilterItem>()).Where(i => i != null)
                .Select(i => new OrderFilterItemModel { FilterField = (FilterFieldType)i.FieldId, FilterJson = i.Value });
            // IsCombination and ChildFilter are not set here, so a converted filter is always a
            // plain one.
            return new OrderFilterModel
            {
                Id = filter.SeqId,
                Name = filter.Name,
                ShopType = filter.ShopType,
                IsEnable = filter.IsEnable,
                IsOftened = filter.IsOftened,
                Sort = filter.Sort,
                CreateTime = filter.CreateTime,
                UpdateTime = filter.UpdateTime,
                OrderFilterItems = items.ToArray(),
            };
        }
    }

    /// <summary>
    /// 订单规则：满足筛选条件的订单加标记、备注或绑定库存产品（FilterType 为 Edit），或禁止发货（Forbid）
    /// </summary>
    public class OrderRuleModel : NotifyEntity
    {
        private OrderFilterModel _orderFilter;
        public OrderFilterModel OrderFilter
        {
            get { return _orderFilter; }
            set { _orderFilter = value; OnPropertyChanged("OrderFilter"); }
        }

        public API.Contract.Entity.Filter.FilterType FilterType { get; set; }

        private ObservableCollection<MemberMark> _tags = new ObservableCollection<MemberMark>();
        public ObservableCollection<MemberMark> Tags
        {
            get { return _tags; }
            // Replacing the collection rebuilds ExecuteRule, but adding to or removing from the
            // same collection does not. ExecuteRuleConvert must be called after editing it in
            // place.
            set { _tags = value; OnPropertyChanged("Tags"); ExecuteRuleConvert(); }
        }

        private string _notes;
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; OnPropertyChanged("Notes"); ExecuteRuleConvert(); }
        }

        private ObservableCollection<Product> _products = new ObservableCollection<Product>();
        public ObservableCollection<Product> Products
        {
            get { return _products; }
            set { _products = value; OnPropertyChanged("Products"); ExecuteRuleConvert(); }
        }

        private string _executeRule;
        /// <summary>
        /// 规则执行内容的说明，每种动作一行
        /// </summary>
        public string ExecuteRule
        {
            get { return _executeRule; }
            private set { _executeRule = value; OnPropertyChanged("ExecuteRule"); }
        }

        public void ExecuteRuleConvert()
        {
            // Lines are built in the order products, notes, tags, and an empty section is left
            // out. With only Notes = "fragile", the result is 添加备注：fragile.
            var list = new List<string>();
            if (Products != null && Products.Any())
                list.Add(string.Format("添加产品：{0}", string.Join(",", Products.Select(s => s.ToString()))));
            if (!string.IsNullOrWhiteSpace(Notes))
                list.Add(string.Format("添加备注：{0}", Notes));
            if (Tags != null && Tags.Any())
                list.Add(string.Format("添加标记：{0}", string.Join(",", Tags.Select(t => t.Title))));
            // Sections are joined with CRLF; with no actions, ExecuteRule becomes an empty string.
            ExecuteRule = string.Join("\r\n", list);
        }
    }

    /// <summary>
    /// 自定义筛选条件编辑、删除或新增后引发的事件参数
    /// </summary>
    public class FilterConditionsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Id identifies the filter that was added, edited or deleted.
        /// </summary>
        public FilterConditionsChangedEventArgs(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
