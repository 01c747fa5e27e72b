/*
 * Answers the two car-model calls from in-memory shop state. A product's "carModelAfids" array
 * names its fitments, and lookups return deep copies of the matching shop car models. Updates
 * check that each added afid exists before merging it, then drop the afids marked for deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in answers for the AliExpress car-model (vehicle fitment) calls (part of the AliExpress gateway
    /// stand-in): the fitments a product carries, added and removed by their afid from the shop's car models.
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            /// <summary>
            /// Car models ({afid, country, make, model, year, trim, engine, carType}); a product keeps the afids it fits in "carModelAfids".
            /// </summary>
            public readonly List<JObject> CarModels = new List<JObject>();
        }

        private void AddCarModelRoutes()
        {
            _routes["aliexpress.carmodel.findlistbyproductid"] = (shop, parameters) =>
            {
                var afids = CarModelAfids(CarProduct(shop, parameters));
                return new JObject { { "car_models", new JArray(shop.CarModels.Where(c => afids.Contains((string)c["afid"])).Select(c => c.DeepClone())) } };
            };
            _routes["aliexpress.carmodel.updateproductcarinfo"] = UpdateProductCarInfo;
        }

        public void AddCarModel(string session, JObject carModel)
        {
            lock (_sync)
                GetShop(session).CarModels.Add(carModel);
        }

        private static JObject CarProduct(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "product_id");
            JObject product = Find(shop.Products, "productId", productId);
            if (product == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            return product;
        }

        private static List<string> CarModelAfids(JObject product)
        {
            return (product["carModelAfids"] as JArray ?? new JArray()).Select(a => (string)a).ToList();
        }

        private static string[] AfidList(Dictionary<string, string> parameters, string name)
        {
            return (Get(parameters, name) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private JObject UpdateProductCarInfo(Shop shop, Dictionary<string, string> parameters)
        {
            JObject product = CarProduct(shop, parameters);
            var afids = CarModelAfids(product);
            foreach (string afid in AfidList(parameters, "add_af_ids"))
            {
                if (!shop.CarModels.Any(c => (string)c["afid"] == afid))
                    throw new ApiError("isv.carmodel-not-found", "car model " + afid + " not found");
                if (!afids.Contains(afid))
                    afids.Add(afid);
            }
            afids.RemoveAll(AfidList(parameters, "delete_af_ids").Contains);
            product["carModelAfids"] = new JArray(afids);
            return new JObject { { "success", true } };
        }
    }
}
