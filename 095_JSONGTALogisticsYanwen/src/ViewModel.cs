/*
 * Backs an order-creation window. It wraps each incoming logistics order in a YwOrder and loads
 * carrier accounts and local settings, and once the owner window has loaded it fixes up receiver
 * countries, fetches the carrier's channel list and assigns a channel to each order. The channel
 * list is filtered through a file of hidden channel ids to form ShowChannels, so GetShipWayHidden
 * must run after Channels is set and before MappingWays reads ShowChannels. Submitting serializes
 * an order to JSON, posts it to the carrier API and writes the returned waybill back onto the
 * source order. Setters raise PropertyChanged so bound controls follow the busy state and the
 * collections.
 */
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using System.IO;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Yanwen
{
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Window whose Loaded event starts country matching and channel loading; its DialogResult
        /// is set to false when no channel list can be obtained.
        /// </summary>
        private readonly CreateOrders _owner;
        private ObservableCollection<YWType> _accounts;
        private YWType _account;
        /// <summary>
        /// Channel ids to hide, read from or written to the hidden-channel file; SetShowChannel
        /// leaves these out of ShowChannels.
        /// </summary>
        private string[] logisticsService;
        private ObservableCollection<YwChannel> showChanels;

        public ViewModel(CreateOrders owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this._owner = owner;
            this.Source = datas;
            this.ShopType = type;
            // Account becomes the first account with IsOpen set; when none is open, FirstOrDefault
            // yields null and Account stays null.
            Accounts = Helper.GetAccounts();
            if (Accounts != null && Accounts.Count != 0)
            {
                Account = Accounts.FirstOrDefault(t => t.IsOpen);
            }

            List<YwOrder> objs = new List<YwOrder>();
            foreach (var item in datas)
            {
                objs.Add(new YwOrder(item));
            }
            // configUrl must be assigned before ReadConfig, which reads the customs-code
            // auto-matching flag from this file in the shop type's platform settings folder.
            configUrl = System.IO.Path.Combine(OnlineShop.GetPlatformSettingPath(this.ShopType), "IsMatchingCustomsCode.txt");
            ReadConfig();
            Orders = new ObservableCollection<YwOrder>(objs);
            Currencies = new ReadOnlyCollection<string>(new string[] { "USD", "EUR", "GBP", "CNY", "AUD" });
            Packages = new ReadOnlyCollection<string>(Helper.GetConfigDatas("包裹类型"));

            // A stored number way that does not parse as a NumberWays name falls back to
            // ReferenceNo. It is written to the field, not the property, so the setter does not
            // save it back through Helper.SetNumberWay.
            NumberWays numWay;
            if (!Enum.TryParse(Helper.GetNumberWay(), out numWay))
            {
                numWay = NumberWays.ReferenceNo;
            }
            _numberWay = numWay;

            // Country matching and the channel request are deferred to the owner's Loaded event
            // instead of running in the constructor.
            owner.Loaded += owner_Loaded;
        }

        public ObservableCollection<YWType> Accounts
        {
            get
            {
                return _accounts;
            }
            set
            {
                if (_accounts == value)
                {
                    return;
                }

                _accounts = value;
                OnPropertyChanged("Accounts");
            }
        }
        public YWType Account
        {
            get
            {
                return _account;
            }
            set
            {
                if (_account == value)
                {
                    return;
                }

                _account = value;
                OnPropertyChanged("Account");
            }
        }

        public string[] LogisticsService
        {
            get { return logisticsService; }
            set { if (logisticsService != value) { logisticsService = value; OnPropertyChanged("LogisticsService"); } }
        }

        /// <summary>
        /// ShowChannels becomes Channels minus every channel whose Id is in ids. With null or empty
        /// ids it is the same collection instance as Channels. Example: Channels {A,B,C} and ids
        /// {B} give a new collection {A,C}.
        /// </summary>
        private void SetShowChannel(string[] ids)
        {
            if (ids != null && ids.Length > 0)
            {
                ShowChannels = new ObservableCollection<YwChannel>(Channels.Where(s => !ids.Contains(s.Id)).ToList());
            }
            else
            {
                ShowChannels = Channels;
            }
        }

        public ObservableCollection<YwChannel> ShowChannels
        {
            get { return showChanels; }
            set { if (showChanels != value) { showChanels = value; OnPropertyChanged("ShowChannels"); } }
        }

        private void GetShipWayHidden()
        {
            try
            {
                // Hidden ids are read one per line as UTF-8. Read errors are swallowed, and the
                // finally still rebuilds ShowChannels from whatever LogisticsService holds, so
                // with no file and no earlier ids every channel is shown.
                if (File.Exists(FilePath()))
                {
                    LogisticsService = File.ReadAllLines(FilePath(), System.Text.Encoding.UTF8);
                }
            }
            catch
            {
            }
            finally
            {
                SetShowChannel(logisticsService);
            }
        }
        private string FilePath()
        {
            // The settings folder is created on demand, so callers of FilePath can read or write
            // the file without checking the folder.
            var path = LogisticsHelper.SettingPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return System.IO.Path.Combine(path, "YanWenShipWayHidden.txt");
        }
        public void SaveShipWayHidden(List<string> listShipWayIds)
        {
            // Persists the ids to hide, then updates LogisticsService and ShowChannels so the
            // change applies at once. An empty list writes an empty file and shows every channel.
            File.WriteAllLines(FilePath(), listShipWayIds.ToArray());

            LogisticsService = listShipWayIds.ToArray();
            SetShowChannel(logisticsService);
        }
        void owner_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing false keeps MatchCountry quiet when every country already matches; channel
            // loading starts after it.
            this.MatchCountry(false);
            this.asyncGetLogisticsWays();
        }
        /// <summary>
        /// 匹配国家
        /// </summary>
        public void MatchCountry(bool isManual = true)
        {
            // Orders whose matched country does not fit their raw source country text are
            // collected, and each distinct source text is listed once. Mapping.ShowDialog is then
            // seeded with the saved dictionary and the configured country list. The returned
            // dictionary is saved, and each failed order's Country is looked up in
            // Country2Collection.Current by its mapped value.
            List<YwCountryMapping> objs = new List<YwCountryMapping>();
            List<YwOrder> fails = new List<YwOrder>();
            List<string> sources = new List<string>();
            foreach (var order in this.Orders)
            {
                // Containment rather than equality counts an order as matched when its source text
                // appears anywhere inside NameCN.
                if (!order.Receiver.Country.NameCN.Contains(order.Receiver.SourceCountry)) //判断包含解决匹配有多个的情况
                {
                    fails.Add(order);
                    // Each source text goes into objs and sources once, while every failing order
                    // is still kept in fails for reassignment.
                    if (!objs.Contains(i => i.Source == order.Receiver.SourceCountry))
                    {
                        objs.Add(new YwCountryMapping(order.Receiver.SourceCountry));
                        sources.Add(order.Receiver.SourceCountry);
                    }
                }
            }
            if (objs.Count > 0)
            {
                try
                {
                    var dics = Mapping.ShowDialog("对应燕文国家", sources.ToArray(), Helper.GetConfigDatas("国家列表"),
                        Helper.GetDictionary(), null, null, true, false);
                    if (dics != null)
                    {
                        Helper.SaveDictionary(dics);
                    }
                    ////对应
                    foreach (var order in fails)
                    {
                        // If dics is null or lacks an order's source key, First throws into the
                        // empty catch, and that order and the ones after it keep their current
                        // Country.
                        order.Receiver.Country = Country2Collection.Current[dics.First(p => p.Key == order.Receiver.SourceCountry).Value];
                    }
                }
                catch { }
            }
            else if (isManual)
            {
                // This message appears only on a manual call with no unmatched countries.
                MessageBoxHelper.ShowMessage("国家全部匹配成功，无需手动对应。");
            }
        }

        //获取物流渠道
        private void asyncGetLogisticsWays()
        {
            // getLogisticsWays produces the channel list, and getLogisticsWayCallback receives its
            // result or error through ThreadProxy.
            ThreadProxy.Execute<List<YwChannel>>(this.getLogisticsWays, this.getLogisticsWayCallback, null);
        }
        private void getLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {
            // On error the user is asked to log in again. A successful login repeats the whole
            // request; otherwise the owner window closes with DialogResult false.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage("账号缺失、密码错误、已过期等情况需重新输入!");
                if (LoginWindow.Login(this))
                {
                    this.asyncGetLogisticsWays();
                }
                else
                {
                    this._owner.DialogResult = false;

                }
                return;
            }
            var value = (List<YwChannel>)obj.Result;
            // A null channel list also closes the owner window.
            if (value == null)
            {
                this._owner.DialogResult = false;
                return;
            }

            // The order matters: Channels must exist before GetShipWayHidden derives ShowChannels,
            // and MappingWays offers only ShowChannels names. Customs-code matching runs last and
            // only when the config flag is on.
            Channels = new ObservableCollection<YwChannel>(value);
            GetShipWayHidden();
            this.MappingWays();
            if (IsMatchingCustomsCode)
            {
                this.CustomsCodeMatching();//自动匹配海关编码
            }
        }

        //获取物流渠道
        private List<YwChannel> getLogisticsWays()
        {
            try
            {
                // IsWaiting and WaitMessage drive the busy display; the finally clears both
                // whether the request returns or throws.
                IsWaiting = true;
                WaitMessage = JSON.GTA.Lang.LoadingShippingWays;

                string responseContent = null;
                // Without valid login data no request is sent, and an exception is thrown instead.
                if (Helper.ValidationLogin(this))
                {
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        //接收json调用接口必定要带上
                        client.Headers["Content-type"] = "application/json";
                        // Posts an empty body to the URL Helper.GetUrL builds for the channel-list
                        // method and decodes the response as UTF-8 JSON.
                        responseContent = System.Text.Encoding.UTF8.GetString(client.UploadData(
                            Helper.GetUrL(Account, "express.channel.getlist", ""), System.Text.Encoding.UTF8.GetBytes("")));
                    }
                    var jo = Newtonsoft.Json.Linq.JObject.Parse(responseContent);

                    // A code of "0" means success, and each data entry's id and nameCh become a
                    // YwChannel's Id and Name. Any other code throws with the response's msg text.
                    if (jo.Value<string>("code").Equals("0"))
                    {
                        var list = new List<YwChannel>();
                        foreach (var ja in jo.Value<Newtonsoft.Json.Linq.JArray>("data"))
                        {
                            list.Add(new YwChannel(ja.Value<string>("id"), ja.Value<string>("nameCh")));
                        }
                        return list;
                    }
                    else
                    {
                        throw new Exception(string.Format("{0}", jo.Value<string>("msg")));
                    }
                }
                else
                {
                    throw new Exception("麻烦填写授权信息");
                }
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ShopType ShopType
        {
            get;
            private set;
        }
        public ReadOnlyCollection<LogisticsOrder2> Source
        {
            get;
            private set;
        }
        public ObservableCollection<YwOrder> Orders
        {
            get;
            private set;
        }
        public ReadOnlyCollection<string> Currencies
        {
            get;
            private set;
        }
        public ReadOnlyCollection<string> Packages
        {
            get;
            private set;
        }
        IList<Country2> _countries;
        /// <summary>
        /// The country list is taken from Country2Collection.Current on first access and cached for
        /// later gets.
        /// </summary>
        public IList<Country2> Countries
        {
            get
            {
                if (this._countries == null)
                {
                    this._countries = Country2Collection.Current;
                }
                return this._countries;
            }
        }
        private ObservableCollection<YwChannel> _channels;
        public ObservableCollection<YwChannel> Channels
        {
            get
            {
                return _channels;
            }
            private set
            {
                if (_channels == value)
                {
                    return;
                }

                _channels = value;
                OnPropertyChanged("Channels");
            }
        }

        private NumberWays _numberWay;
        public NumberWays NumberWay
        {
            get
            {
                return _numberWay;
            }
            // Changing NumberWay saves its name through Helper.SetNumberWay, which the constructor
            // reads back through Helper.GetNumberWay.
            set
            {
                if (_numberWay != value)
                {
                    _numberWay = value;
                    OnPropertyChanged("NumberWay");

                    Helper.SetNumberWay(value.ToString());
                }
            }
        }

        private YwOrder.UntreadType[] _hasBatteryList;
        /// <summary>
        /// Every UntreadType value, built once on first access, forms the list of battery options.
        /// </summary>
        public YwOrder.UntreadType[] HasBatteryList
        {
            get
            {
                if (_hasBatteryList == null)
                {
                    _hasBatteryList = Enum.GetValues(typeof(YwOrder.UntreadType)).Cast<YwOrder.UntreadType>().ToArray();
                }
                return _hasBatteryList;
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
        /// Builds the order-creation request body. Each product becomes a cargo entry, and sum,
        /// quantity and weight are totals over all products. Example: two products with declared
        /// values 3.5 and 2, quantities 1 and 4 and weights 100 and 50 give sum 5.5, quantity 5 and
        /// weight 150. isBattery is HasBattery's numeric value as a byte, channel is the order's
        /// channel Id and account is the selected Account's AccountName.
        /// </summary>
        public string JsonDatas(YwOrder order)
        {
            double sum = 0;
            int quantitysum = 0;
            int weightsum = 0;
            ArrayList array = new ArrayList();
            foreach (var detail in order.OrderProduct)
            {
                weightsum += detail.Weight;
                sum += detail.DeclaredValue;
                quantitysum += detail.ProductQuantity;
                var item = new
                {
                    nameCh = detail.NameCn,
                    nameEn = detail.NameEn,
                    declaredValue = detail.DeclaredValue,
                    productQuantity = detail.ProductQuantity,
                    weight = detail.Weight,
                    hsCode = detail.HsCode,
                    productLink = detail.ProductLink,
                    productMaterial = detail.ProductMaterial
                };
                array.Add(item);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                channel = order.Channel.Id,
                account = Account.AccountName,
                customOrderNumber = order.Number,

                destination = new
                {
                    recipient = order.Receiver.Name,
                    phone = order.Receiver.Phone,
                    email = order.Receiver.Email,
                    country = order.Receiver.Country.Code,
                    state = order.Receiver.State,
                    city = order.Receiver.City,
                    postcode = order.Receiver.Postcode,
                    street1 = order.Receiver.Street1,
                    taxNumber = order.Receiver.TaxNumber
                },
                info = new
                {
                    cargo = array,
                    isBattery = (byte)order.HasBattery,
                    currency = order.DeclaredCurrency,
                    sum = sum,
                    quantity = quantitysum,
                    weight = weightsum,
                    idNo = order.NationalId,
                }
            });
        }

        /// <summary>
        /// 字段存在的情况下写入标签
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            // A null, empty or whitespace value writes no element at all, not an empty tag.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }
        /// <summary>
        /// 提交
        /// </summary>
        /// <returns></returns>
        public Boolean Submit(YwOrder order)
        {
            // Single-order entry point; it sets the busy state around the shared submit logic.
            IsWaiting = true;

            var result = submit(order);

            IsWaiting = false;
            return result;
        }
        /// <summary>
        /// Returns true only when this call creates the shipment; an order already submitted
        /// returns false without a request. Validation text from order.Error, plus the product
        /// limit, must be empty before anything is sent; otherwise it becomes the order's
        /// ErrorMessage.
        /// </summary>
        private Boolean submit(YwOrder order)
        {
            if (!order.IsSubmitted)
            {
                string errorMessage = order.Error;
                // More than five products adds a message to any existing validation text, so six
                // products block the upload.
                if (order.OrderProduct.Count() > 5)
                {
                    errorMessage = errorMessage + "支持上传 5 组产品,请修改或者合并产品!";
                }
                if (string.IsNullOrWhiteSpace(errorMessage))
                {
                    try
                    {

                        var jsonString = this.JsonDatas(order);
                        string responseContent = string.Empty;

                        // Unlike the channel request, the JSON is both the request body and an
                        // argument to Helper.GetUrL.
                        using (NewWebClient client = new NewWebClient(10000))
                        {
                            client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                            responseContent = System.Text.Encoding.UTF8.GetString(client.UploadData(
                            Helper.GetUrL(Account, "express.order.create", jsonString), System.Text.Encoding.UTF8.GetBytes(jsonString)));
                        }
                        var jo = Newtonsoft.Json.Linq.JObject.Parse(responseContent);
                        // On code "0", declared values and weights are totalled again as nullable
                        // doubles and stored on the source order with the returned waybillNumber,
                        // the channel Name and the returned orderNumber.
                        if (jo["code"].Value<string>().Equals("0"))
                        {
                            var jobj = jo.Value<Newtonsoft.Json.Linq.JObject>("data");

                            double? productsum = 0;
                            double? weight = 0;
                            foreach (var p in order.OrderProduct)
                            {
                                productsum += p.DeclaredValue;
                                weight += p.Weight;
                            }

                            var num = jobj.Value<string>("waybillNumber");
                            var realNumber = jobj.Value<string>("orderNumber");
                            order.Source.NewLogistics = new LogisticsResult2(num, order.Channel.Name, productsum, weight, realNumber);
                            order.IsSubmitted = true;
                            order.ErrorMessage = string.Empty;
                            return true;
                        }
                        else
                        {
                            // A rejected order stays unsubmitted with the response message stored;
                            // network or parse exceptions store their own message instead.
                            order.ErrorMessage = "提交失败:" + jo["message"].Value<string>();
                        }
                    }
                    catch (Exception ex)
                    {
                        order.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    order.ErrorMessage = errorMessage;
                }
            }
            return false;
        }
        /// <summary>
        /// Submits each order in turn and returns true if at least one succeeds; a failure does not
        /// stop later orders.
        /// </summary>
        internal bool Submit(YwOrder[] orders)
        {
            var isSubmitted = false;
            IsWaiting = true;

            foreach (var order in orders)
            {
                if (this.submit(order))
                {
                    isSubmitted = true;
                }
            }

            IsWaiting = false;
            return isSubmitted;
        }

        internal void MappingWays()
        {
            // Pairs the distinct shipping ways on the source orders with the names of the visible
            // channels only. A null result leaves every order's channel unchanged.
            var dicWays = new LogisticsHelper().Mapping(
                this.ShopType, LogisticsCompany.YanWen,
                    Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ShowChannels.Select(c => c.Name).ToArray(), true);

            if (dicWays != null)
            {
                foreach (var order in Orders)
                {
                    // Each order's shipping way must be a key in dicWays and its mapped name must
                    // exist in ShowChannels; otherwise the indexer or First throws.
                    order.Channel = this.ShowChannels.First(p => p.Name == dicWays[order.Source.OldLogistics.ShippingWay]);
                }
            }
        }
        /// <summary>
        /// 自动匹配海关编码
        /// </summary>
        public void CustomsCodeMatching()
        {
            // Gathers the distinct Chinese product names across all orders for the customs-code
            // dialog.
            List<string> list = new List<string>();
            foreach (var order in Orders)
            {
                list.AddRange(order.OrderProduct.Select(o => o.NameCn));
            }
            var dialog = new CustomsCodeMatching(list.Distinct().ToArray(), this.ShopType);
            if (dialog.ShowDialog() == true)
            {
                // After OK, the config is read again so IsMatchingCustomsCode reflects the file.
                ReadConfig();
                var datacontext = dialog.DataContext as CustomsCodeMatching.CustomsCodeMatchingViewModels;
                if (datacontext.Data.IsEmptyAndGreaterThanZero())
                {
                    foreach (var order in Orders)
                    {
                        foreach (var containProduct in order.OrderProduct)
                        {
                            // Each product's HsCode is set from the dialog entry with the same
                            // name. If there is no entry or no selected code, HsCode becomes null,
                            // replacing any existing value.
                            containProduct.HsCode = datacontext.Data.FirstOrDefault(o => o.ProductNameCn == containProduct.NameCn)?.SelectedHsCodeData?.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否自动匹配海关编码
        /// </summary>
        public bool IsMatchingCustomsCode { get; set; }
        /// <summary>
        /// Path of the flag file; the constructor sets it before the first ReadConfig.
        /// </summary>
        string configUrl;
        /// <summary>
        /// 读取配置
        /// </summary>
        public void ReadConfig()
        {
            // A missing file turns auto-matching on. Text that parses as a bool sets the flag;
            // unparsable text or a read error leaves it unchanged.
            try
            {
                if (!File.Exists(configUrl))
                {
                    IsMatchingCustomsCode = true;
                    return;
                }

                if (bool.TryParse(File.ReadAllText(configUrl), out bool value))
                {
                    IsMatchingCustomsCode = value;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 写入配置
        /// </summary>
        /// <param name="isRemind">是否自动匹配海关编码  false:不自动匹配 true:自动匹配</param>
        public void WriteConfig(bool isRemind = false)
        {
            // Writes the flag as "True" or "False", which bool.TryParse in ReadConfig reads back;
            // write errors are ignored.
            try
            {
                File.WriteAllText(configUrl, isRemind.ToString());
            }
            catch (Exception) { }
        }
    }
}
