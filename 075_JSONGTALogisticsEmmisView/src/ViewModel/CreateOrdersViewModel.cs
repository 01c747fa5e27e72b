/*
 * Holds the state of the EMMIS order-creation window. Each incoming order that has a receiver
 * country is wrapped in an editable Order. The channel list is loaded through the injected client,
 * and each order's platform shipping way is mapped onto one of those channels. ReadShippingWays
 * has to run first, because MappingShippingWay does nothing while ShippingWays is null or empty.
 * Submit validates one order, sends it through the client and writes the tracking result back onto
 * the source order. IsWaiting and Message raise change notifications so a bound view can show
 * progress during the blocking calls.
 */
namespace JSON.GTA.Logistics.Emmis.ViewModel {

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Logistics.Emmis.Model;
    using Order = JSON.GTA.Logistics.Emmis.Model.Order;

    /// <summary>
    /// EMMIS 创建订单窗口的数据：订单、物流渠道、映射与提交
    /// </summary>
    public class CreateOrdersViewModel : INotifyPropertyChanged {

        private readonly EmmisLogistics _client;
        private string[] _shippingWays;
        private string _message;
        private bool _isWaiting;

        public CreateOrdersViewModel(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, LogisticsCompany company, EmmisLogistics client) {
            Source = datas;
            ShopType = type;
            Company = company;
            _client = client;
            // Orders without a receiver or receiver country are dropped here, so Orders can be
            // shorter than Source. Source keeps all of them and is what mapping reads shipping
            // ways from.
            Orders = new ObservableCollection<Order>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new Order(d)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public LogisticsCompany Company { get; private set; }

        public ObservableCollection<Order> Orders { get; private set; }

        public string[] ShippingWays {
            get { return _shippingWays; }
            // The setter notifies on every assignment, even when the same array is assigned again.
            private set { _shippingWays = value; OnPropertyChanged("ShippingWays"); }
        }

        /// <summary>
        /// 等待时显示的消息
        /// </summary>
        public string Message {
            get { return _message; }
            set { if (_message != value) { _message = value; OnPropertyChanged("Message"); } }
        }

        public bool IsWaiting {
            get { return _isWaiting; }
            set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } }
        }

        public void ReadShippingWays() {
            IsWaiting = true;
            Message = Lang.LoadingShippingWays;
            // This runs on the caller's thread. The finally block clears the waiting flag and
            // message even when GetLogisticsWays throws, and the exception still reaches the
            // caller.
            try {
                ShippingWays = _client.GetLogisticsWays();
            }
            finally {
                IsWaiting = false;
                Message = string.Empty;
            }
        }

        /// <summary>
        /// 平台物流方式与物流公司渠道的映射
        /// </summary>
        public void MappingShippingWay() {
            if (ShippingWays == null || ShippingWays.Length == 0)
                return;
            // The distinct shipping ways of all Source orders, including those filtered out of
            // Orders, are matched against the channel names.
            var maps = new LogisticsHelper().Mapping(ShopType, Company, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ShippingWays, true);
            if (maps != null) {
                foreach (var order in Orders) {
                    string way;
                    // Orders whose old shipping way has no entry in the map keep their current
                    // ShippingWay.
                    if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out way))
                        order.ShippingWay = way;
                }
            }
        }

        /// <summary>
        /// 校验并提交一个订单，成功时把运单号写回原订单
        /// </summary>
        public void Submit(Order order) {
            // Orders already marked submitted are skipped, so SubmitAll can be run again without
            // sending them a second time.
            if (order.IsSubmitted)
                return;
            var error = order.Error;
            // A non-empty validation text is copied to ErrorMessage and stops the submit before
            // the client is called.
            if (!string.IsNullOrEmpty(error)) {
                order.ErrorMessage = error;
                return;
            }
            IsWaiting = true;
            Message = Lang.SubmittingOrder;
            try {
                var number = _client.Submit(order);
                // The declared value is price times quantity. For example, price 2.5 and quantity
                // 4 give 10.
                order.Source.NewLogistics = new LogisticsResult2(number, order.ShippingWay, order.DeclarePrice * order.DeclareQuantity, order.DeclareWeight, order.Number);
                order.ErrorMessage = null;
                order.IsSubmitted = true;
            }
            catch (Exception ex) {
                // A failing client call leaves IsSubmitted false and records the message on the
                // order, so SubmitAll goes on to the next order.
                order.ErrorMessage = ex.Message;
            }
            finally {
                IsWaiting = false;
            }
        }

        public void SubmitAll() {
            // The loop iterates over a snapshot array, so Orders can change during submission
            // without breaking enumeration.
            foreach (var order in Orders.ToArray())
                Submit(order);
        }

        public void RemoveSubmitted() {
            // ToArray materialises the filtered orders before removal, because removing while
            // enumerating the live query would throw.
            foreach (var order in Orders.Where(o => o.IsSubmitted).ToArray())
                Orders.Remove(order);
        }

        public void Remove(Order order) {
            Orders.Remove(order);
        }

        public void Reset(Order order) {
            order.Reset();
            // The mapping is re-applied to every order, not only the one that was reset.
            MappingShippingWay();
        }

        public void ResetAll() {
            foreach (var order in Orders)
                order.Reset();
            MappingShippingWay();
        }

        /// <summary>
        /// 修改授权账号
        /// </summary>
        public void License() {
            _client.InputAccount();
        }
    }
}
