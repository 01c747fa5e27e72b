/*
 * Same as its NiumenLogisticsBLL base except for the service address that ServiceUri returns.
 */
namespace JSON.GTA.Logistics
{
    public class OhqlyLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://203.0.113.10:80/"; }
        }
    }
}
