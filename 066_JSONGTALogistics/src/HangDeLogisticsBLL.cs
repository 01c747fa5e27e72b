/*
 * Reuses the inherited client unchanged, overriding only the service root its paths build on.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace JSON.GTA.Logistics
{
    public class HangDeLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://120.25.241.67:8082/";
            }
        }
    }
}
