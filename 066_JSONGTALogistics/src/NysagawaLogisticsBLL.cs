/*
 * Uses inherited NiumenLogisticsBLL behaviour, changing only the service address it targets.
 */
namespace JSON.GTA.Logistics
{
    public class NysagawaLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://203.0.113.11:80/"; }
        }
    }
}
