/*
 * Describes store marketing activities and their product settings. MarketingPromotion is a row of
 * the activity list. PromotionProduct owns the product table of an activity being created or
 * edited and validates it through IDataErrorInfo. Each StorePromProduct points back to its
 * PromotionProduct, and each SkuInventoryInfo points back to its product. PromotionProductTemplate
 * and its two companion classes are serializable copies without those back-references, and
 * SetPromoPro turns a saved template back into a live PromotionProduct.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 店铺的一个营销活动（营销活动管理的列表行）
    /// </summary>
    public class MarketingPromotion : NotifyPropertyBase
    {
        /// <summary>
        /// Backing fields for the only two properties of the row that notify.
        /// </summary>
        private PromotionStatus _status;
        private int _productCount;

        public long PromotionId { get; set; }

        public string PromotionName { get; set; }

        public PromotionType MarketingType { get; set; }

        public PromotionStatus Status
        {
            get { return _status; }
            // Equals compares the boxed values, so assigning the current status raises nothing.
            set { if (!Equals(_status, value)) { _status = value; OnPropertyChanged("Status"); } }
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// 活动中的商品数
        /// </summary>
        public int ProductCount
        {
            get { return _productCount; }
            set { if (!Equals(_productCount, value)) { _productCount = value; OnPropertyChanged("ProductCount"); } }
        }
    }

    /// <summary>
    /// 一个活动的商品设置（新建、编辑活动时的商品表）；Error 为空时折扣、限购和活动库存都填写正确。
    /// </summary>
    public class PromotionProduct : NotifyPropertyBase, IDataErrorInfo
    {
        private ObservableCollection<StorePromProduct> _productObjects;

        /// <summary>
        /// 已有活动的编号；新活动为空
        /// </summary>
        public long? PromotionId { get; set; }

        /// <summary>
        /// 是否设置粉丝专享折扣
        /// </summary>
        public bool ExistStoreFansDiscount { get; set; }

        /// <summary>
        /// 粉丝专享折扣率（%）
        /// </summary>
        public int StoreClubDiscountRate { get; set; }

        public ObservableCollection<StorePromProduct> ProductObjects
        {
            get { return _productObjects; }
            // Compares references: assigning a new collection notifies, while edits inside the
            // current one do not go through here.
            set { if (!Equals(_productObjects, value)) { _productObjects = value; OnPropertyChanged("ProductObjects"); } }
        }

        /// <summary>
        /// Walks the products in order and returns the message for the first rule broken by the
        /// first failing product. It returns an empty string when the collection is null or every
        /// product passes. A product with PcDiscount 20, MobileDiscount 0, BuyMaxNum 0 and one SKU
        /// of Quantity 5 passes; PcDiscount 0 fails the first check.
        /// </summary>
        public string Error
        {
            get
            {
                if (ProductObjects == null)
                    return string.Empty;
                foreach (var product in ProductObjects)
                {
                    if (product.PcDiscount < 1 || product.PcDiscount > 99)
                        return "商品[" + product.ProductId + "]的折扣须在1-99之间";
                    // Zero is allowed here because it means no mobile discount, while PcDiscount
                    // must be at least 1.
                    if (product.MobileDiscount < 0 || product.MobileDiscount > 99)
                        return "商品[" + product.ProductId + "]的手机折扣须在0-99之间";
                    // Zero means no purchase limit, so only negative values are rejected.
                    if (product.BuyMaxNum < 0)
                        return "商品[" + product.ProductId + "]的限购数量不能小于0";
                    // All is true for an empty list, so a product without SKUs fails as well. At
                    // least one SKU must have a positive quantity; the rest may be 0.
                    if (product.SkuInventoryList == null || product.SkuInventoryList.All(s => s.Quantity <= 0))
                        return "商品[" + product.ProductId + "]的活动库存必须大于0";
                }
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            // Bindings ask for errors per property name; only ProductObjects reports, and it
            // reports the whole table's first error.
            get { return columnName == "ProductObjects" ? Error : string.Empty; }
        }
    }

    /// <summary>
    /// 活动中的一个商品
    /// </summary>
    public class StorePromProduct : NotifyPropertyBase
    {
        private int _pcDiscount;
        private int _mobileDiscount;
        private int _buyMaxNum;
        private bool _isSelect;

        /// <summary>
        /// A product is always created for a given activity; there is no parameterless constructor.
        /// </summary>
        public StorePromProduct(PromotionProduct promotion)
        {
            this.Promotion = promotion;
        }

        /// <summary>
        /// XmlIgnore stops XML serialization from following the back-reference into the owning
        /// activity.
        /// </summary>
        [XmlIgnore]
        public PromotionProduct Promotion { get; private set; }

        public long? ProductId { get; set; }

        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public double MaxPrice { get; set; }

        public double MinPrice { get; set; }

        /// <summary>
        /// 是否使用海外仓库存
        /// </summary>
        public bool UsedWarehouse { get; set; }

        /// <summary>
        /// 折扣（%，如 20 为 8 折）
        /// </summary>
        public int PcDiscount
        {
            get { return _pcDiscount; }
            set { if (!Equals(_pcDiscount, value)) { _pcDiscount = value; OnPropertyChanged("PcDiscount"); } }
        }

        /// <summary>
        /// 手机专享折扣（%），0 为不设
        /// </summary>
        public int MobileDiscount
        {
            get { return _mobileDiscount; }
            set { if (!Equals(_mobileDiscount, value)) { _mobileDiscount = value; OnPropertyChanged("MobileDiscount"); } }
        }

        /// <summary>
        /// 每人限购数量，0 为不限
        /// </summary>
        public int BuyMaxNum
        {
            get { return _buyMaxNum; }
            set { if (!Equals(_buyMaxNum, value)) { _buyMaxNum = value; OnPropertyChanged("BuyMaxNum"); } }
        }

        public bool IsSelect
        {
            get { return _isSelect; }
            set { if (!Equals(_isSelect, value)) { _isSelect = value; OnPropertyChanged("IsSelect"); } }
        }

        /// <summary>
        /// Does not notify; the Error check on the owning activity reads it and needs at least one
        /// positive quantity.
        /// </summary>
        public List<SkuInventoryInfo> SkuInventoryList { get; set; }

        /// <summary>
        /// 商品是否已下架（下载活动商品时由线上状态得出）
        /// </summary>
        public bool IsOffline { get; set; }
    }

    /// <summary>
    /// 活动商品一个 SKU 的活动库存
    /// </summary>
    public class SkuInventoryInfo : NotifyPropertyBase
    {
        private int _quantity;
        private bool _isSelect;

        /// <param name="product">所属的活动商品</param>
        /// <param name="productId">SKU 的编号（商品编号加各属性的编号）</param>
        public SkuInventoryInfo(StorePromProduct product, string productId)
        {
            // Binds the SKU to its product and fixes its id; neither can change later.
            this.Product = product;
            this.ProductId = productId;
        }

        public StorePromProduct Product { get; private set; }

        public string ProductId { get; private set; }

        public string SKU { get; set; }

        public double Price { get; set; }

        public int Quantity
        {
            get { return _quantity; }
            set { if (!Equals(_quantity, value)) { _quantity = value; OnPropertyChanged("Quantity"); } }
        }

        /// <summary>
        /// 属性的编号串（attrId:valueId;...）
        /// </summary>
        public string SkuAttr { get; set; }

        /// <summary>
        /// 属性的名称（每行一项）
        /// </summary>
        public string SkuAttribute { get; set; }

        public string SkuImage { get; set; }

        /// <summary>
        /// 商品自身是否有库存可卖
        /// </summary>
        public bool HasSell { get; set; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set { if (!Equals(_isSelect, value)) { _isSelect = value; OnPropertyChanged("IsSelect"); } }
        }
    }

    /// <summary>
    /// 收藏的营销产品模板（按 Guid 存为文件）
    /// </summary>
    [Serializable]
    public class PromotionProductTemplate
    {
        public Guid Guid { get; set; }

        public string TemplateName { get; set; }

        public bool ExistStoreFansDiscount { get; set; }

        public int StoreClubDiscountRate { get; set; }

        /// <summary>
        /// Saved product settings; may be null, which SetPromoPro treats as no products.
        /// </summary>
        public List<StorePromProductTemp> ProductObjects { get; set; }

        /// <summary>
        /// 由模板生成新活动的商品设置
        /// </summary>
        public static PromotionProduct SetPromoPro(PromotionProductTemplate template)
        {
            // Requires a non-null template. PromotionId is left unset, so the result counts as a
            // new activity. The collection is created up front so each product can be given the
            // activity as its owner and then added.
            var promotion = new PromotionProduct
            {
                ExistStoreFansDiscount = template.ExistStoreFansDiscount,
                StoreClubDiscountRate = template.StoreClubDiscountRate,
                ProductObjects = new ObservableCollection<StorePromProduct>()
            };
            // A template with no product list yields an activity with an empty product table.
            foreach (var temp in template.ProductObjects ?? new List<StorePromProductTemp>())
            {
                // IsSelect and IsOffline are not stored in the template, so rebuilt products start
                // with both false.
                var product = new StorePromProduct(promotion)
                {
                    ProductId = temp.ProductId,
                    Title = temp.Title,
                    ImageUrl = temp.ImageUrl,
                    MaxPrice = temp.MaxPrice,
                    MinPrice = temp.MinPrice,
                    UsedWarehouse = temp.UsedWarehouse,
                    PcDiscount = temp.PcDiscount,
                    MobileDiscount = temp.MobileDiscount,
                    BuyMaxNum = temp.BuyMaxNum,
                };
                // Each SKU gets the new product as its owner. HasSell is not saved, so it is
                // derived from the saved quantity: Quantity 3 gives true, Quantity 0 gives false.
                product.SkuInventoryList = (temp.SkuInventoryList ?? new List<SkuInventoryTemp>()).Select(s => new SkuInventoryInfo(product, s.ProductId)
                {
                    Price = s.Price,
                    Quantity = s.Quantity,
                    SKU = s.SKU,
                    SkuAttr = s.SkuAttr,
                    SkuAttribute = s.SkuAttribute,
                    SkuImage = s.SkuImage,
                    HasSell = s.Quantity > 0,
                }).ToList();
                promotion.ProductObjects.Add(product);
            }
            return promotion;
        }
    }

    /// <summary>
    /// Serializable copy of StorePromProduct without the owner link, selection or offline flag; the
    /// implicit parameterless constructor lets serializers create it.
    /// </summary>
    [Serializable]
    public class StorePromProductTemp
    {
        public long? ProductId { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public double MaxPrice { get; set; }
        public double MinPrice { get; set; }
        public bool UsedWarehouse { get; set; }
        public int PcDiscount { get; set; }
        public int MobileDiscount { get; set; }
        public int BuyMaxNum { get; set; }
        public List<SkuInventoryTemp> SkuInventoryList { get; set; }
    }

    /// <summary>
    /// Serializable copy of SkuInventoryInfo without the owner link, HasSell or selection.
    /// </summary>
    [Serializable]
    public class SkuInventoryTemp
    {
        public string ProductId { get; set; }
        public string SKU { get; set; }
        public double Price { get; set; }
        public int Quantity { get; set; }
        public string SkuAttr { get; set; }
        public string SkuAttribute { get; set; }
        public string SkuImage { get; set; }
    }
}
