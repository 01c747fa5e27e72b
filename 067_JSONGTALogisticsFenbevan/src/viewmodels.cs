/*
 * Holds the state and server calls behind a shipping dialog that books orders with the courier
 * service behind LogisticsCompany.FENBEVAN. ViewModels wraps each source order in a FenbevanOrder.
 * Once the owner window has loaded, it fetches the channel list and maps each order's old shipping
 * way onto one of those channels. Submitting an order runs two POSTs to Helper.doApp: DoGetNo for
 * a tracking number, unless the user typed one, then PreInputSet with the full order. Every
 * request is signed with Helper.GenMD5 over the saved account id, a timestamp and the key.
 * InputClientAccount collects and saves that account pair when it is missing or rejected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.Fenbevan.Properties;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Fenbevan
{
    /// <summary>
    /// View model for the shipping dialog. It wraps each source order in a FenbevanOrder, loads the
    /// courier's channel names once the dialog has loaded, and submits orders one at a time.
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {

        /// <summary>
        /// The dialog that owns this view model; the load callback sets its DialogResult to close
        /// it when channels can't be loaded.
        /// </summary>
        CreateOrder _owner = null;
        /// <summary>
        /// Stores the source orders and shop type for MappingWays and wraps each one in a
        /// FenbevanOrder. The channel fetch is hooked to the window's Loaded event, so no request
        /// is made until the window is shown.
        /// </summary>
        public ViewModels(CreateOrder createOrder, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = createOrder;
            Source = datas;
            ShopType = type;
            List<FenbevanOrder> os = new List<FenbevanOrder>();
            foreach (var d in datas)
            {
                FenbevanOrder auctionOrder = new FenbevanOrder(d);
                os.Add(auctionOrder);
            }
            Orders = new ObservableCollection<FenbevanOrder>(os);
            createOrder.Loaded += new RoutedEventHandler(owner_Loaded);
        }

        //ItemType
        private List<MyType> _itemTypes;
        /// <summary>
        /// Fetched from FenbevanOrder on first read and cached, so later reads return the same list
        /// instance.
        /// </summary>
        public List<MyType> ItemTypes
        {
            get
            {
                if (_itemTypes == null)
                {
                    _itemTypes = FenbevanOrder.ItemTypes;
                }
                return _itemTypes;
            }
        }
        //language
        private List<MyType> _nlanguges;
        /// <summary>
        /// Same lazy caching as ItemTypes, over FenbevanOrder.NLanguages.
        /// </summary>
        public List<MyType> NLanguagesList
        {
            get
            {
                if (_nlanguges == null)
                {
                    _nlanguges = FenbevanOrder.NLanguages;
                }
                return _nlanguges;
            }
        }
        //payway
        private List<MyType> _nPayWays;
        /// <summary>
        /// Same lazy caching as ItemTypes, over FenbevanOrder.NPayWays.
        /// </summary>
        public List<MyType> NPayWays
        {
            get
            {
                if (_nPayWays == null)
                {
                    _nPayWays = FenbevanOrder.NPayWays;
                }
                return _nPayWays;
            }
        }
        //Countrys
        private IList<Country2> _countrys;
        /// <summary>
        /// Read once from Country2Collection.Current and then reused.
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
        void owner_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs GetLogisticsWays through ThreadProxy, which hands the outcome to
            // GetLogisticsWayCallback as a ThreadProxyCallbackResult.
            ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
        }

        /// <summary>
        /// Turns the channel fetch result into UI state. On success it fills Channels and
        /// pre-selects a channel per order. On a licence error it offers to re-enter the account
        /// and retries. On any other error, or an empty list, it closes the owner dialog with
        /// DialogResult false.
        /// </summary>
        void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {

            if (obj.HasError)
            {
                // UnlicensedException is what GetLogisticsWays throws when the server's
                // ReturnValue is not positive, which means the stored id or key was refused.
                if (obj.Error is UnlicensedException)
                {
                    var confirm = MessageBoxHelper.Confirm("你输入的客户Id或授权码不正确，是否重新输入？");
                    if (confirm)
                    {
                        var inputClientAccount = new InputClientAccount();
                        var result = inputClientAccount.ShowDialog();
                        if (result.HasValue && result.Value)
                        {

                            // The account was saved again by the input dialog, so the same fetch
                            // and callback pair is started once more. This can repeat for as long
                            // as the user keeps entering credentials.
                            ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        else
                        {
                            // IsOpen is checked before DialogResult is set, since the window may
                            // already have been closed.
                            if (_owner.IsOpen())
                            {
                                _owner.DialogResult = false;
                            }
                        }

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

                return;
            }

            // GetLogisticsWays returns null when the user declines to log in, so a null result
            // ends the dialog just as an empty array does.
            var way = (string[])obj.Result;
            if (way != null && way.Length >= 1)
            {
                Channels = new ReadOnlyCollection<string>(way);
                MappingWays();
            }
            else
            {
                // Unlike the error paths, this branch sets DialogResult without checking IsOpen
                // first.
                _owner.DialogResult = false;
            }

        }
        private ReadOnlyCollection<LogisticsOrder2> Source
        {
            get;
            set;
        }
        private ShopType ShopType { get; set; }
        /// <summary>
        /// Asks LogisticsHelper to map each distinct old shipping way of the source orders onto one
        /// of the fetched Channels. Each order's EMSKIND is then set to the matching channel
        /// string. It depends on Channels being filled first, so it is only called after a
        /// successful fetch.
        /// </summary>
        public void MappingWays()
        {
            var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.FENBEVAN,
                                                     Source.Select(s => s.OldLogistics.ShippingWay)
                                                         .Distinct()
                                                         .ToArray(),
                                                     Channels.Select(c => c)
                                                         .ToArray(), true
                );
            if (maps != null)
            {
                foreach (var order in Orders)
                {
                    // maps is indexed by the order's old shipping way. First then picks the entry
                    // in Channels equal to the mapped value, so a mapped value that is not in
                    // Channels throws.
                    order.EMSKIND = Channels.First(p => p == maps[order.Source.OldLogistics.ShippingWay]);
                }
            }
        }

        /// <summary>
        /// Fetches channel names with an EmsKindList request and returns the oName of every entry
        /// in the response's List. The waiting state is shown for the call's whole duration and is
        /// cleared in finally, even when it throws.
        /// </summary>
        private string[] GetLogisticsWays()
        {
            IsWaiting = true;
            WaitMessage = JSON.GTA.Lang.LoadingShippingWays;
            try
            {
                // ValidationLogin may open the account dialog. When the user cancels it, the
                // method skips the request and returns null.
                if (Helper.ValidationLogin())
                {
                    using (WebClient client = new WebClient())
                    {
                        var timestamp = Helper.ToTimestamp();
                        var datas = Helper.GetClientAccount();

                        var request = GetJosnStr(timestamp, datas);
                        string result = null;
                        try
                        {
                            // Any transport failure is rethrown as NotFoundServiceException, so
                            // the callback shows its message and closes the dialog instead of
                            // treating it as a licence problem.
                            result = System.Text.Encoding.UTF8.GetString(client.UploadData(Helper.doApp, System.Text.Encoding.UTF8.GetBytes(request)));
                        }
                        catch (Exception)
                        {
                            throw new NotFoundServiceException();
                        }
                        if (result != null)
                        {
                            var jObj = JObject.Parse(result);
                            // A positive ReturnValue means the signature was accepted. Anything
                            // else, zero or a negative code, is reported as a bad id or key.
                            if (jObj["ReturnValue"].Value<int>() > 0)
                            {
                                var list = jObj["List"].Value<JArray>();
                                List<string> ways = new List<string>();
                                foreach (var item in list)
                                {
                                    ways.Add(item["oName"].Value<string>());
                                }
                                return ways.ToArray();
                            }
                            else
                            {
                                throw new UnlicensedException("用户Id或授权密钥不正确!");//用户Id或授权密钥不正确
                            }
                        }
                    }
                }
                return null;
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
            }
        }

        /// <summary>
        /// Builds the EmsKindList request by concatenation. datas[0] is the account id and datas[1]
        /// the key. The MD5 is taken over id + timestamp + key: for example, id "12", timestamp
        /// 1000 and key "k" hash the string "121000k". icID is written unquoted, so the id must be
        /// numeric text for the JSON to be valid.
        /// </summary>
        private String GetJosnStr(Int64 timestamp, String[] datas)
        {
            String md5 = Helper.GenMD5(datas[0] + timestamp + datas[1], Encoding.UTF8);
            StringBuilder sb = new StringBuilder();

            sb.Append("{\"RequestName\":\"" + "EmsKindList" + "\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp + ",");
            sb.Append("\"MD5\":\"" + md5 + "\"}");
            return sb.ToString();
        }
        ObservableCollection<FenbevanOrder> _orders;
        /// <summary>
        /// Raises PropertyChanged only when a different collection instance is assigned. Changes
        /// inside the collection are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<FenbevanOrder> Orders
        {
            get
            {
                return _orders;
            }
            set
            {
                if (_orders != value)
                {
                    _orders = value;
                    OnPropertyChanged("Orders");
                }
            }
        }

        ReadOnlyCollection<string> _channels;
        /// <summary>
        /// Set once per successful fetch. Like Orders, it notifies only when the reference changes.
        /// </summary>
        public ReadOnlyCollection<string> Channels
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
        /// The event's handlers are kept in this explicitly managed field. Marking it NonSerialized
        /// keeps subscribers out of any serialization of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Copies nothing before invoking, so it fires whatever handlers are attached at the moment
        /// of the call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        private bool _isWaiting = false;

        /// <summary>
        /// Bound to the busy indicator. GetLogisticsWays and the Submit overloads raise it around
        /// their server calls.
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
        /// Text shown with the busy indicator. GetLogisticsWays clears it when the fetch ends.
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


        /// <summary>
        /// Submits one order and returns true only when PreInputSet accepts it. It first requires a
        /// blank order-level Error and at least one product with a blank Error. It then gets a
        /// tracking number, either the user's own or one from DoGetNo, and posts the order. Each
        /// failure writes a message to order.ErrorMessage and returns false. The exceptions are an
        /// already submitted order and a declined login, which return false with no message.
        /// </summary>
        private bool submit(FenbevanOrder order)
        {
            bool result = false;
            // At least one valid product is enough. An order with no products leaves result false
            // and gets the missing-fields message.
            foreach (var prodcut in order.ContainProducts)
            {
                if (string.IsNullOrWhiteSpace(prodcut.Error))
                {
                    result = true;
                    break;
                }
            }
            if (string.IsNullOrWhiteSpace(order.Error) && result == true)
            {
                if (Helper.ValidationLogin() && !order.IsSubmitted)
                {
                    Int64 timestamp = Helper.ToTimestamp();
                    var datas = Helper.GetClientAccount();
                    string trackingNumber = null;
                    var isShast = new Regex(@"[\u4e00-\u9fa5]");
                    bool flag = true;
                    if (!string.IsNullOrWhiteSpace(order.TrackingNumber))
                    {
                        if (isShast.IsMatch(order.TrackingNumber))
                        {
                            order.ErrorMessage = "运单号不能含有汉字";
                            return false;
                        }
                        else
                        {
                            // A usable number typed by the user suppresses the DoGetNo request,
                            // and that number is sent as the order's cNo.
                            flag = false;
                            trackingNumber = order.TrackingNumber;
                        }
                    }


                    if (flag)
                    {
                        using (WebClient getNoWebClient = new WebClient())
                        {
                            string getNoData = GetNoRequestDatas(datas, timestamp, order.EMSKIND);
                            try
                            {
                                string getNoResul = System.Text.Encoding.UTF8.GetString(getNoWebClient.UploadData(Helper.doApp, System.Text.Encoding.UTF8.GetBytes(getNoData)));
                                var jObj = JObject.Parse(getNoResul);
                                int getNoReturnValue = jObj["ReturnValue"].Value<int>();
                                // Only ReturnValue 1 carries a number in cNo. Zero gets its own
                                // message about the channel, and other codes are translated by
                                // Helper.GetErrorMessage.
                                if (getNoReturnValue == 1)
                                {
                                    var resultArr = jObj.Value<string>("cNo");
                                    trackingNumber = resultArr;
                                }
                                else
                                {
                                    if (getNoReturnValue == 0)
                                    {
                                        order.ErrorMessage = "获取转单号失败，有可能该渠道没有资源或未定义，请联系Kestrel物流客户！";
                                        return false;
                                    }
                                    else
                                    {
                                        order.ErrorMessage = Helper.GetErrorMessage(getNoReturnValue.ToString());
                                        return false;
                                    }
                                }
                            }
                            catch
                            {
                                order.ErrorMessage = "服务器链接异常，请稍后再试或者联系Kestrel物流客户！";
                                return false;
                            }
                        }
                    }

                    // Guards against a DoGetNo success that still returned an empty cNo.
                    if (string.IsNullOrWhiteSpace(trackingNumber))
                    {
                        order.ErrorMessage = "获取转单号失败，有可能该渠道没有资源或未定义，请联系Kestrel物流客户！";
                        return false;
                    }

                    var request = GetRequestData(order, timestamp, datas, trackingNumber);
                    try
                    {
                        using (WebClient client = new WebClient())
                        {

                            string response = System.Text.Encoding.UTF8.GetString(client.UploadData(Helper.doApp, System.Text.Encoding.UTF8.GetBytes(request)));
                            var jObj = JObject.Parse(response);
                            int ReturnValue = jObj["ReturnValue"].Value<int>();
                            int Ok = jObj["OK"].Value<int>();
                            // A positive ReturnValue only means the request was processed.
                            // Per-record success is given by OK, and the detail for each record is
                            // in ErrList.
                            if (ReturnValue > 0)
                            {

                                var list = jObj["ErrList"].Value<JArray>();
                                foreach (var item in list)
                                {
                                    string trackingnumber = item["cNo"].Value<string>();
                                    // On success the order's NewLogistics is built with the cNo
                                    // from ErrList when one is present, and IsSubmitted is set. A
                                    // later submit call for the same order then skips the server.
                                    if (Ok > 0)
                                    {

                                        if (!string.IsNullOrWhiteSpace(trackingnumber))
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(trackingnumber, order.EMSKIND, null, null, order.TrackingNumber, order.EMSKIND, null);
                                        }
                                        else
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(null, order.EMSKIND, null, null, order.EMSKIND, null, null);
                                        }
                                        order.IsSubmitted = true;
                                    }
                                    else
                                    {
                                        // A rejected record returns at once with the server's
                                        // cMess text as the error.
                                        order.ErrorMessage = item["cMess"].Value<string>();
                                        return false;
                                    }
                                }
                                // Reached after the whole ErrList is processed. An empty ErrList
                                // also ends here and returns true.
                                return true;
                            }
                            else
                            {
                                order.ErrorMessage = Helper.GetErrorMessage(ReturnValue.ToString());
                                return false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        order.ErrorMessage = "服务器链接异常，请稍后再试或者联系Kestrel物流客户！";
                        return false;
                    }
                }
            }
            else
            {
                order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
            }
            return false;
        }

        /// <summary>
        /// Builds the DoGetNo request for one channel. The signature is the same as in GetJosnStr,
        /// and the channel name goes through JsonString, so quotes and backslashes in it are
        /// escaped.
        /// </summary>
        private String GetNoRequestDatas(String[] datas, Int64 timestamp, String cEmsKind)
        {
            StringBuilder sb = new StringBuilder();
            String md5 = Helper.GenMD5(datas[0] + timestamp + datas[1], Encoding.UTF8);
            sb.Append("{\"RequestName\":\"" + "DoGetNo" + "\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp + ",");
            sb.Append("\"MD5\":\"" + md5 + "\",");
            sb.Append("\"cEmsKind\":" + JsonString(cEmsKind) + ",");
            sb.Append("\"iType\":0}");
            return sb.ToString();
        }
        /// <summary>
        /// Wraps the private submit with the busy indicator for one order. WaitMessage is left set
        /// after the call.
        /// </summary>
        public Boolean Submit(FenbevanOrder order)
        {
            bool flag = false;

            IsWaiting = true;
            WaitMessage = Lang.SubmittingOrder;

            flag = submit(order);

            IsWaiting = false;

            return flag;
        }
        /// <summary>
        /// Builds the PreInputSet body for a single record. The receiver fields go through
        /// JsonString, but the Name of ItemType, NLanguage and NpayWay is written unquoted, so
        /// those names must be numeric text. The tracking number fills both cNum and cNo. cDes
        /// takes the country's NameCN, while cRCountry takes its NameEN.
        /// </summary>
        private String GetRequestData(FenbevanOrder order, Int64 timestamp, String[] datas, String cNo)
        {
            StringBuilder sb = new StringBuilder();
            String md5 = Helper.GenMD5(datas[0] + timestamp + datas[1], Encoding.UTF8);
            sb.Append("{\"RequestName\":\"" + "PreInputSet" + "\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp + ",");
            sb.Append("\"MD5\":\"" + md5 + "\",");
            sb.Append("\"RecList\":[{");
            sb.Append("\"iID\":0,");
            sb.Append("\"nItemType\":" + order.ItemType.Name + ",");
            sb.Append("\"nLanguage\":" + order.NLanguage.Name + ",");
            sb.Append("\"cEmsKind\":" + JsonString(order.EMSKIND) + ",");
            sb.Append("\"cDes\":" + JsonString(order.Rcountry.NameCN) + ",");
            sb.Append("\"nPayWay\":" + order.NpayWay.Name + ",");
            sb.Append("\"cNum\":" + JsonString(cNo) + ",");
            sb.Append("\"cNo\":" + JsonString(cNo) + ",");
            sb.Append("\"cReceiver\":" + JsonString(order.Receiver) + ",");
            sb.Append("\"cRUnit\":\"" + "" + "\",");
            sb.Append("\"cRAddr\":" + JsonString(GetStreet(order)) + ",");
            sb.Append("\"cRCity\":" + JsonString(order.RCity) + ",");
            sb.Append("\"cRPostcode\":" + JsonString(order.RPostCode) + ",");
            sb.Append("\"cRProvince\":" + JsonString(order.RProvince) + ",");
            sb.Append("\"cRCountry\":" + JsonString(order.Rcountry.NameEN) + ",");
            sb.Append("\"cRPhone\":" + JsonString(order.RPhone) + ",");
            sb.Append("\"cREMail\":" + JsonString(order.REmail) + ",");
            sb.Append("\"cRSms\":" + JsonString(order.RSMS) + ",");
            sb.Append("\"GoodsList\":[");
            // Each goods entry is written with a trailing comma. DeclareQuantity and DeclarePrice
            // are written unquoted through their ToString.
            foreach (var item in order.ContainProducts)
            {
                sb.Append("{\"cxGoods\":" + JsonString(item.DeclareNameCn) + ",");
                sb.Append("\"ixQuantity\":" + item.DeclareQuantity + ",");
                sb.Append("\"fxPrice\":" + item.DeclarePrice);
                sb.Append("},");
            }
            // Drops the comma after the last goods entry before the arrays and the outer object
            // are closed.
            sb.Remove(sb.Length - 1, 1);
            sb.Append("]}]}");
            return sb.ToString();
        }

        /// <summary>
        /// Turns any value into a quoted, escaped JSON string. Convert.ToString maps null to an
        /// empty string, so a null field is sent as "".
        /// </summary>
        private static String JsonString(Object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        /// <summary>
        /// Writes an element only when the value has visible text, so null or whitespace values
        /// produce no element at all.
        /// </summary>
        void WriteElement(XmlWriter writer, string name, string value)
        {
            if (!String.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }


        /// <summary>
        /// Joins Street1 and Street2 with Environment.NewLine, skipping blank lines. For example,
        /// "12 Main St" and " " give just "12 Main St", and two blanks give "".
        /// </summary>
        private String GetStreet(FenbevanOrder order)
        {
            var street = new[] { order.Street1, order.Street2 };
            return String.Join(Environment.NewLine, street.Where(str => !string.IsNullOrWhiteSpace(str)));
        }

        /// <summary>
        /// Submits the orders in array order under a single busy indicator. Each order's outcome is
        /// recorded on that order, and the returned flag is the result of the last order only, or
        /// false for an empty array.
        /// </summary>
        internal Boolean Submit(FenbevanOrder[] orders)
        {
            bool flag = false;

            IsWaiting = true;
            WaitMessage = Lang.SubmittingOrder;

            foreach (var order in orders)
            {
                flag = submit(order);
            }
            IsWaiting = false;
            return flag;
        }
    }

    /// <summary>
    /// Shared settings and helpers for the courier requests: endpoint URLs, the stored account,
    /// timestamps, signatures and error-code text.
    /// </summary>
    public static class Helper
    {
        // the server the carrier gave (appSettings LogisticsServerUri puts this machine in its place)
        public static readonly String ServiceUri = LogisticsServer.GetUri("http://203.0.113.7:80/");
        /// <summary>
        /// Every request in ViewModels, from the channel list to DoGetNo and PreInputSet, is POSTed
        /// to this single URL. The RequestName field in the body selects the operation.
        /// </summary>
        public static readonly String doApp = ServiceUri + "cgi-bin/EmsData.dll?DoApp";
        /// <summary>
        /// 标签打印页：username、password、guahao(运单号，逗号分隔)、e(纸张)
        /// </summary>
        public static readonly String print = ServiceUri + "cgi-bin/EmsApiPrint.dll";
        /// <summary>
        /// Epoch used by ToTimestamp. It is set eight hours after midnight, while ToTimestamp
        /// subtracts it from UtcNow.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 8, 0, 0);


        /// <summary>
        /// Returns the stored pair as { id, key } only when both entries exist and are non-blank. A
        /// partial or malformed record gives null, which ValidationLogin treats as not logged in.
        /// </summary>
        public static String[] GetClientAccount()
        {
            var clientAccount = LogisticsClientHelper.Read(LogisticsCompany.FENBEVAN);

            if (clientAccount != null
                && clientAccount.Length == 2
                && !String.IsNullOrWhiteSpace(clientAccount[0])
                && !String.IsNullOrWhiteSpace(clientAccount[1]))
            {
                return clientAccount;
            }
            return null;
        }
        /// <summary>
        /// Milliseconds elapsed from _startDate to the current UTC time. This value is the
        /// TimeStamp field and is also hashed into the signature, so both must use the same number.
        /// </summary>
        public static Int64 ToTimestamp()
        {
            var time = DateTime.UtcNow - _startDate;
            return (Int64)time.TotalMilliseconds;
        }

        /// <summary>
        /// Maps the server's ReturnValue code, passed as text, to a readable message. Codes not
        /// listed, including positive ones, fall to the default text.
        /// </summary>
        public static String GetErrorMessage(String biaoji)
        {
            switch (biaoji)
            {
                case "0": return "没有结果或零处理";
                case "-1": return "唯一性字段值重复，操作失败";
                case "-2": return "记录不存在，操作失败";
                case "-3": return "未提供必须的请求参数，操作失败";
                case "-4": return "请求不支持，版本错误或请求未实现";
                case "-7": return "安全效验失败，不是配置的IP或数字签名错误";
                case "-8": return "未获授权";
                case "-9": return "EMSDate.dll程序错误，通常为数据库查询失败";
                case "-14": return "未提供快递类别(cEmsKind)";
                case "-15": return "未定义快递类别的转单获取";
                case "-710": return "iCID错误，未提供或小于1";
                case "-711": return "iCID错误，客户不存在";
                case "-720": return "TimeStamp 错误，超出了同步阈值";
                case "-730": return "MD5 错误，长度不是32字符";
                case "-731": return "MD5 错误，不匹配";
                default: return "未知错误";
            }
        }
        /// <summary>
        /// Hashes the text in the given encoding and writes each of the 16 digest bytes as two
        /// lowercase hex digits, 32 characters in all. PadLeft keeps single-digit bytes two wide,
        /// so 0x0a becomes "0a".
        /// </summary>
        public static String GenMD5(String data, Encoding encoding)
        {
            byte[] buffer = encoding.GetBytes(data);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5buf = md5.ComputeHash(buffer);
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < md5buf.Length; i++)
            {
                s.Append(md5buf[i].ToString("x").PadLeft(2, '0'));
            }
            return s.ToString();
        }
        /// <summary>
        /// True when a complete account is already stored. Otherwise it opens the account dialog
        /// and returns whether the user confirmed it, which saves a new pair.
        /// </summary>
        public static Boolean ValidationLogin()
        {
            var c = GetClientAccount();
            if (c != null)
            {
                return true;
            }
            return InputClientAccount.ShowWindow();
        }
    }

    public partial class InputClientAccount : BaseWindow
    {

        /// <summary>
        /// Pre-fills both boxes from the stored account when there is one. Otherwise it focuses the
        /// empty id box.
        /// </summary>
        public InputClientAccount()
        {
            InitializeComponent();
            var strs = Helper.GetClientAccount();
            if (strs != null)
            {
                txtAccountId.Text = strs[0];
                txtAccountKey.Text = strs[1];
            }
            else
            {
                txtAccountId.Focus();
            }
        }

        /// <summary>
        /// Rejects a blank id or key with a message and keeps the window open. It saves the pair
        /// only when both are present, and setting DialogResult to true then closes the dialog.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(txtAccountId.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.ApiTokenNotNull);
                return;
            }
            if (String.IsNullOrWhiteSpace(txtAccountKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.KeyNotNull);
                return;
            }
            LogisticsClientHelper.Save(LogisticsCompany.FENBEVAN, new[] { txtAccountId.Text, txtAccountKey.Text });
            DialogResult = true;
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, which callers treat
        /// as declined.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the dialog on the UI thread. When called from another thread, it re-invokes itself
        /// through the application dispatcher and returns that result.
        /// </summary>
        internal static Boolean ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                var w = new InputClientAccount();
                var result = w.ShowDialog();
                return result != null && result.Value;
            }
            return (Boolean)Application.Current.Dispatcher.Invoke(new Func<Boolean>(ShowWindow));
        }
    }

    /// <summary>
    /// Pairs a Name with a Value. GetRequestData sends the Name of the selected item type, language
    /// and pay way.
    /// </summary>
    public class MyType
    {

        public MyType(String name, String value) { Name = name; Value = value; }
        public String Name { get; set; }
        public String Value { get; set; }
    }
}
