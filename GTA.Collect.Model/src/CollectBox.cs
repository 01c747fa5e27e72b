using System;
using System.Collections.Generic;
using System.ComponentModel;
using GTA.Collect.Model.Enum;

namespace GTA.Collect.Model.CollectBox
{
    /// <summary>
    /// 采集到的商品（采集箱中的商品明细，也是导入店铺时转换的来源）
    /// </summary>
    public class CaptureProduct
    {
        /// <summary>
        /// 来源平台上的商品编号
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 采集箱中的编号
        /// </summary>
        public int ProductLocalId { get; set; }

        /// <summary>
        /// 采集来源平台
        /// </summary>
        public PlatFormType CaptureUrlType { get; set; }

        /// <summary>
        /// 采集（Catch）还是导入（Import、Csv）
        /// </summary>
        public ImportType CaptureType { get; set; }

        public string CaptureUrl { get; set; }

        public string Subject { get; set; }

        public long CategoryId { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// 详细描述（HTML）
        /// </summary>
        public string ProductDeteil { get; set; }

        /// <summary>
        /// 手机端描述（021 Product 转为速卖通产品时读）
        /// </summary>
        public string ProductMobileDeteil { get; set; }

        /// <summary>
        /// 视频地址
        /// </summary>
        public string VideoUrl { get; set; }

        /// <summary>
        /// 活动价（采集设置取活动价时用）
        /// </summary>
        public double ActivityPrice { get; set; }

        /// <summary>
        /// 详细描述中的图片
        /// </summary>
        public string[] DeteilImage { get; set; }

        public string Keyword { get; set; }

        public string Productmorekeyword1 { get; set; }

        public string Productmorekeyword2 { get; set; }

        /// <summary>
        /// 父 SKU（导入 Wish 时为产品的 ParentSku）
        /// </summary>
        public string ParentSku { get; set; }

        /// <summary>
        /// 标签，逗号分隔（导入 Wish 时为产品的 Tags）
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// 商品主图
        /// </summary>
        public string[] ProductImg { get; set; }

        public string ProductUnit { get; set; }

        public string[] ProductGroup { get; set; }

        /// <summary>
        /// 是否打包出售（1 是）
        /// </summary>
        public int IsPackSale { get; set; }

        public int PackSaleCount { get; set; }

        public double PackageLength { get; set; }

        public double PackageWidth { get; set; }

        public double PackageHeigth { get; set; }

        public double ProductWeight { get; set; }

        /// <summary>
        /// 是否支持批发（1 是）
        /// </summary>
        public int IsBulk { get; set; }

        public int BulkMinQuautity { get; set; }

        public double BulkDisCount { get; set; }

        public double ProductPrice { get; set; }

        /// <summary>
        /// 类目属性
        /// </summary>
        public ProductProperty[] CagegoryProperty { get; set; }

        /// <summary>
        /// SKU 及其价格
        /// </summary>
        public SkuPriceProperty[] PriceSkuList { get; set; }

        /// <summary>
        /// SKU 的属性及其全部取值（如 颜色：红,蓝）
        /// </summary>
        public ProductProperty[] FilterSkuPropertys { get; set; }

        /// <summary>
        /// 页面上的商品属性（名称和取值的原文）
        /// </summary>
        public CustomProperty[] CustomPropertyList { get; set; }
    }

    /// <summary>
    /// 页面上的一个商品属性（原文）
    /// </summary>
    public class CustomProperty
    {
        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }
    }

    /// <summary>
    /// SKU 的一个属性，带来源平台的属性和取值编号
    /// </summary>
    public class SkuProperty : ProductProperty
    {
        public long AttrId { get; set; }

        public long AttrValueId { get; set; }
    }

    /// <summary>
    /// 商品的一个规格（如颜色）及其全部取值
    /// </summary>
    public class VariationProperty
    {
        public string VariationName { get; set; }

        public string[] VariationValues { get; set; }
    }

    /// <summary>
    /// 商品的一个属性及其取值
    /// </summary>
    public class ProductProperty : INotifyPropertyChanged
    {
        public long PropertyId { get; set; }

        public string PropertyName { get; set; }

        public long PropertyValueId { get; set; }

        public string PropertyValueName { get; set; }

        /// <summary>
        /// 属性值的图片（SKU 图）
        /// </summary>
        public string AttrValueImage { get; set; }

        /// <summary>
        /// 自定义的属性值名称
        /// </summary>
        public string DefinitionName { get; set; }

        private bool _isSelect;
        /// <summary>
        /// 界面上是否选中
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 一个 SKU：属性组合、价格和库存编码
    /// </summary>
    public class SkuPriceProperty
    {
        public ProductProperty[] SkuPropertyList { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// 活动价
        /// </summary>
        public double ActivityPrice { get; set; }

        /// <summary>
        /// 库存
        /// </summary>
        public int Stock { get; set; }

        public string StoreCode { get; set; }
    }
}
