/*
 * Contracts for related-product marketing modules: the newer version styled with JSON, the older
 * one styled with colours and a product style id, their products, and the state of each product
 * relation. Style data is kept in two forms: the strings sent to the service, and parsed
 * MarketingModuleData objects that Json.NET ignores. MarketingModuleNew.Clone copies a module with
 * a JSON round trip and then rebuilds the three parsed style objects, which that round trip drops.
 * The other types are plain data.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 关联产品模块（新版）：样式内容为 JSON
    /// </summary>
    public class MarketingModuleNew
    {
        /// <summary>
        /// 样式（由 Content 等解析，不传到服务）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData JsonContent { get; set; }

        /// <summary>
        /// Parsed counterpart of FirstContent. Like JsonContent, it is not serialized, so it exists
        /// only on the client.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData FirstRowJsonContent { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData FirstRowDescribeJsonContent { get; set; }

        public long MarketingID { get; set; }

        public int ShopId { get; set; }

        public string ModuleName { get; set; }

        /// <summary>
        /// The serialized style text that is sent to the service. Changes made to the parsed
        /// JsonContent reach the service only once they are written back here.
        /// </summary>
        public string Content { get; set; }

        public string FirstContent { get; set; }

        public string FirstDescribeContent { get; set; }

        public string TitleImage { get; set; }

        public string DescriptionTitleImage { get; set; }

        public string ProductBackgroundImage { get; set; }

        public string MarketingBannerImg { get; set; }

        public int Quantity { get; set; }

        public MarketingProductNew[] MarketingProduct { get; set; }

        public List<MarketingModuleProductRelation> ProductRelation { get; set; }

        /// <summary>
        /// 产品价格的币种
        /// </summary>
        public string Currency { get; set; }

        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Only ModuleName is checked: null, empty or whitespace-only text gives the message, and
        /// anything else gives null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Error
        {
            get { return string.IsNullOrWhiteSpace(ModuleName) ? "请输入模块名称" : null; }
        }

        /// <summary>
        /// 复制一份（样式与产品各自独立），并改用指定的币种
        /// </summary>
        public MarketingModuleNew Clone(string Currency)
        {
            // Serializing and deserializing with Json.NET builds new product arrays and relation
            // lists, so edits to the copy's products leave the original alone. The JsonIgnore
            // style objects come back null from this step, which is why the next three lines set
            // them.
            var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<MarketingModuleNew>(Newtonsoft.Json.JsonConvert.SerializeObject(this));
            // Each style object is rebuilt from its own serialized text. When the source object is
            // null, null is passed to ToDeserializeObject and the copy gets whatever that method
            // returns for null.
            copy.JsonContent = MarketingModuleData.ToDeserializeObject(JsonContent == null ? null : JsonContent.ToSerializeObject());
            copy.FirstRowJsonContent = MarketingModuleData.ToDeserializeObject(FirstRowJsonContent == null ? null : FirstRowJsonContent.ToSerializeObject());
            copy.FirstRowDescribeJsonContent = MarketingModuleData.ToDeserializeObject(FirstRowDescribeJsonContent == null ? null : FirstRowDescribeJsonContent.ToSerializeObject());
            // The parameter named Currency hides the property, so this assigns the argument to the
            // copy; the original module keeps its own currency.
            copy.Currency = Currency;
            return copy;
        }
    }

    /// <summary>
    /// Style record that holds the same three parsed objects as a module. Here the string for the
    /// first-row description is named FirstDescribeJsonContent, while MarketingModuleNew names it
    /// FirstDescribeContent.
    /// </summary>
    public class MarketingModuleStyle
    {
        /// <summary>
        /// 样式（由 Content 等解析，不传到服务）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData JsonContent { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData FirstRowJsonContent { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public MarketingModuleData FirstRowDescribeJsonContent { get; set; }

        public int Id { get; set; }

        public int DataTemplateKey { get; set; }

        public string Content { get; set; }

        public string FirstContent { get; set; }

        public string FirstDescribeJsonContent { get; set; }

        public int UseCount { get; set; }
    }

    public class MarketingProductNew
    {
        public long ProductID { get; set; }

        public string Title { get; set; }

        public string CategoryName { get; set; }

        public string ImageUrl { get; set; }

        public string PreviewImage { get; set; }

        public string DescriptionPreviewImage { get; set; }

        public double? Price { get; set; }

        public double? DiscountPrice { get; set; }

        /// <summary>
        /// 折扣（百分比）
        /// </summary>
        public int? Discount { get; set; }

        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Explicit values keep the numbers fixed. NotUpdated is 0, the enum default, so a relation
    /// whose status was never set reads as NotUpdated.
    /// </summary>
    public enum ProductRelationStatus
    {
        NotUpdated = 0,
        Updating = 1,
        Approveing = 2,
        Approved = 3,
    }

    /// <summary>
    /// 模块与产品的关联
    /// </summary>
    public class MarketingModuleProductRelation
    {
        public long MarketingID { get; set; }

        public long ProductID { get; set; }

        public string Title { get; set; }

        public ProductRelationStatus UpdateStatus { get; set; }
    }

    /// <summary>
    /// 关联产品模块（旧版）的概要
    /// </summary>
    public class MarketingModuleBaseInfo
    {
        public long MarketingID { get; set; }

        /// <summary>
        /// Json.NET names the JSON property after this member by default, so renaming it would
        /// change the field name that is written and read.
        /// </summary>
        public string ModuleNmae { get; set; }

        public int RelationCount { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 关联产品模块（旧版）
    /// </summary>
    public class MarketingModuleDetail : MarketingModuleBaseInfo
    {
        public int ShopId { get; set; }

        public string TitleName { get; set; }

        public string TitleColor { get; set; }

        public string TitleBackgroundColor { get; set; }

        public string ContentBackgroundColor { get; set; }

        public bool IsShowTitle { get; set; }

        public int? RowShowNumber { get; set; }

        public int MarketingProductStyleId { get; set; }

        public MarketingProduct[] Products { get; set; }
    }

    public class MarketingProduct
    {
        public long ProductID { get; set; }

        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public double? Price { get; set; }

        public double? MinPrice { get; set; }

        /// <summary>
        /// 使用自定义价格（否则显示最低价）
        /// </summary>
        public bool IsCustomPrice { get; set; }
    }
}
