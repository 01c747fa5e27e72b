using System.Collections.Generic;
using Newtonsoft.Json;
using QimenCloud.Api;
using QimenCloud.Api.sceneqimen.Request;
using QimenCloud.Api.sceneqimen.Response;

namespace QimenCloud.Api.sceneqimen.Request
{
    /// <summary>
    /// 店铺的产品分组
    /// </summary>
    public class AliexpressProductProductgroupsGetRequest : QimenCloudRequest<AliexpressProductProductgroupsGetResponse>
    {
        public string Id { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.product.productgroups.get";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id } };
        }
    }

    /// <summary>
    /// 按状态、分组分页查询产品
    /// </summary>
    public class AliexpressPostproductFindproductinfolistqueryRequest : QimenCloudRequest<AliexpressPostproductFindproductinfolistqueryResponse>
    {
        public string Id { get; set; }

        public AeopAeProductListQueryDomain AeopAEProductListQuery_ { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.postproduct.findproductinfolistquery";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "id", Id },
                { "aeop_a_e_product_list_query", AeopAEProductListQuery_ == null ? null : JsonConvert.SerializeObject(AeopAEProductListQuery_) },
            };
        }

        public class AeopAeProductListQueryDomain
        {
            [JsonProperty("current_page")]
            public long CurrentPage { get; set; }

            [JsonProperty("page_size")]
            public long PageSize { get; set; }

            [JsonProperty("product_status_type")]
            public string ProductStatusType { get; set; }

            [JsonProperty("group_id", NullValueHandling = NullValueHandling.Ignore)]
            public long? GroupId { get; set; }
        }
    }

    /// <summary>
    /// 一个产品的详情（含 SKU）
    /// </summary>
    public class AliexpressPostproductFindaeproductbyidRequest : QimenCloudRequest<AliexpressPostproductFindaeproductbyidResponse>
    {
        public string Id { get; set; }

        public long ProductId { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.postproduct.findaeproductbyid";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "product_id", ProductId.ToString() } };
        }
    }

    /// <summary>
    /// 一个类目（多语言名称）
    /// </summary>
    public class AliexpressCategoryGetpostcategorybyidRequest : QimenCloudRequest<AliexpressCategoryGetpostcategorybyidResponse>
    {
        public string Id { get; set; }

        public long Param0 { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.category.getpostcategorybyid";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "param0", Param0.ToString() } };
        }
    }

    /// <summary>
    /// 类目下的属性及属性值
    /// </summary>
    public class AliexpressCategoryGetchildattributesresultbypostRequest : QimenCloudRequest<AliexpressCategoryGetchildattributesresultbypostResponse>
    {
        public string Id { get; set; }

        public string Param1 { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.category.getchildattributesresultbypost";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "param1", Param1 } };
        }
    }

    /// <summary>
    /// 修改一个产品各 SKU 的库存（SkuStocks：{"属性id:值id;...":数量}，无属性的 SKU 为 &lt;none&gt;）
    /// </summary>
    public class AliexpressPostproductEditmutilpleskustocksRequest : QimenCloudRequest<AliexpressPostproductEditmutilpleskustocksResponse>
    {
        public string Id { get; set; }

        public long? ProductId { get; set; }

        public string SkuStocks { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.postproduct.editmutilpleskustocks";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "product_id", ProductId.ToString() }, { "sku_stocks", SkuStocks } };
        }
    }

    /// <summary>
    /// 一个订单的物流单（分页）
    /// </summary>
    public class AliexpressLogisticsQuerylogisticsorderdetailRequest : QimenCloudRequest<AliexpressLogisticsQuerylogisticsorderdetailResponse>
    {
        public string Id { get; set; }

        public long TradeOrderId { get; set; }

        public long CurrentPage { get; set; }

        public long PageSize { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.logistics.querylogisticsorderdetail";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "id", Id }, { "trade_order_id", TradeOrderId.ToString() },
                { "current_page", CurrentPage.ToString() }, { "page_size", PageSize.ToString() },
            };
        }
    }

    /// <summary>
    /// 打印面单用的分拣信息
    /// </summary>
    public class AliexpressLogisticsGetfieldinfoforprintRequest : QimenCloudRequest<AliexpressLogisticsGetfieldinfoforprintResponse>
    {
        public string Id { get; set; }

        public long LogisticsNo { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.logistics.getfieldinfoforprint";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "logistics_no", LogisticsNo.ToString() } };
        }
    }
}

namespace QimenCloud.Api.sceneqimen.Response
{
    public class AliexpressProductProductgroupsGetResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public ProductGroupsResultDomain Result { get; set; }

