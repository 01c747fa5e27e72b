using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品信息
    /// </summary>
    [Serializable]
    public class AliOrderProductTemp
    {
        /// <summary>
        /// 作为顺序号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public long ProductId { get; set; }
        /// <summary>
        /// 商品图片地址
        /// </summary>
        public string ProductImagePath { get; set; }
        /// <summary>
        /// 商品图片地址
        /// </summary>
        public string ProductImageUrl { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 备货（发货）周期
        /// </summary>
        public int FreightCommitDay { get; set; }
        /// <summary>
        /// 商品属性编码（sku）
        /// </summary>
        public string StoreCode { get; set; }
        /// <summary>
        /// 产品单价
        /// </summary>
        public double UnitPrice { get; set; }
        /// <summary>
        /// 产品数量
        /// </summary>
        public int Quantity { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string ProductUnit { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public string LogisticsName { get; set; }
        /// <summary>
        /// 批量下单数量 (默认为空)
        /// </summary>
        public int LotNum { get; set; }
        /// <summary>
        /// Source address of the product as received. It is stored as text only and nothing in this
        /// class checks or opens it.
        /// </summary>
        public string SourceUrl { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public double TotalAmount { get; set; }
        /// <summary>
        /// 商品快照
        /// </summary>
        public string ProductSnapUrl { get; set; }
        /// <summary>
        /// SKU(商品颜色，特大码，均购买1件，分两条记录)
        /// </summary>
        public string Sku { get; set; }
        /// <summary>
        /// 派送时间
        /// </summary>
        public string DeliveryTime { get; set; }
        /// <summary>
        /// 是否为定制订单产品
        /// </summary>
        public bool IsCustomOrderPro { get; set; }
        /// <summary>
        /// Child order this product line belongs to. The parent order id is held separately in
        /// OrderId.
        /// </summary>
        public long ChildId { get; set; }
        /// <summary>
        /// 操作员登录名
        /// </summary>
        public string SellerOperator { get; set; }

        /// <summary>
        /// Category of the product. Elsewhere in this file, category 22 is one of the conditions
        /// that sets ContainsSpecialGoods on a package.
        /// </summary>
        public long CategoryId { get; set; }
        /// <summary>
        /// width(包裹宽度，单位是cm)
        /// </summary>
        public int PackageWidth { get; set; }

        /// <summary>
        /// 包裹长度，单位：cm
        /// </summary>
        public int PackageLength { get; set; }
        /// <summary>
        /// 包裹高度，单位：cm
        /// </summary>
        public int PackageHeight { get; set; }
        /// <summary>
        /// unitCost(商品单位成本：USD，不含物流运输费）
        /// </summary>
        public double UnitCost { get; set; }
        /// <summary>
        /// 包裹申报重量
        /// </summary>
        public double? DeclaredWeight { get; set; }
        /// <summary>
        /// 包裹申报价值 己含税
        /// </summary>
        public double DeclaredValue { get; set; }
        /// <summary>
        /// englishDeclareName(英文申报名)
        /// </summary> 
        public string ENDeclareName { get; set; }
        /// <summary>
        /// chineseDeclareName(中文申报名)
        /// </summary>
        public string CHDeclareName { get; set; }
        /// <summary>
        /// 单件重量包含包材
        /// </summary>
        public double? UnitWeight { get; set; }
        /// <summary>
        /// orderSort(单个订单的商品排序)
        /// </summary>
        public int OrderSort { get; set; }
        /// <summary>
        /// 订单中商品销售属性
        /// </summary>
        public string[] Tag { get; set; }

        /// <summary>
        ///  是否给商品交税标记
        /// </summary>
        public string AlreadyTaxed { get; set; }

        /// <summary>
        /// Login name of the operator who shipped this line, kept apart from SellerOperator, who
        /// handled the order.
        /// </summary>
        public string SendGoodsOperator { get; set; }
    }
}
