/*
 * Lists a shop's AliExpress service (promise) templates through the gateway call in QmApiBase.
 * Each entry of the answer's templateList becomes an AliPromiseTemplate that carries only its id
 * and name.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通服务模板接口
    /// </summary>
    public interface IPromiseTemplateAPI
    {
        /// <summary>
        /// 店铺的全部服务模板
        /// </summary>
        IList<AliPromiseTemplate> GetPromiseTemplates();
    }

    public class PromiseTemplateQmApi : QmApiBase, IPromiseTemplateAPI
    {
        private readonly OnlineShop _shop;

        private PromiseTemplateQmApi(OnlineShop shop)
        {
            _shop = shop;
        }

        /// <summary>
        /// Each call builds a new instance bound to the given shop; nothing is cached between
        /// calls.
        /// </summary>
        public static IPromiseTemplateAPI Current(OnlineShop shop)
        {
            return new PromiseTemplateQmApi(shop);
        }

        public IList<AliPromiseTemplate> GetPromiseTemplates()
        {
            JObject json;
            try
            {
                // templateId -1：全部模板
                json = Call(_shop, "api.queryPromiseTemplateById", Params("templateId", -1));
            }
            catch (ApiException ex)
            {
                throw new AliApiException("api.queryPromiseTemplateById", string.Empty, ex.Message);
            }
            // A missing or non-array templateList gives an empty list, and an id that does not
            // parse as a number becomes 0.
            return Items(json, "templateList").Select(t => new AliPromiseTemplate { OnineID = Long(t, "id"), Name = Str(t, "name") }).ToList();
        }
    }
}
