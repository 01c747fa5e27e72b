/*
 * A WPF dialog that turns a batch of logistics orders into shipping requests for one carrier and
 * submits them over HTTP. The nested view model wraps each incoming order, downloads the carrier's
 * channel list once the window has loaded, and maps each order's old shipping way to one of those
 * channels. Toolbar and menu handlers edit the wrapped orders in bulk or one at a time. Submission
 * runs through ThreadProxy with the view model's Submit overloads and reports back to
 * SubmitCallback, which offers to drop submitted rows. The chosen send place is shared through
 * Helper.sendPlace and saved to a text file, and it decides which channel, order and forecast URLs
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Mxe56.Properties;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The only view model instance, also set as DataContext, so the bindings and the click
        /// handlers work on the same Orders collection.
        /// </summary>
        private ViewModel _viewModel;

        /// <summary>
        /// The view model is built before the send-place list is filled. Its constructor restores
        /// the saved send place and subscribes to Loaded, so the channel download starts only once
        /// the window is shown.
        /// </summary>
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(this, datas, type);
            CmbLogisticsWays.ItemsSource = new ObservableCollection<SendPlaceKinds> { SendPlaceKinds.ShangHai, SendPlaceKinds.Shenzhen };
        }

        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true, which happens when
        /// every order has been submitted and removed.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Off the UI thread, the call re-enters this same method through the dispatcher, so
            // the window is always created and shown on the UI thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        /// <summary>
        /// Called after one of the Submit overloads has finished. Result is true when at least one
        /// order was sent and forecast successfully in that run.
        /// </summary>
        private void SubmitCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                removeSubmited();
            }
        }

        /// <summary>
        /// Asks before removing anything. Orders that failed stay in the list with their error
        /// message so they can be corrected and sent again.
        /// </summary>
        private void removeSubmited()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the
                // ObservableCollection while it is being enumerated would throw.
                foreach (var order in _viewModel.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModel.Orders.Remove(order);
                }
                // With nothing left to send, setting DialogResult closes the dialog and makes the
                // static ShowDialog return true.
                if (_viewModel.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Each row's button carries its Mxe56Order in Tag. Because &amp;&amp; short-circuits, the
        /// confirmation only appears when Helper.Verification passes.
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.Verification() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                var order = (Mxe56Order)((Button)sender).Tag;
                // Submit runs through ThreadProxy with the single order, and its bool result
                // reaches SubmitCallback.
                ThreadProxy.Execute<Mxe56Order, bool>(_viewModel.Submit, order, SubmitCallback);
            }
        }

        /// <summary>
        /// Resets only the order whose row holds the clicked button. Unlike ResetAll_Click, it does
        /// not map channels again afterwards.
        /// </summary>
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((Mxe56Order)((Button)sender).Tag).reset();
            }
        }

        /// <summary>
        /// Removes the row without sending anything, and unlike the submitted-row removal it never
        /// closes the dialog, even if the list becomes empty.
        /// </summary>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var order = (Mxe56Order)((Button)sender).Tag;
                _viewModel.Orders.Remove(order);
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.Login();
        }

        /// <summary>
        /// Re-applies the automatic shipping-way-to-channel mapping to every order. Channels must
        /// already have been loaded.
        /// </summary>
        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.MappingWays();
        }

        /// <summary>
        /// After each order is reset, the mapping runs again so that every order receives a channel
        /// from the current channel list.
        /// </summary>
        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var order in _viewModel.Orders)
                {
                    order.reset();
                }
                _viewModel.MappingWays();
            }
        }

        private void RemoveSubmited_Click(object sender, RoutedEventArgs e)
        {
            RemoveData();
        }

        /// <summary>
        /// Same removal and close rule as removeSubmited, triggered by the toolbar instead of after
        /// a submit.
        /// </summary>
        private void RemoveData()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                foreach (var order in _viewModel.Orders.Where(p => p.IsSubmitted).ToArray())
                {
                    _viewModel.Orders.Remove(order);
                }
                if (_viewModel.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Sends a snapshot of all orders. Orders already marked submitted are skipped inside
        /// submit, so sending all again does not post them twice.
        /// </summary>
        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.Verification() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                ThreadProxy.Execute<Mxe56Order[], bool>(_viewModel.Submit, _viewModel.Orders.ToArray(), SubmitCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The menu item's Tag chooses the mode. "Replace" overwrites every order's InvoiceTitle
        /// with one typed value, and any other tag runs find-and-replace on each existing title.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModel.Orders)
                    {
                        order.InvoiceTitle = value;
                    }
                }
            }
            else
            {
                // The dialog is owned by this window so it stays in front of it. Titles change
                // only if it closes with true.
                var finder = new FindAndReplace();
                finder.Owner = this;
                if (finder.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.Orders)
                    {
                        order.InvoiceTitle = finder.Executed(order.InvoiceTitle);
                    }
                }
            }
        }

        /// <summary>
        /// Same two modes as DeclareNameSetAs_Click, but the target is each order's Skus text.
        /// </summary>
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModel.Orders)
                    {
                        order.Skus = value;
                    }
                }
            }
            else
            {
                var finder = new FindAndReplace();
                finder.Owner = this;
                if (finder.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.Orders)
                    {
                        order.Skus = finder.Executed(order.Skus);
                    }
                }
            }
        }

        /// <summary>
        /// The Tag names the operation: Add, Subtract, Multiply, Divide or Replace. It picks both
        /// the prompt wording through Converter and the arithmetic through Calc.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = ((MenuItem)e.OriginalSource).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModel.Orders)
                {
                    // InvoiceAmount is nullable, and .Value requires every order to have an
                    // amount. For example, 12.5 with Multiply and 1.1 becomes 13.75 after rounding
                    // to two places.
                    order.InvoiceAmount = Calc(order.InvoiceAmount.Value, value, type, 2);
                }
            }
        }

        /// <summary>
        /// Applies the operation and rounds to disits decimal places. Unknown types leave the value
        /// unchanged, while Replace returns the entered value without rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// Maps an operation tag to its localized title for the prompt. An unknown tag yields null,
        /// which string.Format inserts as an empty string.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return Properties.Resources.AddTitle;
                case "Subtract":
                    return Properties.Resources.SubtractTitle;
                case "Multiply":
                    return Properties.Resources.MultiplyTitle;
                case "Divide":
                    return Properties.Resources.DivideTitle;
                case "Replace":
                    return Properties.Resources.ReplaceTitle;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the same InvoiceWeight on every order with no arithmetic mode, so the menu Tag is
        /// not read here.
        /// </summary>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref value))
            {
                foreach (var order in _viewModel.Orders)
                {
                    order.InvoiceWeight = value;
                }
            }
        }

        /// <summary>
        /// Uses the integer Calc overload so piece counts stay whole numbers under the chosen
        /// operation.
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = ((MenuItem)e.OriginalSource).Tag as string;
            int value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModel.Orders)
                {
                    int pieces = Calc(order.InvoicePcs, value, type);
                    // Counts are clamped to at least one. For example, 3 pieces with Subtract 5
                    // gives -2, which is stored as 1.
                    if (pieces < 1)
                    {
                        order.InvoicePcs = 1;
                    }
                    else
                    {
                        order.InvoicePcs = pieces;
                    }
                }
            }
        }

        /// <summary>
        /// Integer version of Calc without rounding. Divide truncates, so 7 Divide 2 gives 3, and
        /// dividing by 0 throws DivideByZeroException, which is caught so the original count is
        /// kept.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// A change of send place reloads the channel list for the newly selected place, unless the
        /// first load started by Loaded is still pending.
        /// </summary>
        private void CmbLogisticsWays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.GetLogisticsWaysPublic();
        }

        /// <summary>
        /// Holds the wrapped orders, the downloaded channels and the wait state shown by the
        /// window. It also performs channel loading, channel mapping and order submission against
        /// the endpoints chosen by Helper.sendPlace.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// True from construction until the first channel download has finished. While it is
            /// set, selection changes do not start a second download, including changes raised as
            /// the saved send place is restored.
            /// </summary>
            bool isLoad;
            /// <summary>
            /// Backing delegate for PropertyChanged, exposed through explicit add and remove
            /// accessors and invoked by OnPropertyChanged.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// The owning window, used to close it through DialogResult when channels cannot be
            /// loaded.
            /// </summary>
            private readonly CreateOrder _owner;

            private ReadOnlyCollection<string> _configs;
            private ReadOnlyCollection<Mxe56Channel> _channels;
            private IList<Country2> _countrys;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Each LogisticsOrder2 is wrapped in an Mxe56Order in input order, and the original
            /// collection is kept as Source for the shipping-way mapping.
            /// </summary>
            public ViewModel(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                ShopType = type;
                Source = datas;

                var list = new List<Mxe56Order>();
                foreach (var item in datas)
                {
                    list.Add(new Mxe56Order(item));
                }

                Orders = new ObservableCollection<Mxe56Order>(list);

                // Restoring the saved send place here updates Helper.sendPlace, through the
                // setter, before any URL is chosen.
                this.ReadSelectSendPlace();
                
                isLoad = true;
                owner.Loaded += new RoutedEventHandler(owner_Loaded);
            }

            /// <summary>
            /// The download starts only after the window is loaded, so its failure path can close a
            /// window that is already showing.
            /// </summary>
            void owner_Loaded(object sender, RoutedEventArgs e)
            {
                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
            }

            /// <summary>
            /// Any outcome ends the initial-load phase. A download error is shown to the user and
            /// closes the dialog with false, and so does a null result, which comes from a failed
            /// verification.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                isLoad = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    _owner.DialogResult = false;
                    return;
                }

                Mxe56Channel[] lists = obj.Result as Mxe56Channel[];
                if (lists == null)
                {
                    _owner.DialogResult = false;
                    return;
                }

                // Channels has to be set before MappingWays, which looks up channel names in it.
                Channels = new ReadOnlyCollection<Mxe56Channel>(lists);

                this.MappingWays();
            }

            /// <summary>
            /// Downloads a JSON array from the Shanghai or Shenzhen channel URL, depending on
            /// Helper.sendPlace. Each element's product_id becomes the channel Id and
            /// product_shortname its Name; an empty array gives a zero-length, non-null result.
            /// </summary>
            private Mxe56Channel[] GetLogisticsWays()
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    if (Helper.Verification())
                    {
                        using (WebClient wc = new WebClient())
                        {
                            string ss = string.Empty;
                            if (Helper.sendPlace == SendPlaceKinds.ShangHai)
                            {
                                ss = wc.DownloadString(Helper.ChannelsUrlSH);
                            }
                            else
                            {
                                ss = wc.DownloadString(Helper.ChannelsUrlSZ);
                            }
                            var jArray = JArray.Parse(ss);
                            Mxe56Channel[] rValue = new Mxe56Channel[jArray.Count];
                            for (int i = 0; i < rValue.Length; i++)
                            {
                                rValue[i] = new Mxe56Channel();
                                rValue[i].Id = jArray[i].Value<string>("product_id");
                                rValue[i].Name = jArray[i].Value<string>("product_shortname");
                            }

                            return rValue;
                        }
                    }
                    return null;
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = String.Empty;
                }
            }

            public ShopType ShopType { get; private set; }
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
            public ObservableCollection<Mxe56Order> Orders { get; private set; }
            public ReadOnlyCollection<string> Configs
            {
                get
                {
                    return _configs;
                }
                set
                {
                    if (_configs != value)
                    {
                        _configs = value;
                        OnPropertyChanged("Configs");
                    }
                }
            }
            public ReadOnlyCollection<Mxe56Channel> Channels
            {
                get
                {
                    return _channels;
                }
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channels");
                    }
                }
            }
            /// <summary>
            /// Bound to the window's busy indicator and set around downloads and submissions.
            /// </summary>
            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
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
            /// <summary>
            /// Marks the view model busy around a single submission and returns whether that order
            /// was posted and its forecast accepted.
            /// </summary>
            public bool Submit(Mxe56Order data)
            {
                IsWaiting = true;

                bool rValue = submit(data);

                IsWaiting = false;
                return rValue;
            }

            /// <summary>
            /// Every order is tried even after a failure, and each failure is recorded on its own
            /// order. The result is true if at least one order succeeded, for example when two out
            /// of five went through.
            /// </summary>
            public bool Submit(Mxe56Order[] datas)
            {
                bool rValue = false;
                IsWaiting = true;

                foreach (var data in datas)
                {
                    if (submit(data))
                        rValue = true;
                }

                IsWaiting = false;
                return rValue;
            }

            /// <summary>
            /// Sends a GET request to the Shanghai or Shenzhen forecast URL with the customer id
            /// and the order's customer invoice code. The request counts as accepted only when the
            /// body equals "true", ignoring case.
            /// </summary>
            private bool ForecastOrder(Mxe56Order item)
            {
                using (WebClient wc = new WebClient())
                {
                    CusIdAndToken token = new CusIdAndToken();
                    string[] cusIdToken = token.CusIdToken;
                    string a;
                    // The customer id is element 1 of CusIdToken. With fewer than two elements the
                    // id is formatted from null, which string.Format writes as an empty string.
                    if (cusIdToken == null || cusIdToken.Length < 2)
                    {
                        if (Helper.sendPlace == SendPlaceKinds.ShangHai)
                        {
                            a = wc.DownloadString(Helper.PostOrderUrlSH + string.Format("?customer_id={0}&order_customerinvoicecode={1}", null, item.CustomerInvoiceCode));
                        }
                        else
                        {
                            a = wc.DownloadString(Helper.PostOrderUrlSZ + string.Format("?customer_id={0}&order_customerinvoicecode={1}", null, item.CustomerInvoiceCode));
                        }
                    }
                    else
                    {
                        if (SelectSendPlace == SendPlaceKinds.ShangHai)
                        {
                            a = wc.DownloadString(Helper.PostOrderUrlSH + string.Format("?customer_id={0}&order_customerinvoicecode={1}", cusIdToken[1], item.CustomerInvoiceCode));
                        }
                        else
                        {
                            a = wc.DownloadString(Helper.PostOrderUrlSZ + string.Format("?customer_id={0}&order_customerinvoicecode={1}", cusIdToken[1], item.CustomerInvoiceCode));
                        }
                    }

                    if (string.Compare(a, "true", true) == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            /// <summary>
            /// Already submitted orders are skipped and return false. Otherwise the order's own
            /// Error text, if any, stops the request and becomes its ErrorMessage.
            /// </summary>
            private bool submit(Mxe56Order data)
            {
                if (!data.IsSubmitted)
                {
                    string error = data.Error;
                    if (string.IsNullOrWhiteSpace(error))
                    {
                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                // 采用POST方式必须加的Header
                                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                                string ss = string.Empty;
                                if (Helper.sendPlace == SendPlaceKinds.ShangHai)
                                {
                                    // The body is a single form field, param, that holds the order
                                    // as JSON from GetRequestString, encoded as UTF-8. The
                                    // response bytes are decoded as UTF-8 as well.
                                    ss = Encoding.UTF8.GetString(wc.UploadData(Helper.orderUrlSH, "POST", Encoding.UTF8.GetBytes("param=" + GetRequestString(data))));
                                }
                                else
                                {
                                    ss = Encoding.UTF8.GetString(wc.UploadData(Helper.orderUrlSZ, "POST", Encoding.UTF8.GetBytes("param=" + GetRequestString(data))));
                                }
                                var resultData = ss;
                                var jobj = Helper.GetResult(resultData);
                                // The ack field is compared to "true" ignoring case. Any other
                                // value counts as a rejection, and the URL-decoded message field
                                // is stored on the order.
                                if (string.Compare(jobj["ack"].ToString(), "true", true) == 0)
                                {
                                    string trackingNumber = jobj["tracking_number"].ToString();
                                    string orderNumber = jobj["order_id"].Value<string>();
                                    string postCustomerName = HttpUtility.UrlDecode(jobj["post_customername"].ToString());
                                    string returnAddress = HttpUtility.UrlDecode(jobj["return_address"].ToString());
                                    // The order id stored with the new logistics result gets a
                                    // suffix for the send place, so for example id 1024 is stored
                                    // as 1024SH or 1024SZ. A missing amount is stored as 0.
                                    if (Helper.sendPlace == SendPlaceKinds.ShangHai)
                                    {
                                        data.Source.NewLogistics = new LogisticsResult2(trackingNumber, data.Channel.Name, data.InvoiceAmount == null ? 0 : (double)data.InvoiceAmount.Value, data.Weight, orderNumber + "SH", postCustomerName, null, returnAddress);
                                    }
                                    else
                                    {
                                        data.Source.NewLogistics = new LogisticsResult2(trackingNumber, data.Channel.Name, data.InvoiceAmount == null ? 0 : (double)data.InvoiceAmount.Value, data.Weight, orderNumber + "SZ", postCustomerName, null, returnAddress);
                                    }
                                    // The order is marked submitted before the forecast call. If
                                    // the forecast then returns false or throws, the order stays
                                    // submitted and will not be posted again, but this call
                                    // reports false.
                                    data.IsSubmitted = true;
                                    data.ErrorMessage = string.Empty;
                                    return ForecastOrder(data);
                                }
                                else
                                {
                                    data.ErrorMessage = HttpUtility.UrlDecode(jobj["message"].ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            data.ErrorMessage = ex.Message;
                        }
                    }
                    else
                    {
                        data.ErrorMessage = error;
                    }
                }
                return false;
            }

            /// <summary>
            /// Builds the JSON payload for one order. trade_type is always "QQZS", and the customer
            /// ids are taken from CusIdToken only when it has at least three elements, with element
            /// 1 as customer_id and element 0 as customer_userid.
            /// </summary>
            private string GetRequestString(Mxe56Order order)
            {
                CusIdAndToken token = new CusIdAndToken();
                string[] cusIdToken = token.CusIdToken;

                HualeiOrderForJson data = new HualeiOrderForJson();
                data.consignee_address = order.BuyerAddress;
                data.consignee_city = order.BuyerCity;
                data.consignee_mobile = order.BuyerPhone;
                data.consignee_name = order.BuyerName;
                data.trade_type = "QQZS";
                data.consignee_postcode = order.BuyerPostCode;
                data.consignee_state = order.BuyerState;
                data.consignee_telephone = order.BuyerTelePhone;
                data.order_customerinvoicecode = order.CustomerInvoiceCode;
                data.product_id = order.Channel.Id;
                if (cusIdToken != null && cusIdToken.Length >= 3)
                {
                    data.customer_id = cusIdToken[1];
                    data.customer_userid = cusIdToken[0];
                }
                else
                {
                    data.customer_id = null;
                    data.customer_userid = null;
                }
                data.country = order.BuyerCountry.Code;
                double weight = 0;
                var datas = new List<HualeiOrderProductForJson>();
                // When the order has product lines, each line becomes an invoice entry with Sku
                // used for both sku and sku_code, and line weights are summed, with a null weight
                // counted as 0. Without lines, a single entry is built from the order-level fields
                // and Skus.
                if (order.OrderProduct != null && order.OrderProduct.Count > 0)
                {
                    foreach (var op in order.OrderProduct)
                    {
                        HualeiOrderProductForJson product = new HualeiOrderProductForJson();
                        weight += (op.InvoiceWeight == null ? 0 : (double)op.InvoiceWeight.Value);
                        product.invoice_amount = op.InvoiceAmount;
                        product.invoice_pcs = op.InvoicePcs;
                        product.invoice_title = op.InvoiceTitle;
                        product.invoice_weight = op.InvoiceWeight;
                        product.sku = op.Sku;
                        product.sku_code = op.Sku;
                        datas.Add(product);
                    }
                }
                else
                {
                    HualeiOrderProductForJson product = new HualeiOrderProductForJson();
                    product.invoice_amount = order.InvoiceAmount;
                    product.invoice_pcs = order.InvoicePcs;
                    product.invoice_title = order.InvoiceTitle;
                    product.invoice_weight = order.InvoiceWeight;
                    product.sku = order.Skus;
                    datas.Add(product);
                }
                data.orderInvoiceParam = datas;
                // A non-zero sum of line weights wins. For example, lines of 0.2 and 0.3 send 0.5,
                // while lines that are all null or zero fall back to order.Weight.
                if (weight != 0)
                {
                    data.weight = weight;
                }
                else
                {
                    data.weight = order.Weight;
                }
                return SerializeHelper.Serialize(data, SerializeType.Json);
            }

            /// <summary>
            /// Builds the same fields as GetRequestString as a flat name/value collection. The
            /// single invoice line is rendered by GetProduct as JSON-like text inside square
            /// brackets, and nullable numbers are turned into strings with ToString.
            /// </summary>
            private NameValueCollection CreateData(Mxe56Order data)
            {
                CusIdAndToken token = new CusIdAndToken();
                string[] cusIdToken = token.CusIdToken;

                NameValueCollection request = new NameValueCollection();
                request.Add("consignee_address", data.BuyerAddress);
                request.Add("consignee_city", data.BuyerCity);
                request.Add("consignee_mobile", data.BuyerPhone);
                request.Add("consignee_name", data.BuyerName);
                request.Add("trade_type", "QQZS");
                request.Add("consignee_postcode", data.BuyerPostCode);
                request.Add("consignee_state", data.BuyerState);
                request.Add("consignee_telephone", data.BuyerTelePhone);
                request.Add("country", data.BuyerCountry.Code);
                if (cusIdToken != null && cusIdToken.Length >= 3)
                {
                    request.Add("customer_id", cusIdToken[1]);
                    request.Add("customer_userid", cusIdToken[0]);
                }
                else
                {
                    request.Add("customer_id", null);
                    request.Add("customer_userid", null);
                }
                List<NameValueCollection> value = new List<NameValueCollection>();
                NameValueCollection p = new NameValueCollection();
                p.Add("invoice_amount", data.InvoiceAmount.ToString());
                p.Add("invoice_pcs", data.InvoicePcs.ToString());
                p.Add("invoice_title", data.InvoiceTitle);
                p.Add("invoice_weight", data.InvoiceWeight.ToString());
                p.Add("sku", data.Skus);
                value.Add(p);
                request.Add("orderInvoiceParam", "[" + this.GetProduct(value) + "]");
                request.Add("order_customerinvoicecode", data.CustomerInvoiceCode);
                request.Add("product_id", data.Channel.Id);
                request.Add("weight", data.Weight.ToString());
                return request;
            }
            /// <summary>
            /// 获取产品列表
            /// </summary>
            /// <param name="datas"></param>
            /// <returns></returns>
            private string GetProduct(List<NameValueCollection> datas)
            {
                // Wraps each collection in braces and separates them with commas, so two
                // collections give {…},{…}. A null or empty list returns null.
                if (datas != null && datas.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append("{" + GetData(datas[i]) + "}").ToString();
                    }
                    return sb.ToString();
                }
                return null;
            }
            /// <summary>
            /// Writes each entry as "key":"value", comma-separated, for example
            /// "sku":"A","invoice_pcs":"2". Only the key orderInvoiceParam has its value written
            /// without quotes, so that value is inserted as raw text.
            /// </summary>
            private static string GetData(NameValueCollection data)
            {
                if (data != null && data.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < data.Count; i++)
                    {
                        string s = "\"";
                        if (i > 0)
                        {
                            sb.Append(",");
                        }
                        if (data.Keys[i].ToString() == "orderInvoiceParam")
                        {
                            sb.AppendFormat(s + "{0}" + s + ":{1}", data.Keys[i], data[i]);
                        }
                        else
                        {
                            sb.AppendFormat(s + "{0}" + s + ":" + s + "{1}" + s, data.Keys[i], data[i]);
                        }

                    }
                    return sb.ToString();
                }
                return null;
            }

            /// <summary>
            /// Asks LogisticsHelper to map the distinct old shipping ways to the names of the
            /// loaded channels. It then gives each order the channel whose name its old shipping
            /// way maps to, and a null result leaves every order unchanged.
            /// </summary>
            internal void MappingWays()
            {
                var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.Mxe56, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray(),true);
                if (result != null)
                {
                    foreach (var order in Orders)
                    {
                        // First requires a channel with exactly the mapped name, and the indexer
                        // requires a mapping for every order's old shipping way.
                        order.Channel = Channels.First(p => p.Name == result[order.Source.OldLogistics.ShippingWay]);
                    }
                }

            }

            /// <summary>
            /// Loaded on first access from Country2Collection.Current and cached for later reads.
            /// </summary>
            public IList<Country2> Countrys
            {
                get
                {
                    if (this._countrys == null)
                    {
                        this._countrys = Country2Collection.Current;
                    }
                    return this._countrys;
                }
            }

            private SendPlaceKinds _selectSendPlace;
            /// <summary>
            /// 起始地
            /// </summary>
            public SendPlaceKinds SelectSendPlace
            {
                get { return _selectSendPlace; }
                // The setter only acts on a real change. It then notifies bindings, updates the
                // shared Helper.sendPlace that picks all URLs, and saves the enum's integer value
                // to the send-place file.
                set 
                {
                    if (_selectSendPlace != value)
                    {
                        _selectSendPlace = value;
                        OnPropertyChanged("SelectSendPlace");
                        Helper.sendPlace = value;
                        File.WriteAllText(this.GetSelectFilePath(), ((int)value).ToString());
                    }
                }
            }
            /// <summary>
            /// A missing file leaves the current value unchanged. Stored 0 means Shenzhen, while 1
            /// or any other number means Shanghai, and text that cannot be parsed falls back to
            /// Shenzhen.
            /// </summary>
            private void ReadSelectSendPlace()
            {
                string txtFile = this.GetSelectFilePath();
                if (File.Exists(txtFile))
                {
                    try
                    {
                        int selectIndex = int.Parse(File.ReadAllText(txtFile));
                        switch (selectIndex)
                        {
                            case 0:
                                SelectSendPlace = SendPlaceKinds.Shenzhen;
                                break;
                            case 1:
                                SelectSendPlace = SendPlaceKinds.ShangHai;
                                break;
                            default:
                                SelectSendPlace = SendPlaceKinds.ShangHai;
                                break;
                        }
                    }
                    catch
                    {
                        SelectSendPlace = SendPlaceKinds.Shenzhen;
                    }
                }

            }
            /// <summary>
            /// The send-place file sits in a Logistics folder under the application's execution
            /// path.
            /// </summary>
            private string GetSelectFilePath()
            {
                return Path.Combine(AppUtility.ExecPath, @"Logistics\Mxe56SendPlace.txt");
            }

            /// <summary>
            /// Entry point for the window's send-place change. It starts a new channel download and
            /// remapping only after the initial load has finished.
            /// </summary>
            public void GetLogisticsWaysPublic()
            {
                if (!this.isLoad)
                {
                    ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                }
            }
        }

    }
}
