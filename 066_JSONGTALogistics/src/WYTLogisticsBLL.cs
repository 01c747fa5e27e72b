/*
 * Reuses the HuaLei logistics behavior, changing only the service base address.
 */
namespace JSON.GTA.Logistics
{
    public class WYTLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://203.0.113.12:8082/"; }
        }
    }
}
