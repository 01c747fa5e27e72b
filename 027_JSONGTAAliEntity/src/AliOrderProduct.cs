/*
 * Models one product line of an online-shop order: its price, quantity, SKU attributes, images,
 * store code, customs flags and notes, plus the helpers that turn SKU JSON into SkuEntity arrays
 * and back. Most setters compare against the stored value, raise OnPropertyChanged, and then call
 * back into the owning AliOrder so order-level totals, details, remarks and store codes stay in
 * step. Any setter that reaches into Order therefore needs Order assigned first, which the
 * constructor does and Copy does before the SKU and store code. Parsed SKU data drives the display
 * text, the delivery location, generated store codes and image fallbacks. SkuEntity holds one
 * parsed attribute, and SkuCollection is the JSON wrapper whose "sku" key holds the array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Verification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.ComponentModel;
using JSON.GTA.Utilities;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 定单中包含的产品
    /// </summary>	
    [DataContract]
    public class AliOrderProduct : VerifyObject<AliOrderProduct>, IComparable<AliOrderProduct>, IComparable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="order">商品对应的订单</param>
        /// <param name="unitPrice">商品单价</param>
        /// <param name="totalPrice"></param>
        /// <param name="quantity">商品数量</param>
        /// <param name="productImageUrl"></param>
        /// <param name="isCustomOrderPro"></param>
        public AliOrderProduct(OnlineShop shop, AliOrder order, double unitPrice, double totalPrice, int quantity, string productImageUrl, bool isCustomOrderPro=false)
        {
            // Only setters with no side effects run before Order is set. The price goes through
            // its setter, but quantity and image URL are written to their backing fields, so no
            // order callbacks fire during construction.
            OwnShop = shop;
            this.Order = order;
            // The setter recalculates TotalAmount from price times _quantity. _quantity is still 0
            // at this point, so the total is briefly 0 until it is overwritten two lines below.
            this.ProductUnitPrice = unitPrice;
            this._quantity = quantity;
            // Assigned after the price so the caller's totalPrice wins over the recalculation. It
            // is not checked against unitPrice * quantity, so the two can differ until price or
            // quantity changes.
            this.TotalAmount = totalPrice;
            this._productImageUrl = productImageUrl;
            IsCustomOrderPro = isCustomOrderPro;
        }

        /// <summary>
        /// 所属店铺
        /// </summary>
        public OnlineShop OwnShop { get; private set; }
        /// <summary>
        /// 单品ID
        /// </summary>
        [DataMember]
        public int ID { get; set; }
        /// <summary>
        /// 子产品Id 
        /// </summary>
        [DataMember]
        public long ChildId { get; set; }
        /// <summary>
        /// 订单序号
        /// </summary>
        [DataMember]
        public int OrderSortId { get; set; }
        /// <summary>
        /// 完税状态: 0 未缴纳;1 已缴纳
        /// </summary>
        [DataMember]
        public AlreadyTaxedType AlreadyTaxed
        {
            get
            {
                return _alreadyTaxed;
            }
            set
            {
                if (_alreadyTaxed != value)
                {
                    _alreadyTaxed = value;
                    this.OnPropertyChanged("AlreadyTaxed");
                }
            }
        }

        /// <summary>
        /// Starts as AlreadyTaxedType.None until a value is set.
        /// </summary>
        private AlreadyTaxedType _alreadyTaxed = AlreadyTaxedType.None;

        /// <summary>
        /// 是否为自定义订单生成的商品
        /// </summary>
        [DataMember]
        public bool IsCustomOrderPro { get; set; }

        /// <summary>
        /// 无忧集运的产品（平台规则：不能合并订单）
        /// </summary>
        [DataMember]
        public bool IsWuYou { get; set; }
        /// <summary>
        /// 子订单Id
        /// </summary>
        public long OrderID { get { return this.Order.OrderID; } }
        /// <summary>
        /// 所属订单
        /// </summary>
        public AliOrder Order { get; private set; }

        /// <summary>
        /// 发货备注
        /// </summary>
        [DataMember]
        public SendGoodsOperator SendGoodsOperator
        {
            get
            {
                return this._sendGoodsOperator;
            }
            set
            {
                if (this._sendGoodsOperator != value)
                {
                    this._sendGoodsOperator = value;
                    this.OnPropertyChanged("SendGoodsOperator");
                    // Lets the owning order refresh its order-level view of the send-goods
                    // operators after any line changes. A null Order would throw here.
                    Order.ChaneSendGoodsOperators();
                }
            }
        }

        /// <summary>
        /// 是否不提交
        /// </summary>
        public bool IsNotSumbit
        {
            get
            {
                // True only when the order's country is in AppContext.EUCountryCode and this
                // product came from a custom order. Either condition alone gives false.
                if (AppContext.EUCountryCode.Contains(Order.CountryCode) && IsCustomOrderPro)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 产品Id
        /// </summary>
        [DataMember]
        public long ProductID
        {
            get
            {
                return _productID;
            }
            set
            {
                // Notification fires only on a real change. Assigning the same id again is silent.
                if (value != _productID)
                {
                    _productID = value;
                    OnPropertyChanged("ProductID");
                }
            }
        }
        /// <summary>
        /// 旧的产品Id（修改值，需求升级前的子产品Id），如果该属性未设置，则当成当前子产品Id
        /// </summary>
        [DataMember]
        public long OldProductId
        {
            get
            {
                return _oldProductId;
            }
            set
            {
                if (value != _oldProductId)
                {
                    _oldProductId = value;
                    OnPropertyChanged("OldProductId");
                }
            }
        }
        
        /// <summary>
        /// 物流备货承诺时间
        /// </summary>
        public int FreightCommitDay { get; set; }
        private SendGoodsOperator _sendGoodsOperator;
        private long _productID;
        private long _oldProductId;

        /// <summary>
        /// 物流方式
        /// </summary>
        public MemberAliLogisticsWay Logistics
        {
            get { return this._logistics; }
            set
            {
                if (this._logistics != value)
                {
                    this._logistics = value;
                    // A null assignment still replaces the stored value but raises no change
                    // notification, because the notify call sits inside this branch.
                    if (value != null)
                    {
                        if (AppContext.CurrentShop.Setting is AliShopSetting)
                        {

                            // The display type comes from AppContext.CurrentShop, not OwnShop, and
                            // is written onto the logistics object itself. Any other holder of the
                            // same instance sees the change.
                            value.LogisticsShowType = (AppContext.CurrentShop.Setting as AliShopSetting).LogisticsType;
                        }

                        
                        
                        this.OnPropertyChanged("Logistics");
                    }
                }
            }
        }

        private MemberAliLogisticsWay _logistics;
        /// <summary>
        /// 本地存储的相对-base的da产品图片
        /// </summary>
        public string ProductRelativeImagePath
        {
            get { return this._productRelativeImagePath; }
            set
            {
                this._productRelativeImagePath = value;
                this.OnPropertyChanged("ProductRelativeImagePath");
            }
        }

        /// <summary>
        /// 本地存储绝对路径的图片
        /// </summary>
        public string ProductAbsoluteImagePath
        {
            get
            {
                // The local file is preferred only when a relative path is set and the combined
                // file exists on disk. Otherwise the helper builds a URI from OwnShop and the
                // remote URL.
                if (!string.IsNullOrEmpty(this.ProductRelativeImagePath))
                {
                    // OwnShop must be non-null here, because the platform image folder is read
                    // from it.
                    string fullPath = Path.Combine(this.OwnShop.GetPlatformImagePath(), this.ProductRelativeImagePath);
                    if (File.Exists(fullPath))
                    {
                        return fullPath;
                    }
                }
                return OrderProductImageUriHelper.GetImageUri(this.OwnShop, this.ProductImageUrl);
            }
        }

        private string _productRelativeImagePath;
        private string _productImageUrlFor200;

        /// <summary>
        /// 获取带200尺寸的大图路径
        /// </summary>
        public string ProductImageUrlFor200
        {
            get
            {
                // Derived on each read from the current ProductImageUrl, so it follows any
                // rewriting that getter does.
                return OrderProductImageUriHelper.GetImageUri(ProductImageUrl, OrderProductImgSizes.PixelsFor200);

            }
            set
            {
                if (_productImageUrlFor200 != value)
                {
                    _productImageUrlFor200 = value;
                    OnPropertyChanged("ProductImageUrlFor200");
                }
            }
        }

        /// <summary>
        /// 产品图片Url,默认不能为空
        /// </summary>
        public string ProductImageUrl
        {
            get
            {

                // A null or empty stored URL skips every rewrite step and is returned as it is.
                if (!string.IsNullOrEmpty(_productImageUrl))
                {
                    // For the placeholder image, a thumbnail is built from the first SKU entry
                    // with a non-blank skuImg. If there is none, a fixed fallback image URL is
                    // returned.
                    if (_productImageUrl.IndexOf("no_photo.gif") >= 0)
                    {
                        SkuEntity sku = AnalyzeSku == null ? null : AnalyzeSku.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s.skuImg));
                        if (sku != null)
                        {
                            return "http://g03.a.alicdn.com/kf/" + sku.skuImg + "_50x50.jpg";
                        }
                        else
                        {
                            return "https://erp.example/static/img/timg.jpg";
                        }
                    }
                    // A URL on the CDN prefix without the _50x50.jpg size suffix gets the suffix
                    // added to the returned value only. The field is unchanged, and the SKU-based
                    // rewrite below is skipped.
                    if (_productImageUrl.IndexOf("http://g03.a.alicdn.com/kf/") == 0 && _productImageUrl.LastIndexOf("_50x50.jpg")==-1)
                    {
                        return _productImageUrl + "_50x50.jpg";
                    }
                    //进一步拼接
                    if(!string.IsNullOrWhiteSpace(this.SKU))
                    {
                        // The pattern picks the first run of non-quote characters ending in .jpg,
                        // which in SKU JSON is normally a quoted image name.
                        Regex regex = new Regex("[^\"]+\\.jpg");
                        if(regex.IsMatch(this.SKU))
                        {
                            // Unlike the branches above, this rewrite stores the result back into
                            // _productImageUrl. It raises no notification and leaves
                            // ProductRelativeImagePath as it was.
                            if (_productImageUrl.Contains("erp.example/static/img"))
                            {
                                _productImageUrl =
                                    "http://g03.a.alicdn.com/kf/" + regex.Match(this.SKU).Groups[0].Value;
                            }else
                            {
                                // Replaces every "/name.jpg" segment, ignoring case. For example,
                                // a stored value ending in /old.jpg with SKU text holding new.jpg
                                // comes back ending in /new.jpg.
                                _productImageUrl = Regex.Replace(_productImageUrl, "/[a-zA-Z0-9]+\\.jpg", "/" + regex.Match(this.SKU).Groups[0].Value , RegexOptions.IgnoreCase);
                            }
                          
                        }
                    }
                }
                return _productImageUrl;
            }
            set
            {
                if (_productImageUrl != value)
                {
                    // The cached local file belongs to the old URL, so it is cleared before the
                    // new URL is stored.
                    this.ProductRelativeImagePath = null;//清空相对路径
                    _productImageUrl = value;
                    OnPropertyChanged("ProductImageUrl");
                    // The absolute path and the 200-pixel URL both derive from this value, so
                    // listeners are told to re-read them as well.
                    OnPropertyChanged("ProductAbsoluteImagePath");
                    OnPropertyChanged("ProductImageUrlFor200");
                }
            }
        }


        /// <summary>
        /// Call order matters here. Setting ProductImageUrl clears the relative path, so the
        /// relative path must be assigned second or it would be wiped.
        /// </summary>
        protected void SetImage(string imageUrl, string relativeImage)
        {
            ProductImageUrl = imageUrl;
            ProductRelativeImagePath = relativeImage;

        }




        private string _productImageUrl;
        private string _productName;
        private string _enDeclareName;
        private string _chDeclareName;

        /// <summary>
        /// 产品快照URL
        /// </summary>
        public string ProductSnapUrl { get; set; }

        /// <summary>
        /// 产品前台详情URL
        /// </summary>
        public string ProductFrontDetailsUrl { get; set; }

        /// <summary>
        /// 店铺产品名称 
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType =  typeof(RSEntity), ErrorMessageResourceName = "ProductSubjectRequired")]
        [DataMember]
        public string ProductName
        {
            get { return this._productName; }
            set
            {
                if (this._productName != value)
                {
                    this._productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        /// <summary>
        /// 产品英文申报名
        /// </summary>
        public string ENDeclareName
        {
            get { return this._enDeclareName; }
            set
            {
                if (this._enDeclareName != value)
                {
                    this._enDeclareName = value;
                    this.OnPropertyChanged("ENDeclareName");
                }
            }
        }

        /// <summary>
        /// 产品中文申报名
        /// </summary>
        public string CHDeclareName
        {
            get { return this._chDeclareName; }
            set
            {
                if (this._chDeclareName != value)
                {
                    this._chDeclareName = value;
                    this.OnPropertyChanged("CHDeclareName");
                }
            }
        }

        /// <summary>
        /// 规格(包含产品颜色、尺码等情况) 
        /// </summary>	
        [DataMember]
        public string SKU
        {
            get
            {
                return sku;
            }
            set
            {
                // The comparison ignores case, so changing only letter case neither stores the new
                // text nor re-parses it.
                if (string.Compare(sku, value, true) != 0)
                {
                    sku = value;
                    // Every accepted change re-parses the JSON into AnalyzeSku. That setter calls
                    // into Order, so Order must be set before SKU is assigned.
                    AnalyzeSku = SkuDeserialize(sku);
                }
            }
        }

        /// <summary>
        /// sku序列化
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static SkuEntity[] SkuDeserialize(string value)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Tabs and line breaks are stripped before UTF-8 decoding. The JSON must be an
                    // object whose "sku" key holds the attribute array, as mapped by
                    // SkuCollection.
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(value.Replace("\t", "").Replace("\r", "").Replace("\n", ""))))
                    {
                        var skus = SerializeHelper.Deserialize<SkuCollection>(ms, SerializeType.Json);
                        if (skus != null)
                        {
                            // If the JSON lacks a "sku" key, this returns PropertyList as it is,
                            // which is null when the key is absent.
                            return skus.PropertyList;
                        }
                    }

                }
                // Null, empty or whitespace input yields null rather than an empty array.
                return null;
            }
            catch
            {
                // Any parse failure is turned into a one-element array carrying a fixed error
                // label and the raw text. Callers therefore get something to display instead of an
                // exception.
                return new SkuEntity[]{
                    new SkuEntity()
                    {
                        PName = "解析出错",
                        PValue=value
                    }
                };//异常情况下，用于显示已有值
            }
        }

        /// <summary>
        /// Sku序列化
        /// </summary>
        /// <param name="skuList"></param>
        /// <returns></returns>
        public static string SkuSerialize(SkuEntity[] skuList)
        {
            // This is the inverse of SkuDeserialize: the array is wrapped in SkuCollection so the
            // output has the same "sku" key. A null list returns null.
            byte[] buffer;
            if (skuList != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    SerializeHelper.Serialize(new SkuCollection() { PropertyList = skuList }, ms, SerializeType.Json);
                    buffer = ms.ToArray();
                }
                return Encoding.UTF8.GetString(buffer);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 产品编码
        /// </summary>
        [DataMember]
        public string StoreCode
        {
            get
            {
                return this._storeCode;
            }
            set
            {
                if (this._storeCode != value)
                {
                    this._storeCode = value;
                    this.OnPropertyChanged("StoreCode");
                    // Each accepted change refreshes the order's product details and its store
                    // codes, in that order. A null Order would throw.
                    Order.SetProductDetails();
                    Order.UpdateStoreCodes();
                }
            }
        }

        private string sku = string.Empty;

        /// <summary>
        ///  自动生成编码 
        /// </summary>
        public void AutoGenerateStoreCode()
        {
            // Nothing changes when ProductID is 0 or negative, so an existing code is kept.
            if (this.ProductID > 0)
            {
                // Each assignment goes through the StoreCode setter, so the order callbacks run
                // once for the base id and again for every suffix added.
                this.StoreCode = this.ProductID.ToString();
                if (this.AnalyzeSku != null)
                {
                    foreach (SkuEntity sku in this.AnalyzeSku)
                    {
                        // Attribute values with a positive PValueId are appended in array order.
                        // For example, ProductID 123 with PValueIds 10, 0 and 20 gives
                        // "123_10_20".
                        if (sku.PValueId > 0)
                            this.StoreCode = this.StoreCode + "_" + sku.PValueId.ToString();                    
                    }
                }
            }
        }

        private string _storeCode = string.Empty;

        /// <summary>
        /// 商品单价
        /// </summary>
        [Range(0, Int64.MaxValue,ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "UnitPriceGreatEqualThanZero")]
        [DataMember]
        public double ProductUnitPrice
        {
            get
            {
                return this._productUnitPrice;
            }
            set
            {
                if (this._productUnitPrice != value)
                {
                    this._productUnitPrice = value;
                    this.OnPropertyChanged("ProductUnitPrice");
                    // Keeps TotalAmount equal to the new price times the current Quantity.
                    this.CalcProductPrice();
                }
            }
        }
        public double EscrowFeeRate { get; set; }
        /// <summary>
        /// 计算商品总价TotalAmount（单价*数量 return TotalAmount）
        /// </summary>
        /// <returns></returns>
        private double CalcProductPrice()
        {
            // Example: a unit price of 2.5 and a quantity of 4 give a TotalAmount of 10. Assigning
            // through the setter raises a change only if the total actually moved.
            this.TotalAmount = this.ProductUnitPrice * this.Quantity;
            return this.TotalAmount;
        }
        /// <summary>
        /// 该商品的总价
        /// </summary>
        [DataMember]
        public double TotalAmount
        {
            get
            {
                return this._totalAmount;
            }
            set
            {
                if (this._totalAmount != value)
                {
                    this._totalAmount = value;
                    this.OnPropertyChanged("TotalAmount");
                }
            }
        }
        /// <summary>
        /// 子订单预计发货时间
        /// </summary>
        /// <remarks>格式: yyyy-MM-dd</remarks>
        public string DeliveryTime { get; set; }
        /// <summary>
        /// 商品数量 
        /// </summary>
        [Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "QuantityGreatThanZero")]
        [DataMember]
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // The Range attribute asks for at least 1, but this setter accepts any value,
                // including 0 or negatives.
                if (this._quantity != value)
                {
                    this._quantity = value;
                    this.OnPropertyChanged("Quantity");
                    // Order-level cost depends on line quantities, so the order is told to refresh
                    // UnitCost.
                    this.Order.OnPropertyChangedPub("UnitCost");
                    // CalcProductPrice already assigns TotalAmount, so this assignment stores the
                    // same value again.
                    this.TotalAmount = this.CalcProductPrice();
                    Order.SetProductDetails();
                    // Runs last, after the total and the order details are refreshed, so overrides
                    // see the updated state.
                    this.OnQuantityChanged();
                }
            }
        }

        /// <summary>
        /// An empty hook that subclasses can override to react after Quantity has changed.
        /// </summary>
        protected virtual void OnQuantityChanged()
        {
        }

        private double _productUnitPrice;
        private double _totalAmount;
        private int _quantity;


        /// <summary>
        /// 商品单位
        /// </summary>	
        [DataMember]
        public string ProductUnit
        {
            get
            {
                return this._productUnit;
            }
            set
            {
                // Blank input stores an empty string and returns early, without raising
                // ShowProductUnit.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this._productUnit = string.Empty;
                    return;
                }
                // Normalized through GetUnit, so "Pieces" is stored as "piece". Only
                // ShowProductUnit is raised, not ProductUnit.
                this._productUnit = GetUnit(value);
                OnPropertyChanged("ShowProductUnit");
            }
        }

        /// <summary>
        /// 商品单位重量
        /// </summary>	
        public double? UnitWeight
        {
            get
            {
                return this._unitWeight;
            }
            set
            {
                // Nullable comparison: going from null to 0 counts as a change, as does going from
                // a value back to null.
                var old =this._unitWeight;
                if (old != value)
                {
                    this._unitWeight = value;
                    this.OnPropertyChanged("UnitWeight");
                }
            }
        }

        /// <summary>
        /// 商品总重量 
        /// </summary>	
        [DataMember]
        public double? DeclaredWeight
        {
            get
            {
                return this._weight;
            }
            set
            {
                var old = this._weight;
                if (old != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("DeclaredWeight");
                }
            }
        }
        /// <summary>
        /// 申报价值(单价)
        /// </summary>
        public double DeclaredValue
        {
            get { return this._declaredValue; }
            set
            {
                if (this._declaredValue != value)
                {
                    this._declaredValue = value;
                    this.OnPropertyChanged("DeclaredValue");
                }
            }
        }

        /// <summary>
        /// 成本
        /// </summary>
        public double UnitCost
        {
            get
            {
                return this._unitCost;
            }
            set
            {
                if (this._unitCost != value)
                {
                    this._unitCost = value;
                    this.OnPropertyChanged("UnitCost");
                    // Order-level cost and both profit figures depend on line costs, so all three
                    // are raised on the owning order.
                    Order.OnPropertyChangedPub("UnitCost");
                    Order.OnPropertyChangedPub("Profit");
                    Order.OnPropertyChangedPub("ActualProfit");
                }
            }
        }

        /// <summary>
        /// 产品类目ID
        /// </summary>
        public long CategoryId { get; set; }

        /// <summary>
        /// 包裹体积--宽
        /// </summary>
        public int PackageWidth { get; set; }

        /// <summary>
        /// 包裹体积--高
        /// </summary>
        public int PackageHeight { get; set; }

        /// <summary>
        /// 包裹体积--长
        /// </summary>
        public int PackageLength { get; set; }


        /// <summary>
        /// 将其他国家的单位转换成英文单位
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        private static string GetUnit(string unit)
        {
            // ToLower and Trim are called without a null check, so the caller must pass non-null
            // text. The ProductUnit setter guarantees this by filtering blank values first.
            unit = unit.ToLower().Trim();
            // Nine known plurals are mapped to their singular forms. Anything else is returned
            // lowercased and trimmed, so " Boxes " becomes "boxes".
            switch (unit)
            {
                case "bags":
                    return "bag";
                case "barrels":
                    return "barrel";
                case "bushels":
                    return "bushel";
                case "liters":
                    return "liter";
                case "packs":
                    return "pack";
                case "pieces":
                    return "piece";
                case "sets":
                    return "set";
                case "yards":
                    return "yard";
                case "lots":
                    return "lot";
            }
            return unit;
        }

        /// <summary>
        /// 捆数
        /// </summary>
        [DataMember]
        public int LotNum { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                // The check compares the raw new value with the normalized stored one. Setting
                // "a\nb" when "a b" is stored still rewrites the field and notifies.
                if (_remark != value)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _remark = string.Empty;
                    }
                    else
                    {
                        // Every line-break style becomes one space. For example, "a\r\nb\nc"
                        // becomes "a b c", which keeps the remark on a single line.
                        _remark = value.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    }
                    OnPropertyChanged("Remark");
                    if (Order != null)
                    {
                        // Unlike most setters here, this one checks Order for null before calling
                        // it. The order is then asked to recompute whether any line carries a
                        // remark.
                        Order.UpdateHasRemark();
                    }
                }
            }
        }

        /// <summary>
        /// 客户经理
        /// </summary>
        public string SellerOperator
        {
            get
            {
                return _sellerOperator;
            }
            set
            {
                if (_sellerOperator != value)
                {
                    _sellerOperator = value;
                    OnPropertyChanged("SellerOperator");
                    if (Order != null)
                    {
                        // Lets the owning order rebuild its seller operator from its lines. It is
                        // skipped when no order is attached.
                        Order.UpdateSellerOperator();
                    }
                }
            }
        }


        /// <summary>
        /// 纠纷状态：0：单笔纠纷；1：批量纠纷；2：退款成功，3：批量退款成功； -1 : 查询错误  
        /// </summary>
        public string IssueStatus { get; set; }

        private string _productUnit;
        private string _remark;
        private string _sellerOperator;
        private double _unitCost;
        private double _declaredValue;
        private double? _weight;
        private double? _unitWeight;

        /// <summary>
        /// 分销员佣金比例，如果为空或0表示该商品不参与或没有单独比例，订单级别表示该订单没有分销员
        /// </summary>
        public string AfflicateFeeRate
        {
            get
            {
                return _AfflicateFeeRate;
            }
            set
            {
                if (_AfflicateFeeRate != value)
                {
                    _AfflicateFeeRate = value;
                    this.OnPropertyChanged("AfflicateFeeRate");
                }
            }
        }
        private string _AfflicateFeeRate;

        /// <summary>
        /// Sku解析
        /// </summary>
        [DataMember]
        public SkuEntity[] AnalyzeSku
        {
            get { return this.analyzeSku; }
            private set
            {
                // There is no equality check, so every assignment notifies. That includes the
                // re-parse done each time SKU changes.
                this.analyzeSku = value;
                this.OnPropertyChanged("AnalyzeSku");
                // Display text and delivery location are derived from this array, so both are
                // raised here, and the order's Delivery is raised as well.
                this.OnPropertyChanged("SkuDisplayText");
                // Order must be non-null here, so SKU cannot be changed before Order is assigned.
                Order.SetProductDetails();
                this.OnPropertyChanged("Delivery");
                Order.OnPropertyChangedPub( "Delivery");

            }
        }

        /// <summary>
        /// 发货地
        /// </summary>
        public string Delivery
        {
            get
            {
                var delively=string.Empty;
                if(AnalyzeSku!=null)
                {
                    foreach (SkuEntity skuEntity in AnalyzeSku)
                    {
                        // Picks the first attribute whose Pid equals one fixed property id. If
                        // none matches, or AnalyzeSku is null, the result is an empty string.
                        if (skuEntity.Pid == 200007763)
                        {
                            // PValue returns SelfDefineValue when one is set, so a custom entry
                            // wins over the stock value name.
                            delively = skuEntity.PValue;
                            break;
                        }
                    }
                }
                return delively;
            }
        }
        private SkuEntity[] analyzeSku;

        private Dictionary<string, int> peoductproperty;
        public Dictionary<string, int> PeoductProperty
        {
            get
            {
                return this.peoductproperty;
            }
            set
            {
                this.peoductproperty = value;
                this.OnPropertyChanged("PeoductProperty");
            }
        }

        /// <summary>
        /// 规格详情文本
        /// </summary>
        public string SkuDisplayText
        {
            get
            {
                var text = string.Empty;
                if (this.AnalyzeSku != null)
                {
                    for (var index = 0; index < this.AnalyzeSku.Length; index++)
                    {
                        // Builds "name:value" pairs joined by "、". For example, Color/Red and
                        // Size/M give "Color:Red、Size:M". A blank self-defined value falls back to
                        // PValue.
                        text += this.AnalyzeSku[index].PName + ":" +
                                (string.IsNullOrWhiteSpace(this.AnalyzeSku[index].SelfDefineValue)
                                    ? this.AnalyzeSku[index].PValue
                                    : this.AnalyzeSku[index].SelfDefineValue);
                        if (index != this.AnalyzeSku.Length - 1)
                            text += "、";
                    }
                }
                return text;
            }
        }

        public string ShowProductUnit  //显示的产品单位值 带上lot数量的信息
        {
            // Combines the stored unit with LotNum through GetDisplayUnit, whose rules decide when
            // the lot count is shown.
            get { return GetDisplayUnit(ProductUnit, LotNum); }
        }

        /// <summary>
        /// 显示的产品单位值 带上lot数量的信息
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="lotNum"></param>
        /// <returns></returns>
        public static string GetDisplayUnit(string unit, int lotNum)
        {
            // Lot units, or any LotNum above 1, show the lot count. Unit "piece" with LotNum 3
            // gives "lot(3)", "lot" with 1 gives "lot(1)", and "piece" with 1 stays "piece".
            if (string.Compare(unit,"lot",true)==0 || string.Compare(unit,"lots",true)==0 ||lotNum > 1)
            {
                return "lot(" + lotNum + ")";
            }

            return unit;
        }

        public bool Equals(AliOrderProduct val)
        {
            // Product id, lot count, SKU text and store code must all match, with both strings
            // compared ignoring case. This overload leaves object.Equals and GetHashCode
            // unchanged.
            return val != null && val.ProductID == ProductID && val.LotNum == LotNum && string.Compare(val.SKU, SKU,true) == 0 && string.Compare(val.StoreCode, StoreCode, true) == 0;
        }

        public bool Equals(AliOrderProduct product, IComparer<AliOrderProduct, AliOrderProduct> compare)
        {
            // Equality is delegated entirely to the supplied comparer, which returns a bool for
            // the pair.
            return compare.Compare(this, product);
        }

        public bool Equals(PacketOrderProduct orderProduct, IComparer<AliOrderProduct, PacketOrderProduct> compare)
        {
            // Same delegation, used to match this line against a packet product with a comparer
            // built for that pair of types.
            return compare.Compare(this, orderProduct);
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public AliOrderProduct Clone()
        {
            // The constructor fixes isCustomOrderPro to false. Copy then fills the listed fields,
            // so members Copy does not touch keep their defaults on the clone. These include
            // UnitCost, IsWuYou, AlreadyTaxed and the customs flags.
            var result = new AliOrderProduct(OwnShop,Order, ProductUnitPrice, TotalAmount, Quantity, ProductImageUrl, false);
            AliOrderProduct.Copy(this, result);
            return result;
        }

        #region 报关属性

        /// <summary>
        /// 获取申报信息
        /// </summary>
        /// <returns></returns>
        public string GetJsonDeclare()
        {
            // Packs the eight customs fields that SetDeclare reads back. IsBreakable and
            // ContainsSpecialGoods are not part of this JSON.
            var option = new
            {
                IsBattery,
                IsLiquid,
                IsPureBattery,
                CustomsCode,
                InventoryName,
                InventoryPositions,
                InventoryProperties,
                InventoryRemark
            };
            return JsonConvert.SerializeObject(option);
        }

        /// <summary>
        /// 修改申报信息
        /// </summary>
        /// <param name="str"></param>
        public void SetDeclare(string str)
        {
            // Reads the same key names GetJsonDeclare writes. Each value goes through its property
            // setter, so changes raise notifications, except for the two auto-properties at the
            // end.
            JObject jo = JsonConvert.DeserializeObject<JObject>(str);
            IsBattery = jo.Value<bool>("IsBattery");
            IsLiquid = jo.Value<bool>("IsLiquid");
            IsPureBattery = jo.Value<bool>("IsPureBattery");
            CustomsCode = jo.Value<string>("CustomsCode");
            InventoryName = jo.Value<string>("InventoryName");
            InventoryPositions = jo.Value<string>("InventoryPositions");
            InventoryProperties = jo.Value<string>("InventoryProperties");
            InventoryRemark = jo.Value<string>("InventoryRemark");
        }

        /// <summary>
        /// 含带磁或带电
        /// </summary>
        public bool IsBattery
        {
            get { return _isBattery; }
            set
            {
                if (this._isBattery != value)
                {
                    this._isBattery = value;
                    this.OnPropertyChanged("IsBattery");
                }
            }
        }

        /// <summary>
        /// 液体
        /// </summary>

        public bool IsLiquid
        {
            get { return _isLiquid; }
            set
            {
                if (this._isLiquid != value)
                {
                    this._isLiquid = value;
                    this.OnPropertyChanged("IsLiquid");
                }
            }
        }

        /// <summary>
        /// 单独包装的纯电池
        /// </summary>
        public bool IsPureBattery
        {
            get { return _isPureBattery; }
            set
            {
                if (this._isPureBattery != value)
                {
                    this._isPureBattery = value;
                    this.OnPropertyChanged("IsPureBattery");
                }
            }
        }

        /// <summary>
        /// 易碎   
        /// </summary>
        public bool IsBreakable
        {
            get { return _isBreakable; }
            set
            {
                if (this._isBreakable != value)
                {
                    this._isBreakable = value;
                    this.OnPropertyChanged("IsBreakable");
                }
            }
        }

        /// <summary>
        /// 含特殊货物
        /// </summary>
        public bool ContainsSpecialGoods
        {
            get { return _containsSpecialGoods; }
            set
            {
                if (this._containsSpecialGoods != value)
                {
                    this._containsSpecialGoods = value;
                    this.OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }

        /// <summary>
        /// HSCode
        /// </summary>
        public string CustomsCode
        {
            get { return _customsCode; }
            set
            {
                if (this._customsCode != value)
                {
                    this._customsCode = value;
                    this.OnPropertyChanged("CustomsCode");
                }
            }
        }
        /// <summary>
        /// 库存名称
        /// </summary>
        public string InventoryName
        {
            get { return _inventoryName; }
            set
            {
                if (this._inventoryName != value)
                {
                    this._inventoryName = value;
                    this.OnPropertyChanged("InventoryName");
                }
            }
        }
        /// <summary>
        /// 库存货位
        /// </summary>
        public string InventoryPositions
        {
            get { return _inventoryPositions; }
            set
            {
                if (this._inventoryPositions != value)
                {
                    this._inventoryPositions = value;
                    this.OnPropertyChanged("InventoryPositions");
                }
            }
        }
        /// <summary>
        /// 库存标签
        /// </summary>
        public string[] Tags
        {
            get { return this._tags; }
            set
            {
                // This is a reference comparison. Assigning a different array with the same
                // contents still counts as a change.
                if (this._tags != value)
                {
                    this._tags = value;
                    this.OnPropertyChanged("Tags");
                    // After the tags change, the owning order is asked to re-evaluate its
                    // conversion based on them. Order must be non-null.
                    Order.IsAEPlusConvert();
                }
            }
        }

        /// <summary>
        /// 库存属型
        /// </summary>
        public string InventoryProperties { get; set; }

        /// <summary>
        /// 库存备注
        /// </summary>
        public string InventoryRemark { get; set; }

        private bool _isBattery;
        private bool _isLiquid;
        private bool _isPureBattery;
        private bool _isBreakable;
        private bool _containsSpecialGoods;
        private string _customsCode;
        private string _inventoryName;
        private string _inventoryPositions;
        private string[] _tags;

        #endregion 报关属性

        /// <summary>
        /// 深度复制
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void Copy(AliOrderProduct source, AliOrderProduct target)
        {
            target.FreightCommitDay = source.FreightCommitDay;
            target.DeliveryTime = source.DeliveryTime;
            target.ID = source.ID;
            target.ChildId = source.ChildId;
            // Logistics and Tags are assigned by reference, so source and target share the same
            // objects. The Logistics setter also re-stamps the display type onto that shared
            // object.
            target.Logistics = source.Logistics;
            target.LotNum = source.LotNum;
            // Order is set before SKU, StoreCode, Quantity and Remark, because those setters call
            // into Order.
            target.Order = source.Order;
            target.ProductID = source.ProductID;
            // The image URL comes before the relative path, because setting the URL clears the
            // relative path.
            target.ProductImageUrl = source.ProductImageUrl;
            target.ProductName = source.ProductName;
            target.ProductRelativeImagePath = source.ProductRelativeImagePath;
            target.ProductSnapUrl = source.ProductSnapUrl;
            target.ProductFrontDetailsUrl = source.ProductFrontDetailsUrl;
            target.ProductUnit = source.ProductUnit;
            // The price setter recalculates the total from the target's quantity at this point.
            // Quantity follows, which recalculates it again.
            target.ProductUnitPrice = source.ProductUnitPrice;
            target.Quantity = source.Quantity;
            target.Remark = source.Remark;
            target.SKU = source.SKU;
            target.StoreCode = source.StoreCode;
            // Copied after price and quantity, so the source's stored total replaces the
            // recalculated one.
            target.TotalAmount = source.TotalAmount;
            target.CHDeclareName = source.CHDeclareName;
            target.ENDeclareName = source.ENDeclareName;
            target.DeclaredValue = source.DeclaredValue;
            target.DeclaredWeight = source.DeclaredWeight;
            target.InventoryName = source.InventoryName;
            target.InventoryPositions = source.InventoryPositions;
            target.OldProductId = source.OldProductId;
            target.Tags = source.Tags;
        }

        #region IComparable Members

        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(AliOrderProduct other)
        {
            if (other != null)
            {
                // Ordering is by ProductID, then StoreCode, then SkuDisplayText. Unlike Equals,
                // both string comparisons here are case-sensitive.
                var r = this.ProductID.CompareTo(other.ProductID);
                if (r == 0)
                {
                    r = string.Compare(StoreCode, other.StoreCode);
                    if (r == 0)
                    {
                        r = string.Compare(SkuDisplayText, other.SkuDisplayText);
                    }
                }
                return r;
            }
            // A null other, or a non-matching object passed through the object overload, sorts
            // this instance first.
            return -1;
        }

        public int CompareTo(object obj)
        {
            // The "as" cast turns any object of another type into null, which then gets -1 from
            // the typed overload.
            return CompareTo(obj as AliOrderProduct);
        }

        #endregion

        /// <summary>
        /// 订单数
        /// </summary>
        public int CountOfOrders { get; set; }
    }
    /// <summary>
    /// SKU属性
    /// </summary>
    [DataContract]
    public class SkuEntity
    {
        /// <summary>
        /// 排序
        /// </summary>
        [DataMember(Name = "order")]
        public int order { get; set; }
        /// <summary>
        /// 属性Id
        /// </summary>
        [DataMember(Name = "pId")]
        public long Pid { get; set; }
        /// <summary>
        /// 属性名称
        /// </summary>
        [DataMember(Name = "pName")]
        public string PName { get; set; }
        /// <summary>
        /// 属性值名称
        /// </summary>
        private string _pValue;
        /// <summary>
        /// Serialized through this getter, so the "pValue" JSON field carries the self-defined
        /// value whenever one is present.
        /// </summary>
        [DataMember(Name = "pValue")]
        public string PValue
        {
            get
            {
                // A non-empty SelfDefineValue overrides the stored value name, even when that
                // value is only whitespace.
                if (!String.IsNullOrEmpty(SelfDefineValue))
                    return SelfDefineValue;

                return _pValue;
            }
            set
            {
                _pValue = value;
            }
        }

        /// <summary>
        /// 属性值ID
        /// </summary>
        [DataMember(Name = "pValueId")]
        public long PValueId { get; set; }
        /// <summary>
        /// 自定义属性值
        /// </summary>
        [DataMember(Name = "selfDefineValue")]
        public string SelfDefineValue { get; set; }

        /// <summary>
        /// 显示类型
        /// </summary>
        [DataMember(Name = "showType")]
        public string showType { get; set; }
        /// <summary>
        /// 属性值图片ID
        /// </summary>
        [DataMember(Name = "skuImg")]
        public string skuImg { get; set; }
        /// <summary>
        /// 属性值图片版本
        /// </summary>
        [DataMember(Name = "skuImgVersion")]
        public int? skuImgVersion { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public SkuEntity Clone()
        {
            // PValue is copied through its getter, so a clone whose source had a self-defined
            // value stores that text as its own PValue too.
            return new SkuEntity
            {
                    order = order,
                    Pid = Pid,
                    PName = PName,
                    PValue = PValue,
                    PValueId = PValueId,
                    SelfDefineValue = SelfDefineValue,
                    showType = showType,
                    skuImg = skuImg,
                    skuImgVersion = skuImgVersion
            };
        }

        /// <summary>
        /// 比较两个Sku是否相同
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool Compare(SkuEntity[] val1, SkuEntity[] val2)
        {
            // Two null arrays count as equal, while exactly one null does not.
            if (val1 == null && val2 == null)
                return true;
            if (val1 == null || val2 == null)
                return false;
            if (val1.Length != val2.Length)
                return false;
            for (var index = 0; index < val1.Length; index++)
            {
                // Entries are compared by position on Pid and PValueId only. The same attributes
                // in a different order compare unequal, and names and self-defined values are
                // ignored.
                if(val1[index].Pid != val2[index].Pid ||  val1[index].PValueId!=val2[index].PValueId)
                    return false;
                
            }
            return true;
        }
    }   
    /// <summary>
    /// sku集合
    /// </summary>
    [DataContract]
    class SkuCollection
    {
        /// <summary>
        /// 属性列表
        /// </summary>
        [DataMember(Name = "sku")]
        public SkuEntity[] PropertyList { get; set; }
    }

}
