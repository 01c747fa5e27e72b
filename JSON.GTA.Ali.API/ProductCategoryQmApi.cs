/*
 * Wraps the category calls of the marketplace gateway for one shop: child and single categories,
 * category attributes, qualifications, EU responsible persons, category prediction and
 * vehicle-model links. CreaceInstance hands out one cached instance per shop id. Every method
 * sends its request through CallAli with the instance's CurrentShop and maps the returned JSON
 * items into entity objects. Categories share the ToCategory and Names mapping. Attributes go
 * through ToAttribute, which picks an attribute subclass by its SKU flag and show type. Only
 * attribute lists requested without parent values are kept in a per-category local file, which is
 * read back for up to seven days.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通类目接口（一个店铺一个实例）：发布类目、类目属性、资质、车型库
    /// </summary>
    public interface IProductCategory2API
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 类目 cateId 的子类目（0：一级类目）
        /// </summary>
        AliProductCategory[] GetCategoryTreeListById(bool isPost, long cateId);

        AliProductCategory GetPostCategoryById(long cateId);

        /// <summary>
        /// 类目的属性（parentAttrValueList：父属性及其取值，取其子属性）。没有父属性时，读本地缓存的一份
        /// （isRefresh 时不读；IsOverdue 时超过 7 天的缓存不读），否则从线上取回并存下。
        /// </summary>
        AliProductAttribute2[] GetChildAttributesResultByPostCateIdAndPath(long cateId, List<KeyValuePair<long, long>> parentAttrValueList = null, bool isRefresh = false, bool IsOverdue = true);

        CategoryQualification[] CategoryQualificationsList(long cateId);

        ProductMsrEuInfo GetMsrEuInfos(long cateId, bool isRefresh);

        List<AliProductCategory> CategoryForecast(string subject, string imageUrl);

        ReadOnlyCollection<CarCascadeData> CarmodelFindListByProductId(long productId);

        bool CarmodelUpdateProductCarInfo(long? productId, string[] addAfIds, string[] deleteAfIds);
    }

    /// <summary>
    /// Holds no state beyond CurrentShop, so one cached instance can serve all callers for the same
    /// shop; the constructor is private, so instances come only from CreaceInstance.
    /// </summary>
    public class ProductCategoryQmApi : QmApiBase, IProductCategory2API
    {
        /// <summary>
        /// Instances keyed by ShopId; every read and write happens under a lock on this dictionary,
        /// so callers on different threads can share it.
        /// </summary>
        private static readonly Dictionary<long, ProductCategoryQmApi> _instances = new Dictionary<long, ProductCategoryQmApi>();

        /// <summary>
        /// 类目属性缓存的有效期
        /// </summary>
        private static readonly TimeSpan AttributeCacheAge = TimeSpan.FromDays(7);

        private ProductCategoryQmApi(OnlineShop shop)
        {
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public static IProductCategory2API CreaceInstance(OnlineShop shop)
        {
            // The null check comes before the lock, so a null shop never reaches the dictionary.
            if (shop == null)
                throw new ArgumentNullException("shop");
            lock (_instances)
            {
                ProductCategoryQmApi instance;
                // A cached instance is reused only while its shop compares equal to the passed one
                // under !=; a different OnlineShop object for the same ShopId replaces the entry,
                // and later calls go out with the newer shop.
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance.CurrentShop != shop)
                    _instances[shop.ShopId] = instance = new ProductCategoryQmApi(shop);
                return instance;
            }
        }

        /// <summary>
        /// Reads the token's "names" member into a language-to-text map. The object {"en":"Phones"}
        /// and the string "{\"en\":\"Phones\"}" both give one entry, en → Phones. A null token, a
        /// missing member or any other JSON type gives an empty map rather than null.
        /// </summary>
        private static Dictionary<string, string> Names(JToken token)
        {
            var names = new Dictionary<string, string>();
            JToken value = token == null ? null : token["names"];
            // 名称是 {"zh":..,"en":..}，有的接口给它的 JSON 文本
            if (value != null && value.Type == JTokenType.String)
                value = JObject.Parse(value.ToString());
            if (value is JObject)
            {
                foreach (var item in (JObject)value)
                    names[item.Key] = item.Value.ToString();
            }
            return names;
        }

        /// <summary>
        /// Maps the fields common to every category reply; ParentCategoryId is left for callers
        /// that know it, as GetCategoryTreeListById does.
        /// </summary>
        private static AliProductCategory ToCategory(JToken token)
        {
            return new AliProductCategory
            {
                ID = Long(token, "id"),
                Level = Int(token, "level"),
                Isleaf = Bool(token, "isleaf"),
                Features = Str(token, "features"),
                Names = Names(token),
            };
        }

        public AliProductCategory[] GetCategoryTreeListById(bool isPost, long cateId)
        {
            JObject json = CallAli(CurrentShop, "api.getChildrenPostCategoryById", Params("cateId", cateId));
            // Each child gets cateId as its ParentCategoryId, so with cateId 0 the first-level
            // categories get parent 0.
            return Items(json, "aeopPostCategoryList").Select(c =>
            {
                var category = ToCategory(c);
                category.ParentCategoryId = cateId;
                return category;
            }).ToArray();
        }

        public AliProductCategory GetPostCategoryById(long cateId)
        {
            JObject json = CallAli(CurrentShop, "api.getPostCategoryById", Params("cateId", cateId));
            // Only the first item of the list is returned; an empty list gives null.
            return Items(json, "aeopPostCategoryList").Select(ToCategory).FirstOrDefault();
        }

        public AliProductAttribute2[] GetChildAttributesResultByPostCateIdAndPath(long cateId, List<KeyValuePair<long, long>> parentAttrValueList = null, bool isRefresh = false, bool IsOverdue = true)
        {
            // Only a request without parent values is cacheable, because the file path depends on
            // cateId alone and could not tell two parent paths apart.
            bool cached = parentAttrValueList == null || parentAttrValueList.Count == 0;
            // The path comes from GetCategoryAttributeFile on a throwaway category holding only
            // the id.
            string file = new AliProductCategory { ID = cateId }.GetCategoryAttributeFile(CurrentShop);
            JObject json = null;
            // With IsOverdue false a file of any age is read. isRefresh skips the read, but the
            // fresh reply is still written below, which replaces the old file.
            if (cached && !isRefresh && File.Exists(file) && (!IsOverdue || DateTime.Now - File.GetLastWriteTime(file) < AttributeCacheAge))
                json = JObject.Parse(File.ReadAllText(file));
            if (json == null)
            {
                // Parent values go as key=value pairs joined by semicolons, so
                // [(200,350),(14,771)] becomes "200=350;14=771"; in the cacheable case the
                // parameter is null.
                json = CallAli(CurrentShop, "api.getChildAttributesResultByPostCateIdAndPath", Params("cateId", cateId,
                    "parentAttrvalueList", cached ? null : string.Join(";", parentAttrValueList.Select(p => p.Key + "=" + p.Value))));
                if (cached)
                {
                    // WriteAllText does not create folders, so the folder is made first; the
                    // compact text written here is what the read branch parses next time.
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, json.ToString(Newtonsoft.Json.Formatting.None));
                }
            }
            // Both branches end here, so cached and fresh replies map the same way.
            return Items(json, "attributes").Select(ToAttribute).ToArray();
        }

        /// <summary>
        /// 按展示方式建属性：SKU 属性、列表、多选、输入、区间……
        /// </summary>
        private static AliProductAttribute2 ToAttribute(JToken token)
        {
            long id = Long(token, "id");
            var names = new AliNames2(Names(token));
            var showType = Enum(token, "attributeShowTypeValue", AliProductAttributeShowTypes.other);
            string inputType = Str(token, "inputType");
            // visible is true when the member is absent; when present, it follows the flag.
            bool key = Bool(token, "keyAttribute"), required = Bool(token, "required"), visible = token["visible"] == null || Bool(token, "visible");
            // Values are read for every attribute but are passed on only to the SKU, list,
            // check-box, group and car-cascade kinds.
            List<AliProductAttributeValue2> values = Items(token, "values").Select(v => new AliProductAttributeValue2(Long(v, "id"), new AliNames2(Names(v)))).ToList();
            // The SKU flag is checked before showType, so an SKU attribute becomes
            // AliProductAttribute2ForSku whatever its show type, and its units are never read.
            if (Bool(token, "sku"))
                return new AliProductAttribute2ForSku(id, names, showType, inputType, key, required, visible, values,
                    Int(token, "spec"), Bool(token, "customizedName"), Bool(token, "customizedPic"), Str(token, "skuStyleValue"));
            // A unit may be a bare string or an object with unitName; either way it becomes an
            // AliProductAttributeUnit2 with that name. Units go only to the input and interval
            // kinds.
            List<AliProductAttributeUnit2> units = Items(token, "units").Select(u => new AliProductAttributeUnit2(u.Type == JTokenType.String ? u.ToString() : Str(u, "unitName"))).ToList();
            switch (showType)
            {
                case AliProductAttributeShowTypes.list_box:
                    return new AliProductAttribute2ForListBox(id, names, showType, inputType, key, required, visible, values, Bool(token, "supportEnumInput"));
                case AliProductAttributeShowTypes.check_box:
                    return new AliProductAttribute2ForCheckBox(id, names, showType, inputType, key, required, visible, values);
                case AliProductAttributeShowTypes.group_table:
                    return new AliProductAttribute2ForGroupTable(id, names, showType, inputType, key, required, visible, values);
                case AliProductAttributeShowTypes.group_item:
                    return new AliProductAttribute2ForGroupItem(id, names, showType, inputType, key, required, visible, values);
                case AliProductAttributeShowTypes.input:
                case AliProductAttributeShowTypes.input_int:
                case AliProductAttributeShowTypes.input_string:
                    return new AliProductAttribute2ForInput(id, names, showType, inputType, key, required, visible, units);
                case AliProductAttributeShowTypes.interval:
                    return new AliProductAttribute2ForInterval(id, names, showType, inputType, key, required, visible, units);
                case AliProductAttributeShowTypes.car_cascade:
                    return new AliProductAttribute2Button(id, names, showType, inputType, key, required, visible, values);
                // Any show type not listed, including the other fallback given to Enum, keeps only
                // the common fields, with neither values nor units.
                default:
                    return new AliProductAttribute2ForUnknown(id, names, showType, inputType, key, required, visible);
            }
        }

        public CategoryQualification[] CategoryQualificationsList(long cateId)
        {
            JObject json = CallAli(CurrentShop, "aliexpress.category.qualifications.list", Params("category_id", cateId));
            // Each qualification maps one to one, and text is passed to Enum as the fallback type.
            return Items(json, "qualifications").Select(q => new CategoryQualification
            {
                Key = Str(q, "key"),
                Label = Str(q, "label"),
                Tips = Str(q, "tips"),
                Required = Bool(q, "required"),
                Type = Enum(q, "type", CategoryQualificationsType.text),
            }).ToArray();
        }

        public ProductMsrEuInfo GetMsrEuInfos(long cateId, bool isRefresh)
        {
            // Support and the persons list both come from the same reply; each person keeps its
            // msr_eu_id and name.
            JObject json = CallAli(CurrentShop, "aliexpress.category.eu.responsible.persons.list", Params("category_id", cateId));
            return new ProductMsrEuInfo(cateId)
            {
                Support = Bool(json, "support"),
                MsrEuInfos = Items(json, "persons").Select(p => new MsrEuInfo { MsrEuId = Long(p, "msr_eu_id"), Name = Str(p, "name") }).ToList(),
            };
        }

        public List<AliProductCategory> CategoryForecast(string subject, string imageUrl)
        {
            // Predicts categories from a product title and an image URL. Results map through
            // ToCategory, so ParentCategoryId stays unset.
            JObject json = CallAli(CurrentShop, "aliexpress.category.tree.forecast", Params("subject", subject, "image_url", imageUrl));
            return Items(json, "categories").Select(ToCategory).ToList();
        }

        public ReadOnlyCollection<CarCascadeData> CarmodelFindListByProductId(long productId)
        {
            JObject json = CallAli(CurrentShop, "aliexpress.carmodel.findlistbyproductid", Params("product_id", productId));
            // Each car_models entry is deserialized straight into CarCascadeData by Newtonsoft's
            // ToObject, so field matching follows that type's JSON mapping; the list is then
            // wrapped read-only.
            return new ReadOnlyCollection<CarCascadeData>(Items(json, "car_models").Select(c => c.ToObject<CarCascadeData>()).ToList());
        }

        public bool CarmodelUpdateProductCarInfo(long? productId, string[] addAfIds, string[] deleteAfIds)
        {
            // Ids are joined with commas, so ["11","12"] becomes "11,12"; a null array becomes a
            // null parameter, while an empty array becomes an empty string.
            JObject json = CallAli(CurrentShop, "aliexpress.carmodel.updateproductcarinfo", Params("product_id", productId,
                "add_af_ids", addAfIds == null ? null : string.Join(",", addAfIds),
                "delete_af_ids", deleteAfIds == null ? null : string.Join(",", deleteAfIds)));
            return Bool(json, "success");
        }
    }
}
