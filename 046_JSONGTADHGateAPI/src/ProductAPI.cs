/*
 * Reads product data for one shop. GetProduct requests a product by item code, takes its package
 * gross weight, then calls GetProductCategory, which makes a second request to resolve the
 * category's names. Both calls use CurrentShop's access token and return null when the expected
 * key is missing or null.
 */
using JSON.GTA.Entity;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Ext;
using JSON.GTA.Security.AutoLogin;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Exceptions;

namespace JSON.GTA.DHGate.API
{
    [AuthorizeAttribute]
    public class ProductAPI : System.ContextBoundObject, IAPI.IProductAPI
    {
        # region Construct
        public ProductAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }
        # endregion Construct

        [AutoLoginAttribute("CurrentShop")]
        public DHProduct GetProduct(long productId)
        {
            var datas = Helper.CreateSystemDatas("dh.product.get", "1.1", CurrentShop.AccessToken);
            datas.Add("itemcode", productId.ToString());

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            JToken jToken = null;
            if (json.TryGetValue("product", out jToken) && jToken != null)
            {
                // Only Weight and Category are set, and the other DHProduct members keep their
                // defaults.
                var result = new DHProduct();

                // If prodPackage is absent, ppToken is null and reading grossWeight throws.
                var ppToken = jToken.Value<JObject>("prodPackage");
                result.Weight = ppToken.Value<double>("grossWeight");

                // Each product lookup costs a second request for its category, and a null category
                // result is stored as it is.
                result.Category = GetProductCategory(jToken.Value<string>("catePubId"));
                return result;
            }
            else
                return null;
        }

        /// <summary>
        /// 获取商品分类
        /// </summary>
        [AutoLoginAttribute("CurrentShop")]
        private DHProductCategory GetProductCategory(string catepubid)
        {
            var datas = Helper.CreateSystemDatas("dh.category.get", "1.0", CurrentShop.AccessToken);
            datas.Add("catepubid", catepubid);

            var json = Helper.AccessApi(datas, HttpMethod.Get);

            JToken jToken = null;
            if (json.TryGetValue("categoryPublish", out jToken) && jToken != null)
            {
                var result = new DHProductCategory
                {
                    Name = jToken.Value<string>("pubName"),
                    NameCN = jToken.Value<string>("pubNameCn"),
                };
                return result;
            }
            else
                return null;
        }

    }
}
