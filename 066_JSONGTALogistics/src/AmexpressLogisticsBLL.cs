/*
 * Runs every HuaLeiLogisticsBLL operation unchanged and overrides only the service base address.
 */
namespace JSON.GTA.Logistics
{
    public class AmexpressLogisticsBLL:HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://112.74.196.198:8082/";
            }
        }
    }
}
