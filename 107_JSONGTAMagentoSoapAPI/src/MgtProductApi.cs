using System;
using System.Globalization;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IAPI.MagentoService;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// 商品：列表、详情、发布（无 ProductId 时新建，否则更新）、删除
    /// </summary>
    [Authorize]
    public class MgtProductApi : ContextBoundObject, IMgtProductApi
    {
        /// <summary>
        /// Shop whose address and token every call uses; the AutoLogin attributes below name this
        /// property.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }

        [AutoLogin("CurrentShop")]
        public int[] GetProductIds()
        {
            // Lists every product with no filter and no store, and keeps only ids that convert to
            // an int; a null list gives an empty array, not null.
            var list = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductList(session, null, null));
            return list == null ? new int[0] : list.Select(tmp => ApiConverter.ToInt32(tmp.product_id)).Where(tmp => tmp.HasValue).Select(tmp => tmp.Value).ToArray();
        }

        [AutoLogin("CurrentShop")]
        public int? GetProductId(string sku)
        {
            // Fetches the whole list and searches it in memory. The first product whose sku
            // matches exactly (ordinal, case-sensitive) wins, and no match gives null.
            var list = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductList(session, null, null));
            var item = list == null ? null : list.FirstOrDefault(tmp => tmp.sku == sku);
            return item == null ? null : ApiConverter.ToInt32(item.product_id);
        }

        [AutoLogin("CurrentShop")]
        public MgtProduct GetFullInfo(int productId)
        {
            // Looks the product up by numeric id, sent as a string with identifier type "id".
            var info = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductInfo(session, productId.ToString(), null, "id"));
            var ret = new MgtProduct
            {
                ProductId = ApiConverter.ToInt32(info.product_id),
                Sku = info.sku,
                Subject = info.name,
                Description = info.description,
                ShortDescription = info.short_description,
                Weight = ToDouble(info.weight),
                UriKey = info.url_key,
                Price = ToDouble(info.price),
                SpecialPrice = ToDouble(info.special_price),
                MetaTitle = info.meta_title,
                MetaKeyword = info.meta_keyword,
                MetaDescription = info.meta_description,
                CategoryIds = ToInt32(info.category_ids),
                WebsiteIds = ToInt32(info.website_ids),
            };
            // Status, visibility and tax class are cast only when the string converts to an int;
            // otherwise the MgtProduct defaults stay. The cast does not check that the number is a
            // defined member.
            int? value;
            if ((value = ApiConverter.ToInt32(info.status)) != null) ret.Status = (MgtProductStatus)value.Value;
            if ((value = ApiConverter.ToInt32(info.visibility)) != null) ret.Visibility = (MgtProductVisibility)value.Value;
            if ((value = ApiConverter.ToInt32(info.tax_class_id)) != null) ret.TaxClassId = (MgtProductTaxClass)value.Value;
            MgtProductType type;
            // Parsing ignores case, so "simple" and "Simple" match the same member; an unknown
            // type leaves ProductType unchanged.
            if (Enum.TryParse(info.type, true, out type)) ret.ProductType = type;
            if (info.stock_data != null)
            {
                var qty = ToDouble(info.stock_data.qty);
                // The cast truncates toward zero, so "12.9000" becomes 12.
                if (qty != null) ret.Quantity = (int)qty.Value;
                ret.Stock = info.stock_data.is_in_stock == 1 ? MgtProductStock.InStock : MgtProductStock.OutOfStock;
            }
            return ret;
        }

        [AutoLogin("CurrentShop")]
        public bool Remove(MgtProduct value)
        {
            // Deletes by numeric id and returns the service's result; a null ProductId turns into
            // the empty string.
            return MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductDelete(session, value.ProductId.ToString(), "id"));
        }

        [AutoLogin("CurrentShop")]
        public void Publish(MgtProduct value, int attrSetId)
        {
            // Builds one entity for both paths. Doubles go out through ToApiValue, a null Quantity
            // is sent as "0", and the tax class is written as its number cast to byte, so class 2
            // becomes "2".
            var data = new catalogProductCreateEntity
            {
                name = value.Subject,
                description = value.Description,
                short_description = value.ShortDescription,
                weight = ToApiValue(value.Weight),
                status = value.Status.ToApiValue(),
                url_key = value.UriKey,
                visibility = value.Visibility.ToApiValue(),
                price = ToApiValue(value.Price),
                special_price = ToApiValue(value.SpecialPrice),
                tax_class_id = ((byte)value.TaxClassId).ToString(),
                meta_title = value.MetaTitle,
                meta_keyword = value.MetaKeyword,
                meta_description = value.MetaDescription,
                category_ids = value.CategoryIds == null ? null : value.CategoryIds.Select(tmp => tmp.ToString()).ToArray(),
                website_ids = value.WebsiteIds == null ? null : value.WebsiteIds.Select(tmp => tmp.ToString()).ToArray(),
                stock_data = new catalogInventoryStockItemUpdateEntity { qty = (value.Quantity ?? 0).ToString(), is_in_stock = value.Stock == MgtProductStock.InStock ? 1 : 0 },
            };
            // A null ProductId means a new product: create also needs type, attribute set and sku,
            // and the returned id is stored back on value, so a second Publish updates instead of
            // creating again. Update sends the same data but no sku or type.
            if (value.ProductId == null)
                value.ProductId = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductCreate(session, value.ProductType.ToApiValue(), attrSetId.ToString(), value.Sku, data, null));
            else
                MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductUpdate(session, value.ProductId.ToString(), data, null, "id"));
        }

        /// <summary>
        /// 默认属性集：名为 Default 的一个，没有时取第一个
        /// </summary>
        [AutoLogin("CurrentShop")]
        public MgtProductAttributeSet GetAttributeSet()
        {
            var sets = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductAttributeSetList(session));
            // The conditional binds looser than ??, so a list with no set named exactly "Default"
            // falls back to the first set; an empty list yields null.
            var set = sets == null ? null : sets.FirstOrDefault(tmp => tmp.name == "Default") ?? sets.FirstOrDefault();
            return set == null ? null : new MgtProductAttributeSet { AttrSetId = set.set_id, Name = set.name };
        }

        /// <summary>
        /// NumberStyles.Any with the invariant culture accepts "1,299.50" as 1299.5; null or
        /// unparsable text gives null instead of an exception.
        /// </summary>
        static double? ToDouble(string value)
        {
            double d;
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : (double?)null;
        }

        /// <summary>
        /// The invariant culture keeps the dot whatever the machine culture, so 12.5 is sent as
        /// "12.5"; null stays null.
        /// </summary>
        static string ToApiValue(double? value)
        {
            return value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Entries for which ApiConverter.ToInt32 gives no value are dropped instead of failing the
        /// whole array; null in gives null out.
        /// </summary>
        static int[] ToInt32(string[] values)
        {
            return values == null ? null : values.Select(ApiConverter.ToInt32).Where(tmp => tmp.HasValue).Select(tmp => tmp.Value).ToArray();
        }
    }
}
