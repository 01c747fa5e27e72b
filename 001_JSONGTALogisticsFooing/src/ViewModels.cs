/*
 * Backs the create-order window. Each source order gets an editable FooingOrder, and after the
 * window loads, the channel list is fetched on a worker thread through ThreadProxy. The callback
 * does one of three things: it retries after a fresh login, it closes the window on an error or
 * empty result, or it publishes Channels and preselects each order's channel by mapping its
 * platform shipping way. The Submit overloads check the login and then send one or several orders,
 * with IsWaiting and WaitMessage set around each long call for the busy indicator.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.API.Contract;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// 创建订单窗口的数据：每个来源订单一个可编辑的 FooingOrder；窗口加载后取物流产品并按映射分配
    /// </summary>
    public class ViewModels : INotifyPropertyChanged {
        private CreateOrder _owner;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type) {
            this._owner = owner;
            this.Source = datas;
            this.ShopType = type;
            this.Orders = new ObservableCollection<FooingOrder>(datas.Select((d) => new FooingOrder(d)));
            // Channel loading starts only after the owner has loaded, not in this constructor, so
            // any login prompt or close happens on a window that is already shown.
            owner.Loaded += this.Owner_Loaded;
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<FooingOrder> Orders { get; private set; }

        ReadOnlyCollection<MyTypes> _channels;
        public ReadOnlyCollection<MyTypes> Channels {
            get { return this._channels; }
            set { if(this._channels != value) { this._channels = value; this.OnPropertyChanged("Channels"); } }
        }

        bool _isWaiting;
        public bool IsWaiting {
            get { return this._isWaiting; }
            set { if(this._isWaiting != value) { this._isWaiting = value; this.OnPropertyChanged("IsWaiting"); } }
        }

        string _waitMessage;
        public string WaitMessage {
            get { return this._waitMessage; }
            set { if(this._waitMessage != value) { this._waitMessage = value; this.OnPropertyChanged("WaitMessage"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            if(this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Owner_Loaded(object sender, RoutedEventArgs e) {
            ThreadProxy.Execute<MyTypes[]>(this.GetChannels, this.GetChannelsCallback);
        }

        private MyTypes[] GetChannels() {
            this.IsWaiting = true;
            this.WaitMessage = Lang.LoadingShippingWays;
            try {
                // If no login is available, null is returned, and the callback treats it like an
                // empty channel list and closes the window.
                if(!Helper.ValidationLogin()) return null;
                return Helper.GetProducts(Helper.GetCusPas());
            } finally {
                // The finally block clears the busy flag even when GetProducts throws; the
                // exception then reaches the callback through HasError.
                this.IsWaiting = false;
            }
        }

        private void GetChannelsCallback(ThreadProxyCallbackResult obj) {
            if(obj.HasError) {
                // On an UnlicensedException the user may confirm a retry and re-enter the account.
                // If both steps succeed, the same fetch runs again with this callback, repeating
                // until it works or the user declines.
                if(obj.Error is UnlicensedException && MessageBoxHelper.Confirm(Properties.Resources.AccountInvalidRetry) && LoginWindow.ShowWindow()) {
                    ThreadProxy.Execute<MyTypes[]>(this.GetChannels, this.GetChannelsCallback);
                    return;
                }
                // Unlicensed errors the user declined to retry close the window silently; any
                // other error is shown first.
                if(!(obj.Error is UnlicensedException)) MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                // IsOpen guards against setting DialogResult on a window that has already closed.
                if(this._owner.IsOpen()) this._owner.DialogResult = false;
                return;
            }

            var result = obj.Result as MyTypes[];
            if(result == null || result.Length == 0) {
                if(this._owner.IsOpen()) this._owner.DialogResult = false;
                return;
            }
            this.Channels = new ReadOnlyCollection<MyTypes>(result);
            this.MappingWays();
        }

        /// <summary>
        /// 平台物流方式与福英物流产品的映射
        /// </summary>
        public void MappingWays() {
            if(this.Channels == null) return;
            // The distinct shipping ways of all source orders are mapped to channel names in a
            // single call. The result is looked up by shipping way.
            var ways = new LogisticsHelper().Mapping(this.ShopType, LogisticsCompany.Fooing,
                this.Source.Select((s) => s.OldLogistics.ShippingWay).Distinct().ToArray(), this.Channels.Select((c) => c.Name).ToArray(), true);
            if(ways != null) {
                foreach(var order in this.Orders) {
                    string name;
                    // Orders whose way has no mapping keep their current ShippingMethod. A mapped
                    // name with no matching channel sets ShippingMethod to null.
                    if(ways.TryGetValue(order.Source.OldLogistics.ShippingWay, out name)) {
                        order.ShippingMethod = this.Channels.FirstOrDefault((c) => c.Name == name);
                    }
                }
            }
        }

        public bool Submit(FooingOrder order) {
            this.IsWaiting = true;
            this.WaitMessage = Lang.SubmittingOrder;
            try {
                // The && short-circuits, so the order is not sent when the login check fails.
                return Helper.ValidationLogin() && Helper.Submit(Helper.GetCusPas(), order);
            } finally {
                this.IsWaiting = false;
            }
        }

        public bool Submit(FooingOrder[] orders) {
            this.IsWaiting = true;
            this.WaitMessage = Lang.SubmittingOrder;
            try {
                if(!Helper.ValidationLogin()) return false;
                var cusPas = Helper.GetCusPas();
                bool result = false;
                foreach(var order in orders) {
                    // Every order is attempted even after a failure. The |= makes the result true
                    // if at least one submit succeeded: for example, false, true, false gives
                    // true.
                    result |= Helper.Submit(cusPas, order);
                }
                return result;
            } finally {
                this.IsWaiting = false;
            }
        }
    }
}
