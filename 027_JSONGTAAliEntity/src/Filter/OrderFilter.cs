/*
 * Client-side model of a saved order filter: a named, sortable set of field conditions
 * (OrderFilterItems) that can be enabled, or a combination of child filters. Name, Sort, IsOftened
 * and IsEnable raise change notifications for binding; the remaining properties are plain
 * auto-properties and raise none. SetOrderFileterConverter builds an instance from a server
 * OrderFilterInfo, and Empty is a shared placeholder marked IsEmpty.
 */
using JSON.GTA.API.Contract.Entity.Filter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity.Filter
{
    public class OrderFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// One instance is shared by every caller, so changing its properties changes it everywhere
        /// it is used.
        /// </summary>
        public static OrderFilter Empty { get; } = new OrderFilter() { IsEmpty = true, IsEnable = true };


        /// <summary>
        /// NonSerialized keeps event subscribers out of any serialized copy of the filter.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This is a plain auto-property, so setting it raises no PropertyChanged, unlike Name or
        /// Sort.
        /// </summary>
        public bool IsEmpty { get; set; }

        public int Id { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private int _sort;
        /// <summary>
        /// 排序(从小到大)
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                }
            }
        }

        /// <summary>
        /// 启用条件组合
        /// </summary>
        public bool IsCombination { get; set; }

        private bool _isOftened;
        /// <summary>
        /// 设为常用
        /// </summary>
        public bool IsOftened
        {
            get { return _isOftened; }
            set
            {
                if (_isOftened != value)
                {
                    _isOftened = value;
                    OnPropertyChanged("IsOftened");
                }
            }
        }

        /// <summary>
        /// Defaults to true, so a newly constructed filter starts enabled.
        /// </summary>
        private bool _isEnable = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                }
            }
        }

        /// <summary>
        /// 子筛选器
        /// </summary>
        public OrderFilter[] ChildFilter { get; set; }

        /// <summary>
        /// 筛选模块，为了筛选不同规则下，取不同的筛选结果
        /// </summary>
        public FilterModuleEnum FilterModule { get; set; }

        /// <summary>
        /// 过滤器的用途（自动规则、订单规则……）与平台，取自服务器的过滤器
        /// </summary>
        public JSON.GTA.API.Contract.Entity.Filter.FilterType FilterType { get; set; }

        public JSON.GTA.API.Contract.ShopType ShopType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }
        /// <summary>
        /// 筛选条件子项
        /// </summary>
        public OrderFilterItem[] OrderFilterItems { get; set; }

        /// <summary>
        /// Combination filters get the "[组合]" prefix, so Name "A" shows as "[组合]A". A plain filter
        /// with a null Name returns null.
        /// </summary>
        public override string ToString()
        {
            if (IsCombination)
            {
                return "[组合]" + Name;
            }
            return Name;
        }

        /// <summary>
        /// Expects filter and its OrderFilterItems to be non-null. Null entries are skipped.
        /// IsCombination, ChildFilter and FilterModule are not copied, so the result is always a
        /// plain filter with default values for those.
        /// </summary>
        public static OrderFilter SetOrderFileterConverter(OrderFilterInfo filter)
        {
            var items = new List<OrderFilterItem>();

            foreach (var item in filter.OrderFilterItems)
            {
                if (item == null) continue;
                // FieldId is cast directly to FilterFieldEnum, and the cast accepts any int,
                // whether or not it names a member.
                var model = new OrderFilterItem() { FilterField = (FilterFieldEnum)item.FieldId, FilterJson = item.Value };
                items.Add(model);
            }

            // Id comes from the server's SeqId. The notifying setters on Name, Sort, IsOftened and
            // IsEnable run here, but no handler can be subscribed yet.
            var rule = new OrderFilter() { CreateTime = filter.CreateTime, Id = filter.SeqId, IsEnable = filter.IsEnable, FilterType = filter.FilterType, ShopType = filter.ShopType, IsOftened = filter.IsOftened, Name = filter.Name, Sort = filter.Sort, UpdateTime = filter.UpdateTime, OrderFilterItems = items.ToArray() };
            return rule;
        }
    }
}
