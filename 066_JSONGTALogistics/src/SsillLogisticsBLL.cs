/*
 * Reuses the inherited NiumenLogisticsBLL behaviour and overrides only the service address it
 * reports.
 */
namespace JSON.GTA.Logistics
{
    public class SsillLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://www.ssill.cc/"; }
        }

    }
}
