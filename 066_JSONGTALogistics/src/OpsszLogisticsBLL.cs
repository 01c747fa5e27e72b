/*
 * Reuses NiumenLogisticsBLL unchanged, overriding only ServiceUri to point at a different tracking
 * host.
 */
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    public class OpsszLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://track.opssz.com:8089/"; }
        }
    }
}