        public class ProductGroupsResultDomain
        {
            [JsonProperty("target_list")]
            public List<AeopAeProductGroupDomain> TargetList { get; set; }
        }

        public class AeopAeProductGroupDomain
        {
            [JsonProperty("group_id")]
            public long GroupId { get; set; }

            [JsonProperty("group_name")]
            public string GroupName { get; set; }

            [JsonProperty("child_group_list")]
            public List<AeopAeProductGroupDomain> ChildGroupList { get; set; }
        }
    }

    public class AliexpressPostproductFindproductinfolistqueryResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public ProductListResultDomain Result { get; set; }

        public class ProductListResultDomain
        {
            [JsonProperty("product_count")]
            public long ProductCount { get; set; }

            [JsonProperty("aeop_a_e_product_display_d_t_o_list")]
            public List<AeopAeProductDisplayDtoDomain> AeopAEProductDisplayDTOList { get; set; }
        }

        public class AeopAeProductDisplayDtoDomain
        {
            [JsonProperty("product_id")]
            public long ProductId { get; set; }
        }
    }

    public class AliexpressPostproductFindaeproductbyidResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public AeopAeProductDomain Result { get; set; }

        public class AeopAeProductDomain
        {
            [JsonProperty("product_id")]
            public long ProductId { get; set; }

            [JsonProperty("product_status_type")]
            public string ProductStatusType { get; set; }

            [JsonProperty("category_id")]
            public long CategoryId { get; set; }

            [JsonProperty("subject")]
            public string Subject { get; set; }

            /// <summary>
            /// 主图地址，分号分隔
            /// </summary>
            [JsonProperty("image_u_r_ls")]
            public string ImageURLs { get; set; }

            [JsonProperty("lot_num")]
            public long LotNum { get; set; }

            [JsonProperty("owner_member_id")]
            public string OwnerMemberId { get; set; }

            [JsonProperty("gross_weight")]
            public string GrossWeight { get; set; }

            [JsonProperty("group_ids")]
            public List<string> GroupIds { get; set; }

            [JsonProperty("aeop_ae_product_s_k_us")]
            public List<AeopAeProductSkuDomain> AeopAeProductSKUs { get; set; }
        }

        public class AeopAeProductSkuDomain
        {
            [JsonProperty("sku_code")]
            public string SkuCode { get; set; }

            [JsonProperty("sku_price")]
            public string SkuPrice { get; set; }

            [JsonProperty("ipm_sku_stock")]
            public long IpmSkuStock { get; set; }

            [JsonProperty("aeop_s_k_u_property_list")]
            public List<AeopSkuPropertyDomain> AeopSKUPropertyList { get; set; }
        }

        public class AeopSkuPropertyDomain
        {
            [JsonProperty("sku_property_id")]
            public long SkuPropertyId { get; set; }

            [JsonProperty("property_value_id")]
            public long PropertyValueId { get; set; }

            [JsonProperty("property_value_definition_name")]
            public string PropertyValueDefinitionName { get; set; }

            [JsonProperty("sku_image")]
            public string SkuImage { get; set; }
        }
    }

    public class AliexpressCategoryGetpostcategorybyidResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public PostCategoryResultDomain Result { get; set; }

        public class PostCategoryResultDomain
        {
            [JsonProperty("aeop_post_category_list")]
            public List<AeopPostCategoryDomain> AeopPostCategoryList { get; set; }
        }

        public class AeopPostCategoryDomain
        {
            /// <summary>
            /// 多语言名称（JSON：{"zh":…,"en":…}）
            /// </summary>
            [JsonProperty("names")]
            public string Names { get; set; }
        }
    }

    public class AliexpressCategoryGetchildattributesresultbypostResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public AeopAttributeResponseDomain Result { get; set; }

        public class AeopAttributeResponseDomain
        {
            [JsonProperty("attributes")]
            public List<AeopAttributeDtoDomain> Attributes { get; set; }
        }

        public class AeopAttributeDtoDomain
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("names")]
            public string Names { get; set; }

            [JsonProperty("attribute_show_type_value")]
            public string AttributeShowTypeValue { get; set; }

            [JsonProperty("visible")]
            public bool Visible { get; set; }

            [JsonProperty("key_attribute")]
            public bool KeyAttribute { get; set; }

            [JsonProperty("input_type")]
            public string InputType { get; set; }

            [JsonProperty("required")]
            public bool Required { get; set; }

            [JsonProperty("sku")]
            public bool Sku { get; set; }

            [JsonProperty("spec")]
            public long Spec { get; set; }

            [JsonProperty("customized_name")]
            public bool CustomizedName { get; set; }

            [JsonProperty("customized_pic")]
            public bool CustomizedPic { get; set; }

            [JsonProperty("sku_style_value")]
            public string SkuStyleValue { get; set; }

            [JsonProperty("values")]
            public List<AeopAttrValueDtoDomain> Values { get; set; }
        }

        public class AeopAttrValueDtoDomain
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("names")]
            public string Names { get; set; }
        }
    }

    public class AliexpressPostproductEditmutilpleskustocksResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public EditResultDomain Result { get; set; }

        public class EditResultDomain
        {
            [JsonProperty("success")]
            public bool Success { get; set; }
        }
    }

    public class AliexpressLogisticsQuerylogisticsorderdetailResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public LogisticsOrderDetailResultDomain Result { get; set; }

        public class LogisticsOrderDetailResultDomain
        {
            [JsonProperty("total_page")]
            public string TotalPage { get; set; }

            [JsonProperty("result_list")]
            public List<AeopLogisticsOrderDetailDtoDomain> ResultList { get; set; }
        }

        public class AeopLogisticsOrderDetailDtoDomain
        {
            [JsonProperty("logistics_order_id")]
            public long LogisticsOrderId { get; set; }

            [JsonProperty("trade_order_id")]
            public long TradeOrderId { get; set; }

            [JsonProperty("logistics_status")]
            public string LogisticsStatus { get; set; }

            [JsonProperty("international_logistics_type")]
            public string InternationalLogisticsType { get; set; }

            [JsonProperty("international_logistics_num")]
            public string InternationalLogisticsNum { get; set; }

            [JsonProperty("out_order_code")]
            public string OutOrderCode { get; set; }

            [JsonProperty("channel_code")]
            public string ChannelCode { get; set; }

            [JsonProperty("logistics_fee")]
            public MoneyDomain LogisticsFee { get; set; }

            [JsonProperty("logistics_fee_list")]
            public List<MoneyDomain> LogisticsFeeList { get; set; }
        }

        public class MoneyDomain
        {
            [JsonProperty("amount")]
            public string Amount { get; set; }

            [JsonProperty("cent")]
            public string Cent { get; set; }

            [JsonProperty("currency_code")]
            public string CurrencyCode { get; set; }
        }
    }

    public class AliexpressLogisticsGetfieldinfoforprintResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public FieldInfoForPrintDomain Result { get; set; }

        public class FieldInfoForPrintDomain
        {
            [JsonProperty("presorting_code")]
            public string PresortingCode { get; set; }

            [JsonProperty("print_presorting")]
            public bool PrintPresorting { get; set; }

            [JsonProperty("zoning_code")]
            public string ZoningCode { get; set; }
        }
    }
}

