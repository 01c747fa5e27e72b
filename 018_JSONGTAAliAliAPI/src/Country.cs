/*
 * Requests the country list with an HTTP GET to the URL from CommonData, parses the JSON reply and
 * turns each entry of its "countries" array into an AliCountry holding a code and full name.
 */
using System.Collections.Generic;
using System.Net;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// 国家相关API
    /// </summary>
    public class Country : ICountryAPI
    {
        #region 获取国家列表

        /// <summary>
        /// 获取国家列表
        /// </summary>
        public IList<AliCountry> Get()
        {

            // The using block disposes the response once the body has been read and mapped.
            using (WebResponse myResponse = RequestHelper.CreateGetHttpResponse(CommonData.GetCountryUrl()))
            {
                string json = RequestHelper.GetResponseString(myResponse);
                var o = JsonConvert.DeserializeObject(json) as JObject;

                // If the reply has no "countries" array, ss is null and the loop below throws.
                JArray ss = o["countries"] as JArray;
                IList<AliCountry> countrys = new List<AliCountry>();
                foreach (var c in ss)
                {
                    AliCountry country = new AliCountry();
                    // Each entry keeps its code under "c" and its name under "n", for example
                    // {"c":"CN","n":"China"}.
                    country.Code = c["c"].ToString();
                    country.FullName = c["n"].ToString();
                    countrys.Add(country);
                }

                return countrys;
            }
        }
        #endregion
    }
}
