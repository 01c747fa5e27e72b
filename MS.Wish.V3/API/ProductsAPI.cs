/*
 * Groups three v3 clients built on WishApiBase: ProductsAPI for single products, variations,
 * categories and attributes, ProductJobAPI for the bulk product report, and MerchantAPI for
 * merchant settings. Each method only picks the HTTP verb and path and hands any request object to
 * the base class. The report flow is BulkGet, then BulkGetStatus with the Id that BulkGet
 * returned.
 */
using System.Collections.Generic;
using MS.Wish.V3.Model.Request.Product;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Merchant;
using MS.Wish.V3.Model.Response.Product;
using MS.Wish.V3.Model.Response.ProductJob;

namespace MS.Wish.V3.API
{
    /// <summary>
    /// 产品接口
    /// </summary>
    public class ProductsAPI : WishApiBase
    {
        public ProductsAPI(string accessToken)
            : base(accessToken)
        {
        }

        public BaseResponse<GetProductRes> GetProduct(string productId)
        {
            return Get<GetProductRes>("products/" + productId);
        }

        public BaseResponse<GetProductRes> CreateProduct(CreateProductReq request)
        {
            return Post<GetProductRes>("products", request);
        }

        public BaseResponse<GetProductRes> UpdateProduct(string productId, CreateProductReq request)
        {
            // Reuses the create body; null properties are left out of the PUT body, so only the
            // fields set on request are sent.
            return Put<GetProductRes>("products/" + productId, request);
        }

        public BaseResponse<CreateVariationRes> CreateProductVariation(string productId, CreateVariationReq request)
        {
            return Post<CreateVariationRes>("products/" + productId + "/variations", request);
        }

        public BaseResponse<GetCategoriesRes> GetCategoriesList()
        {
            return Get<GetCategoriesRes>("categories");
        }

        public BaseResponse<GetAttributesRes> GetAttributes(GetAttributesReq request)
        {
            // Sent as a GET with a query string, e.g. attributes?CategoryId=12.
            return Get<GetAttributesRes>("attributes", request);
        }
    }

    /// <summary>
    /// 产品批量下载任务
    /// </summary>
    public class ProductJobAPI : WishApiBase
    {
        public ProductJobAPI(string accessToken)
            : base(accessToken)
        {
        }

        public BaseResponse<ProductReportResponse> BulkGet()
        {
            // Passes an empty object rather than null, so Send still writes a "{}" JSON body with
            // a content type.
            return Post<ProductReportResponse>("products/bulk_get", new object());
        }

        public BaseResponse<ProductReportResponse> BulkGetStatus(string reportId)
        {
            // reportId is the Id from the reply to BulkGet.
            return Get<ProductReportResponse>("products/bulk_get/" + reportId);
        }
    }

    /// <summary>
    /// 商户设置：币种、仓库、可运送国家
    /// </summary>
    public class MerchantAPI : WishApiBase
    {
        public MerchantAPI(string accessToken)
            : base(accessToken)
        {
        }

        public BaseResponse<GetCurrencySettingsRes> GetMerchantCurrencySettings()
        {
            return Get<GetCurrencySettingsRes>("merchant/currency_settings");
        }

        public BaseResponse<List<GetWarehouseInfoRes>> GetMerchantWarehouses()
        {
            // Here data is a JSON array, so it is read straight into a List<GetWarehouseInfoRes>.
            return Get<List<GetWarehouseInfoRes>>("merchant/warehouses");
        }

        public BaseResponse<List<GetShippingSettingsRes>> GetShippingSettings()
        {
            return Get<List<GetShippingSettingsRes>>("merchant/shipping_settings");
        }
    }
}
