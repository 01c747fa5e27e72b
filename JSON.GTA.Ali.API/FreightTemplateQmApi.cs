/*
 * Lists every freight template of a shop as an id, a name and a default flag. Current builds a new
 * instance bound to the shop on each call, and GetAll makes one api.listFreightTemplate call.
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
    /// 速卖通运费模板接口
    /// </summary>
    public interface IFreightTemplateAPI
    {
        /// <summary>
        /// 店铺的全部运费模板
        /// </summary>
        IList<AliFreightTemplate> GetAll();
    }

    public class FreightTemplateQmApi : QmApiBase, IFreightTemplateAPI
    {
        private readonly OnlineShop _shop;

        private FreightTemplateQmApi(OnlineShop shop)
        {
            _shop = shop;
        }

        public static IFreightTemplateAPI Current(OnlineShop shop)
        {
            return new FreightTemplateQmApi(shop);
        }

        public IList<AliFreightTemplate> GetAll()
        {
            JObject json;
            try
            {
                json = Call(_shop, "api.listFreightTemplate", Params());
            }
            catch (ApiException ex)
            {
                // Only ApiException is rewrapped, as an AliApiException that carries the method
                // name and the original message; the inner exception is not kept. Other exceptions
                // pass through as they are.
                throw new AliApiException("api.listFreightTemplate", string.Empty, ex.Message);
            }
            return Items(json, "aeopFreightTemplateDTOList").Select(t => new AliFreightTemplate
            {
                ID = Long(t, "templateId"),
                Name = Str(t, "templateName"),
                IsDefault = Bool(t, "default"),
            }).ToList();
        }
    }
}