namespace MS.Qm.Sdk.Extension.AliExpress
{
    using MS.Qm.Sdk;

    /// <summary>
    /// 速卖通产品、类目与物流接口（经网关调用）
    /// </summary>
    public static class AliExpressExtension
    {
        public static AliexpressProductProductgroupsGetResponse ProductProductgroupsGet(this QimenTools tools, AliexpressProductProductgroupsGetRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressPostproductFindproductinfolistqueryResponse PostproductFindproductinfolistquery(this QimenTools tools, AliexpressPostproductFindproductinfolistqueryRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressPostproductFindaeproductbyidResponse PostproductFindaeproductbyid(this QimenTools tools, AliexpressPostproductFindaeproductbyidRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressCategoryGetpostcategorybyidResponse CategoryGetpostcategorybyid(this QimenTools tools, AliexpressCategoryGetpostcategorybyidRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressCategoryGetchildattributesresultbypostResponse CategoryGetchildattributesresultbypost(this QimenTools tools, AliexpressCategoryGetchildattributesresultbypostRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressPostproductEditmutilpleskustocksResponse PostproductEditmutilpleskustocks(this QimenTools tools, AliexpressPostproductEditmutilpleskustocksRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressLogisticsQuerylogisticsorderdetailResponse LogisticsQuerylogisticsorderdetail(this QimenTools tools, AliexpressLogisticsQuerylogisticsorderdetailRequest request)
        {
            return tools.Execute(request);
        }

        public static AliexpressLogisticsGetfieldinfoforprintResponse LogisticsGetfieldinfoforprint(this QimenTools tools, AliexpressLogisticsGetfieldinfoforprintRequest request)
        {
            return tools.Execute(request);
        }
    }
}
