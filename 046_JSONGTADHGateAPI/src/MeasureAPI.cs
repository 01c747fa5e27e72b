/*
 * Fetches the platform's measurement units for the current shop. It sends a GET for
 * dh.base.measures.get version 1.0 through Helper.AccessApi, which throws unless the reply is OK,
 * then maps each entry of the reply's array to a DHMeasure in the reply's order.
 */
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using Newtonsoft.Json.Linq;
using System;


namespace JSON.GTA.DHGate.API
{
    [Authorize]
    public class MeasureAPI : ContextBoundObject, IAPI.IMeasureAPI
    {
        /// <summary>  
        ///  构造函数.  
        /// </summary>    
        /// <param name="currentShop">当前店铺.</param>  
        public MeasureAPI(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }


        /// <summary>
        /// 获取计量单位列表
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public DHMeasure[] GetMeasureList()
        {
            var result = Helper.AccessApi(Helper.CreateSystemDatas("dh.base.measures.get", "1.0", CurrentShop.AccessToken));

            // The reply's array is read under the key meauserList exactly as spelled here.
            var countryList = result.Value<JArray>("meauserList");
            DHMeasure[] response = new DHMeasure[countryList.Count];
            for (int i = 0; i < response.Length; i++)
            {
                response[i] = new DHMeasure();
                response[i].CName = countryList[i].Value<string>("cname");
                response[i].Description = countryList[i].Value<string>("description");
                // Convert.ToInt64 turns a missing measureid (null) into 0 and throws
                // FormatException on non-numeric text; every other field stays a string.
                response[i].MeasureId = Convert.ToInt64(countryList[i].Value<string>("measureid"));
                response[i].Name = countryList[i].Value<string>("name");
                response[i].Plural = countryList[i].Value<string>("plural");
                response[i].ShortName = countryList[i].Value<string>("shortname");
                response[i].Valid = countryList[i].Value<string>("valid");
            }
            return response;

        }
    }
}
