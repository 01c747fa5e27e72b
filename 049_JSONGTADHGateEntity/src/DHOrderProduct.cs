/*
 * Holds one product line of an order as a bindable object. Most setters store a value only when it
 * differs and then raise PropertyChanged with the property's name, so bound views refresh only on
 * real changes. Some values are derived on each read rather than stored: the full image address,
 * the attribute summary and the product page address. GetDeclareJson saves the customs declaration
 * fields as a JSON string, and SetDeclare restores them from that string because both use the same
 * key names. The owning order is fixed at construction.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 订单产品
    /// </summary>
    public class DHOrderProduct : INotifyPropertyChanged
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ownerOrder">所属订单</param>
        public DHOrderProduct(DHOrder ownerOrder)
        {
            // The owner is stored without a null check and cannot be changed afterwards.
            // DHPackageProduct reads OwnerOrder.Status when it wraps this product, so the owner
            // must not be null there.
            this.OwnerOrder = ownerOrder;
        }

        /// <summary>
        /// The handler list lives in an explicit field so that the NonSerialized attribute can keep
        /// subscribers out of field-based serialization. The event accessors below only add to and
        /// remove from this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 激活属性更改事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when at least one handler is attached; a null field means
            // nobody has subscribed.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike the stored properties below, SeqId raises no change notification when it is set.
        /// </summary>
        public int SeqId { get; set; }

        private long _productId;
        /// <summary>
        /// 产品编号
        /// </summary>
        public long ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                // Every notifying setter in this class follows this pattern: an equal value is
                // ignored, so assigning the same value twice raises no event.
                if (_productId != value)
                {
                    _productId = value;
                    OnPropertyChanged("ProductId");
                }
            }
        }

        private string _productKey;
        /// <summary>
        /// 产品key，如 418_1080224
        /// </summary>
        public string ProductKey
        {
            get
            {
                return _productKey;
            }
            set
            {
                // Strings compare by value here, so assigning an equal but separate string
                // instance raises nothing.
                if (_productKey != value)
                {
                    _productKey = value;
                    OnPropertyChanged("ProductKey");
                }
            }
        }

        private double _grossWeight;
        /// <summary>
        /// 每件商品的毛重量(含外包装)(单位：克)
        /// </summary>
        public double GrossWeight
        {
            get
            {
                return _grossWeight;
            }
            set
            {
                if (_grossWeight != value)
                {
                    _grossWeight = value;
                    OnPropertyChanged("GrossWeight");
                }
            }
        }

        private string _imageUrl;
        /// <summary>
        /// 产品主图路径
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                    OnPropertyChanged("ImageUrl");
                    // ImageFullUrl is computed from ImageUrl, so its change is announced here too.
                    // Without this, views bound to the full address would keep showing the old
                    // image.
                    OnPropertyChanged("ImageFullUrl");
                }
            }
        }

        /// <summary>
        /// Four format templates for ImageFullUrl; each takes the stored image path as its only
        /// argument.
        /// </summary>
        const string DefaultImageFullUrl1 = "http://image.dhgate.com/{0}/1.thumb.jpg";

        const string DefaultImageFullUrl2 = "http://image.dhgate.com/100x100/{0}";

        const string DefaultImageFullUrl3 = "http://image.dhgate.com/{0}";

        const string DefaultImageFullUrl4 = "http://www.dhresource.com/{0}";

        /// <summary>
        /// 产品主图路径（完整）
        /// </summary>
        public string ImageFullUrl
        {
            get
            {
                // The rules are checked in order and the first match wins. A path with no ".jpg"
                // anywhere uses template 1, even if it also starts with "avim_". A path starting
                // with "avim_" in any case uses template 4. A path starting with "100x100" uses
                // template 3 as it is. Anything else uses template 2, which puts the path under a
                // 100x100 folder. For example, "a/b.jpg" falls through to template 2, while "a/b"
                // gets template 1's fixed thumbnail file name after it. A null or blank path gives
                // an empty string.
                if (string.IsNullOrWhiteSpace(ImageUrl))
                    return string.Empty;
                if (ImageUrl.IndexOf(".jpg", StringComparison.CurrentCultureIgnoreCase) == -1)//不包含jpg
                    return string.Format(DefaultImageFullUrl1, ImageUrl);
                else if (ImageUrl.IndexOf("avim_", StringComparison.CurrentCultureIgnoreCase) == 0)//avim_开头
                    return string.Format(DefaultImageFullUrl4, ImageUrl);
                else if (ImageUrl.IndexOf("100x100") == 0)
                    return string.Format(DefaultImageFullUrl3, ImageUrl);
                else
                    return string.Format(DefaultImageFullUrl2, ImageUrl);
            }
        }

        private long _measureId;
        /// <summary>
        /// 产品衡量单位id:1.件/个  2.套
        /// </summary>
        public long MeasureId
        {
            get
            {
                return _measureId;
            }
            set
            {
                if (_measureId != value)
                {
                    _measureId = value;
                    OnPropertyChanged("MeasureId");
                }
            }
        }

        private long _lots;
        /// <summary>
        /// ~每套商品的个数或每个订单的最小订量,一口价有
        /// </summary>
        public long Lots
        {
            get
            {
                return _lots;
            }
            set
            {
                if (_lots != value)
                {
                    _lots = value;
                    OnPropertyChanged("Lots");
                }
            }
        }

        private long _packingQuantity;
        /// <summary>
        /// 包装数量
        /// </summary>
        public long PackingQuantity
        {
            get
            {
                return _packingQuantity;
            }
            set
            {
                if (_packingQuantity != value)
                {
                    _packingQuantity = value;
                    OnPropertyChanged("PackingQuantity");
                }
            }
        }

        private DHOrderProductAttr[] _proAttrDTOLst;
        /// <summary>
        /// 属性各个品牌所不同信息
        /// </summary>
        public DHOrderProductAttr[] ProAttrDTOLst
        {
            get
            {
                return _proAttrDTOLst;
            }
            set
            {
                // The array is compared by reference, so only replacing the whole array raises a
                // notification. Changing its elements raises none, and SkuDisplayText gets no
                // notification in either case.
                if (_proAttrDTOLst != value)
                {
                    _proAttrDTOLst = value;
                    OnPropertyChanged("ProAttrDTOLst");
                }
            }
        }

        /// <summary>
        /// Sku显示文本
        /// </summary>
        public string SkuDisplayText
        {
            get
            {
                // Builds a "Name:Value" pair from each attribute, using ValueCN when it is not
                // blank and the raw Value otherwise. The pairs are joined by the "、" separator,
                // with none after the last. For example, Color with ValueCN "Red", and Size with a
                // blank ValueCN and Value "XL", give "Color:Red、Size:XL". A null or empty array
                // gives an empty string.
                string txt = string.Empty;
                if (this.ProAttrDTOLst != null)
                {
                    for (int i = 0; i < this.ProAttrDTOLst.Length; i++)
                    {
                        txt += this.ProAttrDTOLst[i].NameCN + ":" + (string.IsNullOrWhiteSpace(this.ProAttrDTOLst[i].ValueCN) ? this.ProAttrDTOLst[i].Value : this.ProAttrDTOLst[i].ValueCN);
                        if (i != this.ProAttrDTOLst.Length - 1)
                            txt += "、";
                    }
                }
                return txt;
            }
        }

        private double _productDiscount;
        /// <summary>
        /// 产品catalog折扣率
        /// </summary>
        public double ProductDiscount
        {
            get
            {
                return _productDiscount;
            }
            set
            {
                if (_productDiscount != value)
                {
                    _productDiscount = value;
                    OnPropertyChanged("ProductDiscount");
                }
            }
        }

        private string _productName;
        /// <summary>
        /// 产品名字
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    OnPropertyChanged("ProductName");
                }
            }
        }

        /// <summary>
        /// Starts at 1, so a new product already meets the setter's lower bound.
        /// </summary>
        private int _quantity = 1;
        /// <summary>
        /// 产品数量
        /// </summary>
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity != value)
                {
                    // Values below 1 are refused with an ArgumentNullException naming Quantity,
                    // and the field keeps its old value. The check runs only when the new value
                    // differs from the current one. DHPackageProduct uses this value as the upper
                    // bound for its own quantity.
                    if (value < 1)
                        throw new ArgumentNullException("Quantity");

                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        private double _shipcost;
        /// <summary>
        /// ~卖家设置的运费
        /// </summary>
        public double Shipcost
        {
            get
            {
                return _shipcost;
            }
            set
            {
                if (_shipcost != value)
                {
                    _shipcost = value;
                    OnPropertyChanged("Shipcost");
                }
            }
        }

        private string _shippingType;
        /// <summary>
        /// 平邮1，EMS2，特快专递3；
        /// </summary>
        public string ShippingType
        {
            get
            {
                return _shippingType;
            }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        private string _skuCode;
        /// <summary>
        /// SKU的编码
        /// </summary>
        public string SkuCode
        {
            get
            {
                return _skuCode;
            }
            set
            {
                if (_skuCode != value)
                {
                    _skuCode = value;
                    OnPropertyChanged("SkuCode");
                }
            }
        }

        private string _specification;
        /// <summary>
        /// 产品规格
        /// </summary>
        public string Specification
        {
            get
            {
                return _specification;
            }
            set
            {
                if (_specification != value)
                {
                    _specification = value;
                    OnPropertyChanged("Specification");
                }
            }
        }

        private double _supplierPrice;
        /// <summary>
        /// 卖家产品录入的供应价----目前不需要报给海关的数据
        /// </summary>
        public double SupplierPrice
        {
            get
            {
                return _supplierPrice;
            }
            set
            {
                if (_supplierPrice != value)
                {
                    _supplierPrice = value;
                    OnPropertyChanged("SupplierPrice");
                }
            }
        }

        private double _targetPrice;
        /// <summary>
        /// ~产品一口价--暂时不需要报给海关
        /// </summary>
        public double TargetPrice
        {
            get
            {
                return _targetPrice;
            }
            set
            {
                if (_targetPrice != value)
                {
                    _targetPrice = value;
                    OnPropertyChanged("TargetPrice");
                }
            }
        }

        private double _length;
        /// <summary>
        /// 长(单位：毫米)
        /// </summary>
        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        private double _width;
        /// <summary>
        /// 宽(单位：毫米)
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double _height;
        /// <summary>
        /// 高(单位：毫米)
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// 所属订单
        /// </summary>
        public DHOrder OwnerOrder { get; private set; }

        /// <summary>
        /// Template for the product page address; ProductKey fills its single placeholder.
        /// </summary>
        private const string DefaultUri = "http://seller.dhgate.com/mydhgate/order/productdisplaycn.do?act=pageload&rfxProductId={0}";

        /// <summary>
        /// 产品URL
        /// </summary>
        public string Uri
        {
            get
            {
                // Recomputed on each read. A null ProductKey formats as an empty string, and
                // changing ProductKey raises no notification for Uri.
                return String.Format(DefaultUri, ProductKey);
            }
        }

        private string _declaredNameEn;
        /// <summary>
        /// 申报品名-英文，不能为空
        /// </summary>
        public string DeclaredNameEn
        {
            get
            {
                return _declaredNameEn;
            }
            set
            {
                if (_declaredNameEn != value)
                {
                    _declaredNameEn = value;
                    OnPropertyChanged("DeclaredNameEn");
                }
            }
        }

        private string _declaredNameCn;
        /// <summary>
        /// 申报品名-中文，不能为空
        /// </summary>
        public string DeclaredNameCn
        {
            get
            {
                return _declaredNameCn;
            }
            set
            {
                if (_declaredNameCn != value)
                {
                    _declaredNameCn = value;
                    OnPropertyChanged("DeclaredNameCn");
                }
            }
        }

        private double _declareValue;
        /// <summary>
        /// 申报价值(单位：元)
        /// </summary>
        public double DeclareValue
        {
            get
            {
                return _declareValue;
            }
            set
            {
                if (_declareValue != value)
                {
                    _declareValue = value;
                    OnPropertyChanged("DeclareValue");
                }
            }
        }

        private double _declareWeight;
        /// <summary>
        /// 申报重量，也即海关统计重(单位：克)
        /// </summary>
        public double DeclareWeight
        {
            get
            {
                return _declareWeight;
            }
            set
            {
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    OnPropertyChanged("DeclareWeight");
                }
            }
        }

        /// <summary>
        /// 申报数量
        /// </summary>
        public int DeclareNumber { get; set; }

        /// <summary>
        /// 库存名称
        /// </summary>
        public string InventoryName { get; set; }

        /// <summary>
        /// 库存备注
        /// </summary>
        public string InventoryRemark { get; set; }

        /// <summary>
        /// 产品在仓库存放的库位
        /// </summary>
        public string InventoryPositions { get; set; }

        /// <summary>
        /// 产品在仓库存放的属性信息
        /// </summary>
        public string InventoryProperties { get; set; }

        /// <summary>
        /// 获取报关Json
        /// </summary>
        /// <returns></returns>
        public string GetDeclareJson()
        {
            try
            {
                // The anonymous type takes its property names from these members, so the JSON keys
                // are exactly "DeclareWeight", "DeclaredNameEn" and so on, the same keys
                // SetDeclare reads back. InventoryRemark and InventoryProperties are left out and
                // do not survive a round trip.
                var data = new
                {
                    DeclareWeight,//重量
                    DeclaredNameEn,//报关名称(英文)
                    DeclaredNameCn,//报关名称(中文)
                    DeclareValue,//报关金额
                    DeclareNumber,//报关数量
                    InventoryName,//库存名称
                    InventoryPositions//库存位置
                };
                return JsonConvert.SerializeObject(data);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is a fixed prefix
                // plus the original message. The original exception is not attached as the inner
                // exception.
                throw new Exception("保存报关信息出错" + ex.Message);
            }
        }

        /// <summary>
        /// 设置报关
        /// </summary>
        /// <param name="str">Json String</param>
        public void SetDeclare(string str)
        {
            try
            {
                // Null or blank input returns before anything is touched, so the existing
                // declaration values are kept.
                if (string.IsNullOrWhiteSpace(str))
                    return;

                // Input that is not a JSON object fails here and is rewrapped by the catch below.
                var jo = JsonConvert.DeserializeObject<JObject>(str);

                // Keys are read one by one and assigned straight away. If a value fails to convert
                // partway through, the fields before it are already updated. A missing key yields
                // the type's default (0 or null) and overwrites the current value.
                DeclareWeight = jo.Value<double>("DeclareWeight");
                DeclaredNameEn = jo.Value<string>("DeclaredNameEn");
                DeclaredNameCn = jo.Value<string>("DeclaredNameCn");
                DeclareValue = jo.Value<double>("DeclareValue");
                DeclareNumber = jo.Value<int>("DeclareNumber");
                InventoryName = jo.Value<string>("InventoryName");
                InventoryPositions = jo.Value<string>("InventoryPositions");
            }
            catch (Exception ex)
            {
                // Uses the same wrapping as GetDeclareJson, with a different fixed prefix.
                throw new Exception("解析报关信息出错" + ex.Message);
            }
        }

        /// <summary>
        /// 获取默认的交易类型
        /// </summary>
        /// <returns></returns>
        public string GetDefaultTradeName()
        {
            //取产品名称中第一个空格前的部分
            if (string.IsNullOrWhiteSpace(this.ProductName))
                return string.Empty;

            // Cuts the name at the first space. For example, "Wireless Mouse 2.4G" gives
            // "Wireless". A name with no space is returned whole. A name that starts with a space
            // gives an empty string, because the space is found at index 0.
            var index = this.ProductName.IndexOf(' ');
            if (index != -1)
                return this.ProductName.Substring(0, index);
            else
                return this.ProductName;
        }
    }
}
