/*
 * Reuses all NiumenLogisticsBLL behaviour unchanged and only points it at its own service base
 * address.
 */
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    public class ADALogisticsBLL: NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return "http://112.124.2.7:80/";
            }
        }
    }
}
