/*
 * Drives the carrier's order-creation dialog. The constructor passes LoadDatas to
 * ThreadProxy.Execute. Its callback either handles a login failure, offering a re-login and retry,
 * or moves on to fetch the channel list. The channel callback then matches countries and maps each
 * order's shipping way to a channel. Orders, Channels, IsWaiting and WaitMessage notify bound
 * views. Submit turns each order into service request objects, parses the "|"-separated reply, and
 * on success writes NewLogistics back to the source order. GetAddress must run before Submit,
 * because submit reads Address.
 */
namespace JSON.GTA.Logistics.EVLENOR
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Logistics.EVLENOR.Service;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The dialog that owns this model. Every failure path closes it by setting DialogResult to
        /// false.
        /// </summary>
        CreateOrder _owner;
        /// <summary>
        /// Kept so the load can be retried with the same orders after a re-login.
        /// </summary>
        ReadOnlyCollection<LogisticsOrder2> Source;
        ShopType ShopType;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            Source = datas;
            ShopType = type;
            // GetDatasCallback receives the outcome as a result object carrying HasError, Error
            // and Result.
            ThreadProxy.Execute<ReadOnlyCollection<LogisticsOrder2>, bool>(LoadDatas, datas, GetDatasCallback);
        }

        void GetDatasCallback(ThreadProxyCallbackResult obj)
        {
            // An UnlicensedException is treated as bad credentials and the user is offered a new
            // login. Any other error is shown and then the dialog is closed.
            if (obj.HasError)
            {
                if (obj.Error is UnlicensedException)
                {
                    if (MessageBoxHelper.ConfirmYesNo("用户名或密码有误，是否重新输入？"))
                    {
                        LoginWindow loginWindow = new LoginWindow();
                        var isOk = loginWindow.ShowDialog();
                        if (isOk.HasValue && isOk.Value)
                        {
                            // The retry uses this same callback, so repeated credential errors
                            // come back here until the user declines or cancels the login.
                            ThreadProxy.Execute<ReadOnlyCollection<LogisticsOrder2>, bool>(LoadDatas, Source, GetDatasCallback);
                            return;
                        }
                        else
                        {
                            // DialogResult is only set while _owner.IsOpen() returns true.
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
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    if (_owner.IsOpen())
                        _owner.DialogResult = false;
                }
            }
            else
            {
                // A false result means LoadDatas found the login invalid, so the dialog closes
                // without a message.
                if (obj.Result is Boolean && (bool)obj.Result == false)
                {
                    if (_owner.IsOpen())
                        _owner.DialogResult = false;
                    return;
                }
                else
                {
                    // Channels are fetched only after Orders exists, because MatchCountry and
                    // MappingWays both iterate Orders.
                    ThreadProxy.Execute<MyTypes[]>(GetLogisticsWays, GetLogisticsWayCallback);
                }
            }
        }

        void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                if (_owner.IsOpen())
                    _owner.DialogResult = false;
            }
            else
            {
                MyTypes[] types = (MyTypes[])obj.Result;
                // A null array comes from GetLogisticsWays when the login check fails. Here
                // DialogResult is set without the IsOpen check.
                if (types == null)
                {
                    _owner.DialogResult = false;
                    return;
                }
                Channels = new ObservableCollection<MyTypes>(types);
                // Passing false suppresses the "all matched" message when no country needs
                // matching.
                MatchCountry(false);
                MappingWays();
            }
        }

        public void MappingWays()
        {
            LogisticsHelper helper = new LogisticsHelper();
            // Sends the distinct shipping-way names and all channel names to the mapping helper.
            // For example, orders with ways A, A and B send {A, B}.
            var results = helper.Mapping(ShopType, LogisticsCompany.ZHONGHUANYI, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray(), true);
            if (results != null)
            {
                foreach (var order in Orders)
                {
                    // Each order's shipping way is looked up in the results, and First then needs
                    // a channel whose Name equals the mapped value, or it throws.
                    order.Base_channelInfoID = Channels.First(p => p.Name == results[order.Source.OldLogistics.ShippingWay]);
                }
            }
        }

        /// <summary>
        /// 获取当前账号下的物流方式
        /// </summary>
        /// <returns></returns>
        MyTypes[] GetLogisticsWays()
        {
            // The finally block clears the waiting state even when the service call throws.
            try
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                // Returns null when the login check fails, and the callback closes the dialog in
                // that case.
                if (Helper.ValidationLogin())
                {
                    var userInfo = Helper.CusIdAndToken();
                    LosAPIServiceSoapClient client = Helper.Create();
                    EyBase_ChannelInfo[] channelInfos = null;
                    try
                    {
                        // userInfo[0] and userInfo[1] are passed as the two credential arguments
                        // of every service call in this class.
                        channelInfos = client.GetChannelList(userInfo[0], userInfo[1]);
                    }
                    catch
                    {
                        // Any failure of the channel call is replaced by NotFoundServiceException,
                        // and that message is what the callback shows.
                        throw new NotFoundServiceException();
                    }
                    List<MyTypes> channels = new List<MyTypes>();
                    MyTypes info = null;
                    foreach (var c in channelInfos)
                    {
                        info = new MyTypes();
                        info.Name = c.CnName;
                        // The channel's CnName becomes the display name, and Base_ChannelInfoID
                        // becomes the value submitted as the channel ID.
                        info.Value = c.Base_ChannelInfoID;
                        channels.Add(info);
                    }
                    return channels.ToArray();
                }
                return null;
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = String.Empty;
            }
        }

        /// <summary>
        /// 进行国家数据匹配。如果不匹配则弹出国家匹配窗口
        /// </summary>
        public void MatchCountry(bool isManual)
        {
            // Collects every order whose country is not found in Countrys by List.Contains, then
            // creates one mapping entry per such order, keyed by its Chinese country name.
            List<EVLENORCountryMapping> countrys = new List<EVLENORCountryMapping>();
            List<EVLENOROrder> tempOrders = new List<EVLENOROrder>();
            foreach (var order in Orders)
            {
                if (!Countrys.Contains(order.Contryid))
                {
                    tempOrders.Add(order);
                    countrys.Add(new EVLENORCountryMapping(order.Contryid.CnName));
                }
            }
            if (countrys.Count > 0)
            {
                // The list is passed by ref, and the dialog fills in each entry's Target.
                var mapping = new CountryMapping(ref countrys) { Owner = this._owner };
                var isOk = mapping.ShowDialog();
                // Orders are only updated when the mapping dialog returns true; otherwise they
                // keep their placeholder countries.
                if (isOk.HasValue && isOk.Value)
                {
                    foreach (var order in tempOrders)
                    {
                        var target = countrys.FirstOrDefault(i => i.Source == order.Contryid.CnName).Target;
                        // The order gets the Countrys entry whose CnName equals the chosen
                        // target's, so it then carries a real Code.
                        order.Contryid = Countrys.FirstOrDefault(i => i.CnName == target.CnName);
                    }
                }
            }
            else
            {
                // Only a manual call reports that nothing needed matching.
                if (isManual)
                    MessageBoxHelper.ShowMessage("国家全部匹配成功，无需手动对应。");
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="datas"></param>
        bool LoadDatas(ReadOnlyCollection<LogisticsOrder2> datas)
        {
            // Builds one EVLENOROrder per input order and finds its country by comparing Code with
            // the receiver's country code. Returns false when the login check fails.
            try
            {
                IsWaiting = true;
                if (Helper.ValidationLogin())
                {
                    List<EVLENOROrder> orders = new List<EVLENOROrder>();
                    EVLENOROrder d = null;
                    foreach (var data in datas)
                    {
                        d = new EVLENOROrder(data);
                        try
                        {
                            // The first read of Countrys calls the service. Any exception here,
                            // including a failed service call, is rethrown as UnlicensedException,
                            // which the callback treats as bad credentials.
                            d.Contryid = Countrys.Where(p => p.Code == data.Receiver.Country.Code).FirstOrDefault();
                        }
                        catch
                        {
                            throw new UnlicensedException("用户编号或用户授权码错误！");
                        }
                        // For countries the carrier does not list, a placeholder is built from the
                        // receiver's names without a Code. It fails the Contryid validation in
                        // EVLENOROrder and is listed for manual matching.
                        if (d.Contryid == null)
                        {
                            Country country = new Country();
                            country.CnName = data.Receiver.Country.NameCN;
                            country.EnName = data.Receiver.Country.NameEN;
                            d.Contryid = country;
                        }
                        orders.Add(d);
                    }
                    // Orders is replaced as a whole, so bound views get one notification for the
                    // full list.
                    Orders = new ObservableCollection<EVLENOROrder>(orders);
                    return true;
                }
                return false;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        List<Country> countrys;
        /// <summary>
        /// 中环易国家方式
        /// </summary>
        public List<Country> Countrys
        {
            get
            {
                if (countrys == null)
                {
                    List<Country> countrys = new List<Country>();
                    Country country = null;
                    var userInfo = Helper.CusIdAndToken();
                    LosAPIServiceSoapClient client = Helper.Create();
                    EyBase_Place[] place = client.GetPlaceList(userInfo[0], userInfo[1]);
                    foreach (var p in place)
                    {
                        country = new Country();
                        country.CnName = p.CnName;
                        country.EnName = p.EnName;
                        // ShortName becomes the Code that LoadDatas compares with the receiver's
                        // country code and that submit sends as CountryID.
                        country.Code = p.ShortName;
                        countrys.Add(country);
                    }
                    this.countrys = countrys;
                }
                return countrys;
            }
        }

        ObservableCollection<EVLENOROrder> _orders;
        /// <summary>
        /// 中环易的订单
        /// </summary>
        public ObservableCollection<EVLENOROrder> Orders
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

        MyTypes[] packageStyles;
        /// <summary>
        /// 包裹类型
        /// </summary>
        public MyTypes[] PackageStyles
        {
            get
            {
                // Returns the same static array that EVLENOROrder.Reset picks its defaults from,
                // so a bound selection matches the default entry by reference.
                if (packageStyles == null)
                    packageStyles = EVLENOROrder.PackageStyles;
                return packageStyles;
            }
        }

        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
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

        bool _isWaiting;
        /// <summary>
        /// 是否等待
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

        string _waitMessage;
        /// <summary>
        /// 等待消息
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

        MyTypes[] batteryFlags;
        /// <summary>
        /// 是否含锂电池
        /// </summary>
        public MyTypes[] BatteryFlags
        {
            get
            {
                if (batteryFlags == null)
                    batteryFlags = EVLENOROrder.BatteryFlags;
                return batteryFlags;
            }
        }

        ObservableCollection<MyTypes> _channels;
        public ObservableCollection<MyTypes> Channels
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

        public SendAddressInfo Address { get; private set; }
        /// <summary>
        /// Fills Address from the shop's default sender address. When there is none, Address stays
        /// an empty SendAddressInfo and the submitted sender fields are null.
        /// </summary>
        internal void GetAddress()
        {
            var a = GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(GTA.AppContext.CurrentShop);
            Address = new SendAddressInfo();
            if (a != null)
            {
                Address.SendCity = a.City;
                // The parts are joined with no separator, so province P, city C and street S give
                // "PCS".
                Address.SendAddress = a.Province + a.City + a.Address;
                Address.SendContact = a.Name;
                Address.SendCountry = a.Country;
                Address.SendPostCode = a.Zip;
                Address.SendProvince = a.Province;
                Address.SendTel = a.Tel;
                // 添加手机号
                Address.SendMobile = a.Mobile;
            }
        }

        /// <summary>
        /// 提交操作
        /// </summary>
        /// <param name="order"></param>
        internal bool Submit(EVLENOROrder order)
        {
            // Wraps submit with the waiting flag. submit catches service exceptions itself and
            // returns false for them.
            bool result = false;
            IsWaiting = true;
            result = submit(order);
            IsWaiting = false;
            return result;
        }
        /// <summary>
        /// An order that is already submitted returns true straight away. Otherwise the order's own
        /// Error is checked first, then the first product with a non-blank Error.
        /// </summary>
        bool submit(EVLENOROrder order)
        {
            if (!order.IsSubmitted)
            {
                var error = order.Error;
                if (String.IsNullOrWhiteSpace(error))
                {
                    foreach (var p in order.ContainProduct)
                    {
                        if (!String.IsNullOrWhiteSpace(p.Error))
                        {
                            error = p.Error;
                            break;
                        }
                    }
                }
                if (String.IsNullOrWhiteSpace(error))
                {
                    var userInfo = Helper.CusIdAndToken();
                    LosAPIServiceSoapClient client = Helper.Create();
                    EyAddOrderMain main = new EyAddOrderMain();
                    main.Base_ChannelInfoID = order.Base_channelInfoID.Value;
                    main.CsRefNo = order.CsRefNo;
                    main.ConsigneeName = order.ConsigneeName;
                    main.Address1 = order.Address1;
                    main.Address2 = order.Address2;
                    main.State = order.State;
                    main.City = order.City;
                    main.Zipcode = order.ZipCode;
                    main.ConsigneeEmail = order.ConsigneeEmail;
                    main.CountryID = order.Contryid.Code;
                    // String.Join treats a null value as empty, so mobile "A" with no telephone
                    // gives "A/".
                    var c = String.Join("/", order.Contact1, order.Contact2);
                    main.Contact = c;
                    main.PackageStyle = order.PackageStyle.Value;
                    main.BatteryFlag = order.BatteryFlag.Value;
                    main.TrackingNo = order.TrackingNo;
                    main.CompanyName = order.CompanyName;
                    // Reads Address, so GetAddress must have run first or this line throws on
                    // null.
                    main.Sender = this.Address.SendContact;
                    main.SendAddress = this.Address.SendAddress;
                    main.SendPhone = this.Address.SendMobile;
                    // GetAddress never sets SendCompany, so this value comes only from whatever
                    // else fills Address.
                    main.SendCompany = this.Address.SendCompany;
                    List<EyODR_OrderDetail> products = new List<EyODR_OrderDetail>();
                    EyODR_OrderDetail product = null;
                    foreach (var p in order.ContainProduct)
                    {
                        product = new EyODR_OrderDetail();
                        product.CnName = p.CnName;
                        product.EnName = p.Name;
                        product.MaterialQuantity = p.Count.ToString();
                        product.Weight = p.Weight.ToString();
                        product.CustomcCode = p.CustomsNo;
                        product.Price = p.Amount.ToString();
                        products.Add(product);
                    }
                    String orderCode = null;
                    try
                    {
                        // On an exception the message is shown in a dialog and false is returned
                        // without setting ErrorMessage.
                        orderCode = client.AddOrderMainToConfirm(main, products.ToArray(), userInfo[0], userInfo[1]);
                    }
                    catch (Exception ex)
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogMessage(ex.Message);
                        return false;
                    }
                    // The reply must split into exactly three "|"-separated parts. A first part of
                    // "FAIL" puts the third part into ErrorMessage; any other first part means
                    // success, and the third part is used as the new tracking number. For example,
                    // "X|Y|Z" gives "Z".
                    var strs = orderCode.Split('|');
                    if (strs != null && strs.Length == 3)
                    {
                        if (strs[0] == "FAIL")
                        {
                            order.ErrorMessage = strs[2];
                        }
                        else
                        {
                            var errorCourier = strs[2];
                            double money = 0;
                            double weight = 0;
                            foreach (var item in order.ContainProduct)
                            {
                                // Totals are per unit times count. For example, a price of 5 and
                                // weight of 0.2 at count 3 add 15 to money and 0.6 to weight.
                                money += item.Amount * item.Count;
                                weight += item.Weight * item.Count;
                            }
                            // Records the result on the source order and marks this order
                            // submitted, so it is not sent again.
                            order.Source.NewLogistics = new LogisticsResult2(errorCourier, order.Base_channelInfoID.Name, money, weight);
                            order.IsSubmitted = true;
                            return true;
                        }
                    }
                    else
                    {
                        // Any reply that does not have exactly three parts ends up here.
                        order.ErrorMessage = "未知异常！";
                    }
                }
                else
                {
                    order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
                }
                // Reached after a validation failure, a FAIL reply or a malformed reply, and
                // ErrorMessage is set in each of these cases.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 提交操作
        /// </summary>
        /// <param name="orders"></param>
        internal bool Submit(EVLENOROrder[] orders)
        {
            bool result = false;
            IsWaiting = true;
            // Each order is submitted in turn, and result keeps only the last order's outcome. An
            // empty array returns false.
            foreach (var order in orders)
            {
                result = submit(order);
            }
            IsWaiting = false;
            return result;
        }
    }
}
