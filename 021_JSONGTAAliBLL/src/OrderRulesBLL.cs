/*
 * Holds the order filter rules for data binding as a single shared view model. It loads rules from
 * the remote order filter API and turns each OrderFilterInfo into an AliOrderRule carrying tags,
 * notes and bound products. It also saves, updates and deletes rules and refreshes the list
 * afterwards. Property setters raise PropertyChanged only when the value changes. Constructing the
 * instance starts a background load through ThreadProxy, with IsWaiting and WaitMessage describing
 * progress. SaveOrUpdate encodes rule events into the same comma and pipe string formats that
 * SetRuleValue parses back. GetOrdertRuless reads through the local DAL rather than the API.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;

namespace JSON.GTA.Ali.BLL
{
    public class OrderRulesBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Created when the type is first used; the private constructor starts the first background
        /// load, so OrderRules may still be null right after access.
        /// </summary>
        public static OrderRulesBLL Current { get; } = new OrderRulesBLL();

        #region 属性
        /// <summary>
        /// The attribute sits on the backing delegate field, which is why the event below uses
        /// explicit accessors instead of a field-like event.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private ObservableCollection<AliOrderRule> _orderRules;
        /// <summary>
        /// Reloads replace the whole collection so that bindings are notified through this setter,
        /// while DeleteOrdertRuless removes items from the existing collection instead.
        /// </summary>
        public ObservableCollection<AliOrderRule> OrderRules
        {
            get { return _orderRules; }
            set
            {
                if (_orderRules != value)
                {
                    _orderRules = value;
                    OnPropertyChanged("OrderRules");
                }
            }
        }

        private OrderRulesState _selectState;
        public OrderRulesState SelectState
        {
            get { return _selectState; }
            set
            {
                if (_selectState != value)
                {
                    _selectState = value;
                    OnPropertyChanged("SelectState");
                }
            }
        }

        private bool _isWaiting = false;
        /// <summary>
        /// Set to true when a load starts and cleared in the completion callback, whether or not
        /// the load failed.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 等待提示
        /// </summary>
        private string _waitMessage;
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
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
        public string SearchValue
        {
            get
            {
                return _searchValue;
            }
            set
            {
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }
        #endregion
        #region 构造


        private OrderRulesBLL()
        {
            GetOrderRules();
        }
        #endregion

        /// <summary>
        /// The first lambda runs on a worker thread, so OrderRules and its PropertyChanged are set
        /// from there. The second lambda runs on completion: it clears the waiting flag and shows
        /// any error text. After an error, OrderRules keeps its previous value.
        /// </summary>
        public void GetOrderRules()
        {
            IsWaiting = true;
            WaitMessage = "正在加载规则数据，请稍后...";
            ThreadProxy.Execute(() =>
            {
                OrderRules = new ObservableCollection<AliOrderRule>(getOrderRules());
            }, (result) =>
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                }
            });
        }


        /// <summary>
        /// Handlers are stored in the _propertyChanged field so that the field can carry
        /// NonSerialized.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region 事件方法
        /// <summary>
        /// Fetches all filters of type OrderFilter; a null or empty reply yields an empty list.
        /// Each filter goes through SetRuleValue, which may make one inventory API call for each
        /// bound product.
        /// </summary>
        private List<AliOrderRule> getOrderRules()
        {
            List<AliOrderRule> orderList = new List<AliOrderRule>();
            List<OrderFilterInfo> filterQuery = ApiClient.GetOrderFilterClient().GetList(FilterType.OrderFilter) ;
            if(filterQuery!=null && filterQuery.Any())
            {
                foreach(OrderFilterInfo rule in filterQuery)
                {
                    AliOrderRule newRule = SetRuleValue(rule);
                    orderList.Add(newRule);
                }
            }
            return orderList;
        }

        public AliOrderRule SetRuleValue(OrderFilterInfo rule)
        {
            AliOrderRule newRule = new AliOrderRule
            {
                OrderFilter = JSON.GTA.Ali.Entity.Filter.OrderFilter.SetOrderFileterConverter(rule),
            };
            // Events whose Value is blank are skipped, and null OrderFilterEvents yields no
            // events. If two events share an action type, the later one overwrites the earlier
            // result.
            foreach (OrderFilterEvent ruleEvent in rule.OrderFilterEvents?.Where(w => !string.IsNullOrWhiteSpace(w.Value)) ?? Enumerable.Empty<OrderFilterEvent>())
            {
                if (ruleEvent != null &&  ruleEvent.ActionType==EventType.MarkTag)
                {
                    // The value is a comma-separated list of mark SeqIds, for example "3,7"
                    // selects marks from MarkBLL whose SeqId text is "3" or "7". Ids that match no
                    // mark are dropped without notice.
                    List<string> markids = ruleEvent.Value.Split(',')?.ToList();
                    if (markids != null)
                    {
                        newRule.Tags = new ObservableCollection<MemberMark>(JSON.GTA.BLL.MarkBLL.Instance.Items.Where(s => markids.Contains(s.SeqId.ToString())));
                    }
                }else if(ruleEvent != null && ruleEvent.ActionType == EventType.MarkRemark)
                {
                    newRule.Notes= ruleEvent.Value;
                }else if( ruleEvent != null && ruleEvent.ActionType == EventType.ProductBinding)
                {
                    // The value has the form "skuId|quantity,...", for example "101|2,205|1" binds
                    // SKU 101 with quantity 2 and SKU 205 with quantity 1. Each product is fetched
                    // by its SKU id and its Quantity is overwritten with the bound count. SKUs
                    // that are not found are skipped, and a malformed entry makes int.Parse throw.
                    string[] skuids = ruleEvent.Value.Split(',');
                    if (skuids != null && skuids.Any())
                    {
                        List<JSON.GTA.API.Contract.Product> products = new List<JSON.GTA.API.Contract.Product>();
                        foreach (var pro in skuids)
                        {
                            string[] skuStr = pro.Split('|');
                            JSON.GTA.API.Contract.Product product = ApiClient.GetInventoryClient().GetProductBySkuId(int.Parse(skuStr[0]));
                            if (product != null)
                            {
                                product.Quantity = int.Parse(skuStr[1]);
                                products.Add(product);
                            }
                        }

                        newRule.Products = new ObservableCollection<JSON.GTA.API.Contract.Product>(products);
                    }
                }
            }
            return newRule;
        }

        /// <summary>
        /// Returns null after telling the user the rule no longer exists, so callers must check for
        /// null before editing.
        /// </summary>
        public AliOrderRule GetOrderRuleById(int id)
        {
            var orderRule = ApiClient.GetOrderFilterClient().GetById(id);
            if (orderRule != null)
            {
                return SetRuleValue(orderRule);
            }
            else
            {
                UserInterfaceFactory.Message.ShowMessage("该数据已不存在，请刷新列表后再操作编辑！");
                return null;
            }
        }
        public bool SaveOrUpdate(AliOrderRule rule)
        {
            //筛选条件
            List<JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem> items = new List<JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem>();
            // Each filter item is sent with its field enum as an integer FieldId and its
            // FilterJson as the value.
            foreach(var orderItem in rule.OrderFilter.OrderFilterItems)
            {
                JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem item = new JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem()
                {
                    FieldId = (int)orderItem.FilterField,
                    Value = orderItem.FilterJson
                };
                items.Add(item);
            }
            OrderFilterInfo queryRule = new OrderFilterInfo
            {
                FilterType = FilterType.OrderFilter,
                SeqId= rule.OrderFilter.Id,
                IsEnable = rule.OrderFilter.IsEnable,
                MemberId= AppContext.OnlineAccount.GetMemberId(),
                Name= rule.OrderFilter.Name,
                OrderFilterItems = items
            };

            List<OrderFilterEvent> ruleEvents = new List<OrderFilterEvent>();
            // An event is added only when notes, products or tags are present, so clearing one of
            // them on the rule drops that event from the saved filter.
            if (!string.IsNullOrWhiteSpace(rule.Notes))
            {
                ruleEvents.Add(new OrderFilterEvent()
                {
                    ActionType= EventType.MarkRemark,
                    Value= rule.Notes
                });
            }
            if (rule.Products?.Any() == true)
            {
                ruleEvents.Add(new OrderFilterEvent()
                {
                    ActionType = EventType.ProductBinding,
                    Value = string.Join(",",rule.Products.Select(s => string.Format("{0}|{1}", s.SkuId, s.Quantity)))
                });
            }

            if (rule.Tags?.Any() == true)
            {
                ruleEvents.Add(new OrderFilterEvent()
                {
                    ActionType = EventType.MarkTag,
                    Value = string.Join(",", rule.Tags.Select(s => s.SeqId))
                });
            }
            queryRule.OrderFilterEvents = ruleEvents;

            bool bll = false;
            // A positive SeqId means an existing rule to update; otherwise the rule is created,
            // and success means the returned id is positive.
            if (queryRule.SeqId > 0)
            {
                bll = ApiClient.GetOrderFilterClient().Update(queryRule);
            }
            else
            {
                bll = ApiClient.GetOrderFilterClient().Save(queryRule) > 0;

            }
            if (bll)
            {
                // On success the whole list is reloaded synchronously on the calling thread, not
                // through ThreadProxy.
                OrderRules = new ObservableCollection<AliOrderRule>(getOrderRules());
            }


            return bll;
        }

        public bool DeleteOrdertRuless(int id)
        {
            // The local list changes only after the server confirms the delete; a failed delete
            // leaves it as it was.
            if (ApiClient.GetOrderFilterClient().Delete(id))
            {
                OrderRules.RemoveForThread(s => s.OrderFilter.Id == id);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Goes through OrderRulesDAL with state All and an empty search text, so only the passed
        /// filters narrow the result.
        /// </summary>
        public AliOrderRules[] GetOrdertRuless(List<JSON.GTA.Ali.Entity.OrderFilter> filters)
        {
            IOrderRulesDAL odal = new OrderRulesDAL();
            return odal.GetOrdertRuless(OrderRulesState.All, string.Empty, filters);
        }
        #endregion
    }
}
