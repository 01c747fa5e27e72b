/*
 * Splits invoices into display groups and counts them: one group for all invoices, one for
 * exception invoices and one per local status. CreateInstances builds a fixed set of nine groups.
 * Filter decides whether a given invoice belongs to a group, and Statistics walks an invoice array
 * once to set each group's Count. Filter and Statistics use the same precedence: IsAll, then
 * IsException, then OrderLoaclStatus. Both keep exception invoices out of the status groups, so
 * for the groups CreateInstances builds, a group's Count matches the number of invoices its Filter
 * accepts.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 订单组类
    /// </summary>
    public class EbayOrderGroup : INotifyPropertyChanged
    {
        #region 字段

        /// <summary>
        /// Backs Count. Only Statistics writes it, through the private setter.
        /// </summary>
        private int _count;          //统计

        #endregion

        #region 属性通知

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性修改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 通知属性修改
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        
        #region 属性

        /// <summary>
        /// 获取或设置是否全部单号
        /// </summary>
        public bool IsAll { get; private set; }

        /// <summary>
        /// 获取或设置是否异常单
        /// </summary>
        public bool IsException { get; private set; }

        /// <summary>
        /// 获取或设置跟踪号状态
        /// </summary>
        public EbayOrderLoaclStatusCode OrderLoaclStatus { get; private set; }

        /// <summary>
        /// 获取或设置组名
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// 获取本组关键字
        /// </summary>
        public string Key
        {
            get
            {
                // IsAll is checked first, so a group with both flags set is keyed and filtered as
                // the all group. The status key is the enum member name produced by ToString.
                if (IsAll)
                    return "All";
                else if (IsException)
                    return "Exception";   //只列出异常订单
                else
                    return OrderLoaclStatus.ToString();
            }
        }
        /// <summary>
        /// 获取统计
        /// </summary>
        public int Count
        {
            get { return _count; }
            private set
            {
                // Count is raised only on a real change, so rerunning Statistics over the same
                // invoices notifies nothing.
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
        #endregion

        #region 方法

        #region 过滤

        /// <summary>
        /// 订单过滤
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public bool Filter(EbayInvoice invoice)
        {
            // 1. 跟踪状态列
            // 2. 如果跟踪状态列匹配，则加入显示
            // 3. 如果登记号未匹配，则再看异常开关
            //      如果异常开关打开，则再看 是否异常，是，则显示。

            if (IsAll)
            {
                return true;
            }

            // The exception group ignores LocalStatus entirely.
            if (IsException)
            {
                return invoice.IsException;
            }

            // Status groups reject exception invoices even when the status matches, so an
            // exception invoice shows only in the all and exception groups.
            return (!invoice.IsException && invoice.LocalStatus == OrderLoaclStatus);
        }
        #endregion 

        #region 统计

        /// <summary>
        /// 设置组统计数
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="datas"></param>
        public static void Statistics(EbayOrderGroup[] groups, EbayInvoice[] datas)
        {
            // A null invoice array sets every group to zero instead of leaving the previous counts
            // in place.
            if (datas == null)
            {
                foreach (var item in groups)
                {
                    item.Count = 0;
                }
                return;
            }
            // One counter per bucket. Each invoice lands in at most one bucket, and the exception
            // check comes first, so an exception invoice never adds to a status counter.
            int all = 0;
            int exception = 0;
            int other = 0;
            int active = 0;
            int waitPayment = 0;
            int waitSend = 0;
            int packageDelivery = 0;
            int sendOff = 0;
            int finish = 0;
            foreach (var invoice in datas)
            {
                if (invoice.IsException)
                {
                    exception++;
                }
                else
                {
                    // A status outside these seven cases goes into no bucket and shows up only in
                    // the all group's total.
                    switch (invoice.LocalStatus)
                    {
                        case EbayOrderLoaclStatusCode.Other:
                            other++;
                            break;
                        case EbayOrderLoaclStatusCode.Active:
                            active++;
                            break;
                        case EbayOrderLoaclStatusCode.WaitPayment:
                            waitPayment++;
                            break;
                        case EbayOrderLoaclStatusCode.WaitSend:
                            waitSend++;
                            break;
                        case EbayOrderLoaclStatusCode.PackDelivery:
                            packageDelivery++;
                            break;
                        case EbayOrderLoaclStatusCode.SendOff:
                            sendOff++;
                            break;
                        case EbayOrderLoaclStatusCode.Finish:
                            finish++;
                            break;
                    }
                }
            }
            // Example: five invoices, one flagged as an exception with status WaitSend, two more
            // with WaitSend and two with Finish, give All 5, Exception 1, WaitSend 2, Finish 2 and
            // 0 elsewhere.
            foreach (var group in groups)
            {
                if (group.IsAll)
                {
                    group.Count = datas.Length;
                }
                else if (group.IsException)
                {
                    group.Count = exception;
                }
                else
                {
                    switch (group.OrderLoaclStatus)
                    {
                        case EbayOrderLoaclStatusCode.Other:
                            group.Count = other;
                            break;
                        case EbayOrderLoaclStatusCode.Active:
                            group.Count = active;
                            break;
                        case EbayOrderLoaclStatusCode.WaitPayment:
                            group.Count = waitPayment;
                            break;
                        case EbayOrderLoaclStatusCode.WaitSend:
                            group.Count = waitSend;
                            break;
                        case EbayOrderLoaclStatusCode.PackDelivery:
                            group.Count = packageDelivery;
                            break;
                        case EbayOrderLoaclStatusCode.SendOff:
                            group.Count = sendOff;
                            break;
                        case EbayOrderLoaclStatusCode.Finish:
                            group.Count = finish;
                            break;
                        // A group whose status has no counter gets 0.
                        default:
                            group.Count = 0;
                            break;
                    }
                }
            }
        }

        #endregion 

        #endregion

        #region 构造与实例化

        /// <summary>
        /// Chains to the public constructor for the flag defaults, then takes its title from
        /// DisplayHelper.GetDisplayName for the status. Being private, it is used here by
        /// CreateInstances to build the status groups.
        /// </summary>
        private EbayOrderGroup(EbayOrderLoaclStatusCode orderLoaclSattus)
            : this()
        {
            OrderLoaclStatus = orderLoaclSattus;

            Title = DisplayHelper.GetDisplayName(orderLoaclSattus);
        }

        /// <summary>
        /// 构造
        /// </summary>
        public EbayOrderGroup()
        {
            // With both flags false, the group acts as a status group for whatever
            // OrderLoaclStatus holds, which is the enum's default unless it is set inside this
            // class.
            IsAll = false;
            IsException = false;
        }

        /// <summary>
        /// 创建订单组实体
        /// </summary>
        /// <returns></returns>
        public static EbayOrderGroup[] CreateInstances()
        {
            // Nine groups: all, exception, then seven status groups in the order listed. The two
            // flag groups get their titles from Lang and leave OrderLoaclStatus at its default,
            // which Key, Filter and Statistics ignore because the flags take precedence.
            EbayOrderGroup[] groups = 
            {
                new EbayOrderGroup{ IsAll = true, Title = Lang.AllOrder },
                new EbayOrderGroup{ IsException = true, Title = Lang.ExexptionOrder },
                new EbayOrderGroup(EbayOrderLoaclStatusCode.Other),
                new EbayOrderGroup(EbayOrderLoaclStatusCode.WaitPayment),
                new EbayOrderGroup(EbayOrderLoaclStatusCode.WaitSend),             //未发货
                new EbayOrderGroup(EbayOrderLoaclStatusCode.Active),
                new EbayOrderGroup(EbayOrderLoaclStatusCode.PackDelivery),
                new EbayOrderGroup(EbayOrderLoaclStatusCode.SendOff),
                new EbayOrderGroup(EbayOrderLoaclStatusCode.Finish)
            };
            return groups;
        }
        #endregion 
    }
}
