/*
 * Drives the order-creation dialog. The constructor wraps each incoming order in a JH852exOrder
 * and waits for the dialog's Loaded event, which starts fetching the shipping channels through
 * ThreadProxy. The callback either fills Channels and pre-selects a channel for each order by
 * mapping its old shipping way, or closes the dialog on failure. GetAddress loads the shop's
 * default sender address. Submit validates each order, posts it as a form-encoded request and, on
 * success, records the dispatch number and totals on the source order. IsWaiting and WaitMessage
 * expose progress to the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.ControlLibrary;
using System.Windows.Controls;
using System.Web;
using System.Collections;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics.JH852ex
{
    public class ViewModels : INotifyPropertyChanged
    {

        /// <summary>
        /// The dialog this model serves; the model subscribes to its Loaded event and sets its
        /// DialogResult to close it when channels cannot be loaded.
        /// </summary>
        private CreateOrder createOrder;

        public ViewModels(CreateOrder createOrder, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this.createOrder = createOrder;
            this.Source = datas;
            this.ShopType = type;
            // Orders keeps the order of datas, with one wrapper per source order.
            List<JH852exOrder> list = new List<JH852exOrder>();
            foreach (var item in datas)
            {
                list.Add(new JH852exOrder(item));
            }
            this.Orders = new ObservableCollection<JH852exOrder>(list);
            // Channel loading starts only after the dialog has loaded, so the callback's
            // DialogResult assignments act on a window already shown with ShowDialog, which WPF
            // requires.
            createOrder.Loaded += createOrder_Loaded;
        }

        private void createOrder_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
        }

        /// <summary>
        /// Runs as ThreadProxy's work function, and its result or exception reaches
        /// GetLogisticsWayCallback. It returns null when the user cancels login and throws
        /// NotFoundServiceException when the request itself fails. It throws UnlicensedException
        /// when the service answers with a ret other than "0", which this code treats as rejected
        /// credentials.
        /// </summary>
        private MyTypes[] GetLogisticsWays()
        {
            // IsWaiting is switched back off in GetLogisticsWayCallback, not here.
            this.IsWaiting = true;
            this.WaitMessage = Lang.LoadingShippingWays;
            if (!Helper.ValidationLogin())
            {
                return null;
            }
            else
            {
                var cups = Helper.GetCusPas();
                using (WebClient wc = new WebClient())
                {
                    // Credentials go in the form body, URL-encoded; id and type are sent empty,
                    // and rettype=json asks for the JSON reply parsed below.
                    string body = "account=" + HttpUtility.UrlEncode(cups[0]) + "&secure=" + HttpUtility.UrlEncode(cups[1]) + "&rettype=json&id=&type=";
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    string json = null;
                    try
                    {
                        json = Encoding.UTF8.GetString(wc.UploadData(Helper.GetLogisticsWaysUri, "POST", Encoding.UTF8.GetBytes(body)));
                    }
                    catch
                    {
                        // Any transport failure becomes NotFoundServiceException, which the
                        // callback handles like any non-credential error: it shows the message and
                        // closes the dialog.
                        throw new NotFoundServiceException();
                    }
                    JObject jobject = JObject.Parse(json);
                    if (jobject["ret"].Value<string>() == "0")
                    {
                        var list = new List<MyTypes>();
                        // Each element of data supplies a channel: its name is shown and later
                        // matched by MappingWays, and its code is what GetPostData sends as
                        // transType.
                        foreach (var transType in jobject["data"].Value<JArray>())
                        {
                            list.Add(new MyTypes()
                            {
                                Name = transType["name"].Value<string>(),
                                Value = transType["code"].Value<string>()
                            });
                        }
                        return list.ToArray();
                    }
                    else
                    {
                        throw new UnlicensedException("用户名或者密码错误！");
                    }
                }
            }
        }

        private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;

            // Credential errors offer a retry: if the user agrees and then confirms the login
            // dialog, the fetch starts again with the same callback, and declining either step
            // closes the dialog with false. Other errors show their message and close it.
            if (obj.HasError)
            {
                var ex = obj.Error as UnlicensedException;
                if (ex != null)
                {
                    if (MessageBoxHelper.Confirm("用户名或者密码输入错误，是否重新输入？"))
                    {
                        if (LoginWindow.ShowWindow())
                        {
                            ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        else
                        {
                            if (this.createOrder.IsOpen())
                            {
                                this.createOrder.DialogResult = false;
                            }
                        }
                    }
                    else
                    {
                        if (this.createOrder.IsOpen())
                        {
                            this.createOrder.DialogResult = false;
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    if (this.createOrder.IsOpen())
                    {
                        this.createOrder.DialogResult = false;
                    }
                }
            }
            else
            {
                var ways = (MyTypes[])obj.Result;
                // A null result means login was cancelled in GetLogisticsWays, so the dialog is
                // closed.
                if (ways == null)
                {
                    if (this.createOrder.IsOpen())
                    {
                        this.createOrder.DialogResult = false;
                    }
                }
                else
                {
                    // Channels must be set before MappingWays, which reads it.
                    this.Channels = new ObservableCollection<MyTypes>(ways);
                    this.MappingWays();
                }
            }
        }

        #region INotifyPropertyChanged的成员
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IsWaiting

        private bool _isWaiting;
        /// <summary>
        /// 是否处于等待状态
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        #endregion

        #region WaitMessage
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
        #endregion

        /// <summary>
        /// The orders as passed in; each JH852exOrder also reaches its own source through Source,
        /// which receives the new logistics result on success.
        /// </summary>
        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<JH852exOrder> Orders { get; private set; }

        private ObservableCollection<MyTypes> channels;

        public ObservableCollection<MyTypes> Channels
        {
            get { return channels; }
            set
            {
                if (channels != value)
                {
                    channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }

        /// <summary>
        /// 自动进行物流方式匹配
        /// </summary>
        public void MappingWays()
        {
            // Mapping receives the distinct old shipping ways of all source orders and the
            // available channel names; a null result leaves every order's TransType as it was.
            var maps = new LogisticsHelper().Mapping(this.ShopType, LogisticsCompany.JH852ex, this.Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), this.Channels.Select(c => c.Name).ToArray(), true);
            if (maps != null)
            {
                foreach (var order in this.Orders)
                {
                    // maps is indexed by an order's old shipping way and yields a channel name;
                    // First throws InvalidOperationException if no channel carries that name.
                    order.TransType = this.Channels.First(p => p.Name == maps[order.Source.OldLogistics.ShippingWay]);
                }
            }
        }

        public SendAddressInfo Address { get; private set; }

        /// <summary>
        /// Must run before any submit, because GetPostData reads the sender fields from Address;
        /// with no default address the fields stay null, and null pieces concatenate as empty
        /// values in the request.
        /// </summary>
        public void GetAddress()
        {
            var address = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
            this.Address = new SendAddressInfo();
            if (address != null)
            {
                this.Address.SendCity = address.City;
                this.Address.SendAddress = address.Address;
                this.Address.SendContact = address.Name;
                this.Address.SendCountry = address.Country;
                this.Address.SendPostCode = address.Zip;
                this.Address.SendProvince = address.Province;
                this.Address.SendTel = address.Tel;
                this.Address.SendMobile = address.Mobile;
            }
        }

        /// <summary>
        /// Wraps submit with IsWaiting; the web request runs synchronously on the calling thread.
        /// </summary>
        public bool Submit(JH852exOrder order)
        {
            this.IsWaiting = true;
            bool result = submit(order);
            this.IsWaiting = false;
            return result;
        }

        private bool submit(JH852exOrder order)
        {
            // Orders already submitted count as success and are not sent again, so submitting a
            // batch a second time only sends the orders that failed before.
            if (order.IsSubmitted)
            {
                return true;
            }
            // Validation stops at the first message found: the order's own Error first, then each
            // product's Error in turn.
            string msg = order.Error;
            if (string.IsNullOrWhiteSpace(msg))
            {
                foreach (var product in order.ContainProducts)
                {
                    msg = product.Error;
                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        break;
                    }
                }
            }
            //如果数据验证通过，则提交数据
            if (string.IsNullOrWhiteSpace(msg))
            {
                #region 开始提交数据
                // If no login is stored and the user cancels the prompt, this falls through to
                // return false without setting ErrorMessage.
                if (Helper.ValidationLogin())
                {
                    string[] cups = Helper.GetCusPas();
                    //推送数据
                    var postData = this.GetPostData(cups, order);

                    string json = null;
                    using (WebClient wc = new WebClient())
                    {
                        wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                        try
                        {
                            json = Encoding.UTF8.GetString(wc.UploadData(Helper.GetCreateOrderUri, "POST", Encoding.UTF8.GetBytes(postData)));
                        }
                        catch
                        {
                            // Network failures are reported per order through ErrorMessage instead
                            // of an exception, so a batch goes on to the next order.
                            order.ErrorMessage = "无法访问远程服务器，请稍后再试或者联系欧亚速运物流！";
                            return false;
                        }

                        JObject jobject = JObject.Parse(json);

                        // The service signals success with ret "0"; for any other value its
                        // message is copied to the order.
                        if (string.Compare(jobject["ret"].Value<string>(), "0") == 0)
                        {
                            var totalprice = 0d;
                            var totalWegiht = 0d;
                            // Price is multiplied by quantity, but weight is summed as declared.
                            // For example, products (2.5 × 4, weight 0.3) and (10 × 1, weight 1.2)
                            // give a total price of 20 and a total weight of 1.5.
                            foreach (var item in order.ContainProducts)
                            {
                                totalprice += item.DeclarePrice * item.DeclareQuantity;
                                totalWegiht += item.DeclareWeight;
                            }
                            // The returned dispatchNumber becomes the code of the new logistics
                            // result, stored on the source order with the chosen channel's name.
                            var orderCode = jobject["data"].Value<JObject>()["dispatchNumber"].Value<string>();
                            order.Source.NewLogistics = new LogisticsResult2(orderCode, order.TransType.Name, totalprice, totalWegiht);
                            order.IsSubmitted = true;
                            return true;
                        }
                        else
                        {
                            order.ErrorMessage = jobject["message"].Value<string>();
                        }
                    }
                    #endregion
                }
            }
            else
            {
                order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
            }
            return false;
        }

        /// <summary>
        /// account=账号&secure=密钥&rettype=json&order={订单}
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private string GetPostData(string[] datas, JH852exOrder order)
        {
            StringBuilder sb = new StringBuilder();
            #region account=账号&secure=密钥&rettype=json&
            // Same credential prefix as the channel query, with rettype=json so the reply can be
            // parsed as JSON.
            sb.Append("account=" + HttpUtility.UrlEncode(datas[0]) + "&secure=" + HttpUtility.UrlEncode(datas[1]) + "&rettype=json&");
            #endregion
            #region 订单
            // transType is the chosen channel's code, not its display name; addServices is sent
            // empty and package_dimension is fixed at 0.
            sb.Append("shopNumber=" + HttpUtility.UrlEncode(order.ShopNumber) + "&transType=" + HttpUtility.UrlEncode(order.TransType.Value) + "&remarks=" + HttpUtility.UrlEncode(order.Remarks) + "&addServices=&package_weight=" + order.Package_weight.ToString() + "&package_dimension=0&");
            sb.Append("package_content_articles=");
            // Text fields are URL-encoded one by one before serialization, and the JSON array as a
            // whole is appended without further encoding.
            var articles = new { package_content_articles = new ArrayList() };
            foreach (var item in order.ContainProducts)
            {
                // value and weight use the format 0.###, at most three decimals with no trailing
                // zeros: 12.5 gives "12.5" and 3.14159 gives "3.142".
                articles.package_content_articles.Add(new
                {
                    product_name_en = HttpUtility.UrlEncode(item.DeclareNameEn),
                    product_name = HttpUtility.UrlEncode(item.DeclareNameCn),
                    category_en = HttpUtility.UrlEncode(item.CategoryEn),
                    category = HttpUtility.UrlEncode(item.CategoryCn),
                    product_qty = item.DeclareQuantity,
                    value = item.DeclarePrice.ToString("0.###"),
                    unit = HttpUtility.UrlEncode(item.Unit),
                    weight = item.DeclareWeight.ToString("0.###"),
                    cargo_sku = HttpUtility.UrlEncode(item.Sku),
                    currency = HttpUtility.UrlEncode(item.Currentcy)
                });
            }
            var products = JsonConvert.SerializeObject(articles);
            // Serializing the wrapper gives {"package_content_articles":[...]}; the two Substring
            // calls keep only the text from the first "[" to the last "]", leaving just the array.
            products = products.Substring(products.IndexOf("["));
            products = products.Substring(0, products.LastIndexOf("]") + 1);
            sb.Append(products);
            // package_content_remarks is sent as two literal quote characters. The sender country
            // code that follows is fixed to CN, and the order's To_phone is sent as to_mobile.
            sb.Append("&package_content_remarks=\"\"&");
            //from_name寄件人姓名必填

            //from_tel寄件人座机填其中一个

            //from_mobile寄件人手机填其中一个

            sb.Append("from_name=" + HttpUtility.UrlEncode(this.Address.SendContact) + "&from_tel=" + HttpUtility.UrlEncode(this.Address.SendTel) + "&from_mobile=" + HttpUtility.UrlEncode(this.Address.SendMobile) + "&");
            //from_countrycode寄件人国家代码必填

            //from_province寄件人省份/州
            //from_city寄件人城市必填

            //from_address寄件人地址
            sb.Append("from_countrycode=CN&from_province=" + HttpUtility.UrlEncode(this.Address.SendProvince) + "&from_city=" + HttpUtility.UrlEncode(this.Address.SendCity) + "&from_address=" + HttpUtility.UrlEncode(this.Address.SendAddress) + "&");
            //from_postcode寄件人邮编必填

            sb.Append("from_postcode=" + HttpUtility.UrlEncode(this.Address.SendPostCode) + "&");
            #region to_name  收件人姓名
            //to_name	A(30)	是	
            #endregion
            #region to_tel  收件人座机
            //to_tel		收件人座机填其中一个
            #endregion
            #region to_mobile   收件人手机
            //to_mobile	A(30)	三者填一个	收件人手机填一个
            #endregion
            #region to_countrycode 收件人国家代码
            //to_countrycode	A(2)	是	收件人国家代码
            #endregion
            #region to_province 收件人省份/州
            //to_province	A(20)	否	收件人省份/州
            #endregion
            #region to_city 收件人城市
            //to_city	A(20)	是	收件人城市
            #endregion
            #region to_address 收件人地址
            //to_address	A(50)	是	收件人地址
            #endregion
            #region to_postcode 收件人邮编
            //to_postcode	A(20)	是	收件人邮编
            sb.Append("to_name=" + HttpUtility.UrlEncode(order.To_name) + "&to_tel=" + HttpUtility.UrlEncode(order.To_tel) + "&to_mobile=" + HttpUtility.UrlEncode(order.To_phone) + "&to_countrycode=" + HttpUtility.UrlEncode(order.To_countrycode)
                + "&to_province=" + HttpUtility.UrlEncode(order.To_province) + "&to_city=" + HttpUtility.UrlEncode(order.To_city) + "&to_address=" + HttpUtility.UrlEncode(order.To_address) + "&to_postcode=" + HttpUtility.UrlEncode(order.To_postcode));

            #endregion
            #endregion
            // The body ends after to_postcode with no trailing ampersand.
            return sb.ToString();
        }

        /// <summary>
        /// A new list is built on every read, so each binding gets its own copy of the fixed unit
        /// names offered for declarations.
        /// </summary>
        public List<string> Units
        {
            get
            {
                return new List<string>
                {
                "件",
                "套",
                "打",
                "公斤",
                "米",
                "双",
                "个",
                "箱",
                };
            }
        }

        /// <summary>
        /// Sends orders one after another, with IsWaiting set for the whole batch. The returned
        /// value is that of the last order processed, or false for an empty array, so the outcome
        /// of each order must be read from its IsSubmitted and ErrorMessage.
        /// </summary>
        public bool Submit(JH852exOrder[] orders)
        {
            var result = false;
            this.IsWaiting = true;
            foreach (var order in orders)
            {
                result = submit(order);
            }
            this.IsWaiting = false;
            return result;
        }
    }
}
