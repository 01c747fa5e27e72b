/*
 * Keeps all HuaLei logistics behavior and supplies only its own service base address.
 */
namespace JSON.GTA.Logistics
{
    public class WhtexpressLogisticsBLL : HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://203.0.113.11:8082/"; }
        }
    }
}
