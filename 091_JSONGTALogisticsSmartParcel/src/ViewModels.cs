/*
 * Drives a WPF window that turns a batch of shop orders into parcel shipments. The constructor
 * wraps each incoming LogisticsOrder2 in an editable SmartParcelOrders. When the owner window
 * loads, a signed HTTP GET fetches the service catalog and fills the static AcceptCountrysDic with
 * the services that accept each receiver country. MappingWays then opens a Mapping dialog so the
 * user picks a service per country. Submit posts each order as a JSON array to the create-order
 * endpoint, storing a tracking number on success or a translated error on failure, with IsWaiting
 * raised around the work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System.Text;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Linq;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// Only Orders, IsWaiting and WaitMessage raise PropertyChanged; the list properties are filled
    /// on first read and never change afterwards, so bindings to them see a fixed value.
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The window whose Loaded event starts the catalog fetch, so the fetch and its dialog
        /// happen only once the window exists.
        /// </summary>
        private readonly CreateOrder _owner;

        private ObservableCollection<SmartParcelOrders> _orders;

        /// <summary>
        /// The delegate behind the explicit PropertyChanged accessors; the attribute keeps
        /// subscribers out of serialization of this object.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private bool _isWaiting;

        private string _waitMessage;

        private IList<Country2> _countrys;

        /// <summary>
        /// Each list is filled on its first read: three come from SmartParcelOrders statics and the
        /// dangerous-goods list is built here.
        /// </summary>
        private List<MyTypes> _incoiceCurrencies, _batterPackings, _batteryTypes, _dangerousGoods;

        /// <summary>
        /// Static, so one instance is shared by every ViewModels; GetServerItem replaces it with an
        /// empty dictionary at the start of each fetch, which drops any earlier mapping for all
        /// instances.
        /// </summary>
        public static Dictionary<Country2, List<ServerType>> AcceptCountrysDic { get; set; }

        private IEnumerable<KeyValuePair<string, string>> _errorMessages;

        /// <summary>
        /// Builds a first Orders collection right away so the grid has rows before the catalog
        /// arrives; GetServerItem later replaces these wrappers with fresh ones.
        /// </summary>
        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            ShopType = type;
            Source = datas;

            List<SmartParcelOrders> list = new List<SmartParcelOrders>();

            foreach (var o in datas)
            {
                var m = new SmartParcelOrders(o);
                // Matches by English name here, while GetServerItem matches by Code; when no
                // country in the collection has the same NameEN, Country stays null.
                m.Country = Countrys.FirstOrDefault(p => p.NameEN == o.Receiver.Country.NameEN);
                list.Add(m);
            }

            Orders = new ObservableCollection<SmartParcelOrders>(list);

            // The catalog fetch waits for Loaded, so GetServerItemCallback and the Mapping dialog
            // it opens run only after the window has been shown.
            _owner.Loaded += owner_Loaded;
        }

        void owner_Loaded(object sender, RoutedEventArgs e)
        {
            // ThreadProxy receives GetServerItem and its callback; the array that GetServerItem
            // returns reaches the callback as ThreadProxyCallbackResult.Result, and MappingWays
            // switches to the UI thread itself when needed.
            ThreadProxy.Execute(GetServerItem, GetServerItemCallback, null);
        }

        public SendAddressInfo SenderAddress { get; private set; }

        /// <summary>
        /// When the shop has no default address, SenderAddress is still set, but to an empty
        /// instance rather than null.
        /// </summary>
        public void GetAddress()
        {
            var addr = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
            this.SenderAddress = new SendAddressInfo();

            if (addr != null)
            {
                this.SenderAddress.SendCity = addr.City;
                // The three parts are joined with no separator, so province "Zhejiang", city
                // "Hangzhou" and address "1 Road" give "ZhejiangHangzhou1 Road".
                this.SenderAddress.SendAddress = addr.Province + addr.City + addr.Address;
                this.SenderAddress.SendContact = addr.Name;
                this.SenderAddress.SendCountry = addr.Country;
                this.SenderAddress.SendPostCode = addr.Zip;
                this.SenderAddress.SendProvince = addr.Province;
                this.SenderAddress.SendTel = addr.Tel;
                this.SenderAddress.SendMobile = addr.Mobile;
            }
        }

        /// <summary>
        /// Returns null on a transport failure. Returns an empty array when credentials are
        /// missing, the body is empty or not JSON, or the status is not Success. Otherwise it
        /// returns one wrapper per source order and fills AcceptCountrysDic as a side effect.
        /// </summary>
        private SmartParcelOrders[] GetServerItem()
        {
            // Expects exactly two non-blank strings: index 0 is the token placed in the
            // Authorization header, and index 1 is the key used to sign the request.
            var tokenAndKeyArr = Helper.ApiTokenAndKey();

            List<SmartParcelOrders> result = new List<SmartParcelOrders>();

            AcceptCountrysDic = new Dictionary<Country2, List<ServerType>>();

            if (tokenAndKeyArr != null && tokenAndKeyArr.Length == 2 && !string.IsNullOrWhiteSpace(tokenAndKeyArr[0]) && !string.IsNullOrWhiteSpace(tokenAndKeyArr[1]))
            {
                var _httpWebRequest = (HttpWebRequest)WebRequest.Create(Helper.serviceCatalogUrl);
                // The "R" format gives an RFC 1123 GMT timestamp; the same string is sent in the
                // date header and included in the signed text, so both must come from this one
                // value.
                string date = string.Format("{0:R}", DateTime.UtcNow);       
                // The text signed is the method, the date and the full URL joined by newlines;
                // submit builds the same shape with POST and the create-order URL.
                string auth = Helper.EncodeAuth("GET" + "\n" + date + "\n" + Helper.serviceCatalogUrl, tokenAndKeyArr[1]);

                _httpWebRequest.ContentType = "application/json";
                _httpWebRequest.Accept = "application/json";
                _httpWebRequest.Headers.Add("X-WallTech-Date", date);
                // The header value has the form "scheme token:signature", pairing the public token
                // with the signature computed from the secret key.
                _httpWebRequest.Headers.Add("Authorization", "WallTech " + tokenAndKeyArr[0] + ":" + auth);
                _httpWebRequest.Method = "GET";

                string result2 = null;
                string result2ContentType = null;
                try
                {
                    using (var response = _httpWebRequest.GetResponse())
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            result2 = sr.ReadToEnd(); //获取返回值
                        }
                       // The content type is read after the body so that the JSON check below can
                       // reject HTML or plain-text replies before parsing.
                       result2ContentType = response.Headers[HttpResponseHeader.ContentType];
                    }
                }
                catch (Exception ex)
                {
                    // An HTTP 401 reaches here as a WebException whose message contains the status
                    // code, which selects the wrong-credentials message; every other failure shows
                    // the generic connection message.
                    if (ex.Message.Contains("401"))
                    {
                        ControlLibrary.MessageBoxHelper.ShowMessage("API令牌或密钥输入错误，请重新输入后再试！");
                    }
                    else
                    {
                        ControlLibrary.MessageBoxHelper.ShowDialogMessage("链接异常，请稍后再试，或联系UBI物流客户！");
                    }

                    // Null sends GetServerItemCallback into its null-or-empty branch, which shows
                    // a second message after the one shown here.
                    return null;
                }

                if (!string.IsNullOrWhiteSpace(result2))
                {
                    if (result2ContentType.Contains("json"))
                    {
                        JObject obj = JObject.Parse(result2);
                        var status = obj["status"].Value<string>();
                        // String.Compare is case-sensitive, so only a status of exactly "Success"
                        // is processed; anything else leaves the result empty.
                        if (String.Compare(status, "Success") == 0)
                        {
                            // Each source order gets a fresh wrapper, so edits made to the
                            // constructor's Orders are discarded when the callback assigns this
                            // array. The country is matched by Code here.
                            foreach (var o in Source)
                            {
                                var extData = obj["data"].Value<JArray>();

                                List<ServerType> list = new List<ServerType>();

                                var m = new SmartParcelOrders(o);
                                m.Country = Countrys.FirstOrDefault(p => p.Code == o.Receiver.Country.Code);
                                result.Add(m);

                                // For each catalog service, the destinations are scanned until one
                                // equals the receiver's country code or the wildcard "*". Every
                                // path through a match breaks, so a service is added at most once.
                                // With service A serving US and GB and service B serving "*", a US
                                // receiver gets [A, B].
                                foreach (var l in extData)
                                {
                                    foreach (var d in l["destinations"].Value<JArray>())
                                    {
                                        var a = d["country"].Value<string>();
                                        if (a == o.Receiver.Country.Code || a == "*")
                                        {
                                            // When an earlier order already registered this
                                            // country, nothing is added and list stays empty, so
                                            // the first order per country decides that country's
                                            // services.
                                            if (!AcceptCountrysDic.ContainsKey(o.Receiver.Country))
                                            {
                                                ServerType t = new ServerType(l["serviceName"].Value<string>(), l["serviceCode"].Value<string>());
                                                list.Add(t);

                                                break;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Countries with no matching service get no entry at all.
                                // MappingWays then leaves them out of the dialog, and they have no
                                // row in the map result.
                                if (!AcceptCountrysDic.ContainsKey(o.Receiver.Country) && list != null && list.Count > 0)
                                {
                                    AcceptCountrysDic.Add(o.Receiver.Country, list);
                                }
                            }
                        }
                        else
                        {
                           string code = obj["errors"].Value<JArray>()[0]["code"].Value<string>();
                           string message = obj["errors"].Value<JArray>()[0]["message"].Value<string>();
                        }
                    }
                    else
                    {
                        ControlLibrary.MessageBoxHelper.ShowMessage("返回非json格式，请联系UBI物流客户！");
                    }
                }
            }

            // The array holds one entry per source order even when no service matched; it is empty
            // only when credentials were missing or the reply was unusable.
            return result.ToArray();
        }

        /// <summary>
        /// Runs after GetServerItem finishes. It shows any thrown error; a null or empty array
        /// shows the unsupported-country message. Otherwise it replaces Orders and starts the
        /// service mapping.
        /// </summary>
        private void GetServerItemCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                return;
            }

            SmartParcelOrders[] result = obj.Result as SmartParcelOrders[];
            if (result == null || result.Length == 0)
            {
                ControlLibrary.MessageBoxHelper.ShowDialogMessage("不支持发运国家！");
                return;
            }

            Orders = new ObservableCollection<SmartParcelOrders>(result);

            MappingWays();
        }

        /// <summary>
        /// Opens a modal dialog and writes to bound orders, so when called off the UI thread it
        /// re-enters itself through Dispatcher.Invoke and does the work there.
        /// </summary>
        public void MappingWays()
        {
            if (Application.Current.IsUIThread())
            {
                var dic = new Dictionary<Country2, List<ServerType>>();

                // The distinct receiver countries present in the current Orders, which limit which
                // catalog entries are offered.
                var coumtry = (from m in Orders.Select(m => m.Country) select m).Distinct().ToList();

                // Keeps catalog entries whose key Code equals the Code of any order country, so
                // matching is by code and not by object identity.
                var destinations = from m in AcceptCountrysDic where coumtry.Contains(p => p.Code == m.Key.Code) select m;
                if (destinations.Any())
                {
                    foreach (var d in destinations)
                    {
                        dic.Add(d.Key, d.Value);
                    }
                }
                else
                {
                    // After this message the dialog still opens, with an empty dictionary.
                    ControlLibrary.MessageBoxHelper.ShowDialogMessage("不支持发运国家！");
                }

                var mapping = new Mapping(dic, ShopType);
                mapping.Title = "速卖通对应UBI服务类型";
                List<Mapping.ShipMaps> mapResult = null;

                // Maps are read only when the dialog returns true; cancelling leaves every order's
                // service options as they were.
                if (mapping.ShowDialog() == true)
                {
                    mapResult = mapping._viewModels.Maps;
                }
                
                if (mapResult != null && mapResult.Count > 0)
                {
                    foreach (var order in Orders)
                    {
                        // The lookup uses the receiver country code from the order's source, the
                        // same code that keyed AcceptCountrysDic.
                        var result = mapResult.FirstOrDefault(m => m.Country.Code == order.Source.Receiver.Country.Code);
                        order.ServerOptions = new ObservableCollection<ServerType>(result.ShippingAll);
                        order.ServiceOption = result.Shipping;

                        // Splitting on both parentheses pulls out the bracketed part: "Express
                        // (EXP)" gives ["Express ", "EXP", ""], so ServerItem becomes "EXP". A
                        // name without parentheses yields one element and leaves ServerItem
                        // unchanged.
                        var names = order.ServiceOption.Name.Split('(', ')');
                        if (names != null && names.Length > 1)
                        {
                            order.ServerItem = names[1];
                        }
                    }
                }
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(MappingWays));
            }
        }

        /// <summary>
        /// Passed to the Mapping dialog and turned into the platform label in GetBodyContext.
        /// </summary>
        private ShopType ShopType { get; set; }

        /// <summary>
        /// The raw orders given to the constructor; GetServerItem builds its wrappers from these
        /// again rather than from Orders.
        /// </summary>
        private ReadOnlyCollection<LogisticsOrder2> Source { get; set; }

        #region properties
        /// <summary>
        /// The setter compares references, so assigning a new collection raises the change and the
        /// grid rebinds, while assigning the same instance does nothing.
        /// </summary>
        public ObservableCollection<SmartParcelOrders> Orders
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
        /// Explicit accessors route subscriptions to the NonSerialized field, which
        /// OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// With no subscribers the delegate is null and nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting == value) return;
                _isWaiting = value;
                this.OnPropertyChanged("IsWaiting");
            }
        }

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage == value) return;
                _waitMessage = value;
                this.OnPropertyChanged("WaitMessage");
            }
        }

        /// <summary>
        /// Read in the constructor and in GetServerItem to resolve each order's Country from
        /// Country2Collection.Current, which is fetched once and then reused.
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

        public List<MyTypes> IncoiceCurrencies
        {
            get
            {
                if (_incoiceCurrencies == null)
                {
                    _incoiceCurrencies = SmartParcelOrders.IncoiceCurrencies;
                }
                return _incoiceCurrencies;
            }
        }

        public List<MyTypes> BatterPackings
        {
            get
            {
                if (_batterPackings == null)
                {
                    _batterPackings = SmartParcelOrders.BatterPackings;
                }
                return _batterPackings;
            }
        }

        public List<MyTypes> BatteryTypes
        {
            get
            {
                if (_batteryTypes == null)
                {
                    _batteryTypes = SmartParcelOrders.BatteryTypes;
                }
                return _batteryTypes;
            }
        }

        /// <summary>
        /// Display labels paired with the string values "True" and "False", for a combo box bound
        /// to a boolean-like field.
        /// </summary>
        public List<MyTypes> DangerousGoods
        {
            get
            {
                if (_dangerousGoods == null)
                {
                    _dangerousGoods = new List<MyTypes> { new MyTypes("包含", "True"), new MyTypes("不包含", "False") };
                }
                return _dangerousGoods;
            }
        }

        /// <summary>
        /// IsWaiting is set before and cleared after the synchronous call, so bindings on it see
        /// the busy state change around one order's submission.
        /// </summary>
        public bool Submit(SmartParcelOrders order)
        {
            IsWaiting = true;
            bool result = submit(order);
            IsWaiting = false;
            return result;
        }

        /// <summary>
        /// Returns true only when the server accepts the order. An order already submitted is
        /// skipped and returns false. A non-blank order.Error is a local validation message; it is
        /// copied to ErrorMessage and nothing is sent.
        /// </summary>
        private bool submit(SmartParcelOrders order)
        {
            if (!order.IsSubmitted)
            {
                var isAvailable = order.Error;

                if (string.IsNullOrWhiteSpace(isAvailable))
                {                           
                    try
                    {
                        var tokenAndKey = Helper.ApiTokenAndKey();

                        if (tokenAndKey != null && tokenAndKey.Length == 2 && !string.IsNullOrWhiteSpace(tokenAndKey[0]) && !string.IsNullOrWhiteSpace(tokenAndKey[1]))
                        {
                            // The JSON body is built before the request is opened, so an exception
                            // from GetBodyContext lands in the outer catch as the order's
                            // ErrorMessage.
                            string data = GetBodyContext(order);

                            var _httpWebRequest = (HttpWebRequest)WebRequest.Create(Helper.createOrderUrl);
                            string date = string.Format("{0:R}", DateTime.UtcNow);
                            string auth = Helper.EncodeAuth("POST" + "\n" + date + "\n" + Helper.createOrderUrl, tokenAndKey[1]);

                            _httpWebRequest.ContentType = "application/json";
                            _httpWebRequest.Accept = "application/json";
                            _httpWebRequest.Headers.Add("X-WallTech-Date", date);
                            _httpWebRequest.Headers.Add("Authorization", "WallTech " + tokenAndKey[0] + ":" + auth);
                            _httpWebRequest.Method = "POST";

                            //需要传的参数(json格式)
                            byte[] sendData = Encoding.UTF8.GetBytes(data);//通过UTF8编码
                            // ContentLength counts UTF-8 bytes, not characters; a three-character
                            // Chinese title takes nine bytes here.
                            _httpWebRequest.ContentLength = sendData.Length;

                            using (System.IO.Stream requestStream = _httpWebRequest.GetRequestStream())
                            {
                                requestStream.Write(sendData, 0, sendData.Length);
                            }

                            string result = null;
                            string resultContentType = null;
                            try
                            {
                                using (var response = _httpWebRequest.GetResponse())
                                {
                                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                                    {
                                        result = sr.ReadToEnd(); //获取返回值
                                    }
                                    resultContentType = response.Headers[HttpResponseHeader.ContentType];
                                }
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.Contains("401"))
                                {
                                    ControlLibrary.MessageBoxHelper.ShowMessage("API令牌或密钥输入错误，请重新输入后再试！");
                                }
                                else
                                {
                                    ControlLibrary.MessageBoxHelper.ShowDialogMessage("链接异常，请稍后再试，或联系UBI物流客户！");
                                }
                                
                                // A transport failure returns false after showing a message box,
                                // without writing ErrorMessage on the order.
                                return false;
                            }                                                      

                            if (!string.IsNullOrWhiteSpace(result))
                            {
                                if (resultContentType.Contains("json"))
                                {
                                    JObject obj = JObject.Parse(result);
                                    var status = obj["status"].Value<string>();
                                    // Only an exact "Failure" status takes the error path; any
                                    // other status is treated as success.
                                    if (String.Compare(status, "Failure") == 0)
                                    {
                                        var errorResult = obj["errors"].Value<JArray>()[0]["code"].Value<string>();
                                        var message = obj["errors"].Value<JArray>()[0]["message"].Value<string>();

                                        // A code missing from the table yields a default pair
                                        // whose Value is null, so the raw code is kept. "110004"
                                        // becomes the mapped text plus "-" plus the server
                                        // message, while an unknown "999999" becomes "999999-"
                                        // plus the message.
                                        KeyValuePair<string, string> erromMessage = ErrorMessages.FirstOrDefault(s => s.Key == errorResult);
                                        if (erromMessage.Value != null)
                                        {
                                            order.ErrorMessage = erromMessage.Value;
                                        }
                                        else
                                        {
                                            order.ErrorMessage = errorResult;
                                        }

                                        order.ErrorMessage += "-" + message;
                                        return false;
                                    }
                                    else
                                    {
                                        // These totals use nullable arithmetic, so a null operand
                                        // in any product makes that total null. Products weighing
                                        // 0.2 with 3 pieces and 0.5 with 1 piece give a weight of
                                        // 1.1.
                                        double? weight = 0;
                                        double? amount = 0;
                                        foreach (var p in order.OrderProduct)
                                        {
                                            weight = weight + (p.InvoiceWeight * p.InvoicePcs);
                                            amount = amount + (p.InvoiceAmount * p.InvoicePcs);
                                        }

                                        // The tracking number comes from the first element of the
                                        // data array, matching the single-order array that was
                                        // posted.
                                        var trackingNo = obj["data"].Value<JArray>()[0]["trackingNo"].Value<string>();

                                        // The result is stored on the source order so the caller
                                        // sees it through the original collection. IsSubmitted
                                        // then makes a later submit skip this order.
                                        order.Source.NewLogistics = new LogisticsResult2(trackingNo, order.ServiceOption.Name, amount, weight);

                                        order.IsSubmitted = true;
                                        return true;
                                    }
                                }
                                else
                                {
                                   ControlLibrary.MessageBoxHelper.ShowMessage("返回非json格式，请联系UBI物流客户！"); 
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from body building, the request stream or JSON parsing end up
                        // here as the order's message, and the method then falls through to return
                        // false.
                        order.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    order.ErrorMessage = isAvailable;
                }
            }


            // Also reached when credentials are missing, or when the reply body is empty or not
            // JSON.
            return false;
        }

        /// <summary>
        /// Maps the server's numeric error codes to localized text. The array is built on first
        /// read and searched linearly by submit when a Failure status arrives.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ErrorMessages 
        { 
            get
            {
                if (_errorMessages == null)
                {
                    _errorMessages = new KeyValuePair<string, string>[] { 
                        new KeyValuePair<string,string>("100001", "数据格式错误"),
                        new KeyValuePair<string,string>("100002", "认证失败"),
                        new KeyValuePair<string,string>("100003", "包含非法字符"),
                        new KeyValuePair<string,string>("100004", "系统内部错误"),
                        new KeyValuePair<string,string>("100005", "渠道不合理"),
                        new KeyValuePair<string,string>("100006", "发件人出货点错误"),
                        new KeyValuePair<string,string>("100007", "没有可用的渠道"),
                        new KeyValuePair<string,string>("100008", "没有配置渠道信息"),
                        new KeyValuePair<string,string>("100009", "订单不存在"),
                        new KeyValuePair<string,string>("100010", "订单已经发送，不能删除"),
                        new KeyValuePair<string,string>("100011", "您没有权限处理订单 "),
                        new KeyValuePair<string,string>("100012", "您没有权限重发订单 "),
                        new KeyValuePair<string,string>("100013", "服务代码错误"),
                        new KeyValuePair<string,string>("100014", "跟踪号不唯一"),
                        new KeyValuePair<string,string>("100015", "您无权限上传跟踪号"),
                        new KeyValuePair<string,string>("100016", "订单未打印标签"),
                        new KeyValuePair<string,string>("100017", "包含非法字符"),
                        new KeyValuePair<string,string>("110001", "订单号不能为空"),
                        new KeyValuePair<string,string>("110002", "订单号长度超过 "),
                        new KeyValuePair<string,string>("110003", "订单号不唯一"),
                        new KeyValuePair<string,string>("110004", "收货人姓名不能为空"),
                        new KeyValuePair<string,string>("110005", "收货人姓名长度超过 "),
                        new KeyValuePair<string,string>("110006", "收货人电话长度超过 "),
                        new KeyValuePair<string,string>("110007", "收货人电子邮箱地址长度超过 "),
                        new KeyValuePair<string,string>("110008", "发货点代码长度超过 "),
                        new KeyValuePair<string,string>("110009", "收货公司名称长度超过 "),
                        new KeyValuePair<string,string>("110010", "收货人手机号不能为空"),
                        new KeyValuePair<string,string>("110011", "收货人邮件地址不能为空"),
                        new KeyValuePair<string,string>("110012", "收货人手机号格式错误"),
                        new KeyValuePair<string,string>("110013", "收货人邮件地址格式错误"),
                        new KeyValuePair<string,string>("110014", "收货人姓名包含非法字符(只允许英文,俄文)"),
                        new KeyValuePair<string,string>("110016", "税号不能为空"),
                        new KeyValuePair<string,string>("110017", "税号长度必须是  位"),
                        new KeyValuePair<string,string>("110018", "税号必须是数字"),
                        new KeyValuePair<string,string>("110019", "税号不符合规则"),
                        new KeyValuePair<string,string>("110020", "发货人电话过长"),
                        new KeyValuePair<string,string>("120001", "收货人地址第一行不能为空"),
                        new KeyValuePair<string,string>("120002", "收货人地址第一行长度超过 "),
                        new KeyValuePair<string,string>("120003", "收货人地址第二行长度超过 "),
                        new KeyValuePair<string,string>("120004", "收货人地址第三行长度超过 "),
                        new KeyValuePair<string,string>("120005", "城市不能为空"),
                        new KeyValuePair<string,string>("120006", "城市长度超过 "),
                        new KeyValuePair<string,string>("120007", "城市与邮编不相符"),
                        new KeyValuePair<string,string>("120008", "州名错误"),
                        new KeyValuePair<string,string>("120009", "州名不能为空"),
                        new KeyValuePair<string,string>("120010", "州名与邮编不相符"),
                        new KeyValuePair<string,string>("120011", "邮编不能为空"),
                        new KeyValuePair<string,string>("120012", "邮编错误"),
                        new KeyValuePair<string,string>("120013", "国家错误"),
                        new KeyValuePair<string,string>("120014", "收货人地址第三行缺少 "),
                        new KeyValuePair<string,string>("120015", "收货人地址第三行长度超过 "),
                        new KeyValuePair<string,string>("120016", "收货人地址第三行无效"),
                        new KeyValuePair<string,string>("120017", "城市无效"),
                        new KeyValuePair<string,string>("120018", "收货人地址第三行或城市无效"),
                        new KeyValuePair<string,string>("120019", "州名长度超过 "),
                        new KeyValuePair<string,string>("120020", "邮编长度超过 "),
                        new KeyValuePair<string,string>("120021", "国家长度超过 "),
                        new KeyValuePair<string,string>("120022", "国家不能为空"),
                        new KeyValuePair<string,string>("120023", "国家与服务类型不匹配"),
                        new KeyValuePair<string,string>("120024", "服务选项无效"),
                        new KeyValuePair<string,string>("120025", "邮政编码必须是数字类型"),
                        new KeyValuePair<string,string>("120032", "收货人国家编码有问题"),
                        new KeyValuePair<string,string>("120033", "收货人城市邮编长度有问题"),
                        new KeyValuePair<string,string>("120034", "收货人州名过长"),
                        new KeyValuePair<string,string>("120035", "收货人邮编错误"),
                        new KeyValuePair<string,string>("120036", "发货人地址1不能超过个字符"),
                        new KeyValuePair<string,string>("120037", "发货人地址2不能超过个字符"),
                        new KeyValuePair<string,string>("120038", "发货人地址3不能超过个字符"),
                        new KeyValuePair<string,string>("120039", "发货人城市不能超过个字符"),
                        new KeyValuePair<string,string>("120040", "发货人州名不能超过个字符"),
                        new KeyValuePair<string,string>("120041", "发货人邮编不能超过个字符"),
                        new KeyValuePair<string,string>("120042", "发货人国家不能超过个字符"),
                        new KeyValuePair<string,string>("130001", "品名不能为空"),
                        new KeyValuePair<string,string>("130002", "品名不能超过个字符"),
                        new KeyValuePair<string,string>("130003", "重量必填"),
                        new KeyValuePair<string,string>("130004", "重量不能超过"),
                        new KeyValuePair<string,string>("130005", "重量不能低于"),
                        new KeyValuePair<string,string>("130006", "商品价值不能超过 "),
                        new KeyValuePair<string,string>("130007", "SKU不能超过个字符"),
                        new KeyValuePair<string,string>("130008", "币种错误"),
                        new KeyValuePair<string,string>("130009", "商品价值必填"),
                        new KeyValuePair<string,string>("130010", "商品价值低于 "),
                        new KeyValuePair<string,string>("130011", "长度超出服务标准 "),
                        new KeyValuePair<string,string>("130012", "宽度超出服务标准 "),
                        new KeyValuePair<string,string>("130013", "高度超出服务标准 "),
                        new KeyValuePair<string,string>("130014", "周长超出服务标准 "),
                        new KeyValuePair<string,string>("130015", "体积超出服务标准 "),
                        new KeyValuePair<string,string>("130016", "周长低于最小限制 "),
                        new KeyValuePair<string,string>("130017", "体积低于最小限制 "),
                        new KeyValuePair<string,string>("130018", "长＋宽＋高超出服务标准 "),
                        new KeyValuePair<string,string>("130019", "本地描述不能为空"),
                        new KeyValuePair<string,string>("130020", "本地描述过长"),
                        new KeyValuePair<string,string>("130021", "本地描述必须包含中文字符"),
                        new KeyValuePair<string,string>("130022", "货物描述过长"),
                        new KeyValuePair<string,string>("140001", "条码在系统不存在"),
                        new KeyValuePair<string,string>("140002", "邮寄件未预报"),
                        new KeyValuePair<string,string>("140003", "邮件超重"),
                        new KeyValuePair<string,string>("140004", "请更换标签 "),
                        new KeyValuePair<string,string>("140005", "请扣件"),
                        new KeyValuePair<string,string>("150001", "退件地址第一行缺失"),
                        new KeyValuePair<string,string>("150002", "退件地址第一行不能超过  个字符"),
                        new KeyValuePair<string,string>("150003", "退件地址第二行不能超过  个字符"),
                        new KeyValuePair<string,string>("150004", "退件地址第三行不能超过  个字符"),
                        new KeyValuePair<string,string>("150005", "退件地址邮编与城市/区缺失"),
                        new KeyValuePair<string,string>("150006", "退件地址邮编与城市/区过长"),
                        new KeyValuePair<string,string>("150007", "退件地址邮编与城市/区不符"),
                        new KeyValuePair<string,string>("150008", "退件地址州/省名错误"),
                        new KeyValuePair<string,string>("150009", "退件地址州/省名缺失"),
                        new KeyValuePair<string,string>("150010", "退件地址邮编与州/省名不符"),
                        new KeyValuePair<string,string>("150011", "退件地址邮编必填"),
                        new KeyValuePair<string,string>("150012", "退件地址邮编错误"),
                        new KeyValuePair<string,string>("150013", "退件国家错误"),
                        new KeyValuePair<string,string>("150101", "退件人名过长"),
                        new KeyValuePair<string,string>("190001", "Item 缺少"),
                        new KeyValuePair<string,string>("190002", "Item count 错误"),
                        new KeyValuePair<string,string>("190003", "Item no 缺少"),
                        new KeyValuePair<string,string>("190004", "Item sku 缺少"),
                        new KeyValuePair<string,string>("190005", "Item desc 缺少"),
                        new KeyValuePair<string,string>("190006", "Item unit value 错误"),
                        new KeyValuePair<string,string>("190007", "Item origin 缺少"),
                        new KeyValuePair<string,string>("190008", "Item sku过长"),
                        new KeyValuePair<string,string>("190009", "Item desc过长"),
                        new KeyValuePair<string,string>("190010", "Item origin过长"),
                        new KeyValuePair<string,string>("190018", "Item hsCode过长"),
                        new KeyValuePair<string,string>("190019", "Item value 与 parcel invoice value 不一致"),
                        new KeyValuePair<string,string>("190020", "Item 物品描述(中)不能为空"),
                        new KeyValuePair<string,string>("190021", "Item 的物品描述(中)过长"),
                        new KeyValuePair<string,string>("190022", "Item 物品描述(中)必须包含中文字符"),
                        new KeyValuePair<string,string>("190023", "Item hsCode 缺少"),
                        new KeyValuePair<string,string>("190024", "Item hsCode过长"),
                        new KeyValuePair<string,string>("190025", "Item hsCode 必须是数字"),
                        new KeyValuePair<string,string>("190026", "Item hsCode 错误"),
                        new KeyValuePair<string,string>("190028", "Item 的物品描述(英)过长"),
                        new KeyValuePair<string,string>("190029", "Item 的物品数量太大"),
                        new KeyValuePair<string,string>("190030", "物品重量必填"),
                        new KeyValuePair<string,string>("190031", "Item 的重量低于最小限制  "),
                        new KeyValuePair<string,string>("190032", "物品原产地国家无效"),
                        new KeyValuePair<string,string>("190033", "物品重量综合不能大于包裹重量"),
                        new KeyValuePair<string,string>("190034", "物品链接不能为空"),
                        new KeyValuePair<string,string>("190035", "Item 的产品链接长度过长"),
                        new KeyValuePair<string,string>("300000", "包裹已经装袋"),
                        new KeyValuePair<string,string>("300001", "袋子的包裹已经全部移除"),
                        new KeyValuePair<string,string>("300002", "袋子已经超过最大重量，请关袋"),
                        new KeyValuePair<string,string>("300003", "袋子不存在"),
                        new KeyValuePair<string,string>("300004", "袋签模板没有配置，请联系系统管理员"),
                        new KeyValuePair<string,string>("300005", "打印袋签错误"),
                        new KeyValuePair<string,string>("300006", "关闭袋子错误"),
                        new KeyValuePair<string,string>("300007", "打开袋子错误"),
                        new KeyValuePair<string,string>("300008", "MAWB不能为空"),
                        new KeyValuePair<string,string>("300009", "MAWB格式不正确，主单号长度11位，不要包含 '-'"),
                        new KeyValuePair<string,string>("500001", "导出报错"),
                        new KeyValuePair<string,string>("510001", "状态代码错误"),
                        new KeyValuePair<string,string>("600001", "缺失"),
                        new KeyValuePair<string,string>("600002", "超出限制，最大长度是个字符")
                    };


                }
                return _errorMessages;
            }
        }

        /// <summary>
        /// Submits each order in turn. Each one succeeds or fails on its own, but the value
        /// returned is only the result of the last order, and an empty array returns false.
        /// </summary>
        public bool Submit(SmartParcelOrders[] orders)
        {
            bool result = false;
            IsWaiting = true;
            foreach (var o in orders)
            {
                result = submit(o);
            }

            IsWaiting = false;

            return result;
        }

        #endregion

        /// <summary>
        /// Builds the create-order request body from the order, its products and the shop type,
        /// serialized as a one-element JSON array.
        /// </summary>
        private string GetBodyContext(SmartParcelOrders order)
        {
            var method = string.Empty;

            var names = order.ServiceOption?.Name.Split('(', ')');

            if (names != null && names.Length >= 1)
            {
                method = names[0];
            }
            else
            {
                // This message only warns; a missing ServiceOption later throws when its Code is
                // read below, and submit records that exception on the order.
                ControlLibrary.MessageBoxHelper.ShowMessage("当前列表没有数据，请重新输入账号后再进入订单进行此操作");
            }            
            
            string from = string.Empty;
            // Shop types not listed here leave the platform label as an empty string.
            switch (ShopType)
            {
                case ShopType.Ali:
                    from = "Ali";
                    break;
                case ShopType.Ebay:
                    from = "Ebay";
                    break;
                case ShopType.DhGate:
                    from = "DhGate"; 
                    break;
                case ShopType.Wish:
                    from = "Wish";
                    break;
            }

            double weight = 0;
            int len = order.OrderProduct.Count;
            ArrayList items = new ArrayList();
            for (int i = 0; i < len; i++)
            {
                // InvoiceWeight is read with .Value, so a product with no weight throws here, and
                // submit turns that into the order's error message.
                weight = weight + (order.OrderProduct[i].InvoiceWeight.Value * order.OrderProduct[i].InvoicePcs);

                // The Ebay shop type uses each product's TransactionID as the item number; other
                // shop types use "0000" plus the one-based index, so the third item is "00003" and
                // the twelfth is "000012".
                var orderItem = new
                {
                    no = from == "Ebay" ? order.OrderProduct[i].TransactionID : "0000" + (i+1).ToString(),
                    sku = order.OrderProduct[i].Sku_Code,
                    desc = order.OrderProduct[i].InvoiceTitle,
                    skuCustom = order.OrderProduct[i].Sku,
                    hsCode = order.OrderProduct[i].HsCode,
                    origin = "CHINA",
                    itemWeight = order.OrderProduct[i].InvoiceWeight,
                    unitValue = order.OrderProduct[i].InvoiceAmount,
                    count = order.OrderProduct[i].InvoicePcs,
                    url = order.OrderProduct[i].ProductUrl
                };

                items.Add(orderItem);
            }

            // Newtonsoft serializes the anonymous type's property names as the JSON field names,
            // so renaming a property changes the request the server receives.
            var pc = new
            {
                refNo = "",
                referenceNo = order.ReferenceNo,//客户订单ID号
                returnAdd1 = order.Address,
                returnAdd2 = order.Address2,
                returnAdd3 = "",
                city = order.City,
                destCountry = order.Country.Code,//目标国编码 String(2)
                localDesc = string.Join(" ", order.OrderProduct.Select(o => o.InvoiceTitle)),//商品的本地描述-中文描述
                returnEmail = order.Email,
                facility = order.Facility,//发货地
                instruction = order.Instruction,
                invoiceValue = order.OrderProduct.Sum(t => t.InvoiceAmount * t.InvoicePcs),//包裹的总申报价值
                invoiceCurrency = "USD",//包裹的申报价值的货币类型
                recipientPhone = order.Phone,//收件人电话
                platform = from,
                postCode = order.Postcode,  //收货人的邮编
                recipientCompany = order.RecipientCompany,//收货人的公司
                recipientName = order.RecipientName, //收货人姓名
                invoiceRemark = "",
                service = order.ServiceOption.Code, //服务
                sku = order.Sku,
                provinceOrState = order.State, //目标州省
                facilityCode1 = "", //发货点相关参数
                weight = weight,//包裹的申报总重量
                facilityCode2 = "", //发货点相关参数
                exemptExport = 0,
                freightPay = 0,
                sumTax = 0,
                dutyPay = 0,
                recipientTaxId = order.RecipientTaxId,//收件人税号
                batteryType = order.BatteryType.Value,
                batteryPackingType = order.BatterPacking.Value,
                dangerousGoodsFlag = order.DangerousGoods,//是否敏感
                skuCustom = order.OrderProduct.First().Sku,
                items = items,
                extension = new
                {
                    vendorid = order.Vendorid,
                    gstexemptioncode = order.Gstexemptioncode,//单证号码性质代码
                    abnnumber = order.Abnnumber,//账单号码
                    customReference = order.ReferenceNo  //客户订单ID号
                }
            };

            // The brackets wrap the single parcel object in a JSON array, which is why submit
            // reads the tracking number from data[0].
            return "[" + JsonConvert.SerializeObject(pc) + "]";
        }
    }
}
