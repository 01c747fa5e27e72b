/*
 * Shows a modal window that turns a batch of LogisticsOrder2 records into CalraNo shipping orders,
 * lets the user edit them in bulk, and submits them to the remote service. The nested ViewModels,
 * used as DataContext, starts work in its constructor. LoadDatas runs on a background thread to
 * fetch warehouses and build one CalraNoOrder per source record. Its callback then fetches
 * shipping channels, and that callback matches countries and maps the old shipping ways onto
 * channels. Click handlers edit the shared Orders collection, and submissions run through
 * ThreadProxy; once every order has been removed the dialog closes with a true result.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.CalraNo.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// Interaction logic for CreateOrder.xaml
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The view model that is also the DataContext. Every click handler reads or edits its
        /// Orders collection.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // Creating ViewModels starts background loading at once, so the window can be shown
            // while Orders is still null and warehouses are still being fetched.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login window so the account used by later validations and submissions can
            // be changed. Nothing is reloaded here.
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Re-runs the mapping from old shipping ways to channels, using the channels already
            // held in Channelss.
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            // One confirmation resets every order in the list, not only the selected row.
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var item in _viewModels.Orders)
                {
                    item.reset();
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Login is checked before the confirmation, so no prompt appears without a valid
            // account. Orders is copied with ToArray so the background loop works on a snapshot
            // while the bound collection may change. DefaultCallback receives the bool returned by
            // Submit(CalraNoOrder[]).
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                ThreadProxy.Execute<CalraNoOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the sender settings dialog and then re-checks the address. Together with
        /// GetAddress this forms a loop that repeats until the address has no error or the user
        /// declines.
        /// </summary>
        private bool ConfigAddress()
        {
            JSON.GTA.ControlLibrary.SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        /// <summary>
        /// Returns true when the shop's default sender address has no validation error. Otherwise
        /// it asks whether to configure it: Yes goes through ConfigAddress, which calls back here,
        /// and No returns false.
        /// </summary>
        private bool GetAddress()
        {
            _viewModels.GetAddress();
            var msg = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(msg))
                return true;
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, msg), this)
                && ConfigAddress();
        }


        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The clicked button's Tag carries the CalraNoOrder of its row. That single order
                // is submitted on a background thread, and the result goes to DefaultCallback.
                var model = (CalraNoOrder)((Button)sender).Tag;
                ThreadProxy.Execute<CalraNoOrder, bool>(_viewModels.Submit, model, DefaultCallback);
            }
        }

        /// <summary>
        /// Runs after a background submit. For a batch, the result is that of the last order, and
        /// true leads to the offer to drop submitted rows.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
                RemoveSubmit();
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the
                // ObservableCollection while the live Where query enumerates it would throw.
                foreach (var item in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(item);
                }
                // Setting DialogResult closes the modal window. An empty list means nothing is
                // left to handle, so ShowDialog reports true.
                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                // As with submitting, the row's order comes from the button Tag, and only that
                // order's fields are reset.
                var model = (CalraNoOrder)((Button)sender).Tag;
                model.reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var model = (CalraNoOrder)((Button)sender).Tag;
                _viewModels.Orders.Remove(model);
                // Removing the last row closes the window with a true result, the same rule
                // RemoveSubmit follows.
                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        /// <summary>
        /// Static entry point that may be called from any thread. On the UI thread it shows the
        /// window modally. Elsewhere it calls itself through the application Dispatcher, which
        /// blocks the caller until the dialog closes. The result is true only when DialogResult
        /// ended as true.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas , ShopType type)
        {
            if (JSON.GTA.ApplicationExt.IsUIThread(System.Windows.Application.Current))
            {
                var dialog = new CreateOrder(datas, type);
                return dialog.ShowDialog() == true;
            }
            else
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        /// <summary>
        /// Bindable state behind the window: warehouses, countries, channels and the editable
        /// orders. It also runs the chained loading steps and builds the request strings sent to
        /// the service.
        /// </summary>
        class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// The owning window, used to set DialogResult when loading ends early and as owner of
            /// the country mapping dialog.
            /// </summary>
            private readonly CreateOrder _owner;

            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                ShopType = type;
                Source = datas;
                // Loading runs through ThreadProxy so the service calls stay off the UI thread.
                // GetOrdersWayCallback then either continues with channel loading or closes the
                // window.
                ThreadProxy.Execute<ReadOnlyCollection<LogisticsOrder2>, bool>(LoadDatas, datas, GetOrdersWayCallback);
            }

            /// <summary>
            /// The warehouse choices parsed by LoadDatas, in the order the service returned them.
            /// </summary>
            public List<Types> Warehouses
            {
                get { return _warehouses; }
                private set
                {
                    if (_warehouses != value)
                    {
                        _warehouses = value;
                        OnPropertyChanged("Warehouses");
                    }
                }
            }
            private List<Types> _warehouses;

            /// <summary>
            /// The selected warehouse, first in the list by default. Its Id is written into every
            /// product line built by GetStrorderproduct, so it must be set before submitting.
            /// </summary>
            public Types Ware
            {
                get { return _ware; }
                set
                {
                    if (_ware != value)
                    {
                        _ware = value;
                        OnPropertyChanged("Ware");
                    }
                }
            }
            private Types _ware;

            /// <summary>
            /// Handles the end of LoadDatas. An UnlicensedException offers a new login and, after a
            /// successful login, reloads from the same Source. Any other error is shown and the
            /// window closes with false. A false result, meaning login validation failed, also
            /// closes it. A true result starts the channel fetch.
            /// </summary>
            private void GetOrdersWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("用户编号或授权码错误，是否重新输入？", null))
                        {
                            var result = new LoginWindow().ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                // The retry reuses Source, the original records, so orders are
                                // rebuilt from scratch.
                                ThreadProxy.Execute<ReadOnlyCollection<LogisticsOrder2>, bool>(LoadDatas, Source, this.GetOrdersWayCallback);
                            }
                            else
                            {
                                // IsOpen guards the DialogResult assignment, since setting it
                                // needs the window to still be shown as a dialog.
                                if (_owner.IsOpen())
                                    _owner.DialogResult = false;
                            }
                        }
                        else
                        {
                            if (_owner.IsOpen())
                                _owner.DialogResult = false;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                        if (_owner.IsOpen())
                            _owner.DialogResult = false;
                    }
                }
                else
                {
                    if (!(bool)obj.Result)
                    {
                        if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                            return;
                        }
                    }
                    else
                        ThreadProxy.Execute<TransWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
                }
            }

            /// <summary>
            /// Fetches warehouses, then builds one CalraNoOrder per record when login is valid.
            /// Returns true only when Orders was replaced.
            /// </summary>
            private bool LoadDatas(ReadOnlyCollection<LogisticsOrder2> datas)
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    // Any exception in the warehouse block is replaced by
                    // NotFoundServiceException, which reaches GetOrdersWayCallback as an error.
                    try
                    {
                        using (var proxy = Helper.Create())
                        {
                            var wares = proxy.GetWarehouse1();
                            if (!string.IsNullOrEmpty(wares))
                            {
                                List<Types> wareList = new List<Types>();
                                JSON.GTA.Logistics.CalraNo.Types temp = null;
                                // The reply is a flat list of id and name pairs separated by
                                // colons.
                                string[] warhouse = wares.Split(':');
                                // Integer division pairs the entries. For example, "1:A:2:B" gives
                                // two warehouses, and a trailing odd entry such as "1:A:2" yields
                                // only the first.
                                for (int i = 0; i < warhouse.Count() / 2; i++)
                                {
                                    temp = new Types();
                                    temp.Id = warhouse[i * 2];
                                    temp.Name = warhouse[i * 2 + 1];
                                    wareList.Add(temp);
                                }
                                Warehouses = wareList.ToList();
                                Ware = Warehouses.FirstOrDefault();
                            }
                        }
                    }
                    catch { throw new NotFoundServiceException(); }
                    // Without a valid login no orders are built, and the false result makes the
                    // callback close the window.
                    if (Helper.ValidationLogin())
                    {
                        var result = new List<CalraNoOrder>();
                        foreach (var o in datas)
                        {
                            var model = new CalraNoOrder(o);
                            // Countrys may be null when the country list failed to load. The
                            // null-conditional then gives null and the fallback below is used.
                            model.Country = Countrys?.Where(p => p.ShortName == o.Receiver.Country.Code).Select(s => s).FirstOrDefault();
                            if (model.Country == null)
                            {
                                // The fallback is built from the receiver's own country data.
                                // MatchCountry later checks each order's country against Countrys
                                // and offers unmatched ones for manual mapping.
                                model.Country = new Country { CnName = o.Receiver.Country.NameCN, EnName = o.Receiver.Country.NameEN, ShortName = o.Receiver.Country.Code };
                            }
                            result.Add(model);
                        }
                        Orders = new ObservableCollection<CalraNoOrder>(result);
                        return true;
                    }
                    return false;
                }
                finally
                {
                    // The finally clears the wait state on success, on a false return and when an
                    // exception leaves the method.
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            /// <summary>
            /// Handles the end of GetLogisticsWays. An UnlicensedException asks whether to retry
            /// and, if so, calls LogisticsClientHelper.Save for PFCEXT with an empty array before
            /// fetching again. Any other error is rethrown.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("用户账号或授权密钥有误，是否重新输入？", null))
                        {
                            LogisticsClientHelper.Save(LogisticsCompany.PFCEXT, new string[0]);
                            ThreadProxy.Execute<TransWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        else
                        {
                            if (_owner.IsOpen())
                                _owner.DialogResult = false;
                        }
                    }
                    else
                        throw obj.Error;
                }
                else
                {
                    var result = (TransWay[])obj.Result;
                    // Null means the login check failed or the service returned no channels.
                    // Either way the window closes with false.
                    if (result == null)
                    {
                        _owner.DialogResult = false;
                        return;
                    }
                    // Channelss must be set before MappingWays, which reads it to resolve channel
                    // names.
                    Channelss = new ReadOnlyCollection<TransWay>(result);
                    MatchCountry(false);
                    MappingWays();
                }

            }

            /// <summary>
            /// Collects the orders whose country is not in Countrys and asks the user to map them
            /// through the CountryMapping dialog. isManual only decides whether a message is shown
            /// when nothing needs mapping.
            /// </summary>
            public void MatchCountry(bool isManual)
            {
                var map = new List<CalraNoCountryMapping>();
                var tmp = new List<CalraNoOrder>();
                foreach (var o in Orders)
                {
                    if (!Countrys.Contains(o.Country))
                    {
                        tmp.Add(o);
                        // Each unmatched order adds one mapping entry keyed by its Chinese country
                        // name. Two orders with the same name add two entries.
                        map.Add(new CalraNoCountryMapping(o.Country.CnName));
                    }
                }

                if (map.Count > 0)
                {
                    // The list is passed by ref, and the dialog fills in the Target country of
                    // each entry.
                    var dialog = new CountryMapping(ref map);
                    dialog.Owner = _owner;
                    var result = dialog.ShowDialog();
                    // Orders are changed only when the dialog is confirmed. Cancelling leaves them
                    // with their unmatched countries.
                    if (result == true)
                    {
                        foreach (var order in tmp)
                        {
                            // The first entry with the order's name supplies the target. The order
                            // then takes the Countrys item with the same Chinese name, or null
                            // when none matches.
                            var cr = map.FirstOrDefault(i => i.Source == order.Country.CnName).Target;
                            order.Country = Countrys.FirstOrDefault(i => i.CnName == cr.CnName);
                        }
                    }
                }
                else if (isManual)
                {
                    MessageBoxHelper.ShowMessage("国家全部匹配成功，无需手动对应。");
                }
            }

            /// <summary>
            /// Asks LogisticsHelper for a map from each distinct old shipping way in Source to a
            /// channel name, then gives every order the channel with that name. A null map leaves
            /// all orders unchanged.
            /// </summary>
            public void MappingWays()
            {
                Dictionary<string, string> _mappingWays = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.PFCEXT, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(),
                    Channelss.Select(c => c.CnName).ToArray(), true);
                if (_mappingWays != null)
                {
                    foreach (var order in Orders)
                    {
                        // For example, if old way "EMS" maps to "Channel A", every order whose
                        // source used "EMS" gets the first channel whose CnName is "Channel A".
                        order.ChannelInfoID = Channelss.First(p => p.CnName == _mappingWays[order.Source.OldLogistics.ShippingWay]);
                    }
                }
            }

            /// <summary>
            /// Returns the stored credentials. submit requires two non-blank entries, and
            /// GetStrorderinfo sends entry 0 as the customer id.
            /// </summary>
            private string[] GetCusIdAndToken()
            {
                var cusccountInfoJson = new CusIdAndToken();
                return cusccountInfoJson.CusIdToken;
            }

            /// <summary>
            /// Returns the channel list, or null when login validation fails or the list is empty.
            /// A thrown error is retried up to two more times, one second apart, and the third
            /// failure raises UnlicensedException.
            /// </summary>
            private TransWay[] GetLogisticsWays()
            {
                var count = 0;
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                while (true)
                {
                    try
                    {
                        if (Helper.ValidationLogin())
                        {
                            TransWay[] channels = TransWay.GetTransWaysByJson(GetCusIdAndToken());
                            // An empty array is turned into null, so the callback treats "no
                            // channels" like a failed login.
                            return channels.Length == 0 ? null : channels;
                        }
                        else
                            return null;
                    }
                    catch
                    {
                        // count starts at 0 and stops at 2, giving three attempts in all before
                        // giving up.
                        if (count < 2)
                        {
                            System.Threading.Thread.Sleep(1000);
                            count++;
                        }
                        else
                            throw new UnlicensedException("用户编号或Token验证码错误！");
                    }
                    finally
                    {
                        // This finally runs at the end of each pass through the loop, not only
                        // once at the end.
                        IsWaiting = false;
                        WaitMessage = string.Empty;
                    }
                }
            }

            /// <summary>
            /// Lazily loads the country list with the stored credentials. On failure it shows the
            /// message and returns null, and the next read tries the load again.
            /// </summary>
            public List<Country> Countrys
            {
                get
                {

                    if (_countrys == null)
                    {
                        var cusccountInfo = GetCusIdAndToken();
                        try
                        {
                            _countrys = Country.GetCountrysByJson(cusccountInfo).ToList();
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                    }
                    return _countrys;
                }
                set
                {
                    if (_countrys != value)
                    {
                        _countrys = value;
                        OnPropertyChanged("Countrys");
                    }
                }
            }
            private List<Country> _countrys;

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// 通知实体属性已更改，UI界面上的绑定的数据更新了
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // With no subscribers the event is null and nothing is raised.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Set by LoadDatas, GetLogisticsWays and Submit around their long-running work, with
            /// change notification for bindings.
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
            private bool _isWaiting;

            /// <summary>
            /// Text shown while IsWaiting is true. It is cleared to an empty string when each
            /// operation ends.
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
            private string _waitMessage;

            /// <summary>
            /// The channels loaded by GetLogisticsWays. MappingWays matches them by CnName, and
            /// GetStrorderinfo sends the selected channel's ChannelCode.
            /// </summary>
            public ReadOnlyCollection<TransWay> Channelss
            {
                get { return _channels; }
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channelss");
                    }
                }
            }

            private ReadOnlyCollection<TransWay> _channels;

            /// <summary>
            /// Copies the reference to CalraNoOrder.OrderTypes on first read and returns that same
            /// list afterwards.
            /// </summary>
            public List<Types> OrderTypes
            {
                get {

                    if (_orderTypes == null)
                    {
                        _orderTypes = CalraNoOrder.OrderTypes;
                    }
                    return _orderTypes;
                }    
            }

            private List<Types> _orderTypes;

            /// <summary>
            /// Cached the same way as OrderTypes, from CalraNoOrder.OrderStates.
            /// </summary>
            public List<Types> OrderStates
            {
                get {
                    if (_orderStates == null)
                    {
                        _orderStates = CalraNoOrder.OrderStates;
                    }
                    return _orderStates;
                }
                
            }

            private List<Types> _orderStates;

            public SendAddressInfo Sender { get; private set; }

            public ShopType ShopType { get; private set; }

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ObservableCollection<CalraNoOrder> Orders
            {
                get { return _orders; }
                set
                {
                    if (_orders != value)
                    {
                        _orders = value;
                        OnPropertyChanged("Orders");
                    }
                }
            }
            
            /// <summary>
            /// Public backing field of Orders. Writing it directly bypasses the change notification
            /// that the property raises.
            /// </summary>
            public ObservableCollection<CalraNoOrder> _orders;

            public ShopType Type { get; private set; }

            public SendAddressInfo Address { get; private set; }

            /// <summary>
            /// Rebuilds Address from the current shop's default address. A new object is created
            /// each time, and when no default exists its fields stay unset.
            /// </summary>
            public void GetAddress()
            {
                var addr = JSON.GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(JSON.GTA.AppContext.CurrentShop);
                Address = new SendAddressInfo();
                if (addr != null)
                {
                    Address.SendCity = addr.City;
                    // Province, city and street are joined without separators. For example, "GD" +
                    // "SZ" + "Road 1" becomes "GDSZRoad 1".
                    Address.SendAddress = addr.Province + addr.City + addr.Address;
                    Address.SendContact = addr.Name;
                    Address.SendCountry = addr.Country;
                    Address.SendPostCode = addr.Zip;
                    Address.SendProvince = addr.Province;
                    Address.SendTel = addr.Tel;
                    Address.SendMobile = addr.Mobile;
                }
            }

            /// <summary>
            /// Wraps submit with the IsWaiting flag for a single order.
            /// </summary>
            public bool Submit(CalraNoOrder order)
            {
                IsWaiting = true;
                var result = submit(order);
                IsWaiting = false;
                return result;
            }

            /// <summary>
            /// Sends one order and returns true when it is accepted or was already submitted. It
            /// returns false after recording an error message, or silently when the stored
            /// credentials are not two non-blank values.
            /// </summary>
            private bool submit(CalraNoOrder order)
            {
                // Orders already marked submitted are not sent again and count as success.
                if (!order.IsSubmitted)
                {
                    // A non-blank Error means a required field is missing, so the order is not
                    // sent.
                    if (string.IsNullOrWhiteSpace(order.Error))
                    {
                        try
                        {
                            string[] cusccountInfo = GetCusIdAndToken();
                            if ((cusccountInfo != null) && (cusccountInfo.Length == 2) && (!(string.IsNullOrWhiteSpace(cusccountInfo[0])) && !(string.IsNullOrWhiteSpace(cusccountInfo[1]))))
                            {
                                var w = GetStrorderinfo(cusccountInfo, order);
                                var p = GetStrorderproduct(order);
                                var Checkcode = cusccountInfo[1];
                                string result = string.Empty;

                                using (var proxy = JSON.GTA.Logistics.CalraNo.Helper.Create())
                                {
                                    // The call sends the order string, the product string, an
                                    // empty third argument and the check code from credential
                                    // entry 1.
                                    result = proxy.InsertUpdateOrder(w, p, "", Checkcode);
                                }
                                // A reply with a hyphen is taken as success. For example,
                                // "X-ORD1;TRK1" gives order code ORD1 and tracking TRK1, while
                                // "X-TRK1" gives tracking only.
                                var resarry = result.Split('-');
                                if (resarry.Length > 1)
                                {
                                    var datas = resarry[1].Split(';');
                                    var allprice = 0.0;
                                    var weight = 0.0;
                                    foreach (var item in order.ContainProduct)
                                    {
                                        // The declared total is the sum of Amount × Count. For
                                        // example, products 3.5 × 2 and 1 × 4 give 11.
                                        allprice += item.Amount * item.Count;
                                        weight += item.Weight * item.Count;
                                    }

                                    if (datas.Length > 1)
                                    {
                                        var ordercode = datas[0];
                                        var trackingcodes = datas[1];
                                        // The result stores the order code, channel name, declared
                                        // total and tracking codes on the source record, and the
                                        // order is marked submitted.
                                        order.Source.NewLogistics = new LogisticsResult2(ordercode, order.ChannelInfoID.CnName, (double?)allprice, null, trackingcodes);
                                        order.IsSubmitted = true;
                                    }
                                    else
                                    {
                                        var trackingcodes = datas[0];
                                        order.Source.NewLogistics = new LogisticsResult2(null, order.ChannelInfoID.CnName, (double?)allprice, null, trackingcodes);
                                        order.IsSubmitted = true;
                                    }
                                    return true;
                                }
                                else
                                {
                                    // A reply without a hyphen is stored whole as the order's
                                    // error message.
                                    order.ErrorMessage = resarry[0];
                                    order.IsSubmitted = false;
                                }
                            }
                        }
                        catch
                        {
                            // Any exception while building, sending or parsing the request is
                            // reported with one fixed connection message.
                            order.ErrorMessage = "链接异常！";
                        }
                    }
                    else
                    {
                        order.ErrorMessage = "有必填的字段未输入，请输入后再提交！";
                    }
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Builds one segment per product with comma-separated Key:value fields, each segment
            /// ending in a semicolon. For example,
            /// "MaterialRefNo:S1,MaterialQuantity:2,…,CnName:X;".
            /// </summary>
            private string GetStrorderproduct(CalraNoOrder order)
            {
                var temp = new StringBuilder();
                foreach (var p in order.ContainProduct)
                {
                    temp.Append("MaterialRefNo:" + p.SkuCode + ",");
                    temp.Append("MaterialQuantity:" + p.Count.ToString() + ",");
                    temp.Append("Price:" + p.Amount.ToString() + ",");
                    temp.Append("Weight:" + p.Weight.ToString() + ",");
                    temp.Append("EnName:" + p.Name + ",");
                    // Every product line carries the warehouse selected in Ware, not a per-product
                    // value.
                    temp.Append("WarehouseID:" + Ware.Id + ",");
                    temp.Append("ProducingArea:" + p.SourceArea + ",");
                    temp.Append("CnName:" + p.CnName + ";");
                }
                return temp.ToString();
            }

            /// <summary>
            /// Builds the order header as semicolon-terminated Key:value fields. Values are
            /// inserted as they are, so a colon or semicolon inside a field becomes part of the
            /// text sent.
            /// </summary>
            private string GetStrorderinfo(string[] datas, CalraNoOrder order)
            {
                var temp = new StringBuilder();
                temp.Append("Style:" + order.OrderType.Id + ";");
                temp.Append("GFF_CustomerID:" + datas[0] + ";");
                // This key is always sent with an empty value.
                temp.Append("GFF_ReceiveSendAddressID:;");
                temp.Append("ConsigneeName:" + order.ConsigneeName + ";");
                temp.Append("Country:" + order.Country.ShortName + ";");
                temp.Append("Base_ChannelInfoID:" + order.ChannelInfoID.ChannelCode + ";");
                temp.Append("State:" + order.State + ";");
                temp.Append("City:" + order.City + ";");
                temp.Append("OrderStatus:" + order.OrderState.Id + ";");
                temp.Append("Address1:" + order.Address1 + ";");
                temp.Append("Address2:" + order.Address2 + ";");
                temp.Append("CsRefNo:" + order.OrderRefNo + ";");
                temp.Append("Zipcode:" + order.Zipcode + ";");
                temp.Append("Contact:" + order.Contact + ";");
                temp.Append("CusRemark:" + order.Remark + ";");
                temp.Append("TrackingNo:" + order.TrackingNo + ";");
                // VatNo is added only when IOSS has a non-blank value.
                if(!string.IsNullOrWhiteSpace(order.IOSS))
                    temp.Append("VatNo:" + order.IOSS + ";");
                return temp.ToString();
            }

            /// <summary>
            /// Submits the orders in sequence, all under one IsWaiting period.
            /// </summary>
            public bool Submit(CalraNoOrder[] orders)
            {
                bool result = false;
                IsWaiting = true;
                foreach (var item in orders)
                {
                    // Each call overwrites result, so the return value is that of the last order
                    // only, and an empty array returns false.
                    result = submit(item);
                }
                IsWaiting = false;
                return result;
            }
        }

      

        /// <summary>
        /// Applies the state whose Id equals the menu item's Tag to every order in the list.
        /// </summary>
        private void OrderStates_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var id = item.Tag.ToString();

            foreach (CalraNoOrder order in _viewModels.Orders)
            {
                order.OrderState = CalraNoOrder.OrderStates.Where(p => p.Id == id).Select(s=>s).First();
            }
        }

        /// <summary>
        /// Applies the order type whose Id equals the menu item's Tag to every order in the list.
        /// </summary>
        private void OrderTypes_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var id = item.Tag.ToString();

            foreach (CalraNoOrder order in _viewModels.Orders)
            {
                order.OrderType = CalraNoOrder.OrderTypes.Where(p => p.Id == id).Select(s => s).First();
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The image button's Tag carries the product. Removing it from each order's list only
            // affects orders that contain that instance.
            var product = (sender as ImageButton).Tag as OrderProduct;
            if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.ContainProduct.Remove(product);
                }
            }
        }

        /// <summary>
        /// Asks for one weight and writes it to every product of every order. Cancelling changes
        /// nothing.
        /// </summary>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double result = 0;
            bool ok = InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref result);

            if (ok)
            {
                foreach (var o in _viewModels.Orders)
                {
                    foreach (var p in o.ContainProduct)
                    {
                        p.Weight = result;
                    }
                }
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The menu Tag selects the mode. "Replace" sets one English name on all products, and
            // any other value opens find-and-replace.
            var result = ((MenuItem)e.OriginalSource).Tag.ToString();

            if (result == "Replace")
            {
                string resultText = string.Empty;

                bool ok = InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref resultText);

                if (ok)
                {
                    foreach (var o in _viewModels.Orders)
                    {
                        foreach (var p in o.ContainProduct)
                        {
                            p.Name = resultText;
                        }
                    }
                }
            }
            else
            {
                var dialog = new FindAndReplace();
                dialog.Owner = this;
                var result2 = dialog.ShowDialog();

                if (result2 == true)
                {
                    foreach (var o in _viewModels.Orders)
                    {
                        foreach (var p in o.ContainProduct)
                        {
                            // The FindAndReplace dialog's Executed turns each current name into
                            // its new text.
                            p.Name = dialog.Executed(p.Name);
                        }
                    }
                }
                dialog = null;
            }
        }

        /// <summary>
        /// The menu Tag names the operation ("Add", "Subtract", "Multiply", "Divide", "Replace").
        /// Converter supplies the matching title for the input prompt.
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var result = ((MenuItem)e.OriginalSource).Tag as string;

            int result2 = 0;

            bool ok = InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(result)), ref result2);

            if (ok)
            {
                foreach (var o in _viewModels.Orders)
                {
                    foreach (var p in o.ContainProduct)
                    {
                        int count = Calc(p.Count,result2,result);

                        // Counts are kept at least 1. For example, a count of 3 minus 5 gives -2,
                        // which is stored as 1.
                        if (count < 1)
                        {
                            p.Count = 1;
                        }
                        else
                        {
                            p.Count = count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen operation to every product price, using the double Calc, which rounds
        /// to two places.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var result = ((MenuItem)e.OriginalSource).Tag as string;

            double result2 = 0;

            bool ok = InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(result)), ref result2);

            if (ok)
            {
                foreach (var o in _viewModels.Orders)
                {
                    foreach (var p in o.ContainProduct)
                    {
                        p.Amount = Calc(p.Amount, result2, result);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the named integer operation. An unknown type returns the source unchanged.
        /// </summary>
        private int Calc(int source,int value,string type)
        {
            int resualt;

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
                        // Integer division truncates, so 7 divided by 2 gives 3. Dividing by 0
                        // throws, is caught, and keeps the source value.
                        resualt = source / value;
                    }
                    catch
                    {
                        resualt = source;
                    }
                    break;
                case "Replace":
                    return value;
                default:
                    return source;
            }

            return resualt;
        }

        /// <summary>
        /// Double version of Calc. Add, Subtract, Multiply and Divide round to disits places, while
        /// Replace returns the value unrounded. For example, 19.99 multiplied by 1.1 is 21.989,
        /// which rounds to 21.99.
        /// </summary>
        private double Calc(double source, double value, string type,int disits = 2)
        {
            double resualt;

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
                        resualt = Math.Round(source / value, disits);
                    }
                    catch
                    {
                        resualt = source;
                    }
                    break;
                case "Replace":
                    return value;
                default:
                    return source;
            }

            return resualt;
        }

        /// <summary>
        /// Maps an operation Tag to its localized title for the input prompt, and returns null for
        /// any other value.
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

        private void MatchCountry_Click(object sender, RoutedEventArgs e)
        {
            // Passing true makes MatchCountry report when every country already matches.
            _viewModels.MatchCountry(true);
        }
    }


}
