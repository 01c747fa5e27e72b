/*
 * Reads the freight templates of one shop from the remote API and maps each one to an
 * AliFreightTemplate with its ID, default flag and name. The shop passed to the constructor
 * supplies the access token for the request. The Authorize and AutoLogin("CurrentShop") attributes
 * are tied to that shop through the ContextBoundObject base class.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ali.AliAPI
{
    [Authorize]
    public class FreightTemplate : ContextBoundObject, IAli.IFreightTemplateAPI, IAli.IBaseAliAPI
    {
        public FreightTemplate(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取运费模板列表
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public IList<AliFreightTemplate> GetAll()
        {
            // CurrentShop must be set, because its access token signs the system parameters for
            // the "api.listFreightTemplate" call.
            var sysParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            string url = SmtApiHelper.GenApiUri("api.listFreightTemplate", sysParams);
            try
            {
                string response = WebHelper.DownloadString(url);
                var jResponse = JsonConvert.DeserializeObject(response) as JObject;

                var jTemplates = jResponse["aeopFreightTemplateDTOList"] as JArray;

                var templates = new List<AliFreightTemplate>();
                // Each entry must have templateId, default and templateName. The values are parsed
                // from their text, so an ID of "123" becomes 123L and "True" becomes true.
                foreach (JToken jTemplate in jTemplates)
                {
                    var item = new AliFreightTemplate();
                    item.ID = System.Convert.ToInt64(jTemplate["templateId"].ToString());
                    item.IsDefault = bool.Parse(jTemplate["default"].ToString());
                    item.Name = jTemplate["templateName"].ToString();
                    templates.Add(item);
                }

                return templates;
            }
            catch (RequestWebException exp)
            {
                // A RequestWebException with no Description is rethrown unchanged. Otherwise it is
                // wrapped in an ApiException together with the request URL and
                // APIErrorHander.ParseException.
                if (string.IsNullOrEmpty(exp.Description)) throw;
                throw new ApiException(exp.Description, exp, APIErrorHander.ParseException, url, null);
            }
        }

        /// <summary>
        /// This is set only by the constructor. GetAll and the AutoLogin attribute both use it.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }
    }
}
