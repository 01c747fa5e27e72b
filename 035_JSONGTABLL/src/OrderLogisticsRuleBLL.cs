/*
 * Loads logistics channel rules and freight templates from the logistics API clients, converts
 * them to and from the editing models, and publishes them through change-notifying properties for
 * a bound view. Reads go through GetChannelRuleDatas, which replaces Freights first, then fetches
 * channels and rules and attaches to each rule the freight data of its channels and the names of
 * its shops. Saves, deletes, enable switches and priority updates call the API and then either
 * reload ChannelRules or edit it in place. Freight templates come from a per-instance cache that
 * is only refetched when it is empty or on request. All of this state sits on one shared instance
 * returned by CreateInstances.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    public class OrderLogisticsRuleBLL : INotifyPropertyChanged
    {

        /// <summary>
        /// NonSerialized keeps subscribed handlers out of any serialization of the object; handlers
        /// are kept in this field through the explicit event accessors below.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Backing field for IsWaiting; Refresh sets it true before loading and false when the load
        /// ends, whether or not the load failed.
        /// </summary>
        private bool _isWaiting;

        private string _waitMessage;

        /// <summary>
        /// Backing field for ChannelRules; it is replaced with a new collection on each full
        /// reload, and DeleteChannelRule changes it in place.
        /// </summary>
        private ObservableCollection<LogistucsChannelRuleModel> _channelRules;

        private ObservableCollection<LogisticsFreightModel> _freights;

        /// <summary>
        /// Created when the type is initialized, so CreateInstances hands every caller this same
        /// object and its rules, freights and cache.
        /// </summary>
        private static OrderLogisticsRuleBLL _instances = new OrderLogisticsRuleBLL();

        /// <summary>
        /// Cache of server freight templates used by GetServiceLogisticsFreight; while it stays
        /// empty, each read goes back to the server.
        /// </summary>
        List<LogisticsFreightInfo> CacheLogisticsFreight = new List<LogisticsFreightInfo>();


        /// <summary>
        /// Triggers when any property in this entity changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {

            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }


        /// <summary>
        /// With no subscribers the delegate is null and nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }

        /// <summary>
        /// Returns the shared instance under a lock; because the field is set at type
        /// initialization, the creation branch is not reached in the shown code.
        /// </summary>
        public static OrderLogisticsRuleBLL CreateInstances()
        {
            lock (_instances)
            {
                if (_instances == null)
                {
                    _instances = new OrderLogisticsRuleBLL();
                }

                return _instances;
            }
        }

        public bool IsWaiting
        {
            set
            {
                // Collections compare by reference, so assigning a newly built collection always
                // raises the event, while assigning the same instance raises nothing; strings
                // compare by value.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
            get { return _isWaiting; }
        }

        public string WaitMessage
        {
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
            get { return _waitMessage; }
        }

        /// <summary>
        /// 渠道列表
        /// </summary>
        public ObservableCollection<LogistucsChannelRuleModel> ChannelRules
        {
            set
            {
                if (_channelRules != value)
                {
                    _channelRules = value;
                    this.OnPropertyChanged("ChannelRules");
                }
            }
            get { return _channelRules; }
        }

        /// <summary>
        /// 运费模版
        /// </summary>
        public ObservableCollection<LogisticsFreightModel> Freights
        {
            set
            {
                if (_freights != value)
                {
                    _freights = value;
                    this.OnPropertyChanged("Freights");
                }
            }
            get { return _freights; }
        }



        /// <summary>
        /// 刷新订单路由
        /// </summary>
        public void Refresh()
        {
            // The wait state is set before the work starts so a bound view can show the message
            // while rules load.
            IsWaiting = true;
            WaitMessage = "正在加载数据，请稍后...";
            // GetChannelRuleDatas's return value reaches the callback as result.Result, and a
            // failure is reported through HasError and Error.
            ThreadProxy.Execute(() =>
            {
                return GetChannelRuleDatas();
            }, (result) =>
            {
                // The wait state is cleared before the error check so it is reset on failure too.
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    // On failure ChannelRules keeps its previous contents.
                    UserInterfaceFactory.Message.ShowMessage("加载物流规则数据失败！" + result.Error.Message);
                    return;
                }
                if (result.Result != null && result.Result is List<LogistucsChannelRuleModel>)
                {
                    var datas = result.Result as List<LogistucsChannelRuleModel>;
                    ChannelRules = new ObservableCollection<LogistucsChannelRuleModel>(datas);
                }
            });
        }

        /// <summary>
        /// Same load as Refresh but on the calling thread, with no wait state and no error message.
        /// </summary>
        public void RefreshNoAsy()
        {
            ChannelRules = new ObservableCollection<LogistucsChannelRuleModel>(GetChannelRuleDatas());
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public JSON.GTA.API.Contract.Entity.LogisticsChannelRule SaveRuleConvert(LogistucsChannelRuleModel rule)
        {
            //订单过滤条件
            List<OrderFilterItem> OrderFilterItems = new List<OrderFilterItem>();
            // A null item array gives an empty item list; rule.OrderFilter itself must not be
            // null, since it is read below.
            if (rule.OrderFilter.OrderFilterItems != null)
            {
                foreach (var filterItem in rule.OrderFilter.OrderFilterItems)
                {
                    // Each item keeps its field as the enum's integer value and its JSON as Value;
                    // for example, a ShopId item with JSON holding shop ids becomes FieldId
                    // (int)ShopId with that JSON unchanged.
                    OrderFilterItems.Add(new OrderFilterItem()
                    {
                        FieldId = (int)filterItem.FilterField,
                        Value = filterItem.FilterJson,
                        FilterId = rule.OrderFilter.Id
                    });
                }
            }
            // The filter is always sent as an enabled order-rule filter with sort 9999, whatever
            // the model held for these settings.
            var orderFilter = new JSON.GTA.API.Contract.Entity.Filter.OrderFilterInfo()
            {
                FilterType = FilterType.OrderRule,
                IsEnable = true,
                IsOftened = false,
                Name = rule.OrderFilter.Name,
                Sort = 9999,
                SeqId = rule.OrderFilter.Id,
                ShopType = rule.OrderFilter.ShopType,
                OrderFilterItems = OrderFilterItems
            };

            return new JSON.GTA.API.Contract.Entity.LogisticsChannelRule
            {
                IsAneroidMarkup = rule.IsAneroidMarkup,
                LogisticsIds = rule.LogisticsIds,
                IsBreakable = rule.IsBreakable,
                ContainsSpecialGoods = rule.ContainsSpecialGoods,
                IsContainsBattery = rule.IsContainsBattery,
                Priority = rule.Priority,
                IsEnable = rule.IsEnable,
                IsOnlyBattery = rule.IsOnlyBattery,
                LogisticsId = rule.LogisticsId,
                Name = rule.Name,
                OrderFilter = orderFilter,
                FilterId = rule.OrderFilter.Id,
                SeqId = rule.SeqId,
            };
        }



        public bool SaveRuleData(LogistucsChannelRuleModel rule)
        {
            var apiData = SaveRuleConvert(rule);
            bool isSuccess = false;
            // A positive SeqId means the rule already exists on the server and is updated; zero or
            // less means a new rule.
            if (rule.SeqId > 0)
            {
                isSuccess = ApiClient.GetLogisticsClient().UpdateLogistcsRuleNew(apiData);

            }
            else
            {
                // A new rule's filter gets a fresh GUID string as its name, replacing the name set
                // in SaveRuleConvert.
                apiData.OrderFilter.Name = Guid.NewGuid().ToString();
                // The add counts as a success only when the returned value is positive.
                isSuccess = ApiClient.GetLogisticsClient().AddRuleNew(apiData) > 0;
            }
            if (isSuccess)
            {
                // After a successful save the whole list is reloaded from the server, which also
                // replaces Freights.
                this.ChannelRules = new ObservableCollection<LogistucsChannelRuleModel>(GetChannelRuleDatas());
            }

            return true;
        }

        /// <summary>
        /// Rebuilds Freights from the cached templates; it does not refetch them unless the cache
        /// is empty.
        /// </summary>
        public void RefreshFreights()
        {
            Freights = new ObservableCollection<LogisticsFreightModel>(GetFreights());
        }

        /// <summary>
        /// 获取物流渠道数据
        /// </summary>
        /// <returns></returns>
        public List<LogistucsChannelRuleModel> GetChannelRuleDatas()
        {
            // Freights is replaced first so the freight lookups below match against the newest
            // template models.
            Freights = new ObservableCollection<LogisticsFreightModel>(GetFreights());
            //获取物流渠道
            var channels = ApiClient.GetLogisticsClient().GetList();

            List<LogistucsChannelRuleModel> logistcsRuleModels = new List<LogistucsChannelRuleModel>();
            //获取规则
            var rules = ApiClient.GetLogisticsClient().GetAllRuleNew();

            // With no rules the result is empty, and the channel list fetched above is not used.
            if (rules != null && rules.Any())
            {
                foreach (var item in rules)
                {

                    var rule = SetRuleValue(item);
                    // A rule with null LogisticsIds matches no channel.
                    var logistics = channels.Where(s => rule.LogisticsIds?.Contains(s.SeqId) ?? false);


                    // FreightDatas is only built when IsEmptyAndGreaterThanZero holds for the
                    // matched channels; otherwise it keeps the value the model starts with.
                    if (logistics.IsEmptyAndGreaterThanZero())
                    {

                        rule.FreightDatas = new List<LogisticsFreightModeNew>();
                        foreach (var logistic in logistics)
                        {

                            LogisticsFreightModel freight = null;
                            // A channel without a FreightId gets a null freight model, and so does
                            // one whose id matches no template.
                            if (logistic.FreightId != null)
                            {
                                freight = Freights.FirstOrDefaultForThread(f => f.SeqId == logistic.FreightId);
                            }
                            rule.FreightDatas.Add(new LogisticsFreightModeNew(freight,
                                logistic.Name,
                                logistic.CustomWeight,
                                logistic.SeqId,
                                logistic.FreightDiscount,
                                logistic.RegistrationDiscount,
                                logistic.LogisticsChannelId, logistic.LogisticsCompany));

                        }
                    }

                    List<string> ShopNames = new List<string>();
                    // Only the first ShopId filter item is used to list shop names.
                    var orderFilterItemModel = rule?.OrderFilter?.OrderFilterItems?.FirstOrDefault(s => s.FilterField == FilterFieldType.ShopId);
                    if (orderFilterItemModel != null)
                    {
                        // The filter JSON is read as a string array of shop ids, each converted to
                        // an int and looked up among the associated shops.
                        foreach (var shop in Newtonsoft.Json.JsonConvert.DeserializeObject<StringArrayTypeModel>(orderFilterItemModel.FilterJson).Datas)
                        {
                            // A shop id with no associated shop adds a null name.
                            ShopNames.Add(AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == ConvertExt.ToInt32(shop))?.Nickname);

                        }
                    }

                    // string.Join writes null names as empty, so ids for shops "1" and "99" where
                    // only shop 1 is known as "A" give "A,".
                    rule.UseShopsName = string.Join(",", ShopNames);

                    logistcsRuleModels.Add(rule);
                }
                // Rules are ordered by ascending Priority; equal priorities keep the server's
                // order.
                logistcsRuleModels = logistcsRuleModels.OrderBy(l => l.Priority).ToList();
            }
            return logistcsRuleModels;
        }
        /// <summary>
        /// 赋值
        /// </summary>
        /// <returns></returns>
        private LogistucsChannelRuleModel SetRuleValue(JSON.GTA.API.Contract.Entity.LogisticsChannelRule item)
        {
            //订单过滤条件
            List<OrderFilterItemModel> OrderFilterItems = new List<OrderFilterItemModel>();
            // The item array is read without a null check, so every rule from the server must
            // carry a filter with an item array.
            foreach (var filterItem in item.OrderFilter.OrderFilterItems)
            {
                // The reverse of the mapping in SaveRuleConvert: integer FieldId back to the enum,
                // Value back to FilterJson.
                OrderFilterItems.Add(new OrderFilterItemModel()
                {
                    FilterField = (FilterFieldType)filterItem.FieldId,
                    FilterJson = filterItem.Value
                });
            }
            var orderFilter = new OrderFilterModel()
            {   Id=item.OrderFilter.SeqId,
                Name=item.OrderFilter.Name,
              
                ShopType=item.OrderFilter.ShopType,
                OrderFilterItems = OrderFilterItems.ToArray()
            };

            // FreightDatas and UseShopsName are not set here; GetChannelRuleDatas fills them,
            // while GetChannelRuleById returns the rule without them.
            return new LogistucsChannelRuleModel
            {
                CreateDateTime = item.CreateTime,
                IsAneroidMarkup = item.IsAneroidMarkup,
                IsBreakable = item.IsBreakable,
                ContainsSpecialGoods = item.ContainsSpecialGoods,
                IsContainsBattery = item.IsContainsBattery,
                IsEnable = item.IsEnable,
                IsOnlyBattery = item.IsOnlyBattery,
                LogisticsId = item.LogisticsId,
                Name = item.Name,
                Priority = item.Priority,
                SeqId = item.SeqId,
                UpdateDateTime = item.UpdateTime,
                OrderFilter = orderFilter,
                LogisticsIds = item.LogisticsIds
            };
        }


        /// <summary>
        /// 获取一班物流渠道数据
        /// </summary>
        /// <returns></returns>
        public LogistucsChannelRuleModel GetChannelRuleById(int id)
        {
            var item = ApiClient.GetLogisticsClient().GetRuleByIdNew(id);
            // A missing rule shows a message and returns null, so callers must check for null
            // before editing.
            if (item != null)
            {
                return SetRuleValue(item);
            }
            UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！");
            return null;
        }

        /// <summary>
        /// 删除物流渠道数据
        /// </summary>
        /// <returns></returns>
        public bool DeleteChannelRule(int id)
        {
            // Only a successful server delete removes the rule locally; the list is not reloaded,
            // and on failure it is left unchanged.
            if (ApiClient.GetLogisticsClient().SetDeleteLogisticsRule(id))
            {
                ChannelRules.RemoveForThread(s => s.SeqId == id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置物流渠道规则的状态
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="isrefresh">是否获取最新数据</param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool SetEnableRule(bool isEnable, bool isrefresh, params int[] ids)
        {

            // One API call per id, with each call's result not checked; an empty ids array makes
            // no calls.
            foreach (var id in ids)
            {
                ApiClient.GetLogisticsClient().SetEnableRule(id, isEnable);

            }
            // Without a refresh the local rules keep their previous IsEnable values.
            if (isrefresh)
            {
                this.ChannelRules = new ObservableCollection<LogistucsChannelRuleModel>(GetChannelRuleDatas());
            }
            return true;
        }

        /// <summary>
        /// 读取服务端物流运费模板
        /// </summary>
        /// <returns></returns>
        public List<LogisticsFreightInfo> GetServiceLogisticsFreight(bool isRefresh)
        {
            // The server is read when the cache is empty or the caller asks for fresh data;
            // otherwise the cached list instance is returned.
            if (!CacheLogisticsFreight.Any() || isRefresh)
            {
                CacheLogisticsFreight = ApiClient.GetLogisticsFreightClient().GetList1();
            }
            return this.CacheLogisticsFreight;
        }

        /// <summary>
        /// 获取编辑时的运费模版
        /// </summary>
        /// <returns></returns>
        public List<LogisticsFreightModel> GetFreights()
        {
            List<LogisticsFreightModel> freightModels = new List<LogisticsFreightModel>();
            // Uses the cache, so templates changed on the server are only picked up once
            // GetServiceLogisticsFreight is called with isRefresh true.
            var logisticsFreightInfos = this.GetServiceLogisticsFreight(false);
            if (logisticsFreightInfos != null && logisticsFreightInfos.Any())
            {
                foreach (var fright in logisticsFreightInfos)
                {
                    var freightModel = SetFreightValue(fright);
                    freightModels.Add(freightModel);

                }
            }
            return freightModels;
        }

        private static LogisticsFreightModel SetFreightValue(LogisticsFreightInfo info)
        {
            List<LogisticsFreightItemModel> logisticsFreightItemModels = new List<LogisticsFreightItemModel>();
            foreach (var item in info.FreightItems.Where(f => f != null))
            {
                if (item != null)
                {
                    logisticsFreightItemModels.Add(
                        new LogisticsFreightItemModel()
                        {
                            ContinueWeight = item.ContinueWeight,
                            ContinueWeightFreight = ConvertExt.ToDouble(item.ContinueWeightFreight),
                            CountryCode = item.CountryCode,
                            EndWeight = item.EndWeight,
                            OneWeight = item.OneWeight,
                            OneWeightFreight = ConvertExt.ToDouble(item.OneWeightFreight),
                            RegisteredFreight = ConvertExt.ToDouble(item.RegisteredFreight),
                            StartWeight = item.StartWeight,
                        });
                }
            }
            return new LogisticsFreightModel()
            {
                Name = info.Name,
                SeqId = info.SeqId,
                MemberId = info.MemberId,
                LogisticsFreightItems = logisticsFreightItemModels.ToArray(),
            };
        }

        /// <summary>
        /// 修改了明细之后，更新排序webdatagrid
        /// </summary>
        /// <param name="targetData"></param>
        /// <param name="dragData"></param>
        /// <param name="freightModels"></param>
        public void UpdateLogistucsChannelRulePriority(LogistucsChannelRuleModel targetData, LogistucsChannelRuleModel dragData, ObservableCollection<LogistucsChannelRuleModel> freightModels)
        {
            // Both items must be distinct members of the collection. The dragged item is removed
            // first and the target's index is taken in the shortened list, so the dragged item
            // lands just before the target: dragging D onto B in [A,B,C,D] gives [A,D,B,C], and
            // dragging A onto C gives [B,A,C,D].
            var dragIndex = freightModels.IndexOf(dragData);
            freightModels.RemoveAt(dragIndex);
            var targetIndex = freightModels.IndexOf(targetData);
            // Only the order of the collection changes here; Priority values are left as they are.
            freightModels.Insert(targetIndex, dragData);
        }

        /// <summary>
        /// 更新优先级
        /// </summary>
        /// <param name="freightModels"></param>
        public void UpdateLogistucsChannelRulePriority(ObservableCollection<LogistucsChannelRuleModel> freightModels)
        {
            // Every rule in the collection is converted and sent in a single call, in the
            // collection's order, with the Priority each model currently holds.
            var channelRules = new List<API.Contract.Entity.LogisticsChannelRule>();
            foreach (var item in freightModels)
            {
                channelRules.Add(this.SaveRuleConvert(item));
            }
            ApiClient.GetLogisticsClient().UpdateLogistucsChannelRulePriority(channelRules.ToArray());
        }


    }
}
