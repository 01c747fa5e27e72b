/*
 * Reuses the inherited client unchanged, overriding only the service root that its request paths
 * are built on.
 */
using JSON.GTA.API.Contract;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class JWEQTLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://121.40.195.231/";
            }
        }
    }
}
