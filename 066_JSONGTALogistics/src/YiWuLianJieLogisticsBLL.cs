/*
 * Binds the shared Emmis SOAP client to this carrier's own service base address.
 */
using System;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics
{
    public class YiWuLianJieLogisticsBLL : EmmisBaseBLL
    {
        public override string Uri { get { return "http://203.0.113.11:8080"; } }
    }
}
