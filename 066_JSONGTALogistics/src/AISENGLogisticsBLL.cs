/*
 * Reuses all HuaLeiLogisticsBLL behaviour and overrides only the service base address.
 */
namespace JSON.GTA.Logistics
{
    public class AISENGLogisticsBLL:HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://112.124.48.96:8082/"; }
        }
    }
}
