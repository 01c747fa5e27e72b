/*
 * Points the HuaLei logistics client at its own service address through ServiceUri.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics
{
    public class EnndeLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri { get { return "http://203.0.113.12:8082/"; } }
    }
}
