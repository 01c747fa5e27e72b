/*
 * Models one product variant for an editable grid: identity, SKU, color and size, price, cost,
 * quantity, per-warehouse stock, image and customs details. Most setters raise PropertyChanged
 * only on a real change. Each variant is tied at construction to its owning WishProduct, whose
 * IsEnabledUnit flag decides whether quantity is validated. Color and Size also announce
 * ColorAndSize, which is computed from them. Assigning LogisticsDetails switches LogisticsName
 * between an add label and an edit label. IDataErrorInfo validation reports per-SKU messages, and
 * Copy clones a variant under another product.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    public class WishProductVariants : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private bool _isSelected;
        private long _seqID;
        private string _variantsID;
        public bool isNew = false;//新的规格为  True
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public long SeqID
        {
            get { return _seqID; }
            set
            {
                if (_seqID != value)
                {
                    _seqID = value;
                    OnPropertyChanged("SeqID");
                }
            }
        }

        /// <summary>
        /// 可为空
        /// </summary>
        public string VariantsID
        {
            get { return _variantsID; }
            set
            {
                if (_variantsID != value)
                {
                    _variantsID = value;
                    OnPropertyChanged("VariantsID");
                }
            }
        }
        public WishProduct OwnerProduct { get; private set; }
        /// <summary>
        /// Enabled starts true, and Inventories starts as a one-element list holding a default
        /// entry (Inventory 0, WarehouseId null). The product reference is kept as given and is
        /// later dereferenced by the QuantityValue check.
        /// </summary>
        public WishProductVariants(WishProduct product)
        {
            this.OwnerProduct = product;
            this.Enabled = true;
            this.Inventories = new List<Inventories>() { new Inventories() };
        }
        private string _sKU;
        public string SKU
        {
            get { return _sKU; }
            set
            {
                if (_sKU != value)
                {
                    _sKU = value;
                    OnPropertyChanged("SKU");
                }
            }
        }
        private string _color;

        public string Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged("Color");
                    // ColorAndSize is derived from Color, so views bound to the combined text must
                    // be told that it changed too.
                    OnPropertyChanged("ColorAndSize");
                }
            }
        }
        private string _size;

        public string Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                    OnPropertyChanged("ColorAndSize");
                }
            }
        }
        private string _colorAndSize;

        public string ColorAndSize
        {
            // Built from Color and Size rather than the backing field: "Red" and "M" give "Red/M",
            // "Red" with no size gives "Red", "M" alone gives "M", and both empty give an empty
            // string.
            get { return !string.IsNullOrEmpty(Color) && !string.IsNullOrEmpty(Size) ? Color + "/" + Size : !string.IsNullOrEmpty(Color) ? Color : !string.IsNullOrEmpty(Size) ? Size : string.Empty; }
            set
            {
                if (_colorAndSize != value)
                {
                    _colorAndSize = value;
                    OnPropertyChanged("ColorAndSize");
                }
            }
        }
        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        private string _variantErrorMessage;
        public string VariantsErrorMessage
        {
            get { return _variantErrorMessage; }
            set
            {
                if (_variantErrorMessage != value)
                {
                    _variantErrorMessage = value;
                    OnPropertyChanged("VariantsErrorMessage");
                }
            }
        }

        private ProductImageModel _mainImage;
        public ProductImageModel MainImage
        {
            get { return _mainImage; }
            set
            {
                if (_mainImage != value)
                {
                    _mainImage = value;
                    OnPropertyChanged("MainImage");
                }
            }
        }

        /// <summary>
        /// Sets each value through its setter on a variant owned by product, replacing the
        /// constructor's default stock list. Inventories and MainImage are assigned by reference,
        /// so the copy shares the same list and image object with the source. LogisticsDetails is
        /// cloned through its own Copy, and its setter sets LogisticsName to match. isNew,
        /// Inventory, ShippingCost, Msrp, the shipping times and the update flags are not copied
        /// and keep their defaults.
        /// </summary>
        public WishProductVariants Copy(WishProduct product)
        {
            return new WishProductVariants(product)
            {
                Color = this.Color,
                Enabled = this.Enabled,
                IsSelected = this.IsSelected,
                Price = this.Price,
                Size = this.Size,
                SKU = this.SKU,
                VariantsErrorMessage = this.VariantsErrorMessage,
                VariantsID = this.VariantsID,
                Cost = this.Cost,
                GTIN = this.GTIN,
                Inventories = this.Inventories,
                SeqID = this.SeqID,
                QuantityValue = this.QuantityValue,
                LogisticsDetails = this.LogisticsDetails == null ? null : this.LogisticsDetails.Copy(),
                MainImage = this.MainImage
            };
        }

        #region IDataErrorInfo 成员

        public string Error
        {
            get
            {
                // Evaluates five keys in a fixed order (image, quantity, price, SKU, stock) and
                // joins the non-blank messages with CRLF, so one variant can report several
                // problems at once.
                return string.Join("\r\n", (from o in new[] { this["MainImage"], this["QuantityValue"], this["Price"], this["SKU"], this["Inventories"] } where !string.IsNullOrWhiteSpace(o) select o));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Image and SKU are required only for variants that have a color or size. A
                    // variant whose ColorAndSize is empty passes both checks.
                    case "MainImage": return !string.IsNullOrWhiteSpace(this.ColorAndSize) && (MainImage == null || string.IsNullOrWhiteSpace(MainImage.ImageUri)) ? "Sku: " + SKU + " 图片不能为空" : string.Empty;
                    // Checked only when the owner has units enabled. A null QuantityValue makes
                    // the lifted comparison false and passes, 0 passes, and -1 fails. OwnerProduct
                    // must be non-null when this key is evaluated.
                    case "QuantityValue": return this.OwnerProduct.IsEnabledUnit && this.QuantityValue < 0 ? "Sku: " + SKU + " 数量值需大于零" : string.Empty;
                    // A null Price passes because the lifted comparison is false. A price of 0 or
                    // any negative price fails.
                    case "Price": return this.Price <= 0 ? "Sku: " + SKU + " 价格需大于零" : string.Empty;
                    case "SKU": return !string.IsNullOrWhiteSpace(this.ColorAndSize) && string.IsNullOrWhiteSpace(SKU) ? this.ColorAndSize + "： SKU 不能为空" : string.Empty;
                    // Only the first stock entry is examined. An empty list or a null first
                    // element passes, Inventory 0 passes, and -1 fails. The list itself must not
                    // be null, since FirstOrDefault is called on it.
                    case "Inventories": return this.Inventories.FirstOrDefault() is Inventories inv && inv.Inventory < 0 ? "Sku: " + SKU + " 库存需大于零" : string.Empty;
                    default:
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
        private double? _quantityValue;
        /// <summary>
        /// 不显示设置购买单位，设置这个值为null（无论选择了什么单位），在编辑棠的时候服务器会报错
        /// </summary>
        public double? QuantityValue
        {
            get { return _quantityValue; }
            set
            {
                if (_quantityValue != value)
                {
                    _quantityValue = value;
                    OnPropertyChanged("QuantityValue");
                }
            }
        }
        private double? _cost;

        public double? Cost
        {
            get { return _cost; }
            set
            {
                if (_cost != value)
                {
                    _cost = value;
                    OnPropertyChanged("Cost");
                }
            }
        }

        private double? _price;

        public double? Price
        {
            get { return _price; }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }

        private List<Inventories> _inventories;
        public List<Inventories> Inventories
        {
            get { return _inventories; }
            set
            {
                if (_inventories != value)
                {
                    _inventories = value;
                    OnPropertyChanged("Inventories");
                }
            }
        }

        private LogisticsDetails _logisticsDetails;
        public LogisticsDetails LogisticsDetails
        {
            get { return _logisticsDetails; }
            set
            {
                if (_logisticsDetails != value)
                {
                    _logisticsDetails = value;
                    OnPropertyChanged("LogisticsDetails");
                    // Runs only when the reference changes, so the label reflects whether details
                    // exist. The field's initial add label matches a variant created without
                    // details.
                    if (_logisticsDetails == null)
                        LogisticsName = "+添加报关信息";
                    else
                        LogisticsName = "+编辑报关信息";
                }
            }
        }
        private string _logisticsName = "+添加报关信息";
        public string LogisticsName
        {
            get { return _logisticsName; }
            set
            {
                if (_logisticsName != value)
                {
                    _logisticsName = value;
                    OnPropertyChanged("LogisticsName");
                }
            }
        }


        private string _GTIN;

        public string GTIN
        {
            get { return _GTIN; }
            set
            {
                if (_GTIN != value)
                {
                    _GTIN = value;
                    OnPropertyChanged("GTIN");
                }
            }
        }




        /// <summary>
        /// 库存（旧版单仓库存，本地库 WishProductVariants.Inventory）
        /// </summary>
        public int Inventory { get; set; }

        /// <summary>
        /// 运费
        /// </summary>
        public double ShippingCost { get; set; }

        /// <summary>
        /// 建议零售价
        /// </summary>
        public double? Msrp { get; set; }

        /// <summary>
        /// 最长、最短运送天数
        /// </summary>
        public int ShippingMaxTime { get; set; }
        public int ShippingMinTime { get; set; }

        /// <summary>
        /// 本地修改标记：图片、变体信息有改动待同步
        /// </summary>
        public bool IsUpdateImage { get; set; }
        public bool IsUpdateVariants { get; set; }
    }
}
