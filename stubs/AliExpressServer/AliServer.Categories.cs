using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in answers for the AliExpress category calls (part of the AliExpress gateway stand-in):
    /// the post categories a shop may publish under and each leaf category's attributes.
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            /// <summary>
            /// Post categories ({id, parentId, level, isleaf, names:{zh,en}, features, qualifications}); parentId 0 is a first-level category.
            /// </summary>
            public readonly List<JObject> Categories = new List<JObject>();

            /// <summary>
            /// Category attributes by category id (each as api.getChildAttributesResultByPostCateIdAndPath answers it).
            /// </summary>
            public readonly Dictionary<long, JArray> Attributes = new Dictionary<long, JArray>();

            /// <summary>
            /// Product detail modules ({id, name, type: relation|custom, status: tbd|auditing|approved, moduleContents, displayContent}).
            /// </summary>
            public readonly List<JObject> DetailModules = new List<JObject>();

            /// <summary>
            /// Freight templates ({templateId, templateName, default}).
            /// </summary>
            public readonly List<JObject> FreightTemplates = new List<JObject>();

            /// <summary>
            /// Cainiao logistics announcements ({anouncement_id, title, content, uri, create_datetime}).
            /// </summary>
            public readonly List<JObject> Announcements = new List<JObject>();
        }

        private void AddProductRoutes()
        {
            _routes["api.getChildrenPostCategoryById"] = GetChildrenPostCategory;
            _routes["api.getPostCategoryById"] = GetPostCategory;
            _routes["api.getChildAttributesResultByPostCateIdAndPath"] = GetCategoryAttributes;
            _routes["api.findAeProductDetailModuleListByQurey"] = FindDetailModules;
            _routes["aliexpress.logistics.redefining.getlogisticsannouncement"] = (shop, parameters) =>
                new JObject { { "result_success", true }, { "result_list", new JArray(shop.Announcements.Select(a => a.DeepClone())) } };
            _routes["api.listFreightTemplate"] = (shop, parameters) =>
                new JObject { { "success", true }, { "aeopFreightTemplateDTOList", new JArray(shop.FreightTemplates.Select(t => t.DeepClone())) } };
            // a category's qualifications: its "qualifications" ({key, label, tips, required, type: image|text})
            _routes["aliexpress.category.qualifications.list"] = (shop, parameters) =>
                new JObject { { "qualifications", (Find(shop.Categories, "id", Long(parameters, "category_id"))?["qualifications"] ?? new JArray()).DeepClone() } };
            AddProductEditRoutes();
            AddCarModelRoutes();
        }

        /// <summary>
        /// shops.json may hold "categories" (as Shop.Categories), "attributes" ({"categoryId":[...]}) "detailModules", "freightTemplates", "announcements", "sizeCharts", "carModels" and "photoCapacity".
        /// </summary>
        private static void LoadProductData(Shop shop, JToken item)
        {
            shop.Announcements.AddRange((item["announcements"] as JArray ?? new JArray()).OfType<JObject>());
            shop.FreightTemplates.AddRange((item["freightTemplates"] as JArray ?? new JArray()).OfType<JObject>());
            shop.DetailModules.AddRange((item["detailModules"] as JArray ?? new JArray()).OfType<JObject>());
            shop.Categories.AddRange((item["categories"] as JArray ?? new JArray()).OfType<JObject>());
            shop.SizeCharts.AddRange((item["sizeCharts"] as JArray ?? new JArray()).OfType<JObject>());
            shop.CarModels.AddRange((item["carModels"] as JArray ?? new JArray()).OfType<JObject>());
            if (item["photoCapacity"] != null)
                shop.PhotoCapacity = (long)item["photoCapacity"];
            foreach (var attributes in (item["attributes"] as JObject ?? new JObject()).Properties())
                shop.Attributes[long.Parse(attributes.Name)] = attributes.Value as JArray ?? new JArray();
        }

        public void AddCategory(string session, JObject category)
        {
            lock (_sync)
                GetShop(session).Categories.Add(category);
        }

        public void SetAttributes(string session, long categoryId, JArray attributes)
        {
            lock (_sync)
                GetShop(session).Attributes[categoryId] = attributes;
        }

        private static JObject CategoryAnswer(JObject category)
        {
            var answer = (JObject)category.DeepClone();
            answer.Remove("parentId");
            return answer;
        }

        private JObject GetChildrenPostCategory(Shop shop, Dictionary<string, string> parameters)
        {
            long cateId = Long(parameters, "cateId");
            if (cateId != 0 && Find(shop.Categories, "id", cateId) == null)
                throw new ApiError("isv.category-not-found", "category " + cateId + " not found");
            var children = shop.Categories.Where(c => (long?)c["parentId"] == cateId).Select(CategoryAnswer);
            return new JObject { { "success", true }, { "aeopPostCategoryList", new JArray(children) } };
        }

        private JObject GetPostCategory(Shop shop, Dictionary<string, string> parameters)
        {
            long cateId = Long(parameters, "cateId");
            JObject category = Find(shop.Categories, "id", cateId);
            if (category == null)
                throw new ApiError("isv.category-not-found", "category " + cateId + " not found");
            return new JObject { { "success", true }, { "aeopPostCategoryList", new JArray(CategoryAnswer(category)) } };
        }

        /// <summary>
        /// Only a leaf category has attributes; one the server holds none for answers an empty list.
        /// </summary>
        private JObject GetCategoryAttributes(Shop shop, Dictionary<string, string> parameters)
        {
            long cateId = Long(parameters, "cateId");
            JObject category = Find(shop.Categories, "id", cateId);
            if (category == null || !(bool)(category["isleaf"] ?? false))
                throw new ApiError("isv.category-not-leaf", "category " + cateId + " is not a leaf category");
            JArray attributes;
            if (!shop.Attributes.TryGetValue(cateId, out attributes))
                attributes = new JArray();
            return new JObject { { "success", true }, { "attributes", attributes.DeepClone() } };
        }

        /// <summary>
        /// One page (pageIndex from 1, pageSize) of the shop's detail modules in the status asked for (all when none is given).
        /// </summary>
        private JObject FindDetailModules(Shop shop, Dictionary<string, string> parameters)
        {
            string status = Get(parameters, "moduleStatus");
            int pageIndex = (int)System.Math.Max(1, Long(parameters, "pageIndex"));
            int pageSize = (int)(Long(parameters, "pageSize") > 0 ? Long(parameters, "pageSize") : 20);
            var modules = shop.DetailModules.Where(m => string.IsNullOrEmpty(status) || (string)m["status"] == status).ToList();
            return new JObject
            {
                { "success", true },
                { "totalItem", modules.Count },
                { "aeopDetailModuleList", new JArray(modules.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(m => m.DeepClone())) },
            };
        }
    }
}
