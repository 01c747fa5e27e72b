/*
 * Defines the order-list groups: an "all" group, an "exception" group, and one group for each
 * local logistics status. Each group has a key, a display title and an observable count.
 * `CreateInstances` builds the default set. `Filter` decides whether one invoice belongs to a
 * group, and `Statistics` counts a whole invoice array in one pass and pushes the totals into each
 * group's `Count`, which raises `PropertyChanged` only when a total changes. Filtering and
 * counting apply the same rule: an invoice marked as an exception belongs to the exception group
 * and to no status group.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate订单分组
    /// </summary>
    public class DHOrderGroup : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private int _count;

        /// <summary>
        /// 当属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 引发 <see cref="PropertyChanged"/> 事件。
        /// </summary>
        /// <param name="propertyName">已更改的属性的名称。</param>
        protected void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = _propertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取一个值，该值指示本对象是否将所有订单包含在内
        /// </summary>
        public bool IsAll { get; private set; }
        /// <summary>
        /// 获取一个值，该值指示本对象是否为异常订单分组
        /// </summary>
        public bool IsException { get; private set; }
        /// <summary>
        /// 获取一个值，该值指示本对象所代表的本地物流状态
        /// </summary>
        public DHOrderLocalStatus LocalStatus { get; private set; }
        /// <summary>
        /// 获取一个值，该值指示本对象所代表的分组标题
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// 获取分组的关键字
        /// </summary>
        /// <remarks>
        /// 关键字用于对 数据视图 类型的资源进行索引。
        /// </remarks>
        public string Key
        {
            get
            {
                // `IsAll` is tested first and `IsException` second; for any other group the key is
                // the enum member's name, for example "WaitSend".
                if (IsAll)
                {
                    return "All";
                }
                else if (IsException)
                {
                    return "Exception";
                }
                else
                {
                    return LocalStatus.ToString();
                }
            }
        }
        /// <summary>
        /// 获取分组下订单的数量
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            private set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// 判断指定的订单是否属于当前分组
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Filter(DHInvoice item)
        {
            // The "all" group accepts every invoice. An exception invoice matches only the
            // exception group, never its status group. A null item throws unless this is the "all"
            // group.
            if (IsAll)
            {
                return true;
            }
            if (IsException)
            {
                return item.IsException;
            }
            else
            {
                return !item.IsException && item.LocalStatus == LocalStatus;
            }
        }

        /// <summary>
        /// Status groups get their title from `DisplayHelper` for the given status; both flags stay
        /// false through the chained default constructor.
        /// </summary>
        private DHOrderGroup(DHOrderLocalStatus localStatus)
            : this()
        {
            LocalStatus = localStatus;
            Title = DisplayHelper.GetDisplayName(localStatus);
        }

        /// <summary>
        /// 构造一个DHOrderGroup的实例
        /// </summary>
        public DHOrderGroup()
        {
            // A group built with this public constructor has both flags false, the default
            // `LocalStatus` and a null `Title`, so it behaves as a status group for that default
            // value.
            IsException = false;
            IsAll = false;
        }

        /// <summary>
        /// 创建一组默认的分组实例
        /// </summary>
        /// <returns></returns>
        public static DHOrderGroup[] CreateInstances()
        {
            // Returns a new array of seven groups on each call, in display order: all, exception,
            // then the five statuses. The flags can be set in these object initializers only
            // because their private setters are reachable inside the class.
            return new DHOrderGroup[] { 
                new DHOrderGroup() {IsAll=true,Title="所有订单"},
                new DHOrderGroup() {IsException=true,Title="异常订单"},

                new DHOrderGroup(DHOrderLocalStatus.Other),
                new DHOrderGroup(DHOrderLocalStatus.WaitSend),
                new DHOrderGroup(DHOrderLocalStatus.PackDelivery),
                new DHOrderGroup(DHOrderLocalStatus.SendOff),
                new DHOrderGroup(DHOrderLocalStatus.Finish),
            };
        }

        /// <summary>
        /// 用于统计一组订单分组下各分组的数量
        /// </summary>
        /// <param name="groups">统计的目标订单分组</param>
        /// <param name="datas">统计的数据来源</param>
        public static void Statistics(DHOrderGroup[] groups, DHInvoice[] datas)
        {
            // A null array resets every group to 0 in the `else` branch. A null `groups` array
            // throws in either branch.
            if (datas != null)
            {
                int exceptionc = 0;
                int othc = 0;
                int waitSendc = 0;
                int packDeliveryc = 0;
                int sendOffc = 0;
                int finishc = 0;

                foreach (var item in datas)
                {
                    // Exception invoices are counted only here, not under their status. With one
                    // exception invoice and two normal `WaitSend` invoices, the exception count is
                    // 1 and the `WaitSend` count is 2.
                    if (item.IsException)
                    {
                        exceptionc++;
                    }
                    else
                    {
                        switch (item.LocalStatus)
                        {
                            case DHOrderLocalStatus.Other:
                                othc++;
                                break;
                            case DHOrderLocalStatus.WaitSend:
                                waitSendc++;
                                break;
                            case DHOrderLocalStatus.PackDelivery:
                                packDeliveryc++;
                                break;
                            case DHOrderLocalStatus.SendOff:
                                sendOffc++;
                                break;
                            case DHOrderLocalStatus.Finish:
                                finishc++;
                                break;
                            // Invoices whose status is none of the five listed are counted in no
                            // status group; they still count toward the "all" total.
                            default:
                                break;
                        }
                    }
                }

                foreach (var item in groups)
                {
                    if (item.IsAll)
                    {
                        // The "all" group takes the array length, so it includes exception
                        // invoices and unlisted statuses; in the example above it gets 3.
                        item.Count = datas.Length;
                    }
                    else
                    {
                        if (item.IsException)
                        {
                            item.Count = exceptionc;
                        }
                        else
                        {
                            switch (item.LocalStatus)
                            {
                                case DHOrderLocalStatus.Other:
                                    item.Count = othc;
                                    break;
                                case DHOrderLocalStatus.WaitSend:
                                    item.Count = waitSendc;
                                    break;
                                case DHOrderLocalStatus.PackDelivery:
                                    item.Count = packDeliveryc;
                                    break;
                                case DHOrderLocalStatus.SendOff:
                                    item.Count = sendOffc;
                                    break;
                                case DHOrderLocalStatus.Finish:
                                    item.Count = finishc;
                                    break;
                                // A status group whose status is not one of the five counted here
                                // is set to 0.
                                default:
                                    item.Count = 0;
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no data, every group, including "all" and "exception", drops to 0.
                foreach (var item in groups)
                {
                    item.Count = 0;
                }
            }
        }
    }
}
