using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in answers for the AliExpress product calls under their gateway names (aliexpress.*,
    /// snake_case, as MS.Qm.Sdk's AliExpress extension sends them): the same shop products, groups
    /// and categories the api.* calls answer from. The shop download of 041 AliQmApi uses them.
    /// </summary>
    public sealed partial class AliServer
    {
        private void AddQimenProductRoutes()
        {
            _routes["aliexpress.product.productgroups.get"] = QmProductGroups;
            _routes["aliexpress.postproduct.findproductinfolistquery"] = QmProductList;
            _routes["aliexpress.postproduct.findaeproductbyid"] = QmProductById;
            _routes["aliexpress.postproduct.editmutilpleskustocks"] = QmEditSkuStocks;
            _routes["aliexpress.category.getpostcategorybyid"] = QmCategoryById;
            _routes["aliexpress.category.getchildattributesresultbypost"] = QmCategoryAttributes;
        }

        private static JObject QmGroup(JToken g)
        {
            return new JObject
            {
                { "group_id", g["groupId"] },
                { "group_name", g["groupName"] },
                { "child_group_list", new JArray((g["childGroup"] as JArray ?? new JArray()).Select(QmGroup)) },
            };
        }

        private JObject QmProductGroups(Shop shop, Dictionary<string, string> parameters)
        {
            return new JObject { { "result", new JObject { { "target_list", new JArray(shop.Groups.Select(QmGroup)) } } } };
        }

        private JObject QmProductList(Shop shop, Dictionary<string, string> parameters)
        {
            var query = JObject.Parse(Get(parameters, "aeop_a_e_product_list_query") ?? "{}");
            string status = (string)query["product_status_type"];
            long? group = (long?)query["group_id"];
            int page = Math.Max(1, (int?)query["current_page"] ?? 1), pageSize = Math.Max(1, (int?)query["page_size"] ?? 20);
            var matched = shop.Products.Where(p => string.IsNullOrEmpty(status) || string.Equals((string)p["productStatusType"] ?? "onSelling", status, StringComparison.OrdinalIgnoreCase))
                .Where(p => group == null || GroupIds(p).Contains(group.Value.ToString())).ToList();
            return new JObject
            {
                { "result", new JObject
                    {
                        { "product_count", matched.Count },
                        { "aeop_a_e_product_display_d_t_o_list", new JArray(matched.Skip((page - 1) * pageSize).Take(pageSize).Select(p => new JObject { { "product_id", p["productId"] } })) },
                    } },
            };
        }

        private static IEnumerable<string> GroupIds(JObject product)
        {
            var ids = product["groupIds"] as JArray;
            if (ids != null)
                return ids.Select(i => (string)i);
            return product["groupId"] == null ? new string[0] : new[] { (string)product["groupId"] };
        }

        private JObject QmProductById(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "product_id");
            JObject p = Find(shop.Products, "productId", productId);
            if (p == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            var skus = (p["aeopAeProductSKUs"] as JArray ?? new JArray()).Select(s => new JObject
            {
                { "sku_code", s["skuCode"] },
                { "sku_price", (string)s["skuPrice"] },
                { "ipm_sku_stock", s["ipmSkuStock"] ?? 0 },
                { "aeop_s_k_u_property_list", new JArray((s["aeopSKUProperty"] as JArray ?? new JArray()).Select(a => new JObject
                    {
                        { "sku_property_id", a["skuPropertyId"] },
                        { "property_value_id", a["propertyValueId"] },
                        { "property_value_definition_name", a["propertyValueDefinitionName"] },
                        { "sku_image", a["skuImage"] },
                    })) },
            });
            return new JObject
            {
                { "result", new JObject
                    {
                        { "product_id", p["productId"] },
                        { "product_status_type", p["productStatusType"] ?? "onSelling" },
                        { "category_id", p["categoryId"] ?? 0 },
                        { "subject", p["subject"] },
                        { "image_u_r_ls", p["imageURLs"] ?? string.Empty },
                        { "lot_num", p["lotNum"] ?? 1 },
                        { "owner_member_id", (string)p["ownerMemberId"] },
                        { "gross_weight", (string)p["grossWeight"] },
                        { "group_ids", new JArray(GroupIds(p)) },
                        { "aeop_ae_product_s_k_us", new JArray(skus) },
                    } },
            };
        }

        /// <summary>
        /// sku_stocks: {"propertyId:valueId;...":quantity}, "&lt;none&gt;" for a SKU without properties.
        /// </summary>
        private JObject QmEditSkuStocks(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "product_id");
            JObject p = Find(shop.Products, "productId", productId);
            if (p == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            foreach (var stock in JObject.Parse(Get(parameters, "sku_stocks") ?? "{}").Properties())
            {
                foreach (var sku in (p["aeopAeProductSKUs"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    string key = string.Join(";", (sku["aeopSKUProperty"] as JArray ?? new JArray()).Select(a => a["skuPropertyId"] + ":" + a["propertyValueId"]));
                    if (key == (stock.Name == "<none>" ? string.Empty : stock.Name))
                        sku["ipmSkuStock"] = stock.Value;
                }
            }
            return new JObject { { "result", new JObject { { "success", true } } } };
        }

        private JObject QmCategoryById(Shop shop, Dictionary<string, string> parameters)
        {
            JObject category = Find(shop.Categories, "id", Long(parameters, "param0"));
            var list = category == null ? new JArray() : new JArray(new JObject { { "names", category["names"].ToString(Newtonsoft.Json.Formatting.None) } });
            return new JObject { { "result", new JObject { { "aeop_post_category_list", list } } } };
        }

        private JObject QmCategoryAttributes(Shop shop, Dictionary<string, string> parameters)
        {
            JArray attributes;
            if (!shop.Attributes.TryGetValue(Long(parameters, "param1"), out attributes))
                attributes = new JArray();
            return new JObject
            {
                { "result", new JObject { { "attributes", new JArray(attributes.Select(a => new JObject
                    {
                        { "id", a["id"] },
                        { "names", a["names"] == null ? null : a["names"].ToString(Newtonsoft.Json.Formatting.None) },
                        { "attribute_show_type_value", a["attributeShowTypeValue"] },
                        { "visible", a["visible"] ?? true },
                        { "key_attribute", a["keyAttribute"] ?? false },
                        { "input_type", a["inputType"] },
                        { "required", a["required"] ?? false },
                        { "sku", a["sku"] ?? false },
                        { "spec", a["spec"] ?? 0 },
                        { "customized_name", a["customizedName"] ?? false },
                        { "customized_pic", a["customizedPic"] ?? false },
                        { "sku_style_value", a["skuStyleValue"] },
                        { "values", new JArray((a["values"] as JArray ?? new JArray()).Select(v => new JObject { { "id", v["id"] }, { "names", v["names"] == null ? null : v["names"].ToString(Newtonsoft.Json.Formatting.None) } })) },
                    })) } } },
            };
        }
    }
}
