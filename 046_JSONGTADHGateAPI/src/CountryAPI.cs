/*
 * Fetches the platform's country list for the current shop and turns it into DHCountry objects.
 * GetCountryList builds the common parameters with the shop's access token and calls
 * dh.base.countrys.get version 1.0 as a GET through Helper.AccessApi. It then copies each entry of
 * the reply's countryList array into a new DHCountry, keeping the reply's order.
 */
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using Newtonsoft.Json.Linq;
using System;


namespace JSON.GTA.DHGate.API
{
    [Authorize]
    public class CountryAPI : ContextBoundObject, IAPI.ICountrysAPI
    {
        /// <summary>  
        ///  构造函数.  
        /// </summary>    
        /// <param name="currentShop">当前店铺.</param>  
        public CountryAPI(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }


        /// <summary>
        /// 获取国家列表
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public DHCountry[] GetCountryList()
        {
            // Helper.AccessApi throws on any reply whose message is not OK, so the mapping below
            // only ever sees a successful reply.
            var result = Helper.AccessApi(Helper.CreateSystemDatas("dh.base.countrys.get", "1.0", CurrentShop.AccessToken));

            var countryList = result.Value<JArray>("countryList");
            DHCountry[] response = new DHCountry[countryList.Count];
            for (int i = 0; i < response.Length; i++)
            {
                response[i] = new DHCountry();
                // Every field is copied as the string the reply gives, vaild included, with no
                // conversion; a key missing from an entry leaves that property null.
                response[i].Area = countryList[i].Value<string>("area");
                response[i].CallingCode = countryList[i].Value<string>("callingcode");
                response[i].ChinaArea = countryList[i].Value<string>("chinaarea");
                response[i].CountryCode = countryList[i].Value<string>("countrycode");
                response[i].CountryId = countryList[i].Value<string>("countryid");
                response[i].Currency = countryList[i].Value<string>("currency");
                response[i].Description = countryList[i].Value<string>("description");
                response[i].Name = countryList[i].Value<string>("name");
                response[i].SortValue = countryList[i].Value<string>("sortvalue");
                response[i].Vaild = countryList[i].Value<string>("vaild");
            }
            return response;

        }
        
    }
}
