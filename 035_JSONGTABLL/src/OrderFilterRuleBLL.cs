/*
 * Keeps the user's order filters on the client and exposes them as an observable collection for
 * binding. There are two kinds: custom filters built from field/value items, and combination
 * filters that group existing filters by id. GetFilterDatas fetches both through ApiClient, merges
 * them into one list sorted by Sort, and puts an empty entry at index 0. Each successful save,
 * enable or oftened change rebuilds Filters from that list, which raises PropertyChanged. Deletion
 * edits the cached Filters in place instead of reloading.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.BLL
{
    public class OrderFilterRuleBLL : INotifyPropertyChanged
    {
        #region 通知接口

        /// <summary>
        /// The field-targeted attribute keeps the delegate, and so every subscriber, out of
        /// serialization of this object.
        /// </summary>
        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;//+=运算符，可以添加可被发送的事件委托。  
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 单例
        /// <summary>
        /// The single instance is created when the type loads, and the private constructor leaves
        /// CreateInstances as the way to obtain it.
        /// </summary>
        private static OrderFilterRuleBLL _instances = new OrderFilterRuleBLL();
        private OrderFilterRuleBLL()
        {

        }

        /// <summary>
        /// Returns the shared instance under a lock, creating it only if the field is null.
        /// </summary>
        public static OrderFilterRuleBLL CreateInstances()
        {
            lock (_instances)
            {
                if (_instances == null)
                {
                    _instances = new OrderFilterRuleBLL();
                }
                return _instances;
            }
        }
        #endregion
        #region 变量
        private ObservableCollection<OrderRuleModel> _orderRules;
        /// <summary>
        /// 备选项
        /// </summary>
        public ObservableCollection<OrderRuleModel> OrderRules
        {
            get { return _orderRules; }
            set
            {
                // This is a reference comparison, so assigning the same collection raises nothing,
                // while a freshly built collection always notifies, even with equal contents; the
                // reload methods depend on this.
                if (_orderRules != value)
                {
                    _orderRules = value; OnPropertyChanged("OrderRules");
                }
            }
        }

        private ObservableCollection<OrderFilterModel> _filters;
        /// <summary>
        /// 用户自定义条件
        /// </summary>
        public ObservableCollection<OrderFilterModel> Filters
        {
            get { return _filters; }
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged("Filters");
                }
            }
        }

        #endregion

        #region 自定义条件

        /// <summary>
        /// Each item is converted to an OrderFilterItem, with the enum field cast to its int id and
        /// the filter JSON as value. The member id comes from the current online account. Throws
        /// when no items are selected, before any API call.
        /// </summary>
        public bool SaveData(OrderFilterModel data)
        {
            if (data.OrderFilterItems == null || !data.OrderFilterItems.Any()) { throw new Exception("备选条件至少选择一项!"); }
            var items = new List<OrderFilterItem>();
            foreach (var item in data.OrderFilterItems)
            {
                OrderFilterItem info = new OrderFilterItem();
                info.FieldId = (int)item.FilterField;
                info.Value = item.FilterJson;
                items.Add(info);
            }
            var orderFilter = new OrderFilterInfo()
            {
                FilterType = FilterType.Custom,
                IsEnable = data.IsEnable,
                IsOftened = data.IsOftened,
                MemberId = AppContext.OnlineAccount.GetMemberId(),
                Name = data.Name,
                Sort = data.Sort,
                ShopType = data.ShopType,
                OrderFilterItems = items
            };
            bool resutl;
            // An Id above 0 means an existing record: for example Id 15 sets SeqId 15 and calls
            // Update. An Id of 0 calls Save, which counts as success only when the returned id is
            // above 0.
            if (data.Id > 0)
            {
                orderFilter.SeqId = data.Id; resutl = ApiClient.GetOrderFilterClient().Update(orderFilter);
            }
            else
            {
                resutl = ApiClient.GetOrderFilterClient().Save(orderFilter) > 0;
            }
            if (resutl)
            {
                // The whole list is reloaded from the server so that ordering by Sort and the
                // resolved combination children match the stored state.
                Filters = new ObservableCollection<OrderFilterModel>(GetFilterDatas());
            }
            return resutl;
        }
        #endregion

        #region 组合条件

        /// <summary>
        /// Only the ids of the child filters are sent, not their content. ChildFilter must be
        /// non-null because Select is called on it, and unlike SaveData there is no check that it
        /// has any children. The same Id above 0 rule chooses Update or Save.
        /// </summary>
        public bool SaveCombinationFilter(OrderFilterModel data)
        {
            var filter = new CombinationFilterInfo()
            {
                IsEnable = data.IsEnable,
                IsOftened = data.IsOftened,
                Name = data.Name,
                SeqId = data.Id,
                Sort = data.Sort,
                ShopType = data.ShopType,
                FilterItems = data.ChildFilter.Select(s => s.Id).ToList()
            };
            bool result = false;
            if (data.Id > 0)
                result = ApiClient.GetCombinationFilterClient().Update(filter);
            else
                result = ApiClient.GetCombinationFilterClient().Save(filter);
            if (result)
                Filters = new ObservableCollection<OrderFilterModel>(GetFilterDatas());
            return result;
        }

        #endregion

        #region 加载，删除，转换

        /// <summary>
        /// 界面初始化加载数据
        /// </summary>
        public void InitFilterDatas()
        {
            // GetFilterDatas runs through ThreadProxy.Execute, and its result is handled in the
            // callback. On error a message is shown and Filters is left as it was; Filters is
            // replaced only when the result is a List<OrderFilterModel>.
            ThreadProxy.Execute(() => { return GetFilterDatas(); }, result =>
            {
                if (result.HasError)
                {
                    UserInterfaceFactory.Message.ShowMessage("加载订单筛选条件数据失败！" + result.Error.Message); return;
                }
                if (result.Result is List<OrderFilterModel>)
                {
                    var filters = result.Result as List<OrderFilterModel>;
                    Filters = new ObservableCollection<OrderFilterModel>(filters);
                }
            });
        }

        /// <summary>
        /// 获取用户档条件
        /// </summary>
        public List<OrderFilterModel> GetFilterDatas()
        {
            // Custom filters are converted first so that the combination loop below can find them
            // by id.
            var res = ApiClient.GetOrderFilterClient().GetList(FilterType.Custom);
            var datas = new List<OrderFilterModel>();
            if (res != null && res.Any())
            {
                foreach (var item in res)
                {
                    datas.Add(OrderFilterModel.SetOrderFileterConverter(item));
                }
            }
            var combinationList = ApiClient.GetCombinationFilterClient().GetList();
            if (combinationList != null && combinationList.Any())
            {
                foreach (var item in combinationList)
                {
                    // The list built so far is passed in, so a combination can resolve children
                    // among the custom filters and any combination converted earlier in this loop.
                    datas.Add(CombinationFilterConverter(item, datas));
                }

            }
            // LINQ OrderBy is stable, so entries with equal Sort keep custom-before-combination
            // order. For example, a custom filter with Sort 2 and a combination with Sort 1 end up
            // combination first.
            datas = datas.OrderBy(f => f.Sort).ToList();
            // The empty placeholder is inserted after sorting, so it stays at index 0 whatever its
            // Sort value.
            datas.Insert(0, OrderFilterModel.Empty);
            return datas;
        }

        /// <summary>
        /// 转换组合条件
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="filters"></param>
        private OrderFilterModel CombinationFilterConverter(CombinationFilterInfo combination, List<OrderFilterModel> filters)
        {
            var childFilters = new List<OrderFilterModel>();
            // Child ids that match no filter in the list are skipped without notice, so a
            // combination can end up with fewer children than are stored for it.
            foreach (var item in combination.FilterItems)
            {
                var filter = filters.FirstOrDefault(f => f.Id == item);
                if (filter != null)
                    childFilters.Add(filter);
            }
            return new OrderFilterModel
            {
                Name = combination.Name,
                ChildFilter = childFilters.ToArray(),
                Id = combination.SeqId,
                IsCombination = true,
                IsEnable = combination.IsEnable,
                IsOftened = combination.IsOftened,
                Sort = combination.Sort,
                CreateTime = combination.CreateTime,
                UpdateTime = combination.UpdateTime,
                ShopType = combination.ShopType,
            };
        }

        /// <summary>
        /// 根据id获取筛选
        /// </summary>
        /// <param name="filter"></param>
        public OrderFilterModel GetFilterById(OrderFilterModel filter)
        {
            // A combination is found by reloading the full list, because its children must be
            // resolved against the other filters. A custom filter is fetched directly by id. Both
            // branches show a message and return null when the record is gone.
            if (filter.IsCombination)
            {
                var combinationfilter = GetFilterDatas().FirstOrDefault(f => f.Id == filter.Id);
                if (combinationfilter != null)
                    return combinationfilter;
                UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！"); return null;
            }
            else
            {
                var m = ApiClient.GetOrderFilterClient().GetById(filter.Id);
                if (m != null)
                {
                    return OrderFilterModel.SetOrderFileterConverter(m);
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！"); return null;
                }
            }

        }

        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="filter"></param>
        public bool SetEnable(OrderFilterModel filter)
        {
            // Sends the IsEnable value already on the model, so the caller sets the flag before
            // calling. On success the list is reloaded.
            bool isOk = false;
            if (filter.IsCombination)
            {
                isOk = ApiClient.GetCombinationFilterClient().SetEnable(filter.Id, filter.IsEnable);
            }
            else
            {
                isOk = ApiClient.GetOrderFilterClient().SetEnable(filter.Id, filter.IsEnable);
            }
            if (isOk)
            {
                Filters = new ObservableCollection<OrderFilterModel>(GetFilterDatas());
            }
            return isOk;
        }

        /// <summary>
        /// 设为常用
        /// </summary>
        /// <param name="filter"></param>
        public bool SetOftened(OrderFilterModel filter)
        {
            // Sends the IsOftened value already on the model. On success the list is reloaded, as
            // in SetEnable.
            bool isOk = false;
            if (filter.IsCombination)
            {
                isOk = ApiClient.GetCombinationFilterClient().SetOftened(filter.Id, filter.IsOftened);
            }
            else
            {
                isOk = ApiClient.GetOrderFilterClient().SetOftened(filter.Id, filter.IsOftened);
            }
            if (isOk)
            {
                Filters = new ObservableCollection<OrderFilterModel>(GetFilterDatas());
            }
            return isOk;
        }

        /// <summary>
        /// 删除筛选条件
        /// </summary>
        /// <param name="filter"></param>
        public bool DeleteFilterFile(OrderFilterModel filter)
        {
            // On success only the matching entry is removed from the cached Filters with
            // RemoveForThread; the list is not reloaded.
            if (filter.IsCombination)
            {
                if (ApiClient.GetCombinationFilterClient().Delete(filter.Id))
                {
                    Filters.RemoveForThread(f => f.Id == filter.Id);
                    return true;
                }
            }
            else
            {
                // A custom filter that is a child of any cached combination is refused with a
                // message before any API call. The check uses the cached Filters, not server data.
                foreach (var c in Filters.Where(s => s.IsCombination))
                {
                    if (c.ChildFilter.Contains(s => s.Id == filter.Id))
                    {
                        UserInterfaceFactory.Message.ShowMessage("组合条件【" + c.Name + "】正在使用【" + filter.Name + "】，若需删除【" + filter.Name + "】请先删除组合条件里的使用"); return false;
                    }
                }
                if (ApiClient.GetOrderFilterClient().Delete(filter.Id))
                {
                    Filters.RemoveForThread(f => f.Id == filter.Id);
                    return true;
                }
            }

            // Reached when the API reports that the delete failed.
            return false;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Carries a filter id in FilterConditionsChangedEventArgs. OnFilterConditionsChanged
        /// raises it only when there are subscribers.
        /// </summary>
        public event EventHandler<FilterConditionsChangedEventArgs> FilterConditionsChanged;
        protected void OnFilterConditionsChanged(int id)
        {
            if (FilterConditionsChanged != null)
            {
                FilterConditionsChanged(this, new FilterConditionsChangedEventArgs(id));
            }
        }

        #endregion
    }

}
