using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in for the AliExpress product-edit and photo-bank calls 021 Product/ImageBLL make through
    /// JSON.GTA.Ali.API (ProductQmApi.Edit, ImageQmAPI): pictures kept in Shop.Photos, edits applied to
    /// the shop's products.
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            /// <summary>
            /// Photo bank capacity in bytes (shops.json "photoCapacity").
            /// </summary>
            public long PhotoCapacity = 2L * 1024 * 1024 * 1024;

            /// <summary>
            /// Size charts ({categoryId, sizeChartId, name, modelName, default}; shops.json "sizeCharts").
            /// </summary>
            public readonly List<JObject> SizeCharts = new List<JObject>();
        }

        private void AddProductEditRoutes()
        {
            _routes["api.uploadImage"] = UploadPhoto;
            _routes["api.uploadTempImage"] = (shop, parameters) => new JObject { { "url", "https://ae01.alicdn.com/kf/temp/" + Md5(Convert.FromBase64String(Get(parameters, "fileData") ?? string.Empty)) + Extension(Get(parameters, "srcFileName")) } };
            _routes["api.getPhotoBankInfo"] = (shop, parameters) => new JObject { { "capacity", shop.PhotoCapacity }, { "useage", shop.Photos.Sum(p => (long?)p["file_size"] ?? 0L) } };
            _routes["api.queryPhotoBankImageByPaths"] = (shop, parameters) =>
            {
                var paths = (Get(parameters, "paths") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                return new JObject { { "paths", new JArray(paths.Where(path => shop.Photos.Any(p => (string)p["url"] == path))) } };
            };
            _routes["api.delUnUsePhoto"] = DeletePhoto;
            _routes["api.findAeProductStatusById"] = (shop, parameters) => new JObject { { "status", (string)Product(shop, parameters)["status"] ?? (string)Product(shop, parameters)["productStatusType"] } };
            _routes["api.setGroups"] = (shop, parameters) =>
            {
                JObject product = Product(shop, parameters);
                var ids = (Get(parameters, "groupIds") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
                product["groupIds"] = new JArray(ids);
                if (ids.Length > 0)
                    product["groupId"] = ids[0];
                return new JObject { { "groupIds", new JArray(ids) } };
            };
            _routes["api.editSimpleProductFiled"] = (shop, parameters) =>
            {
                Product(shop, parameters)[Get(parameters, "fiedName")] = Get(parameters, "fiedvalue");
                return new JObject { { "success", true } };
            };
            _routes["api.editProductSizeChart"] = (shop, parameters) =>
            {
                Product(shop, parameters)["sizechartId"] = Long(parameters, "sizeChartId");
                return new JObject { { "success", true } };
            };
            _routes["api.getSizeChartInfoByCategoryId"] = (shop, parameters) => new JObject
            {
                { "sizeCharts", new JArray(shop.SizeCharts.Where(s => (long?)s["categoryId"] == Long(parameters, "categoryId")).Select(s => s.DeepClone())) },
            };
            _routes["api.editMutilpleSkuStocks"] = (shop, parameters) => EditSkus(shop, parameters, JArray.Parse(Get(parameters, "skuStocks") ?? "[]"), "ipmSkuStock");
            _routes["api.editSingleSkuPrice"] = (shop, parameters) => EditSkus(shop, parameters, new JArray(JObject.Parse(Get(parameters, "sku") ?? "{}")), "skuPrice");
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
        }

        private static string Extension(string fileName)
        {
            string extension = System.IO.Path.GetExtension(fileName ?? string.Empty);
            return string.IsNullOrEmpty(extension) ? ".jpg" : extension;
        }

        private static JObject Product(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "productId");
            JObject product = Find(shop.Products, "productId", productId);
            if (product == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            return product;
        }

        /// <summary>
        /// A picture into the photo bank: the same content twice is a duplicate, past the capacity the bank is full.
        /// </summary>
        private JObject UploadPhoto(Shop shop, Dictionary<string, string> parameters)
        {
            byte[] data = Convert.FromBase64String(Get(parameters, "imageBytes") ?? string.Empty);
            string hash = Md5(data);
            string fileName = Get(parameters, "fileName") ?? "image.jpg";
            long used = shop.Photos.Sum(p => (long?)p["file_size"] ?? 0L);
            var answer = new JObject { { "photobankTotalSize", shop.PhotoCapacity }, { "photobankUsedSize", used } };
            JObject same = shop.Photos.FirstOrDefault(p => (string)p["md5"] == hash);
            if (same != null)
            {
                answer["status"] = "DUPLICATE";
                answer["photobankUrl"] = same["url"];
            }
            else if (used + data.Length > shop.PhotoCapacity)
                answer["status"] = "NOCAPACITY";
            else
            {
                long id = Interlocked.Increment(ref _nextId);
                var photo = new JObject
                {
                    { "iid", id }, { "display_name", System.IO.Path.GetFileNameWithoutExtension(fileName) },
                    { "url", "https://ae01.alicdn.com/kf/" + hash + Extension(fileName) }, { "group_id", Get(parameters, "groupId") },
                    { "width", 0 }, { "height", 0 }, { "reference_count", 0 }, { "file_size", data.Length }, { "md5", hash },
                };
                shop.Photos.Add(photo);
                answer["status"] = "SUCCESS";
                answer["photobankUrl"] = photo["url"];
                answer["photobankUsedSize"] = used + data.Length;
            }
            return answer;
        }

        /// <summary>
        /// Only a picture no product uses can be deleted.
        /// </summary>
        private static JObject DeletePhoto(Shop shop, Dictionary<string, string> parameters)
        {
            long id = Long(parameters, "imageRepositoryId");
            JObject photo = shop.Photos.FirstOrDefault(p => (long?)p["iid"] == id);
            if (photo == null)
                throw new ApiError("isv.image-not-found", "image " + id + " not found");
            if (((long?)photo["reference_count"] ?? 0L) > 0)
                throw new ApiError("isv.image-in-use", "image " + id + " is used by products");
            shop.Photos.Remove(photo);
            return new JObject { { "success", true } };
        }

        /// <summary>
        /// The product's SKUs (matched by skuCode) take the given field from each sent SKU.
        /// </summary>
        private static JObject EditSkus(Shop shop, Dictionary<string, string> parameters, JArray skus, string field)
        {
            JObject product = Product(shop, parameters);
            var productSkus = product["aeopAeProductSKUs"] as JArray ?? new JArray();
            foreach (JObject sku in skus.OfType<JObject>())
            {
                JObject target = productSkus.OfType<JObject>().FirstOrDefault(s => (string)s["skuCode"] == (string)sku["skuCode"]);
                if (target == null)
                    throw new ApiError("isv.sku-not-found", "sku " + (string)sku["skuCode"] + " not found");
                target[field] = sku[field];
            }
            return new JObject { { "success", true } };
        }
    }
}
