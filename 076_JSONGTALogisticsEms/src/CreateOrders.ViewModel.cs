/*
 * Holds the state of the EMS order-creation window: each source order is wrapped as an EmsOrder in
 * an observable list, shipping ways are loaded from the client and then mapped onto the orders,
 * and orders are submitted one at a time or in bulk. ReadShippingWays must run before
 * MappingShippingWay, because the mapping uses the loaded ShippingWays as its targets. IsWaiting
 * and Message are raised through PropertyChanged so a bound view can show busy state. Each
 * long-running call sets them on entry and clears IsWaiting on exit, even when the call throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Ems
{
    /// <summary>
    /// EMS 下单 - 单号未找到
    /// </summary>
    class NotFindNumberException : Exception
    {
        public NotFindNumberException() :
            base("单号不存在")
        {
        }
    }

    class CreateOrdersViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Last mapping from old shipping way to new one. It is replaced only when Mapping returns
        /// non-null, so a null result leaves both this field and the orders' shipping types as they
        /// were.
        /// </summary>
        Dictionary<string, string> _maps;
        public CreateOrdersViewModel(
            ReadOnlyCollection<LogisticsOrder2> sourceDatas,
            ShopType type,
            EmsLogistics client)
        {
            // A null or empty list is rejected with ArgumentNullException, so Datas never starts
            // out empty.
            if (sourceDatas == null || sourceDatas.Count == 0)
            {
                throw new ArgumentNullException("sourceDatas");
            }
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            this.SourceDatas = sourceDatas;
            this.Type = type;
            this.Client = client;
            // Builds one EmsOrder per source entry, in the same order, using the client's company.
            // Later removals change only Datas; the read-only SourceDatas keeps every entry.
            this.Datas = new ObservableCollection<EmsOrder>(sourceDatas.Select(d =>
            {
                return new EmsOrder(d, type, client.Company);
            }));
        }
        #region INotifyPropertyChanged 成员

        /// <summary>
        /// The handler is held in an explicit field so that it can carry NonSerialized, which keeps
        /// subscribers out of any serialized copy of the view model.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region 属性
        private bool _isWaiting;
        /// <summary>
        /// 获取一个值，该值指示当前对象是否处于正忙碌中。
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            private set
            {
                // The change is raised only when the value really changes. Message and
                // ShippingWays use the same pattern, and ShippingWays compares array references,
                // not contents.
                if (_isWaiting != value)
                {
                    _isWaiting = value; ; OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _message;
        public string Message
        {
            get { return _message; }
            private set
            {
                if (_message != value)
                {
                    _message = value; ; OnPropertyChanged("Message");
                }
            }
        }
        /// <summary>
        /// 获取当前视图绑定的客户。
        /// </summary>
        public EmsLogistics Client { get; private set; }
        private string[] _shippingWays;
        public string[] ShippingWays
        {
            get { return _shippingWays; }
            private set
            {
                if (_shippingWays != value)
                {
                    _shippingWays = value; ; OnPropertyChanged("ShippingWays");
                }
            }
        }
        /// <summary>
        /// 获取网店的类型。
        /// </summary>
        public ShopType Type { get; private set; }
        public ReadOnlyCollection<LogisticsOrder2> SourceDatas { get; private set; }
        public ObservableCollection<EmsOrder> Datas { get; private set; }
        #endregion
        /// <summary>
        /// 读取交运方式。
        /// </summary>
        public void ReadShippingWays()
        {
            // The finally block clears the message and the busy flag whether or not
            // GetLogisticsWay throws; any exception still reaches the caller.
            try
            {
                this.IsWaiting = true;
                this.Message = Lang.LoadingShippingWays;
                this.ShippingWays = this.Client.GetLogisticsWay();
            }
            finally
            {
                this.Message = string.Empty;
                this.IsWaiting = false;
            }
        }
        /// <summary>
        /// 映射交运方式。
        /// </summary>
        public void MappingShippingWay()
        {
            // Collects each distinct old shipping way from the source orders (three orders with A,
            // B, A give {A, B}) and asks LogisticsHelper to map them onto the loaded ShippingWays
            // for this shop type and company.
            var maps = new LogisticsHelper().Mapping(this.Type, this.Client.Company, this.SourceDatas.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), this.ShippingWays, true);
            if (maps != null)
            {
                this._maps = maps;
                foreach (var item in this.Datas)
                {
                    // Each order's new type is looked up in the returned map by that order's own
                    // old shipping way.
                    item.ShippingType = this._maps[item.Source.OldLogistics.ShippingWay];
                }
            }
        }
        internal void Submit(EmsOrder order)
        {
            this.IsWaiting = true;
            this.Message = Lang.SubmittingOrder;
            try
            {
                // An order that is already submitted is skipped, so submitting it again only
                // toggles the busy state.
                if (!order.IsSubmitted)
                {
                    this.Client.CreateOrder(order);
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }
        internal void SubmitAll()
        {
            this.IsWaiting = true;
            this.Message = Lang.SubmittingOrder;
            try
            {
                // If one CreateOrder call throws, the exception leaves the loop, so the orders
                // after it in Datas are not attempted in that call.
                foreach (var item in this.Datas)
                {
                    if (!item.IsSubmitted)
                    {
                        this.Client.CreateOrder(item);
                    }
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }
        internal void Remove(EmsOrder emsOrder)
        {
            this.Datas.Remove(emsOrder);
        }
        internal void Reset(EmsOrder emsOrder)
        {
            emsOrder.Reset();
        }
        internal void ResetAll()
        {
            foreach (var item in this.Datas)
            {
                this.Reset(item);
            }
        }
        internal void RemoveSubmitted()
        {
            // ToArray takes a snapshot of the matches first, because removing items from Datas
            // while enumerating it would invalidate the enumerator.
            foreach (var item in this.Datas.Where(item => item.IsSubmitted).ToArray())
            {
                this.Remove(item);
            }
        }
    }
}
