/*
 * Manages the user's order filters: single filters whose conditions are stored through the API
 * clients, and combination filters that group single filters by id. The private constructor starts
 * an asynchronous load into Filters. Every successful save, enable or oftened change then rebuilds
 * Filters by calling GetFilterDatas again, while deletes remove the entry from the current
 * collection. An older set of members keeps filters as XML files in two folders under the
 * platform's Filter directory. InitDirectory must set those folder paths before they are read or
 * written, and FilterConditionsChanged is raised after such a file is saved.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using OrderFilter = JSON.GTA.Ali.Entity.Filter.OrderFilter;
using OrderFilterItem = JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 自定义筛选条件业务模块
    /// </summary>
    public class CustomFilterBLL : BaseBll
    {
        /// <summary>
        /// Root for the file-based filters; the Order and OrderFilterMulti subfolders are derived
        /// from it in InitDirectory.
        /// </summary>
        private readonly string _dirctoryPath = Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(ShopType.Ali), "Filter");
        /// <summary>
        /// Created when the class is first used, so the constructor's asynchronous load starts
        /// then; CreateInstances returns this same object.
        /// </summary>
        private static CustomFilterBLL _instances = new CustomFilterBLL();

        #region 实例化CustomFilterBLL
        private CustomFilterBLL()
        {
            // The load runs asynchronously, so Filters stays null until the background call
            // completes, and a caller reading it right after construction may see null.
            InitFilterDatas();
        }

        /// <summary>
        /// Returns the shared instance built by the static field initializer.
        /// </summary>
        public static CustomFilterBLL CreateInstances()
        {
            lock (_instances)
            {
                if (null == _instances)
                {
                    _instances = new CustomFilterBLL();
                }
            }
            return _instances;
        }
        #endregion

        #region 筛选条件
        private ObservableCollection<OrderFilter> _filters;
        public ObservableCollection<OrderFilter> Filters
        {
            get
            {
                return _filters;
               
            }
            set
            {
                // Only a different collection instance raises the change notification; assigning
                // the same reference does nothing.
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged("Filters");
                }
            }
        }
        #endregion

        #region Data

        public bool SaveData(OrderFilter data)
        {
            // A filter with no condition items is rejected with an exception rather than a false
            // return.
            if (data.OrderFilterItems == null || !data.OrderFilterItems.Any())
            {
                throw new Exception("备选条件至少选择一项!");
            }
            List<OrderFilterItem> orderFilterItems = new List<OrderFilterItem>();
            foreach (var orderFilterItem in data.OrderFilterItems)
            {
                // Each item is sent as the numeric value of its field enum plus its JSON value
                // string.
                var item = new OrderFilterItem() { FieldId = (int)orderFilterItem.FilterField, Value = orderFilterItem.FilterJson };
                orderFilterItems.Add(item);
            }
            // The member id comes from the signed-in online account, so a saved filter is tied to
            // the current account.
            var orderFilter = new OrderFilterInfo()
            {
                FilterType = FilterType.Order,
                IsEnable = data.IsEnable,
                IsOftened = data.IsOftened,
                MemberId = AppContext.OnlineAccount.GetMemberId(),
                Name = data.Name,
                Sort = data.Sort,
                OrderFilterItems = orderFilterItems
            };
            bool Sucess = false;
            // A positive Id means an existing filter to update; zero or negative creates a new
            // one, and Save counts as success only when it returns a positive value.
            if(data.Id>0)
            {
                orderFilter.SeqId = data.Id;
                Sucess =ApiClient.GetOrderFilterClient().Update(orderFilter);
            }
            else
            {
                Sucess =ApiClient.GetOrderFilterClient().Save(orderFilter) >0;
            }
            if(Sucess)
            {
                // On success the whole list is fetched again synchronously on the calling thread,
                // which makes two API calls and re-adds the Empty entry.
                Filters = new ObservableCollection<OrderFilter>(GetFilterDatas());
            }
            return Sucess;
        }



        public bool SaveCombinationFilter(OrderFilter data)
        {
            // ChildFilter must not be null because its ids are projected into FilterItems; a new
            // filter is sent with its non-positive Id as SeqId.
            var filter = new CombinationFilterInfo()
            {
                IsEnable = data.IsEnable,
                IsOftened = data.IsOftened,
                Name = data.Name,
                SeqId = data.Id,
                Sort = data.Sort,
                FilterItems = data.ChildFilter.Select(s=>s.Id).ToList()
            };
            bool result;
            if (data.Id > 0)
            {
               result = ApiClient.GetCombinationFilterClient().Update(filter);
            }
            else
            {
               result = ApiClient.GetCombinationFilterClient().Save(filter);
            }
            if (result)
            {
                Filters = new ObservableCollection<OrderFilter>(GetFilterDatas());
            }
            return result;
        }

        public void InitFilterDatas()
        {
            // GetFilterDatas runs through ThreadProxy and the callback assigns Filters. An error
            // is shown to the user and leaves Filters unchanged, and a result of any other type is
            // ignored.
            ThreadProxy.Execute(() => GetFilterDatas(), (result) =>
            {
                if (result.HasError)
                {
                    UserInterfaceFactory.Message.ShowMessage("加载订单筛选条件数据失败！" + result.Error.Message);
                    return;
                }
                if (result.Result is List<OrderFilter>)
                {
                    var filters = result.Result as List<OrderFilter>;
                    Filters = new ObservableCollection<OrderFilter>(filters);
                }
            }, null);
        }

        public List<OrderFilter> GetFilterDatas()
        {
            // Single filters are converted first so that combinations, built next, can resolve
            // their child ids against them.
            var result = ApiClient.GetOrderFilterClient().GetList(FilterType.Order);
            var filters = new List<OrderFilter>();
            if (result != null && result.Any())
            {
                foreach (var info in result)
                {
                    filters.Add(OrderFilter.SetOrderFileterConverter(info));
                }
            }
            var conbijations = ApiClient.GetCombinationFilterClient().GetList();
            if (conbijations != null && conbijations.Any())
            {
                foreach (var combination in conbijations)
                {
                    // Each combination is resolved against the list as it stands, which at that
                    // point holds the single filters and any combinations already added.
                    filters.Add(CombinationFilterConverter(combination, filters));
                }
            }
            // Sorting by Sort puts single and combination filters into one order; for example,
            // Sort values 3 and 1 on single filters and 2 on a combination give 1, 2, 3.
            filters = filters.OrderBy(f => f.Sort).ToList();
            // OrderFilter.Empty is inserted after sorting, so it is always the first entry
            // whatever its Sort value.
            filters.Insert(0, OrderFilter.Empty);
            return filters;
        }
        private OrderFilter CombinationFilterConverter(CombinationFilterInfo combination, List<OrderFilter> filters)
        {
            List<OrderFilter> childFilters = new List<OrderFilter>();
            // Child ids with no matching filter are dropped silently; for example, FilterItems 5
            // and 9 with only 5 loaded give a one-element ChildFilter.
            foreach (var item in combination.FilterItems)
            {
                var filter = filters.FirstOrDefault(f => f.Id == item);
                if (filter != null)
                {
                    childFilters.Add(filter);
                }
            }
            return new OrderFilter()
            {
                Name = combination.Name,
                ChildFilter = childFilters.ToArray(),
                Id = combination.SeqId,
                IsCombination = true,
                IsEnable = combination.IsEnable,
                IsOftened = combination.IsOftened,
                Sort = combination.Sort,
                CreateTime = combination.CreateTime,
                UpdateTime = combination.UpdateTime
            };

        }

        /// <summary>
        /// 根据筛选条件Id获得筛选条件
        /// </summary>
        public OrderFilter GetFilterById(OrderFilter filter)
        {
            // A combination is found by reloading the full list, which refetches both single and
            // combination filters; a single filter is read directly by id.
            if (filter.IsCombination)
            {
                var combination = GetFilterDatas().FirstOrDefault(f => f.Id == filter.Id);
                if (combination != null)
                {
                    return combination;
                }
                // A missing filter shows a message and returns null, so callers must check for
                // null before editing.
                UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！");
                return null;
            }
            else
            {
                var result = ApiClient.GetOrderFilterClient().GetById(filter.Id);
                if (result != null)
                {
                    return OrderFilter.SetOrderFileterConverter(result);
                }
                UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！");
                return null;
            }
        }

        public bool SetEnable(OrderFilter filter)
        {
            bool result = false;
            // The filter's current IsEnable value is sent as is, so the caller sets the flag
            // before calling; IsCombination selects which client handles the id.
            if (filter.IsCombination)
            {
                result = ApiClient.GetCombinationFilterClient().SetEnable(filter.Id, filter.IsEnable);
            }
            else
            {
                result = ApiClient.GetOrderFilterClient().SetEnable(filter.Id, filter.IsEnable);
            }
            if (result)
            {
                Filters = new ObservableCollection<OrderFilter>(GetFilterDatas());
            }
            return result;
        }

        public bool SetOftened(OrderFilter filter)
        {
            // Same pattern as SetEnable, using the IsOftened value already set on the filter and
            // reloading the list on success.
            bool result = false;
            if (filter.IsCombination)
            {
                result = ApiClient.GetCombinationFilterClient().SetOftened(filter.Id, filter.IsOftened);
            }
            else
            {
                result = ApiClient.GetOrderFilterClient().SetOftened(filter.Id, filter.IsOftened);
            }
            if (result)
            {
                Filters = new ObservableCollection<OrderFilter>(GetFilterDatas());
            }
            return result;
        }

        /// <summary>
        /// 根据id删除筛选
        /// </summary>
        public bool DeleteFilterFile(OrderFilter filter)
        {
            if (filter.IsCombination)
            {
                var result = ApiClient.GetCombinationFilterClient().Delete(filter.Id);
                if (result)
                {
                    // Removes the entry from the existing collection rather than refetching, so
                    // the other entries keep their instances.
                    Filters.RemoveForThread(f => f.Id == filter.Id);
                    return true;
                }
            }
            else
            {
                // The usage check runs against the cached Filters, not a fresh fetch: a single
                // filter that any loaded combination lists as a child is refused with a message
                // naming both.
                foreach (var f in Filters.Where(s => s.IsCombination))
                {
                    if (f.ChildFilter.Contains(s => s.Id == filter.Id))
                    {
                        UserInterfaceFactory.Message.ShowMessage("组合条件【" + f.Name + "】正在使用【" + filter.Name + "】，若需删除【" + filter.Name + "】请先删除组合条件里的使用");
                        return false;
                    }
                }
                var result = ApiClient.GetOrderFilterClient().Delete(filter.Id);
                if (result)
                {
                    Filters.RemoveForThread(f => f.Id == filter.Id);
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 当自定义筛选条件发生变化(编辑、删除、新增)后引发
        /// </summary>
        public event EventHandler<FilterConditionsChangedEventArgs> FilterConditionsChanged;

        /// <summary>
        /// 当自定义筛选条件发生变化(编辑、删除、新增)后引发
        /// </summary>
        protected void OnFilterConditionsChanged(int id)
        {
            // Checking for subscribers avoids invoking a null delegate when nobody is listening.
            if (this.FilterConditionsChanged != null)
            {
                this.FilterConditionsChanged(this, new FilterConditionsChangedEventArgs(id));
            }
        }

        #region Data

        /// <summary>
        /// 初始化目录
        /// </summary>
        public void InitDirectory()
        {
            // Both subfolder paths are recomputed on every call and created if absent, so calling
            // this repeatedly is harmless.
            _orderFilterDirectoryPath = Path.Combine(_dirctoryPath, "Order");
            _orderFilterMultiDirectoryPath = Path.Combine(_dirctoryPath, "OrderFilterMulti");
            if (!Directory.Exists(_orderFilterDirectoryPath))
            {
                Directory.CreateDirectory(_orderFilterDirectoryPath);
            }
            if (!Directory.Exists(_orderFilterMultiDirectoryPath))
            {
                Directory.CreateDirectory(_orderFilterMultiDirectoryPath);
            }
        }

        /// <summary>
        /// 保存订单筛选条件
        /// </summary>
        /// <param name="data">订单筛选条件</param>
        public bool SaveData(JSON.GTA.Ali.Entity.OrderFilter data)
        {
            try
            {
                // An empty Id gets a new Guid, which also becomes the file name, so saving again
                // with the same Id overwrites the same file.
                data.Id = data.Id == Guid.Empty ? Guid.NewGuid() : data.Id;
                // The concrete type picks the folder; any other subtype writes nothing yet still
                // returns true and raises the event.
                if (data is OrderFilterConditions)
                {
                    var filePath = Path.Combine(_orderFilterDirectoryPath, data.Id.ToString() + ".xml");
                    SerializeHelper.Serialize<OrderFilterConditions>((OrderFilterConditions)data, filePath, SerializeType.Xml);
                }
                else if (data is OrderFilterConditionsMulti)
                {
                    var filePath = Path.Combine(_orderFilterMultiDirectoryPath, data.Id.ToString() + ".xml");
                    SerializeHelper.Serialize<OrderFilterConditionsMulti>((OrderFilterConditionsMulti)data, filePath, SerializeType.Xml);
                }
            }
            catch (Exception)
            {
                // Any exception during writing returns false and skips the event.
                return false;
            }
            if (FilterConditionsChanged != null)
            {
                // Raised with the Guid constructor, so listeners see FilterId set and the integer
                // Id left at zero.
                FilterConditionsChanged(this, new FilterConditionsChangedEventArgs(data.Id));
            }
            return true;
        }

        /// <summary>
        /// 读取目录筛选条件数据
        /// </summary>
        private List<T> ReaderDirectoryFilterDatas<T>(string directoryPath)
        {
            List<T> result = new List<T>();
            if (Directory.Exists(directoryPath))
            {
                string[] files = Directory.GetFiles(directoryPath, "*.xml", SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    try
                    {
                        Guid id;
                        // Only files named by a parseable Guid are read; other .xml files and any
                        // file that fails to deserialize are skipped without error.
                        if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out id))
                        {
                            T obj = SerializeHelper.Deserialize<T>(file, SerializeType.Xml);
                            // For single-filter files the Id is taken from the file name,
                            // overriding whatever Id the XML held.
                            if (obj is OrderFilterConditions)
                            {
                                (obj as OrderFilterConditions).Id = id;
                            }
                            result.Add(obj);
                        }
                    }
                    catch 
                    { }
                }
            }
            return result;
        }

        /// <summary>
        /// 删除保存在本地的筛选条件（SaveData 写的文件，按 Id；017 OrderFilterManager、OrderQuickSearchManage）
        /// </summary>
        public bool DeleteFilterFile(Guid id)
        {
            InitDirectory();
            bool deleted = false;
            // The id is looked for in both folders, and the result is true if a file was deleted
            // from either.
            foreach (var directory in new[] { _orderFilterDirectoryPath, _orderFilterMultiDirectoryPath })
            {
                var filePath = Path.Combine(directory, id.ToString() + ".xml");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    deleted = true;
                }
            }
            return deleted;
        }

        /// <summary>
        /// 检索所有筛选条件数据
        /// </summary>
        public List<JSON.GTA.Ali.Entity.OrderFilter> OldGetFilterDatas()
        {
            InitDirectory();
            List<JSON.GTA.Ali.Entity.OrderFilter> _list = new List<JSON.GTA.Ali.Entity.OrderFilter>();

            List<OrderFilterConditions> orderFilterConditionsList = ReaderDirectoryFilterDatas<OrderFilterConditions>(_orderFilterDirectoryPath);
            List<OrderFilterConditionsMulti> multiFilterConditionsList = ReaderDirectoryFilterDatas<OrderFilterConditionsMulti>(_orderFilterMultiDirectoryPath);
            // Each multi filter's OrderFilterMulti entries are matched by Id against the loaded
            // single filters and replaced with those instances; unmatched ids are dropped.
            if (multiFilterConditionsList != null && multiFilterConditionsList.Count() > 0)
            {
                foreach (OrderFilterConditionsMulti multifilterconditions in multiFilterConditionsList)
                {
                    List<JSON.GTA.Ali.Entity.OrderFilter> childFilter = new List<JSON.GTA.Ali.Entity.OrderFilter>();
                    foreach (var orderfilterids in multifilterconditions.OrderFilterMulti)
                    {
                        var orderfilter = orderFilterConditionsList.FirstOrDefault(m => m.Id == orderfilterids.Id);
                        if (orderfilter != null)
                        {
                            childFilter.Add(orderfilter);
                        }
                    }
                    multifilterconditions.OrderFilterMulti = new List<JSON.GTA.Ali.Entity.OrderFilter>(childFilter);
                }
            }
            _list.AddRange(orderFilterConditionsList);
            _list.AddRange(multiFilterConditionsList);
            // Both kinds are merged and ordered by Sort; unlike GetFilterDatas, no Empty entry is
            // added.
            _list = _list.OrderBy(_list1 => _list1.Sort).ToList();
            return _list;
        }

        /// <summary>
        /// 目录
        /// </summary>
        private string _orderFilterDirectoryPath, _orderFilterMultiDirectoryPath;

        #endregion

       

    }

    /// <summary>
    /// Static helper that turns an exception into the text shown to the user.
    /// </summary>
    internal class ErrorMessage
    {
        /// <summary>
        /// 根据异常同一得到友好错误信息
        /// </summary>
        internal static string GenErrorMessage(Exception ex)
        {
            // For NORSALIOException a non-empty Description is preferred to Message; otherwise Message
            // is used.
            if (ex is JSON.GTA.Exceptions.NORSALIOException)
            {
                string description = (ex as JSON.GTA.Exceptions.NORSALIOException).Description;
                if (string.IsNullOrEmpty(description))
                {
                    return ex.Message;
                }
                return description;
            }
            else
            {
                return ex.Message;
            }
        }
    }


   
}
