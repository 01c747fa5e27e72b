/*
 * Shows a modal window for turning a read-only list of LogisticsOrder2 items into editable Order
 * rows, bulk-editing their products, and submitting each one as JSON to a web service. The nested
 * ViewModels class is both the window's DataContext and the holder of all shared state: orders,
 * fetched channels, the customs type list, the busy flag and the seller account. Once the window
 * has loaded, channels are fetched on a worker thread through ThreadProxy. The callback then maps
 * each order's old shipping way and receiver country onto the fetched values. Submit handlers also
 * run on a worker thread, and their callback offers to drop submitted rows, closing the dialog
 * with true once no rows are left. Stored credentials come from LogisticsClientHelper as a string
 * array: element 0 is sent as the user token and element 1 as the seller account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Logistics.E56
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The same instance as DataContext; every click handler reads and changes the orders
        /// through it.
        /// </summary>
        private ViewModels _viewModels;
        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true. When called off the UI
        /// thread, the dispatcher runs this same method again on the UI thread and blocks the
        /// caller until the window closes.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            else
            {
                // Dispatcher.Invoke returns object, so the boolean result of the re-entered call
                // has to be unboxed.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
            }
        }
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The ViewModels constructor subscribes to this window's Loaded event, so it must run
            // before the window is shown or the channel fetch would never start.
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The && short-circuits, so the confirmation only appears after login validation has
            // passed.
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its bound Order in Tag, which is how the handler knows
                // which row was clicked.
                Order order = (Order)((System.Windows.Controls.Button)sender).Tag;
                // Runs Submit(Order) off the UI thread; its bool result is handed to
                // DefaultCallback.
                ThreadProxy.Execute<Order, bool>(_viewModels.Submit, order, DefaultCallback);
            }
        }
        /// <summary>
        /// Runs after either submit path. For the bulk path the result is the value returned for
        /// the last order in the array, so removal is only offered when that last order succeeded
        /// or was already submitted.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }
        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the
                // ObservableCollection while enumerating it would throw InvalidOperationException.
                foreach (Order order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                if (_viewModels.Orders.Count == 0)
                {
                    // Setting DialogResult closes the window and makes the static ShowDialog
                    // return true.
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Opens the sender settings dialog, then checks the address again. Together with
        /// GetAddress this repeats until the address is valid or the user answers no.
        /// </summary>
        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }
        private bool GetAddress()
        {
            // Rebuilds Address from the shop's default addresser before its Error text is read.
            _viewModels.GetAddress();
            string message = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(message))
            {
                return true;
            }
            else
            {
                // Formats the validation message into the prompt. A "yes" opens the settings
                // dialog and re-validates, while a "no" returns false without changing anything.
                return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, message), this) && ConfigAddress();
            }
        }
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                Order order = (Order)((System.Windows.Controls.Button)sender).Tag;
                // Only the clicked row's order is reset; the other rows keep their edits.
                order.reset();
            }
        }
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                Order order = (Order)((System.Windows.Controls.Button)sender).Tag;
                // Removing the last remaining row closes the dialog with true, the same as when
                // every order has been submitted.
                _viewModels.Orders.Remove(order);
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }
        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Only opens the login window; the view model does not reload anything afterwards.
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Channels stays null until the Loaded fetch succeeds, so re-mapping is refused until
            // then.
            if (_viewModels.Channels != null && _viewModels.Channels.Count > 0)
            {
                _viewModels.MappingWays();
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("当前没有获取到提交物流，请重新接入界面获取！");
            }
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            //重置所有订单
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                // Applies reset to every row with no check on IsSubmitted, so submitted rows are
                // reset as well.
                foreach (var o in _viewModels.Orders)
                {
                    o.reset();
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Passes a snapshot array to the bulk Submit. Rows already marked IsSubmitted
                // return true without being posted again.
                ThreadProxy.Execute<Order[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }


        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            //重量统一设置
            double weight = 0;
            // The input dialog fills weight only when it returns true; cancelling leaves every
            // product unchanged.
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, out weight))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Every product of every order gets the same per-unit weight. The quantity
                        // is kept, and submit multiplies by it later.
                        product.Weigth = weight;
                    }
                }
            }
        }

       
        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            //中文统一替换
            if ((((System.Windows.Controls.MenuItem)e.OriginalSource)).Tag.ToString() == "Replace")
            {
                string name = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, out name))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.CnName = name;
                        }
                    }
                }
            }
            else
            {
                FindAndReplace f = new FindAndReplace();
                f.Owner = this;
                if (f.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            // Each existing name is passed through the dialog's Executed, so the
                            // substitution is applied per product, not set to one value.
                            product.CnName = f.Executed(product.CnName);
                        }
                    }
                }
                f = null;
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            //英文统一替换
            if ((((System.Windows.Controls.MenuItem)e.OriginalSource)).Tag.ToString() == "Replace")
            {
                string name = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, out name))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.EnName = name;
                        }
                    }
                }
            }
            else
            {
                FindAndReplace f = new FindAndReplace();
                f.Owner = this;
                if (f.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            // Rewrites each English name through the dialog's Executed, in the
                            // same way as the Chinese variant above.
                            product.EnName = f.Executed(product.EnName);
                        }
                    }
                }
                f = null;
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the arithmetic operation ("Add", "Subtract", "Multiply", "Divide" or
            // "Replace"), which both Converter and Calc switch on.
            string type = (((System.Windows.Controls.MenuItem)e.OriginalSource)).Tag as string;
            int value = 0;
            // The dialog title is built from the operation's display title, so an unknown tag gets
            // a null title argument, which string.Format renders as empty.
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat,Converter(type)), out value ))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Worked example: a count of 3 with Subtract 5 gives -2, which is then
                        // clamped to 1 below. Divide by 2 on a count of 7 gives 3 because integer
                        // division truncates.
                        int result = Calc(product.Count, value, type);
                        //数值不能小于1
                        if (result < 1)
                        {
                            // Quantities are never stored below 1, whatever operation produced the
                            // result.
                            product.Count = 1;//最小数量默认为1
                        }
                        else
                        {
                            product.Count = result;
                        }
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = (((System.Windows.Controls.MenuItem)e.OriginalSource)).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), out value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Declared values go through the double overload, which rounds to two
                        // decimals and applies no lower bound, so subtraction can make a value
                        // negative.
                        product.DelcareValue =Calc( product.DelcareValue, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// Integer arithmetic for product counts. Division by zero raises DivideByZeroException,
        /// which the catch turns into returning the source unchanged. Example: source 10, value 0,
        /// "Divide" gives 10. An unknown type also returns the source.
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
                        // Integer division truncates toward zero, so 7 / 2 gives 3.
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
        /// Double arithmetic for declared values. Results are rounded to disits decimals (2 by
        /// default), for example 5 Divide 3 gives 1.67. "Replace" returns the entered value without
        /// rounding.
        /// </summary>
        private double Calc(double source, double value, string type,int disits=2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value,disits);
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
        /// Maps an operation tag to its localized title for the input dialog prompt. Any other tag
        /// yields null.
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
        /// Binding source for the window. INotifyPropertyChanged raises change events for the
        /// properties with change-checking setters. IDataErrorInfo reports validation, and the only
        /// rule is that SellerAccountName must not be blank.
        /// </summary>
        private class ViewModels : System.ComponentModel.INotifyPropertyChanged,System.ComponentModel.IDataErrorInfo
        {
            private readonly CreateOrder _owner;

            /// <summary>
            /// Backing store for the channels fetched from the web service. It stays null until
            /// GetLogisticsWayCallback succeeds.
            /// </summary>
            private ReadOnlyCollection<TransportWay> _channels;
            public ReadOnlyCollection<TransportWay> Channels
            {
                get { return _channels; }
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
            /// Fixed list of customs types offered for each order; built once in the constructor.
            /// </summary>
            private ReadOnlyCollection<TransportWay> _customsTypeList;
            public ReadOnlyCollection<TransportWay> CustomsTypeList
            {
                get { return _customsTypeList; }
                set
                {
                    if (_customsTypeList != value)
                    {
                        _customsTypeList = value;
                        OnPropertyChanged("CustomsTypeList");
                    }
                }
            }
            /// <summary>
            /// Builds four customs types with codes G, D, S and O, in that order. The constructor
            /// relies on this order because index 3 (code O) is the default for every new Order.
            /// </summary>
            private void GetCustomsType()
            {
                //写入海关类型
                List<TransportWay> types = new List<TransportWay>();
                types.Add(new TransportWay()
                {
                    Name = "礼物",
                    Code = "G"
                });
                types.Add(new TransportWay()
                {
                    Name = "文件",
                    Code = "D"
                });
                types.Add(new TransportWay()
                {
                    Name = "商业样本",
                    Code = "S"
                });
                types.Add(new TransportWay()
                {
                    Name = "其他",
                    Code = "O"
                });
                CustomsTypeList = new ReadOnlyCollection<TransportWay>(types);
            }

            /// <summary>
            /// The order of steps matters: GetCustomsType must run before the Order loop, which
            /// indexes CustomsTypeList[3].
            /// </summary>
            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                this._owner = owner;
                this.ShopType = type;
                this.Source = datas;
                GetCustomsType();//获取海关类型
                // The stored array is read here only to prefill the seller account from element 1.
                string[] result = LogisticsClientHelper.Read(LogisticsCompany.E56);
                // The account is only taken when exactly two values are stored and the second is
                // not blank. Assigning it runs the setter, which saves the same pair back.
                if (result !=null  && result .Length ==2  && !string.IsNullOrWhiteSpace(result[1]))
                {
                    SellerAccountName = result[1];
                }
                 List<Order> reservations = new List<Order>();
                foreach (var reservation in datas)
                {
                    // Each source order is wrapped in an Order whose customs type starts as the
                    // entry with code O.
                    reservations.Add(new Order(reservation) { CustomsType = CustomsTypeList[3] });
                }
                Orders = new ObservableCollection<Order>(reservations);
                // Defers the network fetch until the window is shown, so the busy state can be
                // displayed while it runs.
                owner.Loaded += new RoutedEventHandler(owner_Loaded);
            }

             private void owner_Loaded(object sender, RoutedEventArgs e)
            {
                // Fetches the channels on a worker thread, so the UI stays responsive during the
                // web request.
                ThreadProxy.Execute<TransportWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
            }

            /// <summary>
            /// Handles the channel fetch result on completion. For an UnlicensedException it offers
            /// to clear the stored credentials and fetch again; any other error is shown and the
            /// dialog is closed with false if it is still open.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("授权码无效，是否重新输入授权码？"))
                        {
                            // Saving an empty array wipes the stored token and seller account
                            // before the same fetch is started again.
                            LogisticsClientHelper.Save(LogisticsCompany.E56, new string[] { });
                            // The retry reuses this same callback, so a repeated failure brings up
                            // the same prompt again.
                            ThreadProxy.Execute<TransportWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        else
                        {
                            if (_owner.IsOpen())
                            {
                                _owner.DialogResult = false;
                            }

                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                        if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                        }
                    }
                }
                else
                {
                    // A null result means login validation failed inside GetLogisticsWays; the
                    // dialog is closed with false without an IsOpen check.
                    TransportWay[] Channels = (TransportWay[])obj.Result;
                    if (Channels == null)
                    {
                        _owner.DialogResult = false;
                    }
                    else
                    {
                        this.Channels = new ReadOnlyCollection<TransportWay>(Channels);
                        // Channels are mapped right after they arrive, so orders get a channel
                        // without the user clicking the mapping button.
                        MappingWays();//请求渠道成功则进行物流渠道映射
                    }
                }

            }
            /// <summary>
            /// LogisticsHelper.Mapping receives the distinct old shipping-way names and the channel
            /// names, and returns a dictionary from old name to channel name. A null dictionary
            /// leaves every order untouched.
            /// </summary>
            public void MappingWays()
            {
                //映射渠道
                Dictionary<string, string> mapping = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.E56, 
                    this.Source.Select(s=>s.OldLogistics.ShippingWay).Distinct().ToArray(), 
                    this.Channels.Select(c=>c.Name).ToArray(), true);
                if (mapping!=null)
                {
                    foreach (var order in Orders)
                    {
                        //映射国家
                        try
                        {
                            // Finds the country whose Code equals the receiver's. When nothing
                            // matches, First throws, and the empty catch leaves the order's
                            // country as it was.
                            order.Country = Countrys.Where(p => p.Code == order.Source.Receiver.Country.Code).Select(s=>s).First();
                        }
                        catch{ }
                          //映射渠道
                        order.ShipWayCode = this.Channels.Where(p => p.Name == mapping[order.Source.OldLogistics.ShippingWay]).First();
                    }
                }
            }

            #region 方法
            /// <summary>
            /// Runs on the worker thread and raises IsWaiting for the busy overlay; the finally
            /// block clears it on every exit path. It posts {userToken} built from stored element 0
            /// and reads a JSON reply. Status "success" yields Name/Code pairs; otherwise the
            /// server's ErrorMessage is thrown as an UnlicensedException. It returns null when
            /// login validation fails.
            /// </summary>
            private TransportWay[] GetLogisticsWays()
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    if (Helper.ValidationLogin())
                    {
                        List<TransportWay> list = new List<TransportWay>();
                        string[] result = LogisticsClientHelper.Read(LogisticsCompany.E56);
                        {
                            using (WebClient WebClientObj = new WebClient())
                            {
                                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(new { userToken = result[0] });
                                // UploadData without a method argument sends a POST; the reply
                                // bytes are decoded as UTF-8 before parsing.
                                var res = System.Text.Encoding.UTF8.GetString(WebClientObj.UploadData(Helper.LogisticsWaysUrl, System.Text.Encoding.UTF8.GetBytes(jsonData)));
                                if (res != null)
                                {
                                    var data = JObject.Parse(res);
                                    if (data["Status"].Value<string>() == "success")
                                    {
                                        // Each element of the Result array becomes one
                                        // TransportWay carrying only Name and Code.
                                        foreach (var item1 in data["Result"].Value<JArray>())
                                        {
                                            list.Add(new TransportWay()
                                            {
                                                Name = item1.Value<string>("Name"),
                                                Code = item1.Value<string>("Code"),
                                            });
                                        }
                                        return list.ToArray();
                                    }
                                    else
                                    {
                                        var msg = data["ErrorMessage"].Value<string>();
                                        // One particular server message is replaced with a fixed
                                        // message; any other text is passed on unchanged. Both are
                                        // thrown as UnlicensedException, which triggers the
                                        // re-enter prompt in the callback.
                                        if (msg == "口令环错误")
                                        {
                                            throw new UnlicensedException("用户编号或Token验证码错误！");
                                        }
                                        else
                                        {
                                            throw new UnlicensedException(msg);
                                        }

                                    }

                                }
                            }

                        }
                    }
                    // Reached when login validation fails or the reply is null. The callback
                    // treats the null as a reason to close the dialog with false.
                    return null;
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            #endregion
            #region 属性

            #region 事件
            /// <summary>
            /// Marks the compiler-generated backing field of the event as non-serialized, so
            /// handlers are not serialized with the object.
            /// </summary>
            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
            private bool _isWaiting;
            /// <summary>
            /// Bound to the busy indicator. It is toggled from worker threads in GetLogisticsWays
            /// and Submit.
            /// </summary>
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
            /// <summary>
            /// Text shown while IsWaiting is true. It is cleared together with IsWaiting in
            /// GetLogisticsWays' finally block.
            /// </summary>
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

            public SendAddressInfo Sender { get; private set; }
            public ShopType ShopType { get; private set; }
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
            public ObservableCollection<Order> Orders { get; private set; }
            public ShopType Type { get; private set; }
            public SendAddressInfo Address { get; private set; }

            /// <summary>
            /// Replaces Address with a new SendAddressInfo on every call. With no default
            /// addresser, all fields keep their defaults. SendAddress joins province, city and
            /// address with no separator, so "A", "B" and "C" give "ABC".
            /// </summary>
            public void GetAddress()
            {
                Addresser addresser = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
                Address = new SendAddressInfo();
                if (addresser != null)
                {
                    Address.SendCity = addresser.City;
                    Address.SendAddress = addresser.Province + addresser.City + addresser.Address;
                    Address.SendContact = addresser.Name;
                    Address.SendCountry = addresser.Country;
                    Address.SendPostCode = addresser.Zip;
                    Address.SendProvince = addresser.Province;
                    Address.SendTel = addresser.Tel;
                    Address.SendMobile = addresser.Mobile;
                }
            }

            private IList<Country2> _countrys;
            /// <summary>
            /// Loaded lazily from Country2Collection.Current on first access and cached afterwards.
            /// </summary>
            public IList<Country2> Countrys
            {
                get
                {
                    if (_countrys == null)
                    {
                        _countrys = Country2Collection.Current;
                    }
                    return _countrys;
                }
            }

         

            #endregion

            /// <summary>
            /// Wraps the single-order submit with the busy flag.
            /// </summary>
            public bool Submit(Order order)
            {
                this.IsWaiting = true;
                bool result = submit(order);
                this.IsWaiting = false;
                return result;
            }

            /// <summary>
            /// Processes the orders one after another and returns only the last order's result; an
            /// empty array returns false. Each failing order keeps its own ErrorMessage.
            /// </summary>
            public bool Submit(Order[] orders)
            {
                bool result = false;
                this.IsWaiting = true;
                foreach (var order in orders)
                {
                    result = submit(order);
                }
                this.IsWaiting = false;
                return result;
            }
            /// <summary>
            /// Orders already marked IsSubmitted return true without a request. Otherwise the order
            /// needs a seller account, a blank order.Error, and a stored array of one or two values
            /// with a non-blank token. It posts one order; the first success entry in the reply
            /// records the tracking result and returns true. Every other path sets ErrorMessage and
            /// returns false.
            /// </summary>
            private bool submit(Order order)
            {
                if (!order.IsSubmitted)
                {
                    if (string.IsNullOrWhiteSpace(this.SellerAccountName))
                    {
                        order.ErrorMessage = "未输入E56的卖家账号！";
                        order.IsSubmitted = false;
                    }//卖家账号为空则无法提交
                    else if (string.IsNullOrWhiteSpace(order.Error))
                    {
                        try
                        {
                            string[] strs = LogisticsClientHelper.Read(LogisticsCompany.E56);

                            // The same rule as the seller account setter: one or two stored
                            // values, with a non-blank token in element 0.
                            if (strs != null && strs.Length >= 1 && strs.Length <= 2 && !string.IsNullOrWhiteSpace(strs[0]))
                            {
                                using (WebClient WebClientObj = new WebClient())
                                {
                                    var requestData = GetOrderData(order, strs);
                                    string data = null;
                                    try
                                    {
                                        // Any transport failure is replaced with a generic service
                                        // message. The outer catch then copies that message into
                                        // order.ErrorMessage.
                                        data = System.Text.Encoding.UTF8.GetString(WebClientObj.UploadData(Helper.Postorder, "POST", System.Text.Encoding.UTF8.GetBytes(requestData)));
                                    }
                                    catch
                                    { throw new Exception("链接服务异常，请稍后再试或联系E56客服！"); }
                                    //返回值是Json数据格式
                                    JObject jo = JObject.Parse(data);
                                    if (jo["Status"].Value<string>() == "success")
                                    {
                                        foreach (var item1 in jo["Result"].Value<JArray>())
                                        {
                                            string Status = item1.Value<string>("Status");
                                            var Error = item1.Value<string>("Error");
                                            // The reply can contain several entries; the first one
                                            // with Status "success" ends the loop and the method.
                                            if (Status == "success")
                                            {
                                                string orderId = item1.Value<string>("OrderId");
                                                string pcId = item1.Value<string>("ParcelId");
                                                string mainNumber = item1.Value<string>("TrackingNo");

                                                //Status : 状态码，表明有没有执行成功
                                                //Error : 错误消息，表明为什么没有成功
                                                //OrderId : 用户单号
                                                //ParcelId : E56 的跟踪号
                                                //TrackingNo : 官方追踪号
                                                double value = 0;
                                                double weigth = 0;
                                                foreach (var item in order.ContainProduct)
                                                {
                                                    value += item.DelcareValue;
                                                    // Weight counts the quantity, while declared value
                                                    // is summed per product line without it. Example:
                                                    // products with weight 0.2 × 3 and a null weight ×
                                                    // 1, values 5 and 7, give weight 0.6 and value 12.
                                                    weigth += item.Weigth == null ? 0 : item.Weigth.Value * item.Count;
                                                }
                                                // The tracking number, channel name and totals are
                                                // stored on the source LogisticsOrder2, so the
                                                // caller's list carries the result after the dialog
                                                // closes.
                                                order.Source.NewLogistics = new LogisticsResult2(mainNumber, order.ShipWayCode.Name, value, weigth);
                                                order.IsSubmitted = true;
                                                return true;
                                            }
                                            // Failed entries overwrite ErrorMessage one after
                                            // another, so the last failure's text is kept.
                                            order.ErrorMessage = Error;
                                        }
                                    }
                                    else
                                    {
                                        order.ErrorMessage =  jo["ErrorMessage"].Value<string>();
                                        order.IsSubmitted = false;
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("账号和授权码不能为空！");
                            }
                        }
                        catch (Exception e)
                        {
                            // Turns every exception inside the submit, including the credentials
                            // message, into row-level error text instead of letting it reach the
                            // worker thread.
                            order.ErrorMessage = e.Message;
                        }
                    }
                    else
                    {
                        order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }

            private string GetStrs(string p)
            {
               return string.Empty;
            }

            private string _sellerAccountName;
            /// <summary>
            /// The setter writes the account to storage on every assignment, even when the value is
            /// unchanged. It only saves when a non-blank token is already stored, keeping element 0
            /// and replacing element 1.
            /// </summary>
            public string SellerAccountName
            {
                get { return _sellerAccountName; }
                set { 
                    if (_sellerAccountName != value) { 
                        _sellerAccountName =value ; 
                        OnPropertyChanged ("SellerAccountName") ;
                    }
                    //保存卖家账号
                    string[] result=LogisticsClientHelper.Read(LogisticsCompany.E56);
                    if (result != null && result.Length >= 1 && result.Length <= 2 && !string.IsNullOrWhiteSpace(result[0]))
                    {
                        LogisticsClientHelper.Save(LogisticsCompany.E56, new string[] { result[0], _sellerAccountName });
                    }
                }
            }

            /// <summary>
            /// Serializes one order into the request shape: the user token, then an OrderList
            /// holding this single order. The anonymous type's members are read-only, but the
            /// ArrayList instances they hold can still be filled in the loop below. Currency is
            /// always "USD".
            /// </summary>
            private string GetOrderData(Order order, string[] strs)
            {
                var waybillList = new { userToken = strs[0], OrderList = new ArrayList() };
                var orders = new
                {
                    OrderId = order.OrderId,
                    ShippingMethod = order.ShipWayCode.Code,//系统渠道
                    SellerAccount = strs[1],//卖家账号
                    BuyerId = order.BuyerId,//用户账号
                    ReceiverName = order.ReceiverName,//收件人姓名
                    AddressLine1 = order.AddressLine1,
                    AddressLine2 = order.AddressLine2,
                    City = order.City,
                    State = order.State,
                    CountryCode = order.Country.Code,//国家
                    PhoneNumber = order.PhoneNumber,
                    PostCode = order.PostCode,
                    Email = order.Email,
                    Remark = string.Empty,
                    OrderItemList = new ArrayList(),
                    OrderCustoms = new { Currency = "USD", CustomsType = order.CustomsType.Code, CustomsItemList = new ArrayList() }
                };

                foreach (OrderProduct item in order.ContainProduct)
                {
                    // Each product contributes one entry to OrderItemList and one matching customs
                    // entry, so the two lists stay the same length and order.
                    var orderItem = new { Title = item.Title, Description = string.Empty, Url = string.Empty, Sku = item.Sku, Quantity = item.Count };
                    orders.OrderItemList.Add(orderItem);
                    var item1 = new { Quantity = item.Count, EnName = item.EnName, CnName = item.CnName, Weight = item.Weigth, DeclareValue = item.DelcareValue };
                    orders.OrderCustoms.CustomsItemList.Add(item1);
                }
                waybillList.OrderList.Add(orders);
                return JsonConvert.SerializeObject(waybillList);
            }
            /// <summary>
            /// Writes the element only when the value has non-whitespace content; blank values
            /// produce no element at all.
            /// </summary>
            private void CreateXmlElement(XmlWriter writer, string name, string value)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    writer.WriteElementString(name, value);
                }
            }

            /// <summary>
            /// Joins the non-blank messages from the indexer with newlines. Only SellerAccountName
            /// is checked, so an empty string means the view model is valid.
            /// </summary>
            public string Error
            {
                get
                {
                    var names = new[] { this["SellerAccountName"] };
                    return string.Join(Environment.NewLine, from e in names
                                                            where !string.IsNullOrWhiteSpace(e)
                                                            select e);
                }
            }

            /// <summary>
            /// Returns the NotNull resource text for a blank SellerAccountName; any other column
            /// name, or a filled account, yields an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get {
                    switch (columnName)
                    {
                        case "SellerAccountName":
                            if (string.IsNullOrWhiteSpace(SellerAccountName))
                            {
                                return Properties.Resources.NotNull;
                            }
                            break;
                        default:
                            return string.Empty;
                    }
                    return string.Empty;
                }
            }
        }
    }
}
