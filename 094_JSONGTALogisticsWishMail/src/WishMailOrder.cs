/*
 * Wraps a LogisticsOrder2 as a bindable shipping form. The constructor keeps the order as Source
 * and calls Reset, which copies receiver, declaration and product data into change-notifying
 * properties and builds one WishMailOrderProduct per source product. Each setter raises
 * PropertyChanged only when the value differs. Some setters also notify other properties, so a
 * bound view re-reads them and re-checks fields whose rules depend on another field. Static lists
 * and dictionaries supply the choices for the selection properties. Validation runs through the
 * IDataErrorInfo indexer, and Error joins the messages of six fields into one newline-separated
 * string, which is empty when all of them pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.Wish.Entity;
namespace JSON.GTA.Logistics.WishMail
{
    public class WishMailOrder : INotifyPropertyChanged,IDataErrorInfo
    {
        /// <summary>
        /// Binary serialization skips the subscriber list. The explicit event accessors below add
        /// handlers to this field and remove them from it.
        /// </summary>
        [field:NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot leave a null to invoke. Nothing is raised when there are no subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = _propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Only the constructor sets the order this form was built from. Every Reset therefore
        /// reloads from the same order and overwrites any edits.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        private ObservableCollection<WishMailOrderProduct> _productList;

        /// <summary>
        /// Options for Doorpickup. Choosing key 1 sets IsEnabled and activates the PickupService
        /// rule in the indexer.
        /// </summary>
        public static Dictionary<int, string> Doorpickups = new Dictionary<int, string> { 
            { 0, "自送" }, 
            { 1, "上门揽收" }
        }; 
        /// <summary>
        /// Options for Electrification. Reset selects the first enumerated entry.
        /// </summary>
        public static Dictionary<int, string> Electrifications = new Dictionary<int, string> { 
            { 0, "不带电" }, 
            { 1, "带电" }
        };

        /// <summary>
        /// Pickup options keyed by strings. PickupService holds one of these pairs, and its Key
        /// stays null until one is chosen.
        /// </summary>
        public static Dictionary<string, string> PickupServices = new Dictionary<string, string>
        {
			{ "25-1","4PX 揽收"},
			{ "27-1","万色揽收"},
            { "42-0","燕文揽收"},
            { "47-0","顺友揽收"}
            
        };

        private KeyValuePair<int, string> doorpickup;
        private bool isEnabled;

        public ObservableCollection<WishMailOrderProduct> ProductList
        {
            get
            {
                return _productList;
            }
            set
            {
                if (_productList != value)
                {
                    _productList = value;
                    OnPropertyChanged("ProductList");
                }
            }
        }
        /// <summary>
        /// Changes are detected by label text, not by key, so assigning a pair whose Value equals
        /// the current one is ignored.
        /// </summary>
        public KeyValuePair<int, string> Doorpickup
        {
            get
            {
                return doorpickup;
            }
            set
            {
                if (doorpickup.Value != value.Value)
                {
                    doorpickup = value;
                    OnPropertyChanged("Doorpickup");
                    // The PickupService rule reads Doorpickup, so bound views must re-check it
                    // whenever the pickup mode changes.
                    OnPropertyChanged("PickupService");
                    // IsEnabled is true only for key 1 and false for every other key.
                    if (Doorpickup.Key == 1)
                    {
                        IsEnabled = true;
                    }
                    else
                    {
                        IsEnabled = false;
                    }
                    
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        
        
        private KeyValuePair<int, string> electrification;
        /// <summary>
        /// As with Doorpickup, a change is detected by Value only.
        /// </summary>
        public KeyValuePair<int, string> Electrification
        {
            get
            {
                return electrification;
            }
            set
            {
                if (electrification.Value != value.Value)
                {
                    electrification = value;
                    OnPropertyChanged("Electrification");
                }
            }
        }

        private KeyValuePair<string, string> pickupService;
        /// <summary>
        /// The default pair has a null Key, which the PickupService rule treats as no service
        /// chosen.
        /// </summary>
        public KeyValuePair<string, string> PickupService
        {
            get
            {
                return pickupService;
            }
            set
            {
                if (pickupService.Value != value.Value)
                {
                    pickupService = value;
                    OnPropertyChanged("PickupService");
                }
            }
        }

        private MyTypes _warehouser_code;
        /// <summary>
        /// Required only when Otype's Value is "0" or "1", as checked in the indexer.
        /// </summary>
        public MyTypes Warehouser_code
        {

            get
            {
                return _warehouser_code;
            }
            set
            {
                if (_warehouser_code != value)
                {
                    _warehouser_code = value;
                    OnPropertyChanged("Warehouser_code");
                }
            }
        }

        /// <summary>
        /// Holds the first product URL that Reset kept, or null when none was kept.
        /// </summary>
        public string ProductUrl { get; private set; }

        private string countryCode;
        public string CountryCode
        {

            get
            {
                return countryCode;
            }
            set
            {
                if (countryCode != value)
                {
                    countryCode = value;
                    OnPropertyChanged("CountryCode");
                }
            }
        }


        private string user_desc;
        /// <summary>
        /// Reset writes the backing field directly, so loading this value raises no User_desc
        /// notification.
        /// </summary>
        public string User_desc
        {

            get
            {
                return user_desc;
            }
            set
            {
                if (user_desc != value)
                {
                    user_desc = value;
                    OnPropertyChanged("User_desc");
                }
            }
        }



        private string _remark;
        public string Remark
        {

            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }


        private string mark;
        public string Mark
        {

            get
            {
                return mark;
            }
            set
            {
                if (mark != value)
                {
                    mark = value;
                    OnPropertyChanged("Mark");
                }
            }
        }
        
        private string bid;
        public string Bid
        {

            get
            {
                return bid;
            }
            set
            {
                if (bid != value)
                {
                    bid = value;
                    OnPropertyChanged("Bid");
                }
            }
        }


        private string guid;
        public string Guid
        {

            get
            {
                return guid;
            }
            set
            {
                if (guid != value)
                {
                    guid = value;
                    OnPropertyChanged("Guid");
                }
            }
        }

        private string onlineGuid;
        public string OnlineGuid
        {

            get
            {
                return onlineGuid;
            }
            set
            {
                if (onlineGuid != value)
                {
                    onlineGuid = value;
                    OnPropertyChanged("OnlineGuid");
                }
            }
        }

        private MyTypes otype;
        /// <summary>
        /// The rules for Content, Warehouser_code and PickupService all read Otype. A change
        /// re-notifies the last two so bound views re-check them, but Content is not re-notified
        /// here.
        /// </summary>
        public MyTypes Otype
        {
            get
            {
                return otype;
            }
            set
            {
                if (otype != value)
                {
                    otype = value;
                    OnPropertyChanged("Otype");
                    OnPropertyChanged("PickupService");
                    OnPropertyChanged("Warehouser_code");
                }
            }
        }

        /// <summary>
        /// This list has no initializer here, so it stays null until something assigns it.
        /// </summary>
        public static List<MyTypes> Otypes;

        private string to;
        public string To
        {

            get
            {
                return to;
            }
            set
            {
                if (to != value)
                {
                    to = value;
                    OnPropertyChanged("To");
                }
            }
        }


        private string recipient_country;
        public string Recipient_country
        {

            get
            {
                return recipient_country;
            }
            set
            {
                if (recipient_country != value)
                {
                    recipient_country = value;
                    OnPropertyChanged("Recipient_country");
                }
            }
        }


        private string recipient_province;
        public string Recipient_province
        {

            get
            {
                return recipient_province;
            }
            set
            {
                if (recipient_province != value)
                {
                    recipient_province = value;
                    OnPropertyChanged("Recipient_province");
                }
            }
        }


        private string recipient_city;
        public string Recipient_city
        {

            get
            {
                return recipient_city;
            }
            set
            {
                if (recipient_city != value)
                {
                    recipient_city = value;
                    OnPropertyChanged("Recipient_city");
                }
            }
        }


        private string recipient_address;
        public string Recipient_address
        {

            get
            {
                return recipient_address;
            }
            set
            {
                if (recipient_address != value)
                {
                    recipient_address = value;
                    OnPropertyChanged("Recipient_address");
                }
            }
        }


        private string recipient_postcode;
        public string Recipient_postcode
        {

            get
            {
                return recipient_postcode;
            }
            set
            {
                if (recipient_postcode != value)
                {
                    recipient_postcode = value;
                    OnPropertyChanged("Recipient_postcode");
                }
            }
        }

        private string tel;
        public string Tel
        {

            get
            {
                return tel;
            }
            set
            {
                if (tel != value)
                {
                    tel = value;
                    OnPropertyChanged("Tel");
                }
            }
        }


        private string recipient_phone;
        public string Recipient_phone
        {

            get
            {
                return recipient_phone;
            }
            set
            {
                if (recipient_phone != value)
                {
                    recipient_phone = value;
                    OnPropertyChanged("Recipient_phone");
                }
            }
        }


        private MyTypes type_no;
        public MyTypes Type_no
        {
            get
            {
                return type_no;
            }
            set
            {
                if (type_no != value)
                {
                    type_no = value;
                    OnPropertyChanged("Type_no");
                }
            }
        }

        /// <summary>
        /// Choices for Type_no. Reset picks the entry whose Value is "4".
        /// </summary>
        public static List<MyTypes> Type_nos = new List<MyTypes>
        {
            new MyTypes{Name="礼品",Value="1"},
            new MyTypes{Name="文件",Value="2"},
            new MyTypes{Name="商品货样",Value="3"},
            new MyTypes{Name="其它",Value="4"}


        };


        
        private MyTypes type_sensitivity;
        public MyTypes Type_sensitivity
        {
            get
            {
                return type_sensitivity;
            }

            set
            {
                if (type_sensitivity != value)
                {
                    type_sensitivity = value;
                    OnPropertyChanged("Type_sensitivity");
                }
            }
        }

        /// <summary>
        /// Choices for Type_sensitivity. Reset picks the entry whose Value is "0".
        /// </summary>
        public static List<MyTypes> Type_sensitivitys = new List<MyTypes>
        {
            new MyTypes{Name="普货",Value="0"},
            new MyTypes{Name="带电",Value="1"},
            new MyTypes{Name="敏感货",Value="2"}


        };


        private string from_country;
        public string From_country
        {

            get
            {
                return from_country;
            }
            set
            {
                if (from_country != value)
                {
                    from_country = value;
                    OnPropertyChanged("From_country");
                }
            }
        }


        private string content;
        public string Content
        {

            get
            {
                return content;
            }
            set
            {
                if (content != value)
                {
                    content = value;
                    OnPropertyChanged("Content");
                }
            }
        }


        private string contentCN;
        public string ContentCN
        {

            get
            {
                return contentCN;
            }
            set
            {
                if (contentCN != value)
                {
                    contentCN = value;
                    OnPropertyChanged("ContentCN");
                }
            }
        }

        private int num;
        public int Num
        {

            get
            {
                return num;
            }
            set
            {
                if (num != value)
                {
                    num = value;
                    OnPropertyChanged("Num");
                }
            }
        }


        private double weight;
        public double Weight
        {

            get
            {
                return weight;
            }
            set
            {
                if (weight != value)
                {
                    weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        
        private double single_price;
        public double Single_price
        {
            get
            {
                return single_price;
            }
            set
            {
                if (single_price != value)
                {
                    single_price = value;
                    // Each change overwrites Trade_amount with the new unit price. An edit made
                    // directly to Trade_amount lasts only until Single_price next changes.
                    Trade_amount = Single_price;
                    OnPropertyChanged("Single_price");
                }
            }
        }


        private string trande_no;
        public string Trande_no
        {
            get
            {
                return trande_no;
            }
            set
            {
                if (trande_no != value)
                {
                    trande_no = value;
                    OnPropertyChanged("Trande_no");
                }
            }
        }

        private double trade_amount;
        public double Trade_amount
        {
            get
            {
                return trade_amount;
            }
            set
            {
                if (trade_amount != value)
                {
                    trade_amount = value;
                    OnPropertyChanged("Trade_amount");
                }
            }
        }


        private string product_hs_code;
        public string Product_hs_code
        {

            get
            {
                return product_hs_code;
            }
            set
            {
                if (product_hs_code != value)
                {
                    product_hs_code = value;
                    OnPropertyChanged("Product_hs_code");
                }
            }
        }
        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from this value, so it must be notified as well.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            get
            {
                // Whitespace-only text counts as having no message.
                return ErrorMessage != null && ErrorMessage.Trim().Length > 0;
            }
        }
        private bool _isSubmitted;
        public bool IsSubmitted
        {
            get
            {
                return _isSubmitted;
            }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// Rejects a null order before Reset can dereference it, then fills the form from that
        /// order.
        /// </summary>
        public WishMailOrder(LogisticsOrder2 data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Source = data;
            Reset();
        }
        /// <summary>
        /// Overwrites the form from Source in this order: receiver fields, declaration fields,
        /// defaults for the type lists, per-product data, online order IDs, and finally the pickup,
        /// electrification and product-list selections. Otype, Warehouser_code, PickupService,
        /// Mark, Product_hs_code, ErrorMessage and IsSubmitted are left as they are.
        /// </summary>
        public void Reset()
        {
            Bid = Source.Number;
            Guid = Source.Number;
            To = Source.Receiver.Name;
            Recipient_province = Source.Receiver.Province;
            // Falls back to the city when the receiver has no province, so the field is not left
            // blank.
            if (string.IsNullOrWhiteSpace(Recipient_province))
            {
                Recipient_province = Source.Receiver.City;
            }
            Recipient_city = Source.Receiver.City;
            Recipient_address = Source.Receiver.Street;
            Recipient_postcode = Source.Receiver.Postcode;
            Tel = Source.Receiver.Tel;
            Recipient_phone = Source.Receiver.Mobile;
            // The mobile number is preferred. The landline number is used when the mobile is
            // blank.
            if (string.IsNullOrWhiteSpace(Recipient_phone))
            {
                Recipient_phone = Source.Receiver.Tel;
            }
            From_country = "CHINA";
            Content = Source.TradeName;
            ContentCN = Source.TradeNameCN;
            Remark = Source.Remark;
            Num = Source.Quantity;
            // Weight is kept to three decimals; for example, 0.12345 becomes 0.123.
            Weight = Math.Round(Source.DeclareWeight, 3);
            // With a zero quantity the whole declared value becomes the unit price, so no division
            // by zero occurs. Otherwise the value is divided per item; for example, 10 over 3
            // items gives 3.33.
            if (Source.Quantity == 0)
            {
                Single_price = Source.DeclareValue;
            }
            else
            {
                Single_price = Math.Round((Source.DeclareValue / Source.Quantity), 2);
            }
            Trande_no = Source.Number;
            Recipient_country = Source.Receiver.Country.NameEN;
            CountryCode = Source.Receiver.Country.Code;

            Type_no = Type_nos.FirstOrDefault(s => s.Value == "4");
            Type_sensitivity = Type_sensitivitys.FirstOrDefault(s => s.Value == "0");

            // Builds one "SKU*quantity|" entry per product. For example, two products give
            // "A1*2|B7*1|", which is trimmed to "A1*2|B7*1" after the loop.
            string user_desc = null;
            List<WishMailOrderProduct> items = new List<WishMailOrderProduct>();
            List<string> productUrls = new List<string>();
            foreach (LogisticsProduct2 p in Source.Products)
            {
                user_desc += $"{p.SkuCode}*{p.Quantity}|";
                // A URL is kept only while the ';'-joined length of the non-blank URLs already
                // kept, plus this URL's length, stays within 500. For example, with 480 characters
                // kept, a 30-character URL is skipped, but a later shorter URL can still fit.
                if (string.Join(";", productUrls.Where(t => !string.IsNullOrWhiteSpace(t))).Length + p.ProductUrl.Length <= 500) productUrls.Add(p.ProductUrl);

                // Every source product also becomes one row of ProductList.
                items.Add(new WishMailOrderProduct(p));
            }

            List<string> onlineGuids = new List<string>();
            // Matches the order source by type name and then casts it. With more than one order in
            // the list, OnlineGuid lists all of their IDs separated by commas. With one order or
            // none, it takes OrderIDOrderBy.
            if (Source.Source.GetType().Name == "WishInvoice")
            {
                if(((WishInvoice)Source.Source).OrderList.Count()>1)
                {
                    foreach (var item in ((WishInvoice)Source.Source).OrderList)
                    {
                        onlineGuids.Add(item.OrderID);
                    }
                    OnlineGuid = string.Join(",", onlineGuids);
                }
                else
                {
                    OnlineGuid = ((WishInvoice)Source.Source).OrderIDOrderBy;
                }
                
            }
            else
            {
                // Orders from any other source get this fixed marker in place of IDs.
                OnlineGuid = "nonWishOrder";
            }
            

            ProductUrl = productUrls.FirstOrDefault();
            // Drops the trailing '|' that the loop added. With no products the string is still
            // null at this point, and this call throws.
            this.user_desc = user_desc.Substring(0, user_desc.Length - 1);
            // On the first Reset the first enumerated entries differ from the default pairs, so
            // the setters fire and IsEnabled is derived from the chosen key.
            this.Doorpickup = Doorpickups.FirstOrDefault();
            this.Electrification = Electrifications.FirstOrDefault();
            // A new collection replaces the old one, so bindings receive a ProductList change
            // rather than per-item updates.
            this.ProductList = new ObservableCollection<WishMailOrderProduct>(items);
        }
        /// <summary>
        /// 判断数据是否有效
        /// </summary>
        /// <returns>返回消息，如果是空，说明全部有效</returns>
        public string Error
        {
            get
            {
                // Checks six fields through the indexer in a fixed order and joins the non-blank
                // messages with newlines. For example, a blank To and a null Otype give two lines.
                // The product rows are not checked here.
                string[] error = new string[] { this["To"], this["Otype"], this["Content"], this["ContentCN"],this["Warehouser_code"], this["PickupService"] };

                return String.Join(Environment.NewLine, error.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }


        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                // Each case returns the message of its first failed check. A field that passes
                // falls through to the empty string at the end.
                switch (columnName)
                {
                    case "To":
                        if (string.IsNullOrWhiteSpace(To)) return "收件人名字不能为空";
                        break;
                    case "Content":
                        if (string.IsNullOrWhiteSpace(Content)) return "报关英文品名名称不能为空";
                        // Only for Otype "200-0" or "201-0" with CountryCode "DE" is the English
                        // name also searched for each listed word. Contains is case-sensitive and
                        // matches substrings, so "giftbox" is rejected but "Gift" passes. "car
                        // parts" reports "part", because that word is checked before "parts".
                        if ((Otype?.Value=="200-0"&&CountryCode== "DE")|| (Otype?.Value == "201-0" && CountryCode == "DE"))
                        {
                            var keys = new List<string> { "gift", "gifs", "product", "products", "article", "articles", "part", "parts", "accessoriy", "accessories", "other" };
                            foreach (var i in keys)
                            {
                                if (Content.Contains(i))
                                {
                                    return $"英文品名不能包含敏感字符：{i}";
                                }
                            }
                        }
                        break;
                    case "ContentCN":
                        if (string.IsNullOrWhiteSpace(ContentCN)) return "报关中文品名名称不能为空";
                        break;

                    case "Warehouser_code":
                        // A warehouse is required only for Otype values "0" and "1". A null Otype
                        // skips the check.
                        if ((Otype?.Value == "0") || (Otype?.Value == "1"))
                        {
                            if (Warehouser_code == null) return "仓库不能为空";
                        }
                         break;

                    case "PickupService":
                        // Fails only when three conditions all hold: door pickup with key 1, no
                        // pickup service chosen (null Key), and an Otype of "36-1" or "36-0".
                        if (Doorpickup.Key == 1)
                        {
                            if (PickupService.Key == null)
                            {
                                if (Otype?.Value == "36-1" || Otype?.Value == "36-0")
                                {
                                    return "EPC订单揽收需选择投递方式";
                                }
                            }
                        }
                        break;

                    case "Otype":
                        if (Otype == null) return "物流渠道不能为空";
                        break;
                }
                // Also returned for any column name that has no case above.
                return string.Empty;
            }
        }
        #endregion
    }

}
