/*
 * Shows one buyer's details and that buyer's orders, products and logistics for one shop in a WPF
 * window. The constructor makes a private ViewModel and sets it as the DataContext. On Loaded, a
 * BackgroundWorker runs GetBuyer and then GetOrders off the UI thread, and the view model raises
 * PropertyChanged so the bindings refresh. If that work throws, a message is shown and the window
 * closes through its Dispatcher. Closing the window asks the worker to cancel, and GetOrders
 * checks for that between orders. The click handlers copy the selected order ids, open a product
 * page or open the blacklist detail dialog.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    using TradeOrder = JSON.GTA.Ali.Entity.TradeOrder;
    /// <summary>
    /// TradeDetails.xaml 的交互逻辑
    /// </summary>
    public partial class TradeDetails : BaseWindow
    {
        /// <summary>
        /// Holds the buyer, account level, blacklist count, order, product and logistics data for
        /// the window. Each setter raises PropertyChanged only when the new value differs, and
        /// arrays and objects are compared by reference.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// The order may be null. GetOrders uses it only when the buyer has no login id.
            /// </summary>
            public ViewModel(TradeDetails owner, OnlineShop currentShop, string buyerLoginId, AliOrder order)
            {
                if (owner == null) throw new ArgumentNullException("owner");
                if (currentShop == null) throw new ArgumentNullException("currentShop");
                if (string.IsNullOrWhiteSpace(buyerLoginId)) throw new ArgumentNullException("buyerLoginId");

                this._buyerLoginId = buyerLoginId;
                this._order = order;
                this.CurrentShop = currentShop;
                // The trade layer obtained for this shop serves both the account-level lookup and
                // every per-order lookup.
                this._tradeBLL = Ali.BLL.TradeBLL.EnsureInstance(this.CurrentShop);
            }
            readonly private String _buyerLoginId;
            readonly private AliOrder _order;
            readonly private Ali.BLL.TradeBLL _tradeBLL;
            /// <summary>
            /// Fills Buyer, BlackListCount, BuyerLevel and the buyer's country text. If the API
            /// returns no buyer it throws with a message asking for data to be synced first. The
            /// finally block clears IsWaiting whether the method succeeds or throws.
            /// </summary>
            public void GetBuyer()
            {
                this.IsWaiting = true;
                this.WaitMessage = "正在获取数据……";
                try
                {
                    this.Buyer = ApiClient.GetTradeClient().GetBuyer2(this.CurrentShop.ShopId, this._buyerLoginId);
                    // Runs before the null check on Buyer, which is fine because
                    // LoadBlackListCount checks for a missing buyer itself.
                    this.LoadBlackListCount();
                    // A failed level lookup only shows failure text in BuyerLevel; it does not
                    // stop the rest of the load.
                    try
                    {
                        this.BuyerLevel = this._tradeBLL.GetTradeBuyerAccountLevel(this._buyerLoginId);
                    }
                    catch (Exception)
                    {
                        this.BuyerLevel= "获取失败";
                    }
                    
                    if (this.Buyer != null)
                    {
                        // Looks up the country by the buyer's country code. When an entry exists,
                        // the text is rewritten in place as "CnName(code)", so a code such as US
                        // becomes its Chinese name followed by "(US)".
                        var city = CountryCodeBll.EnsureInstance()[this.Buyer.BuyerCountry];
                        if (city != null) this.Buyer.BuyerCountry = string.Format("{0}({1})", city.CnName, this.Buyer.BuyerCountry);

                    }
                    else
                    {
                        throw new Exception("没有发现当前买家的交易记录，请先在“交易管理”中同步数据后再进行查询。");
                    }
                }
                finally
                {
                    this.IsWaiting = false;
                }
            }
            
            /// <summary>
            /// Picks one of three sources. With a buyer login id, orders come from the API list.
            /// Without one but with an order given, that order or its merged child orders are used.
            /// Otherwise the lists are set to empty arrays and a message is shown. Orders the trade
            /// layer cannot find are skipped.
            /// </summary>
            internal void GetOrders(BackgroundWorker backWorker)
            {
                this.Message = "正在获取订单数据……";
                var orderList = new List<Ali.Entity.TradeOrder>();
                var productList = new List<Ali.Entity.TradeProduct>();
                var logisticsList = new List<Ali.Entity.TradeLogistics>();
                try
                {
                    if (this.Buyer != null && !string.IsNullOrWhiteSpace(this.Buyer.BuyerLoginId))
                    {
                        var orders = ApiClient.GetTradeClient().GetOrderList2(this.CurrentShop.ShopId, this.Buyer.BuyerLoginId);
                        // Count() is used only for the progress text, e.g. "order 3 of 10".
                        var total = orders.Count();
                        var current = 0;
                        foreach (var item in orders)
                        {
                            // Cancellation is checked before each order. On a break, the orders
                            // collected so far are still published below.
                            if (backWorker.CancellationPending) break;
                            current++;
                            this.Message = string.Format("正在获取第{0}个订单,共{1}订单……", current, total);
                            var order = this._tradeBLL.GetTradeOrder(item.OrderId);
                            if (order != null)
                            {
                                // The reloaded order takes the paid amount and currency from the
                                // API summary. The payment amount is converted to double.
                                order.PayAmount = (double)item.PayAmount;
                                order.Currency = item.Currency;
                                orderList.Add(order);
                                if (order.TradeProdcuts != null) productList.AddRange(order.TradeProdcuts);
                                if (order.TradeLogisticss != null) logisticsList.AddRange(order.TradeLogisticss);
                            }
                        }
                        // The arrays are assigned only after the loop, so bindings receive
                        // complete lists at once. A new array each time makes sure PropertyChanged
                        // fires.
                        this.OrderList = orderList.ToArray();
                        this.ProductList = productList.ToArray();
                        this.LogisticsList = logisticsList.ToArray();
                    }
                    else if(string.IsNullOrWhiteSpace(this.Buyer?.BuyerLoginId) && this._order!=null)
                    {
                        // A merged order is expanded into its child order ids. Unlike the API
                        // path, amount and currency are not overwritten here.
                        if (this._order.MergeFlag)
                        {
                            foreach (var item in this._order.ChildOrderIds)
                            {
                                var order = this._tradeBLL.GetTradeOrder(item);
                                if (order != null)
                                {
                                    orderList.Add(order);
                                    if (order.TradeProdcuts != null) productList.AddRange(order.TradeProdcuts);
                                    if (order.TradeLogisticss != null) logisticsList.AddRange(order.TradeLogisticss);
                                }
                            }
                        }
                        else
                        {
                            var order = this._tradeBLL.GetTradeOrder(this._order.OrderID);
                            if (order != null)
                            {
                                orderList.Add(order);
                                if (order.TradeProdcuts != null) productList.AddRange(order.TradeProdcuts);
                                if (order.TradeLogisticss != null) logisticsList.AddRange(order.TradeLogisticss);
                            }
                        }
                        this.OrderList = orderList.ToArray();
                        this.ProductList = productList.ToArray();
                        this.LogisticsList = logisticsList.ToArray();
                    }
                    else
                    {
                        // Empty arrays rather than null, so the lists are marked as loaded and
                        // show no rows.
                        this.OrderList = new Ali.Entity.TradeOrder[] { };
                        this.ProductList = new Ali.Entity.TradeProduct[] { };
                        this.LogisticsList = new Ali.Entity.TradeLogistics[] { };
                        MessageBoxHelper.ShowMessage("没有发现当前买家的交易记录，请先在“交易管理”中同步数据后再进行查询。");
                    }
                }
                finally
                {
                    // Set in finally, so it also shows after a cancel or an exception.
                    this.Message = "订单同步完成";
                }
            }
            #region INotify
            /// <summary>
            /// Keeps the handler delegate out of serialization.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            

            /// <summary>
            /// Copies the handler to a local first, so an unsubscribe between the null check and
            /// the call cannot cause a null invocation. The setters that call this run on the
            /// worker thread.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                var temp = this._propertyChanged;
                if (temp != null) temp(this, new PropertyChangedEventArgs(propertyName));
            }
            bool _isWaiting;
            /// <summary>
            /// True only while GetBuyer is running.
            /// </summary>
            public bool IsWaiting
            {
                get { return this._isWaiting; }
                private set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            string _waitMessage;
            public string WaitMessage
            {
                get { return this._waitMessage; }
                private set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            
            public OnlineShop CurrentShop { get; private set; }
            TradeOrder[] _orderList;
            /// <summary>
            /// Stays null until GetOrders assigns it. TradeDetails_Loaded uses null to decide
            /// whether loading still has to start.
            /// </summary>
            public TradeOrder[] OrderList
            {
                get { return this._orderList; }
                private set
                {
                    if (this._orderList != value)
                    {
                        this._orderList = value;
                        this.OnPropertyChanged("OrderList");
                    }
                }
            }
            TradeProduct[] _productList;
            /// <summary>
            /// Products gathered from every loaded order, in order of loading.
            /// </summary>
            public TradeProduct[] ProductList
            {
                get { return this._productList; }
                set
                {
                    if (this._productList != value)
                    {
                        this._productList = value;
                        this.OnPropertyChanged("ProductList");
                    }
                }
            }
            TradeLogistics[] _logisticsList;
            /// <summary>
            /// Logistics records gathered from every loaded order.
            /// </summary>
            public TradeLogistics[] LogisticsList
            {
                get { return this._logisticsList; }
                set
                {
                    if (this._logisticsList != value)
                    {
                        this._logisticsList = value;
                        this.OnPropertyChanged("LogisticsList");
                    }
                }
            }
            SmtBuyer2 _buyer;
            public SmtBuyer2 Buyer
            {
                get { return this._buyer; }
                private set
                {
                    if (this._buyer != value)
                    {
                        this._buyer = value;
                        this.OnPropertyChanged("Buyer");
                    }
                }
            }
            int? _blackListCount;
            /// <summary>
            /// Null means no count was loaded, because there was no buyer or no login id. The
            /// blacklist dialog opens only when the count is above zero.
            /// </summary>
            public int? BlackListCount
            {
                get { return this._blackListCount; }
                set
                {
                    if (this._blackListCount != value)
                    {
                        this._blackListCount = value;
                        this.OnPropertyChanged("BlackListCount");
                    }
                }
            }

            private string _buyerLevel;
            /// <summary>
            /// Holds either the level text from the trade layer or the failure text set in
            /// GetBuyer.
            /// </summary>
            public string BuyerLevel
            {
                get { return _buyerLevel; }
                set
                {
                    if (_buyerLevel!=value)
                    {
                        _buyerLevel = value;
                        this.OnPropertyChanged("BuyerLevel");
                    }
                }
            }
            string _message;
            /// <summary>
            /// Progress text updated per order while GetOrders runs.
            /// </summary>
            public string Message
            {
                get { return this._message; }
                set
                {
                    if (this._message != value)
                    {
                        this._message = value;
                        this.OnPropertyChanged("Message");
                    }
                }
            }
            #endregion
            #region LoadData
            /// <summary>
            /// Does nothing when there is no buyer or the login id is blank, so BlackListCount
            /// keeps its previous value.
            /// </summary>
            public void LoadBlackListCount()
            {
                if (this.Buyer!=null && !string.IsNullOrWhiteSpace(this.Buyer.BuyerLoginId))
                {
                    var count = JSON.GTA.BLL.BlackListBLL.EnsureInstance(this.CurrentShop).GetBuyerBlackList(this.Buyer.BuyerLoginId);
                    this.BlackListCount = count;
                }
            }
            #endregion
            /// <summary>
            /// Clears the waiting flag and shows the error message, if any, from a threaded call.
            /// </summary>
            public void DefaultCallback(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
        }
        /// <summary>
        /// The same instance is the window's DataContext.
        /// </summary>
        readonly ViewModel _viewModel;
        private BackgroundWorker _backWorker;
        public TradeDetails(OnlineShop currentShop, string buyerLoginId, AliOrder order = null)
        {
            InitializeComponent();
            // The DataContext is set before Loaded fires, so bindings resolve against the view
            // model from the start.
            this.DataContext = this._viewModel = new ViewModel(this, currentShop, buyerLoginId, order);
            this.Loaded += this.TradeDetails_Loaded;
        }

        /// <summary>
        /// Starts loading only when OrderList is still null. The worker supports cancellation so
        /// OnClosed can stop it.
        /// </summary>
        private void TradeDetails_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.OrderList == null)
            {
                this._backWorker = new System.ComponentModel.BackgroundWorker();
                this._backWorker.WorkerSupportsCancellation = true;
                this._backWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this._backWorker_DoWork);
                this._backWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._backWorker_RunWorkerCompleted);
                this._backWorker.RunWorkerAsync();
            }  
        }


        /// <summary>
        /// Shows the error in a dialog and closes the window. On success it does nothing.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(result.Error.Message, null);
                this.Close();
            }
        }

        /// <summary>
        /// The header checkbox selects or clears all rows. IsChecked == true treats the null
        /// (indeterminate) state as unchecked.
        /// </summary>
        private void orderListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                this.orderList.SelectAll();
            else
                this.orderList.UnselectAll();
        }
        private void productListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                this.productList.SelectAll();
            else
                this.productList.UnselectAll();
        }
        /// <summary>
        /// Puts one order id per line on the clipboard. It does nothing without a selection, and
        /// confirms only when SetText reports success.
        /// </summary>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (this.orderList.CheckIsSelected())
            {
                TradeOrder[] orders = this.orderList.GetSelectedItems<TradeOrder>();
                var values= string.Join(Environment.NewLine, orders.Select(i => i.OrderId));
                if (ClipboardUtility.SetText(values))
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
        }

        /// <summary>
        /// Detaches both handlers and disposes the worker once its work has finished.
        /// </summary>
        private void _backWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this._backWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(this._backWorker_DoWork);
            this._backWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this._backWorker_RunWorkerCompleted);
            this._backWorker.Dispose();
        }

        /// <summary>
        /// Runs on the worker thread. An exception from GetBuyer, including the missing-buyer case,
        /// skips GetOrders. Close goes through Dispatcher.Invoke because the window must be closed
        /// on its UI thread.
        /// </summary>
        private void _backWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                this._viewModel.GetBuyer();
                this._viewModel.GetOrders(_backWorker);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
                this.Dispatcher.Invoke(new Action(this.Close));
            }
        }

        /// <summary>
        /// Cancellation is cooperative: GetOrders stops before the next order. Exceptions are
        /// swallowed so base.OnClosed always runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                if (this._backWorker.IsBusy) this._backWorker.CancelAsync();
            }
            catch (Exception) { }
            base.OnClosed(e);
        }

        /// <summary>
        /// The hyperlink Tag carries the product id, which is put into the AliExpress item URL.
        /// </summary>
        private void OpenProdcut_Click(object sender, RoutedEventArgs e)
        {
            var productId = ((Hyperlink)sender).Tag.ToString();
            WebUtility.OpenUrl(string.Format("http://www.aliexpress.com/item/aa/{0}.html", productId));
        }

        /// <summary>
        /// The buyer comes from the Run's Tag. The dialog is modal and owned by this window.
        /// </summary>
        private void SeeBlackListDetail_Click(object sender, MouseButtonEventArgs e)
        {
            var buyer = ((Run)sender).Tag as SmtBuyer2;
            if (this._viewModel.BlackListCount != null && this._viewModel.BlackListCount > 0)
            {
                var view = new BlackListDetail(this._viewModel.CurrentShop, buyer.BuyerLoginId) { Owner = Window.GetWindow(this) };
                view.ShowDialog();
            }
        }
    }
}
