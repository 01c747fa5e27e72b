/*
 * Wraps one SKU row of a product for display and editing: either a product with a specific SKU
 * price entry, or the product alone when no SkuPrice is given. The constructor picks an image,
 * builds a multi-line property description and records the starting SKU code as SouceSkuCode.
 * SkuCode reads and writes through to SkuPrice or, when there is none, to Product, and each change
 * is compared with SouceSkuCode to mark the row NotSaved. After a save, SetSucceed moves the
 * baseline to the current code and sets TheModified. SetSkuProperty fills up to ten column values
 * by attribute id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Caching;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    public class ProductSku : INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so subscribed handlers are left out when the object is serialized.
        /// </summary>
        [NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;
        private string _mainSku;
        private string _displayProperty;
        private string _souceSkuCode;
        private SkuCodeEditStatus _isChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sku序号
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public AliProduct Product { get; private set; }

        /// <summary>
        /// 主Sku
        /// </summary>
        public string MainSku
        {
            get { return _mainSku; }
            set
            {
                if (_mainSku != value)
                {
                    _mainSku = value;
                    OnPropertyChanged("MainSku");
                }
            }
        }

        /// <summary>
        /// 获取Sku图片地址
        /// </summary>
        public string ImageUri { get; private set; }

        /// <summary>
        /// 商品类目ID
        /// </summary>
        public long CategoryId
        {
            // Both pass-through properties read Product directly and raise no notifications.
            get { return Product.CategoryId; }
        }

        /// <summary>
        /// 商品标题
        /// </summary>
        public string Subject
        {
            get { return Product.Subject; }
        }

        /// <summary>
        /// 商品属性
        /// </summary>
        public string DisplayProperty
        {
            get { return _displayProperty; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment
                // notifies, including each append in the constructor.
                _displayProperty = value;
                OnPropertyChanged("DisplayProperty");
            }
        }

        /// <summary>
        /// 获取SKU价格
        /// </summary>
        public AliProductSkuPrice SkuPrice { get; private set; }

        /// <summary>
        /// 原Sku编码
        /// </summary>
        public string SouceSkuCode
        {
            get { return _souceSkuCode; }
            set
            {
                if (_souceSkuCode != value)
                {
                    _souceSkuCode = value;
                    OnPropertyChanged("SouceSkuCode");
                }
            }
        }

        public string SkuCode
        {
            // Example: with SkuPrice set, editing this value writes SkuPrice.SkuCode and leaves
            // Product.SkuCode unchanged.
            get { return SkuPrice == null ? Product.SkuCode : SkuPrice.SkuCode; }
            set
            {
                if (SkuCode != value)
                {
                    if (SkuPrice == null)
                    {
                        Product.SkuCode = value;
                    }
                    else
                    {
                        SkuPrice.SkuCode = value;
                    }

                    OnPropertyChanged("SkuCode");
                    // Runs after the notification and compares the new value with the baseline in
                    // SouceSkuCode.
                    SetSkuEditStatus();
                }
            }
        }

        /// <summary>
        /// 判断是否编辑过SKU
        /// </summary>
        private void SetSkuEditStatus()
        {
            // Only marks the row NotSaved; setting the code back to the original value does not
            // reset IsChanged.
            if (SouceSkuCode != this.SkuCode)
            {
                this.IsChanged = SkuCodeEditStatus.NotSaved;
            }
        }

        /// <summary>
        /// These plain properties raise no change notification when set.
        /// </summary>
        public string SkuProperty1 { get; set; }
        public string SkuProperty2 { get; set; }
        public string SkuProperty3 { get; set; }
        public string SkuProperty4 { get; set; }
        public string SkuProperty5 { get; set; }
        public string SkuProperty6 { get; set; }
        public string SkuProperty7 { get; set; }
        public string SkuProperty8 { get; set; }
        public string SkuProperty9 { get; set; }
        public string SkuProperty10 { get; set; }

        /// <summary>
        /// 获取或设置是否发生了改变值
        /// </summary>
        public SkuCodeEditStatus IsChanged
        {
            get { return _isChanged; }
            set
            {
                if (_isChanged != value)
                {
                    _isChanged = value;
                    OnPropertyChanged("IsChanged");
                }
            }
        }

        public void SetSucceed()
        {
            // The baseline moves to the saved code, so later edits are compared against it.
            SouceSkuCode = this.SkuCode;
            this.IsChanged = SkuCodeEditStatus.TheModified;
        }

        /// <summary>
        /// 构造新的SKU实体
        /// </summary>
        /// <param name="product">商品信息</param>
        /// <param name="skuPrice">Sku属性信息</param>
        public ProductSku(AliProduct product, AliProductSkuPrice skuPrice)
        {
            this.Product = product;
            this.SkuPrice = skuPrice;

            if (SkuPrice != null && SkuPrice.SkuPropertyList != null)
            {
                // The image comes from the first property's custom image, or else the second's; if
                // neither has one, ImageUri stays null rather than falling back to the product
                // image.
                if (SkuPrice.SkuPropertyList.Count > 0
                    && SkuPrice.SkuPropertyList[0].CustomImage != null)
                {
                    this.ImageUri = SkuPrice.SkuPropertyList[0].CustomImage.ImageUri;
                }
                else if (SkuPrice.SkuPropertyList.Count > 1
                         && SkuPrice.SkuPropertyList[1].CustomImage != null)
                {
                    this.ImageUri = SkuPrice.SkuPropertyList[1].CustomImage.ImageUri;
                }
            }
            else
            {
                // Used when there is no SkuPrice or its property list is null.
                this.ImageUri = product.Image;
            }

            if (skuPrice != null)
            {
                for (int i = 0; i < skuPrice.SkuPropertyList.Count; i++)
                {
                    // Id is overwritten on each pass, so it ends as the index of the last
                    // property; with no properties it keeps its default of 0.
                    this.Id = i;
                    string attrs;
                    // A non-blank custom value wins over the display value.
                    if (string.IsNullOrWhiteSpace(skuPrice.SkuPropertyList[i].CustomAttrValue))
                    {
                        attrs = skuPrice.SkuPropertyList[i].DisplayAttrValue;
                    }
                    else
                    {
                        attrs = skuPrice.SkuPropertyList[i].CustomAttrValue;
                    }

                    // Example: properties Color with value Red and Size with value L give
                    // "Color:Red", a newline, then "Size:L"; no newline follows the last entry.
                    this.DisplayProperty += ((AliProductAttribute2)skuPrice.SkuPropertyList[i].Attr).DisplayName + ":" + attrs;
                    if (i != skuPrice.SkuPropertyList.Count - 1)
                    {
                        this.DisplayProperty += Environment.NewLine;
                    }
                }
                // The starting code becomes the baseline for change detection.
                this.SouceSkuCode = SkuPrice.SkuCode;
            }
            else
            {
                this.SouceSkuCode = this.Product.SkuCode;
            }
        }

        /// <summary>
        /// 设置Sku属性
        /// </summary>
        /// <param name="ids"></param>
        public void SetSkuProperty(long[] ids)
        {
            // Returns without touching the column values when there is no SKU price data, so any
            // earlier values remain.
            if (this.SkuPrice == null || this.SkuPrice.SkuPropertyList == null)
            {
                return;
            }

            // Position i in ids maps to SkuProperty(i+1); ids past the tenth are ignored, and an
            // id with no matching attribute gives an empty string.
            for (int i = 0; i < ids.Length; i++)
            {
                var value = this.SkuPrice.SkuPropertyList.FirstOrDefault(s => s.AttrId == ids[i]);
                switch (i)
                {
                    case 0:
                        this.SkuProperty1 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 1:
                        this.SkuProperty2 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 2:
                        this.SkuProperty3 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 3:
                        this.SkuProperty4 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 4:
                        this.SkuProperty5 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 5:
                        this.SkuProperty6 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 6:
                        this.SkuProperty7 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 7:
                        this.SkuProperty8 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 8:
                        this.SkuProperty9 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                    case 9:
                        this.SkuProperty10 = value == null ? string.Empty : ((string.IsNullOrWhiteSpace(value.CustomAttrValue)) ? value.DisplayAttrValue : value.CustomAttrValue);
                        break;
                }
            }
        }
    }
}
