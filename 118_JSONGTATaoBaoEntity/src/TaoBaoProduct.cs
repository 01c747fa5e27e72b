/*
 * Models a product record for one shop platform, implementing ICrossPlatform with a fixed shop
 * type of 3. The product holds images, key/value properties and SKU price entries. The Images and
 * Propertys getters create an empty list on first read, so callers can add to them without a null
 * check. Image picks the first entry of Images. Each SkuPrice pairs a set of SkuProperty
 * attribute/value selections with one price.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.TaoBao.Entity
{
    /// <summary>
    /// 商品
    /// </summary>
    public class TaoBaoProduct : ICrossPlatform
    {
        /// <summary>
        /// Has no setter and returns the constant 3 for every instance.
        /// </summary>
        public int ShopType { get { return 3; } }
        public object Source { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Nullable, so a product can carry no originating shop type.
        /// </summary>
        public int? FromShopType { get; set; }

        #region Property
        /// <summary>
        /// Backing store for Images; it stays null until Images is first read or set.
        /// </summary>
        private List<string> _images;

        /// <summary>
        /// 商品编号
        /// </summary>
        public int ProductID { get; set; }

        /// <summary>
        /// 外部商品编号
        /// </summary>
        public int OuterID { get; set; }

        /// <summary>
        /// 商品创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Tsc { get; set; }

        /// <summary>
        /// 商品类目
        /// </summary>
        public int CategoryId { get; set; }
        /// <summary>
        /// 商品类目名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 商品标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 商品最后修改时间
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public List<string> Images
        {
            get
            {
                if (_images == null)
                {
                    // Goes through the Images setter, which stores the list in _images, so the
                    // following return yields it and later reads reuse the same list.
                    Images = new List<string>();
                }
                return _images;
            }
            // Accepts null; the next read then replaces it with a fresh empty list.
            set { _images = value; }
        }

        /// <summary>
        /// 商品状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 商品属性
        /// </summary>
        public List<Property> _propertys;

        /// <summary>
        /// 商品属性
        /// </summary>
        public List<Property> Propertys
        {
            get
            {
                if (_propertys == null)
                {
                    // Same lazy creation as Images, but writes the field directly.
                    _propertys = new List<Property>();
                }
                return _propertys;
            }
            set { _propertys = value; }
        }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string Descrption { get; set; }


        /// <summary>
        /// Has no lazy creation, so it stays null until assigned.
        /// </summary>
        public SkuPrice[] SkuPriceList { get; set; }
        public string Image
        {
            get
            {
                // Example: with Images holding "a" and "b" this returns "a"; with no images it
                // returns an empty string. Reading Images here also creates the empty list as a
                // side effect.
                if (Images != null && Images.Count > 0)
                {
                    return Images[0];
                }
                return string.Empty;
            }
        }

        #endregion
        /// <summary>
        /// Returns an empty string whatever the product's state.
        /// </summary>
        public string GetProductOnlineId()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// One key/value pair held in a product's Propertys list.
    /// </summary>
    public class Property
    {
        #region Property

        public string Key { get; set; }

        public string Value { get; set; }

        #endregion
    }

    /// <summary>
    /// The price here is a double, while TaoBaoProduct.Price is a decimal.
    /// </summary>
    public class SkuPrice
    {
        /// <summary>
        /// 属性集
        /// </summary>
        public SkuProperty[] SkuPropertyList { get; set; }

        /// <summary>
        /// sku价格
        /// </summary>
        public double Price { get; set; }

    }

    /// <summary>
    /// Both the attribute and its chosen value are identified by long IDs, each with a display
    /// name.
    /// </summary>
    public class SkuProperty
    {
        /// <summary>
        /// 属性ID
        /// </summary>
        public long AttrId { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string AttrName { get; set; }

        /// <summary>
        /// 属性值ID
        /// </summary>
        public long AttrValueId { get; set; }

        /// <summary>
        /// 属性值名称
        /// </summary>
        public string AttrValueName { get; set; }

        /// <summary>
        /// 属性值图片
        /// </summary>
        public string AttrValueImage { get; set; }
    }
}
