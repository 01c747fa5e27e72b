/*
 * Backs an order-creation window: it wraps each LogisticsOrder2 in an SFOrder, keeps the sender
 * address and the MyType choice saved between runs, and sends orders as XML to the client from
 * Helper.Create. The constructor reads the customs-code flag from a text file kept per platform,
 * restores the saved MyType and pickup address, and waits for the window's Loaded event before
 * customs-code matching. submit checks the order and the sender, builds the request with
 * CreateXmlData, and turns the reply's Head and OrderResponse into a LogisticsResult2 on the
 * order's Source. Properties raise PropertyChanged only when their value changes, and the lookup
 * lists are built once and cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.IO;
using System.Windows.Documents;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.SFExpress.Properties;
namespace JSON.GTA.Logistics.SFExpress
{
    internal class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The window this view model serves; the constructor subscribes to its Loaded event.
        /// </summary>
        private CreateOrder createOrder;
      
        /// <summary>
        /// Orders keep the order of datas. The customs-code flag is read here, before Loaded fires,
        /// so createOrder_Loaded already sees the value from the file.
        /// </summary>
        public ViewModels(CreateOrder createOrder, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            Type = type;
            List<SFOrder> orders = new List<SFOrder>();

            foreach (var item in datas)
            {
                orders.Add(new SFOrder(item));
            }
            // The flag file sits under the platform's settings folder, so each ShopType keeps its
            // own setting.
            configUrl = Path.Combine(OnlineShop.GetPlatformSettingPath(Type), "IsMatchingCustomsCode.txt");
            ReadConfig();

            this.createOrder = createOrder;
            Orders = new ObservableCollection<SFOrder>(orders);
            // Restores the MyType chosen last time. A value that is missing or not exactly one
            // character falls back to the entry whose Value is "0".
            string lastIndex = Helper.Read("SFCRuServerConfig")?[0].Trim();
            if (lastIndex == null || lastIndex.Length != 1)
            {
                MyType = MyTypes.FirstOrDefault(s => s.Value == "0");
            }
            else
            {
                // For example, a stored "1" gives index 1, and the entry with Value "1" is picked.
                // If an entry is found, assigning it through the setter also saves it again.
                int index = Convert.ToInt32(lastIndex);
                MyType = MyTypes.FirstOrDefault(s => s.Value == index.ToString());
            }
            LoadPickupAddress();
            // Customs-code matching opens a dialog, so it is held back until the window has loaded
            // rather than run during construction.
            createOrder.Loaded += createOrder_Loaded;
        }

        void createOrder_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsMatchingCustomsCode)
            {
                CustomsCodeMatching();
            }
        }

        /// <summary>
        /// Sender details shared by every order. submit checks its Error text and CreateXmlData
        /// writes its fields as the j_ attributes.
        /// </summary>
        public SendAddressInfo Sender
        {
            get;
            private set;
        }

        public string GetSendFileName()
        {
            return Path.Combine(AppUtility.DataPath, "SFSendAddress.xml");
        }

        /// <summary>
        /// Reads the binary sender file. Any failure, such as a missing or unreadable file, leaves
        /// a new empty SendAddressInfo, so Sender is not left null by this method.
        /// </summary>
        public void LoadPickupAddress()
        {
            try
            {
                Sender = JSON.GTA.Utilities.SerializeHelper.Deserialize<SendAddressInfo>(GetSendFileName(), Utilities.SerializeType.Binary);
            }
            catch
            {
                Sender = new SendAddressInfo();
            }
        }

        /// <summary>
        /// The same list as SFOrder.MyTypes, so the value picked here is compared against those
        /// entries.
        /// </summary>
        public List<MyTypes> MyTypes { get { return SFOrder.MyTypes; } }
        private MyTypes myType;
        public MyTypes MyType
        {
            get { return myType; }
            // Saves to "SFCRuServerConfig" only when the value actually changes. The constructor
            // reads this key back to restore the choice.
            set
            {
                if (myType != value)
                {
                    myType = value;
                    OnPropertyChanged("MyType");
                    Helper.Save("SFCRuServerConfig", new string[] { value.Value });
                }
            }
        }

        /// <summary>
        /// Writes Sender to the same file and format that LoadPickupAddress reads.
        /// </summary>
        public void SavePickupAddress()
        {
            JSON.GTA.Utilities.SerializeHelper.Serialize(Sender, GetSendFileName(), Utilities.SerializeType.Binary);
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// The backing delegate is marked NonSerialized, so serializing this object does not try to
        /// serialize the listeners.
        /// </summary>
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
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性
        bool _isWaiting;
        /// <summary>
        /// True while Submit is running. Change notification fires only when the value changes.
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

        public ObservableCollection<SFOrder> Orders { get; private set; }

        public ShopType Type { get; private set; }

        ExpressType[] _expressTypes;
        /// <summary>
        /// Built from every ExpressType value on first access and cached. CreateXmlData sends the
        /// chosen value's integer as express_type.
        /// </summary>
        public ExpressType[] ExpressTypes
        {
            get
            {
                if (_expressTypes == null)
                {
                    _expressTypes = Enum.GetValues(typeof(ExpressType))
                                     .Cast<ExpressType>()
                                     .ToArray();
                }
                return _expressTypes;
            }
        }

        PayMethod[] _payMethods;
        /// <summary>
        /// All PayMethod values, cached. CreateXmlData sends the chosen one as its integer in
        /// pay_method.
        /// </summary>
        public PayMethod[] PayMethods
        {
            get
            {
                if (_payMethods == null)
                {
                    _payMethods = Enum.GetValues(typeof(PayMethod))
                                      .Cast<PayMethod>()
                                      .ToArray();
                }
                return _payMethods;
            }
        }

        IEnumerable<CurrencyCode> _currencys;
        /// <summary>
        /// All CurrencyCode values, cached after the first read.
        /// </summary>
        public IEnumerable<CurrencyCode> Currencys
        {
            get
            {
                if (_currencys == null)
                {
                    _currencys = Enum.GetValues(typeof(CurrencyCode))
                                      .Cast<CurrencyCode>().ToArray();
                }
                return _currencys;
            }
        }

        IEnumerable<UnitCode> _units;
        /// <summary>
        /// All UnitCode values, cached. Cargo elements send a unit's display name, not its number.
        /// </summary>
        public IEnumerable<UnitCode> Units
        {
            get
            {
                if (_units == null)
                {
                    _units = Enum.GetValues(typeof(UnitCode))
                                      .Cast<UnitCode>().ToArray();
                }
                return _units;
            }
        }

        IEnumerable<KeyValuePair<string, string>> _needReturnTracking;
        /// <summary>
        /// Display text paired with "Y"/"N". CreateXmlData sends need_return_tracking_no="1" for
        /// anything except "N", and leaves the attribute out for "N".
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> NeedReturnTracking
        {
            get
            {
                if (_needReturnTracking == null)
                {
                    _needReturnTracking = new[]{
                        new KeyValuePair<string,string>(Resources.NeedTitle,"Y"),
                        new KeyValuePair<string,string>(Resources.NoNeedTitle,"N")};
                }
                return _needReturnTracking;
            }
        }

        IEnumerable<KeyValuePair<string, string>> _isBats;
        /// <summary>
        /// Display text paired with "1"/"0", stored in SFOrder.IsBat and sent as isBat.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> IsBats
        {
            get
            {
                if (_isBats == null)
                {
                    _isBats = new[]{
                        new KeyValuePair<string,string>(Resources.Yes,"1"),
                        new KeyValuePair<string,string>(Resources.No,"0")};
                }
                return _isBats;
            }
        }
        #endregion

        /// <summary>
        /// Builds an OrderService request: a Request root with Head, then Body holding one Order,
        /// with one Cargo child per product and an optional Extra for the shop. Empty values never
        /// produce attributes, because every attribute goes through CreateArrtibuteString.
        /// </summary>
        private string CreateXmlData(SFOrder order, SendAddressInfo address, string[] shopMsg)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings setting = new XmlWriterSettings();
            // Without a byte-order mark, the bytes decoded at the end do not start with a stray
            // BOM character.
            setting.Encoding = new UTF8Encoding(false);  //不要BOM
            setting.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ms, setting))
            {
                writer.WriteStartElement("Request");           //根节点
                //头
                CreateArrtibuteString(writer, "service", "OrderService");
                CreateArrtibuteString(writer, "lang", "zh-CN");

                // The Head text is the first two config entries joined by a comma. Any missing or
                // malformed config, meaning fewer than 2 or more than 3 entries, sends just ",".
                string[] configs = LogisticsClientHelper.Read(LogisticsCompany.顺丰俄罗斯配置);
                if (configs != null && configs.Length >= 2 && configs.Length <= 3)
                {
                    writer.WriteElementString("Head", configs[0] + "," + configs[1]);
                }
                else
                {
                    writer.WriteElementString("Head", ",");
                }

                writer.WriteStartElement("Body");

                writer.WriteStartElement("Order");
                // XmlWriter only accepts attributes before an element's content, so every Order
                // attribute has to be written before the Cargo and Extra children below.
                CreateArrtibuteString(writer, "platform_order_id", "QQJYZS");
                CreateArrtibuteString(writer, "orderid", order.OrderID);
                CreateArrtibuteString(writer, "d_address", order.Address);
                CreateArrtibuteString(writer, "parcel_quantity", "1");
                CreateArrtibuteString(writer, "d_city", order.City);
                CreateArrtibuteString(writer, "d_company", order.Company);
                CreateArrtibuteString(writer, "d_contact", order.Contact);

                CreateArrtibuteString(writer, "d_country", order.Country);
                CreateArrtibuteString(writer, "declared_value_currency", order.DeclaredCurrency.ToString());
                CreateArrtibuteString(writer, "declared_value", order.DeclaredValue.ToString());
                CreateArrtibuteString(writer, "d_deliverycode", order.DeliveryDode);
                // The enum's integer value is sent, not its name.
                CreateArrtibuteString(writer, "express_type", ((int)order.ExpressType).ToString());
                CreateArrtibuteString(writer, "isBat", order.IsBat);
                CreateArrtibuteString(writer, "mailno", order.Mailno);
                CreateArrtibuteString(writer, "d_mobile", order.Mobile);
                // For destination "GB" the tax number goes out as eori_code; for every other
                // country it goes out as tax_number.
                if (order.Country.Equals("GB"))
                {
                    CreateArrtibuteString(writer, "eori_code", order.Taxnumber);
                }
                else
                {
                    CreateArrtibuteString(writer, "tax_number", order.Taxnumber);
                }

                CreateArrtibuteString(writer, "abn", order.Abn);
                CreateArrtibuteString(writer, "passport_id", order.Passportid);
                CreateArrtibuteString(writer, "gst_exemption_code", order.GstExemptionCode);
                CreateArrtibuteString(writer, "erp_code", "0017");

                CreateArrtibuteString(writer, "d_email", order.Email);
                // Maps the shop platform to platform_code. Other shop types get an empty string,
                // which CreateArrtibuteString leaves out.
                switch (Type)
                {
                    case ShopType.Ali:
                        CreateArrtibuteString(writer, "platform_code", "aliexpress");
                        break;
                    case ShopType.Wish:
                        CreateArrtibuteString(writer, "platform_code", "wish");
                        break;
                    case ShopType.DhGate:
                        CreateArrtibuteString(writer, "platform_code", "DhGate");
                        break;
                    case ShopType.Ebay:
                        CreateArrtibuteString(writer, "platform_code", "ebay");
                        break;
                    default:
                        CreateArrtibuteString(writer, "platform_code", "");
                        break;
                }
                CreateArrtibuteString(writer, "pay_method", ((int)order.PayMethod).ToString());
                CreateArrtibuteString(writer, "d_province", order.Province);
                CreateArrtibuteString(writer, "d_post_code", order.ReceiverPostCode);
                CreateArrtibuteString(writer, "remark", order.IsBat);
                // A null value drops the attribute, so for "N" the request carries no
                // need_return_tracking_no at all.
                CreateArrtibuteString(writer, "need_return_tracking_no", order.ReturnTrackingNo == "N" ? null : "1");
                // A set start time is sent as "yyyy-MM-dd HH:mm:ss", for example 2 hours 5 minutes
                // past noon becomes "… 14:05:00".
                CreateArrtibuteString(writer, "sendstarttime", order.SendStartTime == null ? null : Convert.ToDateTime(order.SendStartTime).ToString("yyyy-MM-dd HH:mm:ss"));
                CreateArrtibuteString(writer, "j_shippercode", order.ShipperCode);
                CreateArrtibuteString(writer, "d_tel", order.Tel);
                CreateArrtibuteString(writer, "cargo_total_weight", order.TotalWeight.ToString());
                CreateArrtibuteString(writer, "waybill_size", order.WaybillSize);
                // custid is sent only when the config holds exactly three entries; the third entry
                // is its value.
                if (configs != null && configs.Length == 3)
                {
                    CreateArrtibuteString(writer, "custid", configs[2]);
                }

                //发货人信息
                CreateArrtibuteString(writer, "j_address", address.SendAddress);
                CreateArrtibuteString(writer, "j_city", address.SendCity);
                CreateArrtibuteString(writer, "j_company", address.SendCompany);
                CreateArrtibuteString(writer, "j_contact", address.SendContact);
                CreateArrtibuteString(writer, "j_country", address.SendCountry);
                CreateArrtibuteString(writer, "j_county", address.SendCounty);
                CreateArrtibuteString(writer, "j_shippercode", address.J_shippercode);
                CreateArrtibuteString(writer, "j_mobile", address.SendMobile);
                CreateArrtibuteString(writer, "j_post_code", address.SendPostCode);
                CreateArrtibuteString(writer, "j_province", address.SendProvince);
                CreateArrtibuteString(writer, "j_tel", address.SendTel);
                //商品信息
                foreach (var item in order.ContainProduct)
                {
                    writer.WriteStartElement("Cargo");
                    CreateArrtibuteString(writer, "amount", item.Amount.ToString());
                    CreateArrtibuteString(writer, "count", item.Count.ToString());
                    CreateArrtibuteString(writer, "currency", item.Currency.ToString());
                    CreateArrtibuteString(writer, "name", item.Name);
                    CreateArrtibuteString(writer, "cname", item.NameCn);
                    CreateArrtibuteString(writer, "source_area", item.SourceArea);
                    CreateArrtibuteString(writer, "unit", (item.Unit).GetDisplayName().ToString());
                    CreateArrtibuteString(writer, "weight", item.Weight.ToString());
                    CreateArrtibuteString(writer, "cargo_desc", item.Remark);
                    CreateArrtibuteString(writer, "order_url", item.ProductUrl);
                    CreateArrtibuteString(writer, "hscode", item.HsCode);
                    writer.WriteEndElement();
                }

                {// 店铺信息
                    // submit only calls this with exactly two entries, the shop name and the
                    // website.
                    if (shopMsg != null)
                    {
                        writer.WriteStartElement("Extra");
                        CreateArrtibuteString(writer, "order_shopname", shopMsg[0]);
                        CreateArrtibuteString(writer, "order_website", shopMsg[1]);
                        writer.WriteEndElement();
                    }
                }

                // These three calls close Order, Body and Request, in that order.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // Read only after the using block has disposed the writer, which flushes everything
            // into the stream.
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// Skips null, empty and whitespace-only values, so optional fields simply do not appear in
        /// the request.
        /// </summary>
        private void CreateArrtibuteString(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteAttributeString(name, value);
            }
        }

        /// <summary>
        /// Builds an OrderConfirmService request for one order: orderid, mailno and dealtype "1" on
        /// OrderConfirm, with the weight on a nested OrderConfirmOption. Head follows the same
        /// config rules as CreateXmlData.
        /// </summary>
        private string CreateXmlConfirmData(string orderID, string tracking, string weight)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Encoding = new UTF8Encoding(false);  //不要BOM
            setting.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ms, setting))
            {
                writer.WriteStartElement("Request");           //根节点
                //头
                CreateArrtibuteString(writer, "service", "OrderConfirmService");
                CreateArrtibuteString(writer, "lang", "zh-CN");

                string[] configs = LogisticsClientHelper.Read(LogisticsCompany.顺丰俄罗斯配置);
                if (configs != null && configs.Length >= 2 && configs.Length <= 3)
                {
                    writer.WriteElementString("Head", configs[0] + "," + configs[1]);
                }
                else
                {
                    writer.WriteElementString("Head", ",");
                }
                //body
                writer.WriteStartElement("Body");

                writer.WriteStartElement("OrderConfirm");

                CreateArrtibuteString(writer, "orderid", orderID);
                CreateArrtibuteString(writer, "mailno", tracking);
                CreateArrtibuteString(writer, "dealtype", "1");

                writer.WriteStartElement("OrderConfirmOption");
                CreateArrtibuteString(writer, "weight", weight);
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return Encoding.UTF8.GetString(ms.ToArray());
        }
        #region 提交订单/确认订单

        /// <summary>
        /// IsWaiting stays true for the whole call so bound UI can show a busy state. The result is
        /// that of submit.
        /// </summary>
        public bool Submit(SFOrder order)
        {
            IsWaiting = true;
            var result = submit(order);
            IsWaiting = false;
            return result;
        }

        /// <summary>
        /// IsWaiting covers the whole batch; each order's outcome is also left in its own
        /// ErrorMessage and IsSubmitted.
        /// </summary>
        public bool Submit(SFOrder[] orders)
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
        /// Returns true only when the service answers Head "OK". Every other path records why in
        /// order.ErrorMessage and returns false; an order already submitted returns false and is
        /// left as it is.
        /// </summary>
        private bool submit(SFOrder order)
        {
            // The shop name and website must both be saved, because CreateXmlData reads two
            // entries for the Extra element.
            string[] shopMassage = ShopMessage.Read(ShopMessage.GetConfigPath());
            if (shopMassage==null||shopMassage.Length !=2)
            {
                order.ErrorMessage = "麻烦填写右下角的店铺信息！";
                return false;
            }
            // These two express types need a recipient email before anything is sent.
            if (order.ExpressType == ExpressType.国际小包陆运平邮 || order.ExpressType ==ExpressType.国际小包陆运挂号)
            {
                if (string.IsNullOrWhiteSpace(order.Email))
                {
                    order.ErrorMessage ="该渠道必须填写收件人邮箱！";
                    return false;
                }
            }
            if (!order.IsSubmitted)
            {
                var oerror = order.Error;
                var serr = Sender.Error;

                // The request is built only when both the order and the sender report no
                // validation error.
                if (string.IsNullOrWhiteSpace(oerror) && string.IsNullOrWhiteSpace(serr))
                {
                    try
                    {
                        var clinet = Helper.Create();

                        // Extra rules for destination "AU" with this express type: at least one of
                        // Abn or Taxnumber must be filled in, and Abn and GstExemptionCode may not
                        // both be filled in.
                        if (order.Country == "AU" && order.ExpressType == ExpressType.顺丰全球国际小包挂号)
                        {
                            if (string.IsNullOrWhiteSpace(order.Abn) && string.IsNullOrWhiteSpace(order.Taxnumber))
                            {
                                order.ErrorMessage = "目的国为澳洲AU ，产品类型为顺丰俄罗斯挂号，税号和ABN不能同时为空";
                                return false;
                            }
                            if (!string.IsNullOrWhiteSpace(order.Abn) && !string.IsNullOrWhiteSpace(order.GstExemptionCode))
                            {
                                order.ErrorMessage = "填写了ABN号时,商业编码能为空";
                                return false;
                            }
                        }
                        if (order.Country == "KR" && order.ExpressType == ExpressType.国际专线小包平邮 || order.ExpressType == ExpressType.国际专线小包挂号)
                        {
                            if (string.IsNullOrWhiteSpace(order.Passportid))
                            {
                                order.ErrorMessage = "目的国为韩国KR ，产品类型为专线小包，清关代码不能为空";
                            }
                        }

                        string data = CreateXmlData(order, Sender, shopMassage);
                        var response = clinet.sfexpressService(data);
                        var xml = new XmlDocument();
                        xml.LoadXml(response);
                        // A Head of "OK" means the order was accepted; any other Head is treated
                        // as a failure and the reply's ERROR text is shown.
                        if (string.Compare(xml.GetElementInnerText("Head"), "OK") == 0)
                        {
                            string laodan = string.Empty;
                            string agentMailno = string.Empty;
                            string mailno = string.Empty;
                            var orderResponse = xml.GetElementsByTagName("OrderResponse");

                            if (orderResponse.Count > 0)
                            {
                                var node = orderResponse[0];
                                // MyType decides which returned number becomes the main tracking
                                // number, laodan. With Value "0" it is mailno and agent_mailno is
                                // kept as the agent number; with any other value the two are
                                // swapped. mailno is always stored unchanged as well.
                                if (MyType.Value == "0")
                                {
                                    laodan = node.GetAttributeValue("mailno");
                                    agentMailno = node.GetAttributeValue("agent_mailno");
                                }
                                else
                                {
                                    laodan = node.GetAttributeValue("agent_mailno");
                                    agentMailno = node.GetAttributeValue("mailno");
                                }
                                mailno = node.GetAttributeValue("mailno");

                            }
                            // Totals are summed over the products with quantity applied. For
                            // example, Amount 2.5 with Count 4 and Weight 0.2 adds 10 to the
                            // amount and 0.8 to the weight.
                            double totalAmount = 0;
                            double totalWeight = 0;
                            foreach (var op in order.ContainProduct)
                            {
                                totalAmount += (op.Amount * op.Count);
                                totalWeight += (op.Weight * op.Count);
                            }

                            order.Source.NewLogistics =
                               new LogisticsResult2(laodan,
                                   order.ExpressType.ToString(), totalAmount, totalWeight, agentMailno, mailno, null, null);
                            order.ErrorMessage = string.Empty;
                            // Marking the order as submitted makes later Submit calls skip it and
                            // return false.
                            order.IsSubmitted = true;
                            return true;
                        }
                        else
                        {
                            order.ErrorMessage = xml.GetElementInnerText("ERROR");
                            order.IsSubmitted = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during building, sending or parsing is shown as the
                        // order's error, and the order stays unsubmitted.
                        order.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    // Both error texts are shown on separate lines when the order and the sender
                    // both fail validation.
                    bool hasownError = !string.IsNullOrWhiteSpace(oerror);
                    bool hasErr = !string.IsNullOrWhiteSpace(serr);
                    if (hasownError && hasErr)
                    {
                        order.ErrorMessage = string.Join(Environment.NewLine, oerror, serr);
                    }
                    else if (hasownError)
                    {
                        order.ErrorMessage = oerror;
                    }
                    else if (hasErr)
                    {
                        order.ErrorMessage = serr;
                    }
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// 海关编码匹配
        /// </summary>
        public void CustomsCodeMatching()
        {
            List<string> names = new List<string>();
            foreach (var item in Orders)
            {
                names.AddRange(item.ContainProduct.Select(o => o.NameCn));
            }
            var win = new CustomsCodeMatching(names.Distinct().ToArray(), Type);
            if (win.ShowDialog() == true)
            {
                // Reads the flag file again so that any change made to it while the dialog was
                // open is picked up.
                ReadConfig();
                var viewModels = win.DataContext as CustomsCodeMatching.CustomsCodeMatchingViewModels;
                if (viewModels.Data.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in Orders)
                    {
                        foreach (var containProduct in item.ContainProduct)
                        {
                            // Matches by Chinese name and takes the first entry's selected code. A
                            // product with no matching entry or no selection gets null here.
                            containProduct.HsCode =
                             viewModels.Data.FirstOrDefault(
                                 o => o.ProductNameCn == containProduct?.NameCn)?
                                 .SelectedHsCodeData?.Value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set by ReadConfig; when true, createOrder_Loaded opens the matching dialog.
        /// </summary>
        public bool IsMatchingCustomsCode { get; set; }
        private string configUrl;

        /// <summary>
        /// A missing file counts as true. A file whose text does not parse as a boolean leaves the
        /// current value, and any I/O exception is ignored.
        /// </summary>
        public void ReadConfig()
        {
            try
            {
                if (!File.Exists(configUrl))
                {
                    IsMatchingCustomsCode = true;
                }
                else
                {
                    bool flag;
                    if (bool.TryParse(File.ReadAllText(configUrl), out flag))
                    {
                        IsMatchingCustomsCode = flag;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes "True" or "False", which is the text ReadConfig parses. Failures to write are
        /// ignored, so the setting may simply not persist.
        /// </summary>
        public void WriteConfig(bool isRemind = false)
        {
            try
            {
                File.WriteAllText(configUrl, isRemind.ToString());
            }
            catch (Exception)
            {
            }
        }
    }
}
