/*
 * A WebCOrderLogisticsBLL carrier that only overrides ServerUrl with a fixed server address.
 */
namespace JSON.GTA.Logistics
{
    public class MoregoLogisticsBLL : WebCOrderLogisticsBLL
    {
        public override string ServerUrl
        {
            get
            {
                return "http://203.0.113.10:8680/";
            }
        }
    }
}
