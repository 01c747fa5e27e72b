/*
 * Holds one product listing for the DHGate shop type in the cross-platform product contract:
 * listing text, category, images, attributes, packaging and shipping data, and the raw `Source` it
 * was read from. Each `ProductModel` owns a list of `ProductPrice` quantity tiers. `ProductPrice`
 * derives a rounded total from its unit price with a fixed ratio. The read-only helpers `Image`
 * and `IsImageDynamic` are computed from `Images` on every read and are not stored.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// The `ICrossPlatform` contract exposes `FromShopType` as `int?`; the explicit implementation
    /// further down maps it onto the typed `ShopType?` property, so both views share one stored
    /// value.
    /// </summary>
    public class DHGateProduct : JSON.GTA.Entity.ICrossPlatform
    {
        public ShopType ShopType
        {
            get
            {
                // Every instance reports `DhGate`, whatever `Source` or the other fields hold.
                return JSON.GTA.API.Contract.ShopType.DhGate;
            }
        }

        /// <summary>
        /// 原始数据
        /// </summary>
        public object Source { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ProductID { get; set; }
        /// <summary>
        /// 商品标题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 关键字(多个关键字由英文逗号分隔)
        /// </summary>
        public string KeyWord { get; set; }
        /// <summary>
        /// DHGate分类ID
        /// </summary>
        public int CategoryID { get; set; }
        /// <summary>
        /// DHGate组名ID，如果没有设置则为0
        /// </summary>
        public int GroupID { get; set; }
        /// <summary>
        /// DHGate组名名称，如果没有设置则为null
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 商品简介
        /// </summary>
        public string ProductSketch { get; set; }
        /// <summary>
        /// 商品内容(HTML)
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 商品类目名称
        /// </summary>
        public string ProductCategoryName { get; set; }
        /// <summary>
        /// 商品默认图片路径(可以是一张或多张图,图与图之间由英文“;“分隔。如果默认图片是多张，那么商品图片是动态展览的)
        /// </summary>
        public List<string> Images { get; set; }
        /// <summary>
        /// 商品属性列表，与图片相关(自定义属性不允许包含英文逗号和英文冒号)
        /// </summary>
        public List<Property> Propertys { get; set; }
        /// <summary>
        /// 商品单位
        /// </summary>
        public int UnitType { get; set; }
        /// <summary>
        /// 交货时间(单位天)
        /// </summary>
        public int DeliveryDays { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string ShippingTemplate { get; set; }

        /// <summary>
        /// 是否为动态图片
        /// </summary>
        public bool IsImageDynamic
        {
            get
            {
                // Only a null list or a list of exactly one image counts as static. An empty list
                // falls through and returns true, as does any list of two or more.
                if (Images == null || Images.Count == 1)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 物流模板ID
        /// </summary>
        public int ShippingTemplateID { get; set; }
        /// <summary>
        /// 型号信息
        /// </summary>
        public List<ProductModel> Models { get; set; }

        public double Price { get; set; }
        /// <summary>
        /// 卖家时区
        /// </summary>
        public SoldInEnum SoldIn { get; set; }
        /// <summary>
        /// 商品规格
        /// </summary>
        public int PerLot { get; set; }
        /// <summary>
        /// 包装长度
        /// </summary>
        public int PackageSizeL { get; set; }
        /// <summary>
        /// 包装宽度
        /// </summary>
        public int PackageSizeW { get; set; }
        /// <summary>
        /// 包装高度
        /// </summary>
        public int PackageSizeH { get; set; }
        /// <summary>
        /// 包装重量
        /// </summary>
        public double Weight { get; set; }
        /// <summary>
        /// 铺货所在市场开始
        /// </summary>
        public ShopType? FromShopType { get; set; }
        /// <summary>
        /// The value is cast in both directions, so null stays null and an integer is stored as the
        /// matching `ShopType` value. An integer that no enum member defines is still stored,
        /// because C# enum casts do not check the range.
        /// </summary>
        int? JSON.GTA.Entity.ICrossPlatform.FromShopType { get { return (int?)FromShopType; } set { FromShopType = (ShopType?)value; } }

        public string Image
        {
            get
            {
                // Returns the first image as the main picture, or an empty string (never null)
                // when the list is null or empty.
                if (Images != null && Images.Count > 0)
                {
                    return Images[0];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 资料更新时间：最近一次获取资料的时间
        /// </summary>
        public DateTime UpdateTime { get; set; }

        public string GetProductOnlineId()
        {
            // Always returns an empty string for this shop type.
            return string.Empty;
        }
    }

    /// <summary>
    /// DHGate属性
    /// </summary>
    public class Property
    {
        /// <summary>
        /// 属性名称
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 属性值
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// DHGate型号
    /// </summary>
    [Serializable]
    public class ProductModel
    {
        /// <summary>
        /// Starts as an empty list, so `Prices` is non-null on a new model until a caller assigns
        /// null through the setter.
        /// </summary>
        private IList<ProductPrice> _prices = new List<ProductPrice>();

        /// <summary>
        /// 型号名称
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// 是否第一个型号
        /// </summary>
        public bool IsFirst { get; set; }


        public IList<ProductPrice> Prices
        {
            get
            {
                return _prices;
            }
            set
            {
                _prices = value;
            }
        }
    }


    public class ProductPrice
    {
        public string Id { get; set; }
        public int AmountMin { get; set; }
        public int AmountMax { get; set; }
        public decimal Price { get; set; }
        public int SendDay { get; set; }
        
        public decimal TotalPrice
        {
            get
            {
                // Recomputed on every read from the current `Price`; nothing is cached.
                return CountTotalPrice(Price);
            }
        }

        /// <summary>
        /// Multiplier applied by `CountTotalPrice`; `TotalPrice` and any external caller of the
        /// static method share it.
        /// </summary>
        public const decimal RATIO = 1.0526316m;

        public static decimal CountTotalPrice(decimal price)
        {
            // Multiplies and then rounds to two decimals with `decimal` `Math.Round`, which rounds
            // a midpoint to even. Worked example: a price of 100 gives 105.26316, which rounds to
            // 105.26.
            return Math.Round(price * RATIO, 2);
        }
    }
}
