/*
 * Keeps the list of order filter rules for the UI. Rules of the Edit and Forbid types are fetched
 * through the order filter API, and each is turned into an OrderRuleModel with its tags, notes and
 * products resolved. The list is stored in a memory cache under the key "OrderRules". Reads of
 * OrderRules rebuild a collection from that cache, and each successful save, update or delete
 * calls RefreshRules so the cache and bound views reload. The shared instance is Current, and
 * IsWaiting and WaitMessage report loading progress through property change notifications.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 订单规则BLL
    /// </summary>
    public class OrderRuleBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps the subscriber list out of binary serialization. The explicit
        /// PropertyChanged accessors below add and remove handlers on this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private ObservableCollection<OrderRuleModel> _orderRules;
        /// <summary>
        /// 规则集合
        /// </summary>
        public ObservableCollection<OrderRuleModel> OrderRules
        {
            // Each read builds a new collection from the cached list, or returns null when the
            // cache has no entry. The result follows the cache, not the value last given to the
            // setter.
            get { if (MemoryCacheUtil.Contains("OrderRules")) return new ObservableCollection<OrderRuleModel>(MemoryCacheUtil.GetCacheItem<List<OrderRuleModel>>("OrderRules")); return null; }
            set
            {
                if (_orderRules != value)
                {
                    _orderRules = value;
                    // RefreshRules assigns this property after reloading the cache, so this
                    // notification is what makes bound views read the getter again.
                    OnPropertyChanged("OrderRules");
                }
            }
        }

        /// <summary>
        /// 静态实例
        /// </summary>
        public static OrderRuleBLL Current { get; } = new OrderRuleBLL();

        private OrderRuleBLL() { }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        private string _searchValue;
        /// <summary>
        /// 查找值
        /// </summary>
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }


        /// <summary>
        /// 在后台加载所有规则
        /// </summary>
        public void GetOrderRules()
        {
            // The wait flag and message are set before the work is handed to ThreadProxy.Execute.
            // The completion delegate clears the flag whether or not the reload failed, and shows
            // the error message on failure.
            IsWaiting = true;
            WaitMessage = "正在加载规则数据，请稍后...";
            ThreadProxy.Execute(() =>
            {
                RefreshRules();
            }, result =>
            {
                IsWaiting = false;
                if (result.HasError)
                    UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
            });
        }

        /// <summary>
        /// 获取所有规则
        /// </summary>
        private List<OrderRuleModel> getOrderRules()
        {
            var rules = new List<OrderRuleModel>();

            var res = new List<OrderFilterInfo>();

            // Edit rules are added before Forbid rules, so the cached list keeps that order.
            res.AddRange(ApiClient.GetOrderFilterClient().GetList(FilterType.Edit));
            res.AddRange(ApiClient.GetOrderFilterClient().GetList(FilterType.Forbid));
            //获取规则对象
            if (res != null && res.Any())
            {
                foreach (var el in res)
                {
                    var rule = SetRuleValue(el);
                    rules.Add(rule);
                }
            }

            return rules;
        }

        /// <summary>
        /// 设置规则值
        /// </summary>
        /// <param name="rule"></param>
        public OrderRuleModel SetRuleValue(OrderFilterInfo rule)
        {
            //设置主数据
            var item = new OrderRuleModel()
            {
                OrderFilter = JSON.GTA.Entity.Filter.OrderFilterModel.SetOrderFileterConverter(rule),
            };

            // Events with null or blank values are skipped. A null OrderFilterEvents list gives no
            // loop at all, which leaves Tags, Notes and Products unset.
            foreach (var x in rule.OrderFilterEvents?.Where(w => !string.IsNullOrWhiteSpace(w.Value)) ?? Enumerable.Empty<OrderFilterEvent>())
            {
                if (x == null) continue;
                switch (x.ActionType)
                {
                    case EventType.Tag:
                        // The value is a comma-separated list of mark ids, compared as strings
                        // against each mark's SeqId in MarkBLL.Instance.Items. For example, "3,7"
                        // keeps the marks with SeqId 3 and 7, and ids with no matching mark are
                        // dropped. A later Tag event replaces the earlier result.
                        var markids = x.Value.Split(',')?.ToList();
                        if (markids == null) continue;
                        //绑定标记
                        item.Tags = new ObservableCollection<API.Contract.MemberMark>(MarkBLL.Instance.Items.Where(s => markids.Contains(s.SeqId.ToString())));
                        break;
                    case EventType.Notes:
                        item.Notes = x.Value;
                        break;
                    case EventType.Product:
                        var product = x.Value.Split(',');
                        if (product != null && product.Any())
                        {
                            var products = new List<API.Contract.Product>();
                            foreach (var p in product)
                            {
                                // Each entry has the form "skuId|quantity", which is what
                                // SaveOrUpdate writes. For example, "101|2" loads product 101 and
                                // sets its Quantity to 2. A SKU for which the inventory client
                                // returns null is left out, and int.Parse throws on a non-numeric
                                // part.
                                var sp = p.Split('|');
                                var pro = ApiClient.GetInventoryClient().GetProductBySkuId(int.Parse(sp[0]));

                                if (pro != null)
                                {
                                    pro.Quantity = int.Parse(sp[1]);
                                    products.Add(pro);
                                }
                            }
                            item.Products = new ObservableCollection<API.Contract.Product>(products);
                        }
                        break;
                    default:
                        break;
                }
            }

            item.FilterType = rule.FilterType;

            return item;
        }

        /// <summary>
        /// 根据id获取订单规则
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OrderRuleModel GetOrderRuleById(int id)
        {
            // When the rule is not found, a message asks the user to refresh and the method
            // returns null, so callers must handle null.
            var rule = ApiClient.GetOrderFilterClient().GetById(id);
            if (rule == null)
            {
                UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！");
                return null;
            }
            return SetRuleValue(rule);
        }

        /// <summary>
        /// 新增或更新规则
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="filterType"></param>
        /// <returns></returns>
        public bool SaveOrUpdate(OrderRuleModel rule, FilterType filterType)
        {
            var filterItems = new List<API.Contract.Entity.Filter.OrderFilterItem>();
            // Each filter item becomes a contract item: FieldId is the integer value of its
            // FilterField enum and Value is its FilterJson text.
            foreach (var x in rule.OrderFilter.OrderFilterItems)
            {
                var item = new API.Contract.Entity.Filter.OrderFilterItem();
                item.FieldId = (int)x.FilterField;
                item.Value = x.FilterJson;
                filterItems.Add(item);
            }
            var model = new JSON.GTA.API.Contract.Entity.Filter.OrderFilterInfo()
            {
                FilterType = filterType,
                SeqId = rule.OrderFilter.Id,
                IsEnable = rule.OrderFilter.IsEnable,
                MemberId = AppContext.OnlineAccount.GetMemberId(),
                Name = rule.OrderFilter.Name,
                OrderFilterItems = filterItems,
                ShopType = rule.OrderFilter.ShopType
            };

            // Notes, products and tags each become one event, and only when they have content.
            // Products are written as "SkuId|Quantity" pairs joined by commas (for example
            // "101|2,205|1"), and tags as their SeqIds joined by commas. These are the same
            // formats SetRuleValue parses back.
            var list = new List<OrderFilterEvent>();

            if (!string.IsNullOrWhiteSpace(rule.Notes))
                list.Add(new OrderFilterEvent() { ActionType = EventType.Notes, Value = rule.Notes });

            //绑定当前绑定显示的商品
            if (rule.Products?.Any() == true)
                list.Add(new OrderFilterEvent() { ActionType = EventType.Product, Value = string.Join(",", rule.Products.Select(s => $"{s.SkuId}|{s.Quantity}")) });

            //绑定标记
            if (rule.Tags?.Any() == true)
                list.Add(new OrderFilterEvent() { ActionType = EventType.Tag, Value = string.Join(",", rule.Tags.Select(s => s.SeqId)) });

            //如果是新增禁单
            if (filterType == JSON.GTA.API.Contract.Entity.Filter.FilterType.Forbid)
                list.Add(new OrderFilterEvent() { ActionType = EventType.Paid, Value = "true" });

            // A Forbid rule also carries a Paid event with the value "true", added after the other
            // events.
            model.OrderFilterEvents = list;

            bool isSuccess;
            // A positive SeqId means the rule already exists, so it is updated. Otherwise it is
            // saved as new, and success means Save returned a positive value.
            if (model.SeqId > 0)
                isSuccess = ApiClient.GetOrderFilterClient().Update(model);
            else
                isSuccess = ApiClient.GetOrderFilterClient().Save(model) > 0;

            if (isSuccess)
            {
                // Reloading after success keeps the cached rule list in step with the server.
                RefreshRules();
            }

            return isSuccess;
        }

        /// <summary>
        /// 删除规则
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteOrdertRuless(int id)
        {
            var isSuccess = ApiClient.GetOrderFilterClient().Delete(id);
            if (isSuccess)
            {
                RefreshRules();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置规则启用禁用
        /// </summary>
        /// <param name="orderRule"></param>
        /// <returns></returns>
        public bool SetEnable(OrderRuleModel orderRule)
        {
            // Sends the IsEnable value already set on the model. Unlike save and delete, this does
            // not refresh the cached rules.
            return ApiClient.GetOrderFilterClient().SetEnable(orderRule.OrderFilter.Id, orderRule.OrderFilter.IsEnable);
        }



        public void RefreshRules()
        {
            // The old entry is removed first, so AddCacheItem stores a new entry built by
            // getOrderRules with a five-minute TimeSpan. Assigning OrderRules afterwards raises
            // the change notification.
            MemoryCacheUtil.RemoveCacheItem("OrderRules");
            MemoryCacheUtil.AddCacheItem<List<OrderRuleModel>>("OrderRules", getOrderRules, new TimeSpan(0, 5, 0));
            OrderRules = new ObservableCollection<OrderRuleModel>(MemoryCacheUtil.GetCacheItem<List<OrderRuleModel>>("OrderRules"));
        }

        #region

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                // Nothing is raised when no handler is attached.
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
