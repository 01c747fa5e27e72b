/*
 * A HuaLeiLogisticsBLL carrier whose only change is a fixed ServiceUri.
 */
namespace JSON.GTA.Logistics
{
    public class Mxe56LogisticsBLL:HuaLeiLogisticsBLL
    {
        public override string ServiceUri
        {
             get { return "http://203.0.113.11:8082/"; }
        }
    }
}
