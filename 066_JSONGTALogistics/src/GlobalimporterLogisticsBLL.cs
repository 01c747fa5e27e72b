/*
 * Reuses the inherited client unchanged, overriding only the service root that its endpoint paths
 * are appended to.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Logistics
{
    public class GlobalimporterLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://120.24.158.29:8082/";
            }
        }

    }
}
