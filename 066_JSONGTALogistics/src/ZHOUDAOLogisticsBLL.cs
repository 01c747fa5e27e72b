/*
 * Reuses HuaLeiLogisticsBLL unchanged except for pointing ServiceUri at a fixed host and port.
 */
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    public class ZHOUDAOLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://203.0.113.47:8082/";
            }
        }
    }
}
