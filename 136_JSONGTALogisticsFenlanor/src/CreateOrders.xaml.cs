/*
 * Shows a dialog that turns a batch of logistics orders into shipment requests for one carrier and
 * submits them. The constructor wraps each LogisticsOrder2 in a GdReceiver and builds a nested
 * ViewModel, which loads saved settings and, once the window has loaded, fetches the carrier's
 * channel list and maps each order's old shipping way to a channel. Toolbar and menu handlers edit
 * every row in bulk, reset or remove rows, or submit one row or all rows on a worker through
 * ThreadProxy. After a submit succeeds, SubmitCallback offers to drop submitted rows, and the
 * dialog closes with a true result once no rows remain. Settings are kept through
 * LogisticsClientHelper as a string array: index 0 is sent as customer_userid, index 1 as
 * customer_id, and index 3 holds the selected Config value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using JSON.GTA.Logistics.Fenlanor.Properties;
using JSON.GTA.API;

namespace JSON.GTA.Logistics.Fenlanor
{
    public partial class CreateOrders : BaseWindow
    {
        /// <summary>
        /// Holds the view model that is also the DataContext, so the handlers and the bindings
        /// share one Orders collection.
        /// </summary>
        private ViewModel _viewModel;

        public CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();

            // The ViewModel constructor subscribes to this window's Loaded event, so it must be
            // built after InitializeComponent and before the window is shown.
            DataContext = _viewModel = new ViewModel(this, datas, type);
        }

        /// <summary>
        /// Returns true only when the dialog closed with DialogResult true; a false or null result
        /// both give false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new CreateOrders(datas, type).ShowDialog() == true;
            }

            // When called off the UI thread, re-invokes this same method through the dispatcher,
            // so the window is always created and shown on the UI thread.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, Boolean>(ShowDialog), datas, type);
        }

        /// <summary>
        /// obj.Result is the bool returned by ViewModel.Submit; for a batch it is true if at least
        /// one order went through.
        /// </summary>
        void SubmitCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                removeSubmited();
            }
        }

        void removeSubmited()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the
                // ObservableCollection while enumerating it directly would throw.
                foreach (var item in _viewModel.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModel.Orders.Remove(item);
                }

                // An empty list means every order was handled, so the dialog closes and ShowDialog
                // reports true.
                if (_viewModel.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.Verification())
           if ( MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its GdReceiver in Tag, which is how the handler knows
                // which order to submit.
                var rows = (GdReceiver)((System.Windows.Controls.Button)sender).Tag;
                // Submit runs through ThreadProxy, and SubmitCallback receives its bool result
                // afterwards.
                ThreadProxy.Execute<GdReceiver, bool>(_viewModel.Submit, rows, SubmitCallback);
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            // reset is called on the row only after the user confirms.
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((GdReceiver)((System.Windows.Controls.Button)sender).Tag).reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var rows = (GdReceiver)((System.Windows.Controls.Button)sender).Tag;
                _viewModel.Orders.Remove(rows);
            }
        }


        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login window; the settings it stores are read again by GetConfig,
            // GetRequestString and ForecastOrder through LogisticsClientHelper.
            LoginWindow.Login();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            // After each row is reset, MappingWays runs again so every order is given a channel
            // from the current mapping.
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var item in _viewModel.Orders)
                {
                    item.reset();
                }
                _viewModel.MappingWays();
            }
        }

        private void RemoveSubmited_Click(object sender, RoutedEventArgs e)
        {
            RemoveData();
        }

        /// <summary>
        /// Does the same work as removeSubmited: removes submitted rows from a snapshot and closes
        /// the dialog with true when none remain.
        /// </summary>
        private void RemoveData()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                foreach (var item in _viewModel.Orders.Where(p => p.IsSubmitted).ToArray())
                {
                    _viewModel.Orders.Remove(item);
                }

                if (_viewModel.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Submission goes ahead only when Helper.Verification returns true and the user
            // confirms.
            if (Helper.Verification())
            if ( MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // ToArray passes a snapshot to the worker, so later edits to Orders do not change
                // the batch being submitted.
                ThreadProxy.Execute<GdReceiver[], bool>(_viewModel.Submit, _viewModel.Orders.ToArray(), SubmitCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at 0; if the user cancels, no row is changed.
            double iThr = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref iThr))
            {
                foreach (GdReceiver data in _viewModel.Orders)
                {
                    data.InvoiceWeight = iThr;
                }
            }
        }

     

        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            // The clicked MenuItem's Tag picks the mode: "Replace" sets every Sku to one typed
            // value; any other tag opens the find-and-replace dialog instead.
            if (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string iThr = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref iThr))
                {
                    foreach (GdReceiver data in _viewModel.Orders)
                    {
                        data.Sku = iThr;
                    }
                }
            }
            else
            {
                FindAndReplace iThr = new FindAndReplace();
                // Setting Owner ties the find-and-replace dialog to this window.
                iThr.Owner = this;
                if (iThr.ShowDialog() == true)
                {
                    foreach (GdReceiver  data in _viewModel.Orders)
                    {
                        // Executed takes each row's current Sku and returns the transformed text,
                        // so rows keep their differences apart from the replaced parts.
                        data.Sku = iThr.Executed(data.Sku);
                    }
                }
            }
        }

        /// <summary>
        /// Same two modes as DeclareNameSetAsCN_Click, but applied to InvoiceTitle instead of Sku.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string iThr = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref iThr))
                {
                   foreach (GdReceiver data in _viewModel.Orders)
                    {
                        data.InvoiceTitle = iThr;
                    }                  
                }
            }
            else
            {
                FindAndReplace iThr = new FindAndReplace();
                iThr.Owner = this;
                if (iThr.ShowDialog() == true)
                {
                    foreach (GdReceiver  data in _viewModel.Orders)
                    {
                        data.InvoiceTitle = iThr.Executed(data.InvoiceTitle);
                    }
                }
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the arithmetic operation (Add, Subtract, Multiply, Divide or Replace)
            // that Calc applies to every row.
            string type = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as string;
            int iThr = 0;
            // Converter turns the operation into a localized word for the prompt; an unknown tag
            // gives null, which string.Format renders as empty text.
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref iThr))
            {
                foreach (GdReceiver data in _viewModel.Orders)
                {
                    int i = Calc(data.InvoicePcs, iThr, type);
                    // The piece count is kept at 1 or more: for example 3 pieces with Subtract 5
                    // gives -2, which is stored as 1.
                    if (i < 1)
                    {
                        data.InvoicePcs = 1;
                    }
                    else
                    {
                        data.InvoicePcs = i;
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as string;
            double iThr = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref iThr))
            {
                foreach (GdReceiver data in _viewModel.Orders)
                {
                    // The double overload of Calc is used, so each amount is rounded to two
                    // decimals unless the operation is Replace.
                    data.InvoiceAmount = Calc(data.InvoiceAmount, iThr, type);
                }
            }
        }

        /// <summary>
        /// Integer form of the bulk operations; division truncates, so 7 Divide 2 gives 3.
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
                    // Integer division by 0 throws DivideByZeroException, and the catch returns
                    // the unchanged source instead.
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
            }

            // Any tag other than the five known operations leaves the value unchanged.
            return source;
        }

        /// <summary>
        /// Results are rounded to disits decimal places, so 10 Divide 3 gives 3.33 with the default
        /// of 2.
        /// </summary>
        private double Calc(double source, double value, string type, int disits=2)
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
                    // Division by 0 is handled here before dividing, because double division does
                    // not throw and would otherwise give infinity or NaN.
                    if (value == 0)
                    {
                        return source;
                    }
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    // Replace returns the typed value as it was entered, with no rounding.
                    return value;
            }

            return source;
        }

        /// <summary>
        /// Maps an operation tag to its localized title for use in dialog prompts.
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
            }
            return null;
        }

        /// <summary>
        /// Holds the dialog's bindable state and does all the network work: loading channels,
        /// mapping them to orders, and building and posting order requests.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private readonly CreateOrders _owner;

            public ViewModel(CreateOrders owner, ReadOnlyCollection<LogisticsOrder2> datas,ShopType type)
            {
                _owner = owner;
                this.ShopType = type;
                this.Source = datas;
                // Each source order is wrapped in a GdReceiver, and Orders must exist before
                // GetConfig runs, because setting Config rewrites Sku on every order.
                var orders = new List<GdReceiver>();
                foreach (var item in datas)
                {
                    orders.Add(new GdReceiver(item));
                }
                this.Orders = new ObservableCollection<GdReceiver>(orders);
                GetConfig();              
                owner.Loaded += owner_Loaded;
            }

            private void GetConfig()
            {
                // Reads the saved settings array; Config is restored from index 3 only when the
                // array has more than three entries.
                var result = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);
                if (result != null && result.Length > 3)
                {
                    // The option list comes from Helper.GetConfigDatas when it returns a list;
                    // otherwise a two-entry default list is used.
                    if (Helper.GetConfigDatas("Config") != null)
                    {
                        this.Configs = new ReadOnlyCollection<string>(Helper.GetConfigDatas("Config"));

                        // Setting Config here goes through the setter, so it also rewrites every
                        // Sku and saves the settings back.
                        this.Config = result[3];
                    }
                    else
                    {
                        var datas = new List<string>();
                        datas.Add("中文品名");
                        datas.Add("本地备注");

                        this.Configs = new ReadOnlyCollection<string>(datas);

                        this.Config = result[3];
                    }

                   
                }
                else
                {
                    if (Helper.GetConfigDatas("Config") != null)
                    {
                        this.Configs = new ReadOnlyCollection<string>(Helper.GetConfigDatas("Config"));                    

                        // With no saved settings, Config becomes an empty string; because _config
                        // starts as null, this still runs the setter and sets every Sku from
                        // TradeNameCN.
                        this.Config = "";
                    }
                    else
                    {
                        var datas = new List<string>();
                        datas.Add("中文品名");
                        datas.Add("本地备注");

                        this.Configs = new ReadOnlyCollection<string>(datas);

                        this.Config = "";
                    }
                   
                }
            }

            private string _config;

            public string Config
            {
                get {
                
                    return _config;
                
                }
                set {
                    if (_config != value)
                    {
                        _config = value;
                        OnPropertyChanged("Config");

                        // Only the second default option switches Sku to the order's Remark; any
                        // other value, including an empty string, uses TradeNameCN.
                        if (value == "本地备注")
                        {
                            foreach (var item in Orders)
                            {
                                item.Sku = item.Source.Remark;
                            }
                        }
                        else
                        {
                            foreach (var item in Orders)
                            {
                                item.Sku = item.Source.TradeNameCN;
                            }
                        }

                        var resource = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);
                        // The choice is saved as a four-entry array with the value at index 3;
                        // when the stored array has three or more entries, indexes 0 to 2 are
                        // kept, and otherwise they are saved as empty strings.
                        if (resource == null || resource.Length < 3)
                        {
                            LogisticsClientHelper.Save(LogisticsCompany.HualeiFenlanor, new string[] { string.Empty, string.Empty, string.Empty, value });
                        }
                        else
                        {                            
                            LogisticsClientHelper.Save(LogisticsCompany.HualeiFenlanor, new string[] { resource[0], resource[1], resource[2], value });                            
                        }
                    }
                }
            }

            #region Events

            /// <summary>
            /// The handler lives in an explicit backing field so the event can use custom add and
            /// remove accessors.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Copies the delegate to a local first, so a handler that unsubscribes between the
                // null check and the call cannot cause a null invocation.
                PropertyChangedEventHandler handler = _propertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            /// <summary>
            /// Runs once the window has loaded and starts the channel download through ThreadProxy,
            /// with GetLogisticsWayCallback handling the result.
            /// </summary>
            void owner_Loaded(object sender, RoutedEventArgs e)
            {
                ThreadProxy.Execute<GdChannel[]>(GetLogisticsWays, GetLogisticsWayCallback);
            }

            void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                // An error or a null result sets DialogResult to false, which closes the dialog,
                // because orders cannot be mapped without channels.
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    _owner.DialogResult = false;
                    return;
                }

                var result = (GdChannel[])obj.Result;

                if (result == null)
                {
                    _owner.DialogResult = false;
                    return;
                }

                this.Channels = new ReadOnlyCollection<GdChannel>(result); ;
                // Mapping runs only after Channels is set, since MappingWays looks up channel
                // names from it.
                this.MappingWays();
            }

            GdChannel[] GetLogisticsWays()
            {
                // IsWaiting and WaitMessage drive the busy display, and the finally block clears
                // both whether the download succeeds or throws.
                IsWaiting = true;
                WaitMessage = JSON.GTA.Lang.LoadingShippingWays;
                try
                {
                    if (Helper.Verification())
                    {
                        using (WebClient wc = new WebClient())
                        {
                            // The response bytes are decoded as GB2312 and parsed as a JSON array;
                            // each element gives product_id as the channel Id and
                            // product_shortname as the channel Name.
                            JArray baidu = JArray.Parse(System.Text.Encoding.GetEncoding( "GB2312").GetString(wc.DownloadData(Helper.ChannelsUrl)));
                            var datas = new GdChannel[baidu.Count];
                            for (int i = 0; i < datas.Length; i++)
                            {
                                datas[i] = new GdChannel();
                                datas[i].Id = baidu[i].Value<String>("product_id");
                                datas[i].Name = baidu[i].Value<String>("product_shortname");
                            }

                            return datas;
                        }
                    }

                    // Returns null when Helper.Verification fails, and the callback then closes
                    // the dialog.
                    return null ;
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            public ShopType ShopType { get; private set; }

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ObservableCollection<GdReceiver> Orders { get; private set; }

            private ReadOnlyCollection<String> _configs;
            public ReadOnlyCollection<String> Configs
            {
                get { return _configs; }
                set
                {
                    if (!ReferenceEquals(_configs, value))
                    {
                        _configs = value;
                        OnPropertyChanged("Configs");
                    }
                }
            }

            private ReadOnlyCollection<GdChannel> _channels;

            public ReadOnlyCollection<GdChannel> Channels
            {
                get { return _channels; }
                set
                {
                    if (!ReferenceEquals(_channels, value))
                    {
                        _channels = value;
                        OnPropertyChanged("Channels");
                    }
                }
            }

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
                get { return _waitMessage; }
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
            /// Submits one order with the busy flag set; if submit throws, IsWaiting is not reset
            /// here.
            /// </summary>
            public bool Submit(GdReceiver data)
            {
                IsWaiting = true;

                var result = submit(data);

                IsWaiting = false;

                return result;
            }

            /// <summary>
            /// Submits every order in the batch and returns true if any single one succeeded, so
            /// one failure does not stop the others.
            /// </summary>
            public bool Submit(GdReceiver[] datas)
            {
                bool result = false;
                IsWaiting = true;

                foreach (var data in datas)
                {
                    if (submit(data))
                    {
                        result = true;
                    }
                }

                IsWaiting = false;

                return result;
            }

            /// <summary>
            /// Sends a GET with customer_id from settings index 1 and the order's invoice code, and
            /// returns true only when the body is "true" in any case; when settings are missing, no
            /// request is made and it returns false.
            /// </summary>
            bool ForecastOrder(GdReceiver item)
            {
                using (WebClient wc = new WebClient())
                {
                    var config = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);
                    string response = null;
                    if (config != null && config.Length >= 3)
                    {
                        response = wc.DownloadString(Helper.PostOrderUrl + string.Format("?customer_id={0}&order_customerinvoicecode={1}", config[1], item.CustomerInvoiceCode));
                    }
                    if (string.Equals(response, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    return false;
                }
            }

            bool submit(GdReceiver data)
            {
                // Orders already submitted are skipped and return false, so submitting all rows
                // again does not post them twice.
                if (!data.IsSubmitted)
                {
                    var info = data.Error;
                    // A non-blank Error text on the row stops the request, and that text becomes
                    // the row's ErrorMessage.
                    if (string.IsNullOrWhiteSpace(info))
                    {
                        try
                        {
                            using (var wc = new WebClient())
                            {
                                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";                             
                                var encoding = Encoding.UTF8;
                                // The JSON from GetRequestString is URL-encoded and posted as a
                                // single form field named param; Helper.GetResult turns the reply
                                // into an object that is read by key.
                                var response = Helper.GetResult(encoding.GetString(wc.UploadData(Helper.orderUrl, "POST", encoding.GetBytes(@"param=" + HttpUtility.UrlEncode(GetRequestString(data))))));

                                if (string.Compare(response["ack"].ToString(), "true", true) == 0)
                                {
                                    string waybillnumber = response["tracking_number"].ToString();
                                    string orderid = HttpUtility.UrlDecode( response["order_id"].ToString());
                                    string Nickname = HttpUtility.UrlDecode(response["post_customername"].ToString());
                                    string reAddress =HttpUtility.UrlDecode( response["return_address"].ToString());
                                    // On success, the tracking number, order id, customer name and
                                    // return address (the last three URL-decoded) are stored on
                                    // the source order as its new logistics result.
                                    data.Source.NewLogistics = new LogisticsResult2(waybillnumber, data.Channel.Name, data.InvoiceAmount, data.Weight, orderid, Nickname, null, reAddress);
                                    data.IsSubmitted = true;
                                    data.ErrorMessage = string.Empty;
                                    // The order stays marked as submitted even if the forecast
                                    // call after it returns false, and in that case the method
                                    // returns false.
                                    return this.ForecastOrder(data);
                                }

                                // A negative ack stores the server's URL-decoded message on the
                                // row so the user can see why it failed.
                                data.ErrorMessage =  HttpUtility.UrlDecode(response["message"].ToString());
                                
                            }
                        }
                        catch (Exception exce)
                        {
                            
                            // Any exception, whether network or parsing, becomes the row's error
                            // message instead of ending the batch.
                            data.ErrorMessage = exce.Message;
                          
                        }
                    }
                    else
                    {
                        data.ErrorMessage = info;
                    }
                }

                return false;
            }

            /// <summary>
            /// Builds a HualeiOrderForJson from the receiver and the saved settings, then
            /// serializes it as JSON for the post body.
            /// </summary>
            string GetRequestString(GdReceiver order)
            {
                var result = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);                
                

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

                // Customer ids come from settings indexes 1 and 0; when fewer than three entries
                // are stored, both are sent as null.
                if (result != null && result.Length >= 3)
                {
                    data.customer_id = result[1];
                    data.customer_userid = result[0];

                }
                else
                {
                    data.customer_id = null;
                    data.customer_userid = null;
                }                   

                data.country = order.BuyerCountry;

                double weight = 0;

                var orderProductParams = new List<HualeiOrderProductForJson>();
                // When the order has product lines, each becomes one invoice entry and their
                // InvoiceWeight values are added up; otherwise one entry is built from the order's
                // own invoice fields.
                if (order.OrderProduct != null && order.OrderProduct.Count != 0)
                {
                    foreach (var item in order.OrderProduct)
                    {
                        HualeiOrderProductForJson par = new HualeiOrderProductForJson();
                        // A line with no InvoiceWeight counts as 0: lines of 0.3 and null add up
                        // to 0.3.
                        weight += !item.InvoiceWeight.HasValue ? 0 : (double)item.InvoiceWeight.Value;
                        par.item_id = item.ProductId;
                        par.invoice_amount = item.InvoiceAmount;
                        par.invoice_pcs = item.InvoicePcs;
                        par.invoice_title = item.InvoiceTitle;
                        par.invoice_weight = item.InvoiceWeight;
                        par.sku = item.Sku;
                        par.sku_code = null;
                        orderProductParams.Add(par);

                    }

                }
                else
                {
                    HualeiOrderProductForJson par = new HualeiOrderProductForJson();
                    par.invoice_amount = order.InvoiceAmount;
                    par.invoice_pcs = order.InvoicePcs;
                    par.invoice_title = order.InvoiceTitle;
                    par.invoice_weight = order.InvoiceWeight;
                    par.sku = order.Sku;
                    par.sku_code = order.DisplayText;
                    orderProductParams.Add(par);
                }
                data.orderInvoiceParam = orderProductParams;

                // A sum of exactly 0, which happens when there are no lines or every weight is
                // missing, falls back to order.Weight.
                if (weight!=0)
	            {
                    data.weight = weight;
	            }
                else
                {
                    data.weight = order.Weight;
                }

                return SerializeHelper.Serialize<HualeiOrderForJson>(data, SerializeType.Json);
            }

            /// <summary>
            /// Builds the same consignee and invoice fields as GetRequestString, but as name/value
            /// pairs that GetProduct and GetData can write as JSON text by hand.
            /// </summary>
            NameValueCollection CreateData(GdReceiver data)
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("consignee_address", data.BuyerAddress);
                nvc.Add("consignee_city", data.BuyerCity);
                nvc.Add("consignee_mobile", data.BuyerPhone);
                nvc.Add("consignee_name", data.BuyerName);
                nvc.Add("trade_type", "QQZS");          
                nvc.Add("consignee_postcode", data.BuyerPostCode);
                nvc.Add("consignee_state", data.BuyerState);
                nvc.Add("consignee_telephone", data.BuyerTelePhone);
                nvc.Add("country", data.BuyerCountry);

                var result = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);
                if (result != null && result.Length >= 3)
                {
                    nvc.Add("customer_id", result[1]);
                    nvc.Add("customer_userid", result[0]);

                }
                else
                {
                    nvc.Add("customer_id", "");
                    nvc.Add("customer_userid", "");
                }

                List<NameValueCollection> products = new List<NameValueCollection>();
                NameValueCollection nvc1 = new NameValueCollection();
                nvc1.Add("invoice_amount", data.InvoiceAmount.ToString());
                nvc1.Add("invoice_pcs", data.InvoicePcs.ToString());
                nvc1.Add("invoice_title", data.InvoiceTitle);
                nvc1.Add("invoice_weight", data.InvoiceWeight.ToString());
                nvc1.Add("sku", data.Sku);
                nvc1.Add("sku_code", data.DisplayText);
                products.Add(nvc1);
                // The product list is written as a JSON array string, which GetData later writes
                // without quotes because the key is orderInvoiceParam.
                nvc.Add("orderInvoiceParam", "[" + GetProduct(products) + "]");

                nvc.Add("order_customerinvoicecode", data.CustomerInvoiceCode);
                nvc.Add("product_id", data.Channel.Id);
                nvc.Add("weight", data.Weight.ToString());


                return nvc;
            }

            /// <summary>
            /// Writes each collection as a braced object separated by commas, for example
            /// {"sku":"A"},{"sku":"B"}; a null or empty list gives null.
            /// </summary>
            private string GetProduct(List<NameValueCollection> datas)
            {
                if (datas != null && datas.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append("{" + GetData(datas[i]) + "}");
                    }
                    return sb.ToString();
                }
                return null;
            }

            /// <summary>
            /// Writes each key as a quoted name and each value as a quoted string, for example
            /// "invoice_pcs":"2"; only the orderInvoiceParam value is written unquoted.
            /// </summary>
            private static string GetData(NameValueCollection data)
            {
                if (data != null && data.Count > 0)
                {
                    var sb = new StringBuilder();
                    for (int i = 0; i < data.Count; i++)
                    {
                        string str = "\"";
                        if (i > 0)
                        {
                            sb.Append(",");
                        }
                        if(data.Keys[i].ToString()=="orderInvoiceParam")
                            sb.AppendFormat(str + "{0}" + str + ":{1}", data.Keys[i], data[i]);
                        else
                            sb.AppendFormat(str + "{0}" + str + ":" + str + "{1}" + str, data.Keys[i], data[i]);
                    }
                    return sb.ToString();
                }
                return null;
            }

            #region MappingWays

            /// <summary>
            /// Asks LogisticsHelper to match each distinct old shipping way to a channel name for
            /// this shop type and carrier, then gives every order the matching channel; Channels
            /// must already be loaded.
            /// </summary>
            internal void MappingWays()
            {
                var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.HualeiFenlanor, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray(), true);

                if (result != null)
                {
                    foreach (var order in Orders)
                    {
                        // First throws InvalidOperationException when no loaded channel has the
                        // mapped name.
                        order.Channel = Channels.First(p => p.Name == result[order.Source.OldLogistics.ShippingWay]);
                    }
                }
            }

            #endregion
        }
    }
}
