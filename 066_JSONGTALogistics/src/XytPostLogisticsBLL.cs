/*
 * Uses the NiumenOld logistics behavior as it is, overriding only the service base address.
 */
namespace JSON.GTA.Logistics
{
    public class XytPostLogisticsBLL : NiumenOldLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://www.xytpost.com/"; }
        }
    }
}
