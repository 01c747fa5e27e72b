/*
 * Builds a dialog that turns a batch of shop orders into shipping requests, lets the user edit
 * their declared products in bulk, and posts each order to the carrier as a form-encoded XML
 * document. The window owns a nested view model. Its constructor wraps each source order, choosing
 * the merge mode from a saved client setting. Once the window has loaded, it fetches the carrier
 * channels on a background thread and maps each order's old shipping way to one of them. The
 * submit buttons run the view model's submit on a background thread, and the callback offers to
 * drop sent orders, closing the dialog when none remain.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Net;
using System.IO;
using System.Web;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;

namespace JSON.GTA.Logistics.ywbb
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Created in the constructor and used by every click handler, so no handler can run before
        /// it is set.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this.InitializeComponent();

            // The view model is built before the merge box is read; its constructor saves the
            // merge setting when none exists yet, so the Read() below can index [0].
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
            this.Merge.IsChecked = LogisticsClientHelper.Read()[0] == "1";
        }

        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true; a cancelled or closed
        /// window gives false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Called off the UI thread, it re-invokes itself through the dispatcher, so the window
            // is always created and shown on the UI thread.
            if (System.Windows.Application.Current.IsUIThread())
                return new CreateOrder(datas, type).ShowDialog() == true;
            else
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        #region Event Handlers

        /// <summary>
        /// Binding source for the window, with properties for the order list, the channels, the
        /// sender address and the busy flag. It also builds the request XML and performs the HTTP
        /// submission.
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            private readonly CreateOrder _owner;

            private ReadOnlyCollection<JSON.GTA.Entity.Orders.Channels> _channels;
            /// <summary>
            /// Keeps the subscribed PropertyChanged handlers out of serialization of this object.
            /// </summary>
            [NonSerialized]

            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            private bool _isWaiting;
            private string _waitMessage;

            /// <summary>
            /// Wraps each source order in a YwbbOrder. The bool passed in is the merge mode, taken
            /// from the saved "1"/"0" setting, or from the user's answer when nothing is saved yet.
            /// When a setting file exists but Read returns null, no orders are added and Orders
            /// starts empty.
            /// </summary>
            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;

                this.ShopType = type;

                this.Source = datas;

                List<YwbbOrder> _orders = new List<YwbbOrder>();

                //判断是否存在客户端文件 没有则 新建
                if(!LogisticsClientHelper.Exists())
                {
                    // The answer is saved, so the question is asked only once; later openings take
                    // the else branch and read the stored value.
                    if (MessageBoxHelper.Confirm("是否合并英文品名相同的产品"))
                    {
                        LogisticsClientHelper.Save("1");
                        foreach (var item in datas)
                        {
                             _orders.Add(new YwbbOrder(item, true));
                        }
                    }
                    else
                    {
                        LogisticsClientHelper.Save("0");
                        foreach (var item in datas)
                        {
                            _orders.Add(new YwbbOrder(item, false));
                        }
                    }
                }
                else
                {
                    // Only element 0 is checked; any value other than "0" is treated as merge
                    // enabled.
                    string[] banboy = LogisticsClientHelper.Read();
                    if(banboy != null)
                    {
                        if(banboy[0] == "0")
                        {
                            foreach (var item in datas)
                            {
                                _orders.Add(new YwbbOrder(item, false));
                            }
                        }
                        else
                        {
                            foreach (var item in datas)
                            {
                                _orders.Add(new YwbbOrder(item, true));
                            }
                        }
                    }
                }


                this.Orders = new ObservableCollection<YwbbOrder>(_orders);

                // Channel loading is deferred until the window is shown, so any error dialogs and
                // the DialogResult changes in the callback have a visible owner window.
                owner.Loaded += owner_Loaded;
            }


            private void owner_Loaded(object sender, EventArgs e)
            {
                // 线程获得计费接口渠道名
                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
            }

            /// <summary>
            /// Runs when the background channel fetch finishes. A licensing failure offers a
            /// re-login and, on success, starts the fetch again with this same callback. Declining,
            /// cancelling, any other error, or a null or empty channel list sets DialogResult false
            /// to close the dialog. Otherwise the channels are published and each order gets its
            /// channel.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    // IsOpen guards the DialogResult assignments in this branch, since the window
                    // may already be closed while the login dialog was open.
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("用户编号或授权码错误，是否重新输入？"))
                        {
                            bool? result = new LoginWindow().ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                // 线程获得计费接口渠道名
                                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                            }
                            else if (_owner.IsOpen())
                            {
                                _owner.DialogResult = false;
                            }
                        }
                        else if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                        _owner.DialogResult = false;
                    }
                }
                else
                {
                    JSON.GTA.Entity.Orders.Channels[] ways = (JSON.GTA.Entity.Orders.Channels[])obj.Result;
                    if (ways == null || ways.Length == 0)
                    {
                        _owner.DialogResult = false;
                    }
                    else
                    {
                        this.Channelss = new ReadOnlyCollection<JSON.GTA.Entity.Orders.Channels>(ways);
                        MappingWays();
                    }
                }
            }

            /// <summary>
            /// Asks LogisticsHelper to map each distinct old shipping-way name from the source
            /// orders to one of the channel names; a null map leaves every order unchanged. Each
            /// order then gets the channel whose Name equals the mapped value. For example, if two
            /// orders share the way "A" and the map gives "A" → "X", both get channel X.
            /// </summary>
            public void MappingWays()
            {
                Dictionary<string, string> dic = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.YWZJ, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channelss.Select(c => c.Name).ToArray(), true);
                if (dic != null)
                {
                    foreach (var order in Orders)
                    {
                        // The dictionary indexer throws if an order's shipping way has no key, and
                        // First throws if no channel has the mapped name.
                        order.Channelid = Channelss.First(p => p.Name == (dic[order.Source.OldLogistics.ShippingWay]));
                    }
                }
            }

            public ReadOnlyCollection<JSON.GTA.Entity.Orders.Channels> Channelss
            {
                get { return _channels; }
                // The comparison is by reference, so a change is raised only when a different
                // collection instance is assigned.
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channelss");
                    }
                }
            }

            /// <summary>
            /// 线程获得计费接口渠道名
            /// </summary>
            /// <returns></returns>
            private JSON.GTA.Entity.Orders.Channels[] GetLogisticsWays()
            {
                // Runs on the background thread; the busy flag and message are set here and always
                // cleared in finally, even when the call throws or returns null.
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;

                try
                {
                    // Returning null when the login check fails makes the callback treat it as an
                    // empty channel list and close the dialog.
                    if (Helper.ValidationLogin())
                    {
                        return GTA.Entity.Orders.Channels.GetChannelsByXml(Helper.GetLoginXml(Helper.GetCusPas())).ToArray();
                    }
                    else
                        return null;
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            #region INotifyPropertyChanged implementation

            /// <summary>
            /// Handlers are kept in the private delegate field, which OnPropertyChanged invokes for
            /// each property change.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region Properties

            /// <summary>
            /// Both setters raise a change only when the value really differs.
            /// </summary>
            public bool IsWaiting { get { return _isWaiting; } set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } } }
            public string WaitMessage { get { return _waitMessage; } set { if (_waitMessage != value) { _waitMessage = value; OnPropertyChanged("WaitMessage"); } } }

            public SendAddressInfo Sender { get; private set; }
            public ShopType ShopType { get; private set; }
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
            public ObservableCollection<YwbbOrder> Orders { get; private set; }
            public ShopType Type { get; private set; }
            public SendAddressInfo Address { get; private set; }

            #endregion

            /// <summary>
            /// Always replaces Address with a new instance. When the shop has no default address,
            /// the instance is left empty, and the window reads its Error text to decide whether to
            /// ask the user to configure a sender.
            /// </summary>
            public void GetAddress()
            {
                //读取店铺的默认发货地址
                Addresser defaultAddress = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
                Address = new SendAddressInfo();
                if (defaultAddress != null)
                {
                    Address.SendCity = defaultAddress.City;
                    // The full sender address is the province, city and street joined with no
                    // separator, e.g. "Zhejiang" + "Yiwu" + "No. 1" gives "ZhejiangYiwuNo. 1".
                    Address.SendAddress = defaultAddress.Province + defaultAddress.City + defaultAddress.Address;
                    Address.SendContact = defaultAddress.Name;
                    Address.SendCountry = defaultAddress.Country;
                    Address.SendPostCode = defaultAddress.Zip;
                    Address.SendProvince = defaultAddress.Province;
                    Address.SendTel = defaultAddress.Tel;
                    Address.SendMobile = defaultAddress.Mobile;
                }
            }

            private IList<Country2> _countrys;
            /// <summary>
            /// Loaded once, on first read, and the same list is returned afterwards.
            /// </summary>
            public IList<Country2> Countrys
            {
                get
                {
                    if (_countrys == null)
                        _countrys = Country2Collection.Current;
                    return _countrys;
                }
            }

            /// <summary>
            /// Wraps a single submission in the busy flag and returns its outcome.
            /// </summary>
            public bool Submit(YwbbOrder order)
            {
                IsWaiting = true;
                var result = submit(order);
                IsWaiting = false;
                return result;
            }

            /// <summary>
            /// Every order is sent in turn, but only the last order's outcome is returned; an empty
            /// array returns false.
            /// </summary>
            public bool Submit(YwbbOrder[] orders)
            {
                bool result = false;
                IsWaiting = true;
                foreach (var order in orders)
                {
                    result = submit(order);
                }
                IsWaiting = false;
                return result;
            }

            /// <summary>
            /// Already-submitted orders return true without being sent again. An order with a
            /// validation error, missing credentials, a failed HTTP call, unreadable XML or a
            /// rejection from the service returns false, with the reason written to
            /// order.ErrorMessage. A successful call returns true.
            /// </summary>
            private bool submit(YwbbOrder order)
            {
                if (!order.IsSubmitted)
                {
                    if (string.IsNullOrWhiteSpace(order.Error))
                    {
                        try
                        {
                            // The stored account must have exactly two non-blank entries: entry 0
                            // is sent as clientid and entry 1 as authtoken.
                            string[] user = LogisticsClientHelper.Read(LogisticsCompany.YWZJ);
                            if (user != null && user.Length == 2 && !string.IsNullOrWhiteSpace(user[0]) && !string.IsNullOrWhiteSpace(user[1]))
                            {
                                // 订单物流数据
                                string xmlString = "xml=" + HttpUtility.UrlEncode(GetOrderData(order, Sender, user[0], user[1]));
                                byte[] xmlByte = Encoding.UTF8.GetBytes(xmlString);

                                string resultXMl = null;

                                try
                                {
                                    HttpWebRequest request = WebRequest.Create(Helper.addDJCCorder) as HttpWebRequest;
                                    request.Method = "post";
                                    request.KeepAlive = false;
                                    request.AllowAutoRedirect = false;
                                    request.ContentType = "application/x-www-form-urlencoded";
                                    // ContentLength must equal the byte count written next, or the
                                    // request fails.
                                    request.ContentLength = xmlByte.Length;
                                    System.IO.Stream myStream = request.GetRequestStream();
                                    myStream.Write(xmlByte, 0, xmlByte.Length);
                                    myStream.Flush();
                                    myStream.Close();

                                    HttpWebResponse myResponse = request.GetResponse() as HttpWebResponse;

                                    string myContenttype = myResponse.Headers[HttpResponseHeader.ContentType];

                                    StreamReader sr = null;
                                    // A content type that mentions gbk is decoded with the system
                                    // default encoding; any other is read as UTF-8. A response
                                    // without a Content-Type header makes this line throw, which
                                    // the catch below reports like any other transport failure.
                                    if (myContenttype.Contains("gbk"))
                                    {
                                        sr = new StreamReader(myResponse.GetResponseStream(), Encoding.Default); //返回的数据流
                                    }
                                    else
                                    {
                                        sr = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8); //返回的数据流
                                    }
                                    resultXMl = sr.ReadToEnd();// 返回的XML字符串

                                    sr.Close();
                                    myResponse.Close();
                                }
                                catch
                                {
                                    // Any failure in the request or the response reading is
                                    // reported as NotFoundServiceException; the outer catch turns
                                    // its message into the order's error text.
                                    throw new NotFoundServiceException();
                                }

                                XmlDocument xmlResult = new XmlDocument();
                                try
                                {
                                    xmlResult.LoadXml(resultXMl);
                                }
                                catch
                                {
                                    // A non-XML reply is rethrown with the raw reply as its
                                    // message, so the user sees what the server returned.
                                    throw new Exception(resultXMl);
                                }

                                // Success is detected by the Ack text containing the success word,
                                // not by an exact match.
                                if (xmlResult.GetElementInnerText("Ack").Contains("成功"))
                                {
                                    string billid = xmlResult.GetElementInnerText("billid");
                                    // The stored code joins the carrier's bill id and channel id
                                    // with '&', e.g. "CB1" and "C7" give "CB1&C7".
                                    string code = xmlResult.GetElementInnerText("corpbillid") + "&" + xmlResult.GetElementInnerText("channelid");

                                    double Amount = 0;
                                    double Weight = 0;

                                    // Totals cover every declared product times its count, e.g. a
                                    // 3.5 item ×2 and a 1.0 item ×4 give an Amount of 11.
                                    foreach (var item in order.ContainProduct)
                                    {
                                        Amount += item.Amount * item.Count;
                                        Weight += item.Weight * item.Count;
                                    }

                                    // A blank billid still counts as success: the result is
                                    // recorded without a number, and the user is told the tracking
                                    // data will arrive later.
                                    if (!string.IsNullOrWhiteSpace(billid))
                                    {
                                        order.Source.NewLogistics = new LogisticsResult2(billid, order.Channelid.Name, Amount, Weight, code, null, null, null);
                                    }
                                    else
                                    {
                                        order.Source.NewLogistics = new LogisticsResult2(null, order.Channelid.Name, Amount, Weight, code, null, null, null);

                                        UserInterfaceFactory.Message.ShowMessage("提示", "待后续从义乌忠进国际更新到物流信息！");
                                    }

                                    order.ErrorMessage = string.Empty;
                                    order.IsSubmitted = true;

                                    return true;
                                }
                                else
                                {
                                    // On rejection the error text is the Ack, followed on a new
                                    // line by DefineMessage and Error joined, when either is
                                    // non-blank.
                                    string Contents = xmlResult.GetElementInnerText("DefineMessage") + xmlResult.GetElementInnerText("Error");

                                    if (string.IsNullOrWhiteSpace(Contents))
                                    {
                                        order.ErrorMessage = xmlResult.GetElementInnerText("Ack");
                                    }
                                    else
                                    {
                                        order.ErrorMessage = xmlResult.GetElementInnerText("Ack") + "\r\n" + Contents;
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("账号和授权码不能为空！");
                            }

                        }
                        catch (Exception ecp)
                        {
                            order.ErrorMessage = ecp.Message;
                        }
                    }
                    else
                    {
                        order.ErrorMessage = "有必填字段未输入，请输入后再试！";
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Builds an Orders/Order document holding one OrderId. The Substring drops whatever
            /// comes before the first '&lt;', such as the byte-order mark that UTF8Encoding(true)
            /// writes to the stream.
            /// </summary>
            private string GetStrs(string p)

            {


                MemoryStream ms = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();

                settings.Encoding = new UTF8Encoding(true);

                settings.Indent = true;


                using (XmlWriter writer = XmlWriter.Create(ms, settings))

                {

                    writer.WriteStartElement("Orders");

                    writer.WriteStartElement("Order");

                    CreateXmlElement(writer, "OrderId", p);

                    writer.WriteEndElement();

                    writer.WriteEndElement();//Orders

                }

                string oxml = System.Text.Encoding.UTF8.GetString(ms.ToArray());

                return oxml.Substring(oxml.IndexOf('<'));

            }

            /// <summary>
            /// Same as GetStrs but with a single Request root holding the OrderId; the leading
            /// characters are trimmed the same way.
            /// </summary>
            private string GetStrs1(string p)

            {


                MemoryStream ms = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();

                settings.Encoding = new UTF8Encoding(true);

                settings.Indent = true;


                using (XmlWriter writer = XmlWriter.Create(ms, settings))

                {

                    writer.WriteStartElement("Request");

                    CreateXmlElement(writer, "OrderId", p);

                    writer.WriteEndElement();

                }

                string oxml = System.Text.Encoding.UTF8.GetString(ms.ToArray());

                return oxml.Substring(oxml.IndexOf('<'));

            }

            /// <summary>
            /// Builds the create-order request: authtoken and clientid at the top, then one
            /// CreateAndPreAlertOrderRequest holding the recipient fields and a DeclareInvoice per
            /// product. Because CreateXmlElement skips blank values, empty optional fields are left
            /// out of the XML entirely instead of being sent as empty tags.
            /// </summary>
            private string GetOrderData(YwbbOrder order, SendAddressInfo Sender,string CustId, string token)
            {
                MemoryStream ms = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(true);
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartElement("CreateAndPreAlertOrderService");

                    CreateXmlElement(writer, "authtoken", token);

                    CreateXmlElement(writer, "clientid", CustId);

                    writer.WriteStartElement("CreateAndPreAlertOrderRequestArray");
                    writer.WriteStartElement("CreateAndPreAlertOrderRequest");
                    CreateXmlElement(writer, "billid", order.Billid);
                    CreateXmlElement(writer, "refernumb", order.Refernumb);
                    // The channel's Code is what the service receives; its Name is only used
                    // locally for mapping and the stored result.
                    CreateXmlElement(writer, "channelid", order.Channelid.Code);
                    CreateXmlElement(writer, "recname", order.ReName);

                    // Line breaks in the address are flattened to spaces so the address is sent on
                    // a single line.
                    string recaddr = order.Recaddr.Replace("\r\n", " ");
                    CreateXmlElement(writer, "recaddr", recaddr);
                    CreateXmlElement(writer, "recaddr1", order.Recaddr1);
                    CreateXmlElement(writer, "recaddr2", order.Recaddr2);
                    CreateXmlElement(writer, "rectel", order.Rectel);
                    CreateXmlElement(writer, "recmobile", order.RecMobile);
                    // 转换国家代码
                    string countryCode = GetCountryCode(order.Country);
                    CreateXmlElement(writer, "country", countryCode);
                    CreateXmlElement(writer, "reccorp", order.Reccorp);
                    CreateXmlElement(writer, "recprovince", order.ReProvince);
                    CreateXmlElement(writer, "reccity", order.ReCity);
                    CreateXmlElement(writer, "recpost", order.RecPost);
                    CreateXmlElement(writer, "recemail", order.RecEmail);
                    #region
                    writer.WriteStartElement("DeclareInvoiceArray");

                    foreach (var item in order.ContainProduct)
                    {
                        writer.WriteStartElement("DeclareInvoice");
                        // Both the note and the packing fields are filled from the same Remark, so
                        // clearing or bulk-setting Remark changes both.
                        CreateXmlElement(writer, "itemphnote", item.Remark);
                        CreateXmlElement(writer, "itempeihuo", item.Remark);
                        CreateXmlElement(writer, "itemcont", item.CnName);
                        CreateXmlElement(writer, "itemcustoms", item.Name);
                        // itemvalue is the line total and itemsbprice the unit price, e.g. 2.5 × 4
                        // sends itemvalue "10" and itemsbprice "2.5".
                        CreateXmlElement(writer, "itemvalue", (item.Amount * item.Count).ToString());
                        CreateXmlElement(writer, "itemnum", item.Count.ToString());
                        CreateXmlElement(writer, "itemunit", item.Unit.ToString());
                        CreateXmlElement(writer, "itemsbprice", item.Amount.ToString());
                        CreateXmlElement(writer, "itemimgurl",item.ItemImgUrl);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    #endregion
                    // These three calls close, in order, the request, the request array and the
                    // service root.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                string xml = UTF8Encoding.UTF8.GetString(ms.ToArray());
               
                // Trimming to the first '<' removes the byte-order mark written by
                // UTF8Encoding(true), so it is not URL-encoded into the body.
                return xml.Substring(xml.IndexOf('<'));
            }

            /// <summary>
            /// 与通用三字码不符的国家代码转换
            /// </summary>
            /// <param name="country"></param>
            /// <returns>转换后的国家代码</returns>
            public static string GetCountryCode(Country2 country)
            {

                // Five codes are swapped for the carrier's own values, e.g. "SRB" is sent as "RS";
                // any other code passes through unchanged.
                switch (country.Code)
                {
                    case "SRB":
                        {
                            return "RS";
                        }
                    case "MNE":
                        {
                            return "ME";
                        }
                    case "PS":
                        {
                            return "BL";
                        }
                    case "GGY":
                        {
                            return "GG";
                        }
                    case "BLM":
                        {
                            return "XY";
                        }
                    default:
                        {
                            return country.Code;
                        }

                }
            }


            /// <summary>
            /// Blank or whitespace values produce no element at all, so callers don't need their
            /// own null checks.
            /// </summary>
            private void CreateXmlElement(XmlWriter writer, string name, string value)
            {
                if (!string.IsNullOrWhiteSpace(value))
                    writer.WriteElementString(name, value);
            }
        }
        /// <summary>
        /// The button's Tag carries the row's order. Submission runs on a background thread and
        /// hands its bool result to DefaultCallback.
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                var order = (YwbbOrder)((Button)sender).Tag;
                ThreadProxy.Execute(_viewModels.Submit, order, DefaultCallback);
            }
        }

        // 配置发货人
        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        /// <summary>
        /// Returns true for a valid sender; otherwise it asks whether to configure one, and returns
        /// false when the user says no.
        /// </summary>
        private bool GetAddress()
        {
            this._viewModels.GetAddress();
            string msg = this._viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(msg) == false)
            {
                return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, msg), this) && ConfigAddress();
            }
            return true;
        }

        /// <summary>
        /// Result is the bool from Submit; only a true result offers to remove the sent orders.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
                RemoveSubmit();
        }

        /// <summary>
        /// The submitted orders are copied with ToArray before removal, because removing from the
        /// collection while enumerating it would throw. When the list ends up empty, the dialog
        /// closes with true.
        /// </summary>
        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                foreach (var item in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(item);
                }

                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        /// <summary>
        /// reset is called on the order the row's button carries; only that order is touched.
        /// </summary>
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var order = (YwbbOrder)((Button)sender).Tag;
                order.reset();
            }
        }

        /// <summary>
        /// Removing the last row closes the dialog with true, the same as when every order has been
        /// submitted.
        /// </summary>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var order = (YwbbOrder)((Button)sender).Tag;
                _viewModels.Orders.Remove(order);

                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        /// <summary>
        /// Runs the mapping again with the channels already loaded, overwriting any channels chosen
        /// by hand.
        /// </summary>
        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            this._viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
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
            // Sends all orders in the current list; submit itself skips those already sent.
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                ThreadProxy.Execute(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The menu item's Tag selects the mode: "Replace" sets every product's English name to the
        /// entered text, and anything else applies a find-and-replace to each name.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string result = string.Empty;
                if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.ywbb.Properties.Resources.DeclareEnNameSetAsTitle, ref result))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.Name = result;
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
                            product.Name = f.Executed(product.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same two modes as the English-name handler, applied to the Chinese name.
        /// </summary>
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string result = string.Empty;
                if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.ywbb.Properties.Resources.DeclareCnNameSetAsTitle, ref result))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.CnName = result;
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
                            product.CnName = f.Executed(product.CnName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the same weight on every product of every order; a cancelled prompt changes
        /// nothing.
        /// </summary>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double result = 0;
            if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.ywbb.Properties.Resources.WeightSetAsTitle, ref result))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        product.Weight = result;
                    }
                }
            }
        }

        /// <summary>
        /// The menu Tag names the operation and fills the prompt title. Results below 1 are raised
        /// to 1, e.g. a count of 3 minus 5 gives -2 and is stored as 1.
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            string opt = ((MenuItem)e.OriginalSource).Tag as string;

            int result = 0;
            if (InputDialog.ShowInputDialog(string.Format(JSON.GTA.Logistics.ywbb.Properties.Resources.DeclarePiecesTitleFormat, Converter(opt)), ref result))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        int count = Calc(product.Count, result, opt);
                        if (count < 1)
                        {
                            product.Count = 1;
                        }
                        else
                        {
                            product.Count = count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen operation to every unit price, rounded to two decimals by Calc.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string opt = ((MenuItem)e.OriginalSource).Tag as string;
            double result = 0;
            if (InputDialog.ShowInputDialog(string.Format(JSON.GTA.Logistics.ywbb.Properties.Resources.DeclarePriceTitleFormat, Converter(opt)), ref result))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        product.Amount = Calc(product.Amount, result, opt, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Integer form. Divide truncates (7 / 2 gives 3), and dividing by zero throws, which the
        /// catch turns into the unchanged source. An unknown operation name also returns the
        /// source.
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
                    {
                        try
                        {
                            return (source / value);
                        }
                        catch
                        {
                            return source;
                        }
                    }
                case "Replace":
                    return value;
                default: return source;
            }
        }

        /// <summary>
        /// Add, subtract, multiply and divide results are rounded to the given digits, e.g. 3 ×
        /// 1.333 = 3.999 rounds to 4. Replace returns the entered value unrounded.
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
                    {
                        try
                        {
                            return Math.Round((source / value), disits);
                        }
                        catch
                        {
                            return source;
                        }
                    }
                case "Replace":
                    return value;
                default: return source;
            }
        }

        /// <summary>
        /// Gives the localized label for an operation name for use in the prompt title; an unknown
        /// name gives null, which string.Format inserts as empty text.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return JSON.GTA.Logistics.ywbb.Properties.Resources.AddTitle;
                case "Subtract":
                    return JSON.GTA.Logistics.ywbb.Properties.Resources.SubtractTitle;
                case "Multiply":
                    return JSON.GTA.Logistics.ywbb.Properties.Resources.MultiplyTitle;
                case "Divide":
                    return JSON.GTA.Logistics.ywbb.Properties.Resources.DivideTitle;
                case "Replace":
                    return JSON.GTA.Logistics.ywbb.Properties.Resources.ReplaceTitle;
                default: return null;
            }
        }
        #endregion

        /// <summary>
        /// Clears Remark on every product, which empties both the note and the packing fields in
        /// the next request.
        /// </summary>
        private void EmptyvacumClick(object sender, RoutedEventArgs e)
        {
            foreach (var order in _viewModels.Orders)
            {
                foreach (var product in order.ContainProduct)
                {
                    product.Remark = string.Empty;
                }
            }
        }

        /// <summary>
        /// Flips the check and saves "1" or "0". Orders are wrapped only in the constructor, so the
        /// new setting applies the next time the dialog opens.
        /// </summary>
        private void Merge_Click(object sender, RoutedEventArgs e)
        {
            if (this.Merge.IsChecked == true)
            {
                this.Merge.IsChecked = false;
                LogisticsClientHelper.Save("0");
            }
            else
            {
                this.Merge.IsChecked = true;
                LogisticsClientHelper.Save("1");
            }
        }

        /// <summary>
        /// Sets the same Remark on every product of every order; the prompt reuses the price title
        /// format with a fixed label.
        /// </summary>
        private void DistributionInformation_Click(object sender, RoutedEventArgs e)
        {
            string result = string.Empty;
            if (InputDialog.ShowInputDialog(string.Format(JSON.GTA.Logistics.ywbb.Properties.Resources.DeclarePriceTitleFormat, "批量修改配货信息"), ref result))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        product.Remark = result;
                    }
                }
            }
        }
    }
}
