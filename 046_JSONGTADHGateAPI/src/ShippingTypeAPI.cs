/*
 * Fetches the shipping types offered for the shop's account and maps each entry to its id, name
 * and description.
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
    public class ShippingTypeAPI : System.ContextBoundObject, IAPI.IShippingTypeAPI
    {
        #region Construct
        public ShippingTypeAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        #endregion Construct

        [AutoLoginAttribute("CurrentShop")]
        public DHShippingType[] GetShippingTypeList()
        {
            var datas = Helper.CreateSystemDatas("dh.shipping.typelist", "2.0", CurrentShop.AccessToken);

            var json = Helper.AccessApi(datas, HttpMethod.Get);

            // Any failure while reading the list, including a missing shippingTypeList key,
            // becomes the generic ApiException. Failures inside Helper.AccessApi happen before the
            // try and are not converted.
            try
            {
                var shippingTypeList = json.Value<JArray>("shippingTypeList");
                var result = new DHShippingType[shippingTypeList.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new DHShippingType();
                    result[i].Description = shippingTypeList[i].Value<string>("description");
                    result[i].Name = shippingTypeList[i].Value<string>("name");
                    result[i].ShippingTypeId = shippingTypeList[i].Value<string>("shippingTypeId");
                }
                return result;
            }
            catch
            {
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            }
        }
    }
}
