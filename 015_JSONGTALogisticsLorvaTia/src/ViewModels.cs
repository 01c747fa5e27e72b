/*
 * Backs the order-creation window. Each incoming shop order is wrapped in an editable
 * LorvaTiaOrder, and once the window loads, a background call fetches the carrier's channel names.
 * The callback offers to re-enter bad credentials and retries, closes the window on other failures
 * or an empty list, and otherwise stores the channels and maps each order's shop shipping method
 * onto one. Submission builds a signed PreInputSet JSON request per order by string concatenation
 * and posts it. It writes either the new logistics result onto the source order or an error
 * message onto the wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Net;
using JSON.GTA.Logistics.LorvaTia.Properties;
using JSON.GTA.ControlLibrary;
using System.Xml;
using JSON.GTA.Logistics;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// This view model holds one editable LorvaTiaOrder per incoming order. It loads the carrier
    /// channels when the owner window loads, maps shop shipping methods onto them, and submits
    /// orders.
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The window whose Loaded event starts the channel fetch and whose DialogResult is set to
        /// close it when loading fails.
        /// </summary>
        private CreateOrder _owner;

        private List<MyType> _itemTypes;

        private List<MyType> _nlanguges;

        private List<MyType> _nPayWays;

        private IList<Country2> _countrys;

        private ObservableCollection<LorvaTiaOrder> _orders;

        /// <summary>
        /// The original shop orders; their shipping methods feed the channel mapping.
        /// </summary>
        private ReadOnlyCollection<LogisticsOrder2> Source { get; set; }
        private ShopType ShopType { get; set; }
        private ReadOnlyCollection<string> _channels;
        public ViewModels(CreateOrder createOrder, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = createOrder;
            Source = datas;
            ShopType = type;
            // One wrapper per input order, in the same order. This includes orders that
            // CreateOrders would not count as having a country.
            List<LorvaTiaOrder> os = new List<LorvaTiaOrder>();
            foreach(var o in datas)
            {
                var z = new LorvaTiaOrder(o);
                os.Add(z);
            }
            Orders = new ObservableCollection<LorvaTiaOrder>(os);
            // Subscribed last, so Orders is already filled when the channel callback maps onto it.
            createOrder.Loaded += owner_Loaded;
        }

        public List<MyType> ItemTypes
        {
            get
            {
                // Each option list is read from LorvaTiaOrder on first access and then cached for
                // the life of this view model.
                if (_itemTypes == null)
                {
                    _itemTypes = LorvaTiaOrder.ItemTypes;
                }
                return _itemTypes;
            }
        }

        public List<MyType> NLanguagesList
        {
            get
            {
                if (_nlanguges == null)
                {
                    _nlanguges = LorvaTiaOrder.NLanguages;
                }
                return _nlanguges;
            }
        }

        public List<MyType> NPayWays
        {
            get
            {
                if (_nPayWays == null)
                {
                    _nPayWays = LorvaTiaOrder.NPayWays;
                }
                return _nPayWays;
            }
        }

        public IList<Country2> Countrys
        {
            get
            {
                if (_countrys == null)
                {
                    // The country list comes from Country2Collection.Current on first access and
                    // is cached the same way.
                    _countrys = Country2Collection.Current;
                }
                return _countrys;
            }
        }
        
        private void owner_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<string[]>(GetLogisticsWays, GetLogisticsWayCallback); ;
        }

        private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // Bad credentials lead to an offer to re-enter them. A confirmed new account
                // restarts the fetch with this same callback, so the cycle repeats until the fetch
                // succeeds or the user declines or cancels.
                if (obj.Error is UnlicensedException)
                {
                    if (MessageBoxHelper.Confirm("你输入的客户Id或授权码不正确，是否重新输入？"))
                    {
                        if (new InputClientAccount().ShowDialog() == true)
                        {
                            ThreadProxy.Execute<string[]>(GetLogisticsWays, GetLogisticsWayCallback);
                            return;
                        }
                        else
                        {
                            // The window is closed only when IsOpen reports it still open.
                            if(_owner.IsOpen())_owner.DialogResult = false;
                            return;
                        }
                    }
                    else
                    {
                        if (_owner.IsOpen()) _owner.DialogResult = false;
                        return;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    if (_owner.IsOpen()) _owner.DialogResult = false;
                    return;
                }

            }

            var result = obj.Result as string[];
            // A null result, which GetLogisticsWays returns when login validation fails, or an
            // empty list closes the window without a message.
            if (result == null || result.Length < 1)
            {
                _owner.DialogResult = false;
                return;
            }
            Channels = new ReadOnlyCollection<string>(result);
            // Channels must be assigned before MappingWays, which reads them.
            MappingWays();
        }

        public void MappingWays()
        {
            // Each distinct shop shipping method is sent once, together with every channel name.
            var ways = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.LorvaTia,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c).ToArray(), true);
            if (ways != null)
            {
                //给订单分配物流
                foreach (var order in Orders)
                {
                    // Each order's shipping method is looked up in the mapping result. First
                    // throws InvalidOperationException if the mapped name is not among the
                    // channels.
                    order.EMSKIND = Channels.First(p => p == ways[order.Source.OldLogistics.ShippingWay]);
                }
            }
        }

        public ReadOnlyCollection<string> Channels
        {
            get { return _channels; }
            set
            {
                // The setters in this class raise PropertyChanged only when the stored value
                // actually changes.
                if (_channels != value)
                {
                    _channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }


        /// <summary>
        /// Explicit backing delegate for the event; the attribute excludes it from binary
        /// serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        #region private

        private string[] GetLogisticsWays()
        {

            // Runs on the background thread, so these property changes are raised from that
            // thread. The finally block resets both on every exit, including exceptions.
            IsWaiting = true;
            WaitMessage = Lang.LoadingShippingWays;
            try
            {
                // When login validation fails, the method falls through to return null, which the
                // callback treats as having no channels.
                if (Helper.ValidationLogin())
                {
                    using (WebClient webc = new WebClient())
                    {
                        long ts = Helper.ToTimestamp();
                        var datas = Helper.GetClientAccount();
                        string str = GetJosnStr(ts, datas);
                        string responseStr = null;
                        try
                        {
                            responseStr = Encoding.UTF8.GetString(webc.UploadData(Helper.doApp, Encoding.UTF8.GetBytes(str)));
                        }
                        catch
                        {
                            // Any upload failure is replaced by NotFoundServiceException, dropping
                            // the original error. The callback shows its message and closes the
                            // window.
                            throw new NotFoundServiceException();
                        }
                        if (responseStr != null)
                        {
                            JObject jo = JObject.Parse(responseStr);
                            // A positive ReturnValue means the list is usable. Zero or a negative
                            // value raises UnlicensedException, which triggers the re-entry
                            // prompt.
                            if (jo["ReturnValue"].Value<int>() > 0)
                            {
                                JArray arr = jo["List"].Value<JArray>();
                                var ways = new List<string>();
                                foreach (JToken list in arr)
                                {
                                    // Only each entry's oName is kept; these names become the
                                    // channel values later assigned to EMSKIND.
                                    string value = list["oName"].Value<string>();
                                    ways.Add(value);
                                }
                                return ways.ToArray();
                            }
                            else
                            {
                                throw new UnlicensedException("用户Id或授权密钥不正确!");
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

        private string GetJosnStr(long timestamp, string[] datas)
        {
            // icID is written unquoted, so the first account value must be numeric text for the
            // JSON to parse. With account values "123" and "k" and timestamp 1000, the MD5 is
            // taken over "1231000k". The output is then
            // {"RequestName":"EmsKindList","icID":123,"TimeStamp":1000,"MD5":" followed by that
            // hash and a closing quote and brace.
            string md5 = Helper.GenMD5(datas[0] + timestamp.ToString() + datas[1], Encoding.UTF8);
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"RequestName\":\"EmsKindList\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp.ToString() + ",");
            sb.Append("\"MD5\":\"" + md5 + "\"}");
            return sb.ToString();
        }
        #endregion
        public ObservableCollection<LorvaTiaOrder> Orders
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

        #region 提交订单

        private bool submit(LorvaTiaOrder order)
        {
            // One product without an error is enough. An order whose products all have errors, or
            // which has no products, fails the required-fields check.
            bool containPro = false;
            foreach (var p in order.ContainProducts)
            {
                if (string.IsNullOrWhiteSpace(p.Error))
                {
                    containPro = true;
                    break;
                }
            }
            if (string.IsNullOrWhiteSpace(order.Error) && containPro)
            {
                // An order already submitted, or a failed login validation, returns false without
                // setting any message.
                if (Helper.ValidationLogin() && !order.IsSubmitted)
                {
                    long ts = Helper.ToTimestamp();
                    var datas = Helper.GetClientAccount();
                    string number = null;
                    // Matches CJK ideographs from U+4E00 to U+9FA5. A tracking number containing
                    // any of them is rejected before a request is sent.
                    Regex re = new Regex("[\\u4e00-\\u9fa5]"); //汉字
                    // A blank tracking number leaves number null, which the request writes as
                    // empty cNum and cNo strings.
                    if (!string.IsNullOrWhiteSpace(order.TrackingNumber))
                    {
                        if (re.IsMatch(order.TrackingNumber))
                        {
                            order.ErrorMessage = "运单号不能含有汉字";
                            return false;
                        }
                        else
                            number = order.TrackingNumber;
                    }

                    var str = GetRequestData(order, ts, datas, number);
                    try
                    {
                        using (WebClient webc = new WebClient())
                        {
                            var result = webc.UploadData(Helper.doApp, Encoding.UTF8.GetBytes(str));
                            string ret = Encoding.UTF8.GetString(result);
                            JObject jo = JObject.Parse(ret);
                            int ErrCode = jo["ReturnValue"].Value<int>();
                            // A ReturnValue above zero means the request was processed; the
                            // per-order outcome comes from OK and ErrList.
                            if (ErrCode > 0)
                            {
                                int OK = jo["OK"].Value<int>();
                                JArray arr = jo["ErrList"].Value<JArray>();
                                foreach (JToken list in arr)
                                {
                                    string value = list["cNo"].Value<string>();
                                    // OK is read once for the whole reply. While it is positive,
                                    // each ErrList entry writes NewLogistics again, so the last
                                    // entry's cNo is the one kept.
                                    if (OK > 0)
                                    {
                                        double price = 0;
                                        double weight = 0;
                                        // Price sums DeclarePrice without quantity, while weight
                                        // multiplies by quantity. For example, products (price
                                        // 3.5, weight 0.2, quantity 2) and (1, 0.5, 1) give price
                                        // 4.5 and weight 0.9.
                                        foreach(var p in order.ContainProducts)
                                        {
                                            price += p.DeclarePrice;
                                            weight += p.DeclareWeight * p.DeclareQuantity;
                                        }
                                        // A blank cNo still records the chosen channel and the
                                        // totals, with a null tracking number.
                                        if (!string.IsNullOrWhiteSpace(value))
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(value, order.EMSKIND, price, weight);
                                        }
                                        else
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(null, order.EMSKIND, price, weight);
                                        }

                                        order.IsSubmitted = true;
                                    }
                                    else
                                    {
                                        order.ErrorMessage = list["cMess"].Value<string>();
                                        return false;
                                    }
                                }
                                // Also reached when ErrList is empty, so a positive ReturnValue
                                // with no entries returns true without marking the order
                                // submitted.
                                return true;
                            }
                            else
                            {
                                // Non-positive codes are turned into text by
                                // Helper.GetErrorMessage, and the method returns false.
                                order.ErrorMessage = Helper.GetErrorMessage(ErrCode.ToString());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Network, parsing and missing-field errors all end here with one generic
                        // message; the order stays unsubmitted.
                        order.ErrorMessage = "服务器链接异常，请稍后再试或者联系示例速运客服！";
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
        /// Builds the same signed header as the other requests, with the DoGetNo name, the given
        /// channel and a fixed iType of 0.
        /// </summary>
        private string GetNoRequestDatas(string[] datas, long timestamp, string cEmsKind)
        {
            StringBuilder sb = new StringBuilder();
            string md5 = Helper.GenMD5(datas[0] + timestamp.ToString() + datas[1], Encoding.UTF8);
            sb.Append("{\"RequestName\":\"DoGetNo\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp.ToString() + ",");
            sb.Append("\"MD5\":\"" + md5 + "\",");
            sb.Append("\"cEmsKind\":\"" + cEmsKind + "\",");
            sb.Append("\"iType\":0}");
            return sb.ToString();
        }

        public bool Submit(LorvaTiaOrder order)
        {
            // submit runs synchronously on the caller's thread, so the waiting state covers the
            // whole network call.
            IsWaiting = true;
            WaitMessage = Lang.SubmittingOrder;
            bool ret = submit(order);
            IsWaiting = false;
            return ret;
        }

        private string GetRequestData(LorvaTiaOrder order, long timestamp, string[] datas, string cNo)
        {
            StringBuilder sb = new StringBuilder();
            string md5 = Helper.GenMD5(datas[0] + timestamp.ToString() + datas[1], Encoding.UTF8);
            sb.Append("{\"RequestName\":\"PreInputSet\",");
            sb.Append("\"icID\":" + datas[0] + ",");
            sb.Append("\"TimeStamp\":" + timestamp.ToString() + ",");
            sb.Append("\"MD5\":\"" + md5 + "\",");
            sb.Append("\"RecList\":[{");
            sb.Append("\"iID\":0,");
            // Item type, language and pay way are written from their Name values without quotes,
            // so those names must be numeric text.
            sb.Append("\"nItemType\":" + order.ItemType.Name + ",");
            sb.Append("\"nLanguage\":" + order.NLanguage.Name + ",");
            sb.Append("\"cEmsKind\":\"" + order.EMSKIND + "\",");
            // The destination is sent twice: cDes carries the Chinese country name and cRCountry
            // the English one.
            sb.Append("\"cDes\":\"" + order.Rcountry.NameCN + "\",");
            sb.Append("\"nPayWay\":" + order.NpayWay.Name + ",");
            // cNum and cNo carry the same value. Concatenating a null gives an empty string, so an
            // order without a tracking number sends "cNum":"".
            sb.Append("\"cNum\":\"" + cNo + "\",");
            sb.Append("\"cNo\":\"" + cNo + "\",");
            sb.Append("\"cReceiver\":\"" + order.Receiver + "\",");
            sb.Append("\"cRUnit\":\"\",");
            sb.Append("\"cRAddr\":\"" + GetStreet(order) + "\",");
            sb.Append("\"cRCity\":\"" + order.RCity + "\",");
            sb.Append("\"cRPostcode\":\"" + order.RPostCode + "\",");
            sb.Append("\"cRProvince\":\"" + order.RProvince + "\",");
            sb.Append("\"cRCountry\":\"" + order.Rcountry.NameEN + "\",");
            sb.Append("\"cRPhone\":\"" + order.RPhone + "\",");
            sb.Append("\"cREMail\":\"" + order.REmail + "\",");
            sb.Append("\"cRSms\":\"" + order.RSMS + "\",");
            sb.Append("\"GoodsList\":[");
            foreach (OrderProduct p in order.ContainProducts)
            {
                sb.Append("{\"cxGoods\":\"" + p.DeclareNameCn + "\",");
                sb.Append("\"ixQuantity\":" + p.DeclareQuantity.ToString() + ",");
                sb.Append("\"fxPrice\":" + p.DeclarePrice.ToString());
                sb.Append("},");
            }
            // Removes the comma after the last goods entry. submit calls this only when at least
            // one product exists, so the removed character is always that comma.
            sb.Remove(sb.Length - 1, 1);
            sb.Append("]}]}");
            return sb.ToString();
        }

        private void WriteElement(XmlWriter writer, string name, string value)
        {
            // A blank value produces no element at all rather than an empty one.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        private string GetStreet(LorvaTiaOrder order)
        {
            // Blank street lines are skipped, so Street1 "A" with an empty Street2 gives just "A".
            // Two filled lines are separated by Environment.NewLine.
            return string.Join(Environment.NewLine, new string[] { order.Street1, order.Street2 }.Where(str => !string.IsNullOrWhiteSpace(str)));
        }
        #endregion

        internal bool Submit(LorvaTiaOrder[] orders)
        {
            bool ret = false;
            IsWaiting = true;
            WaitMessage = Lang.SubmittingOrder;
            // Every order is attempted in turn, but ret keeps only the last result. A failure
            // followed by a success returns true, and an empty array returns false.
            foreach(var o in orders)
            {
                ret = submit(o);
            }
            IsWaiting = false;
            return ret;
        }
    }
}
