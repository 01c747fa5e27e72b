/*
 * Configures the shared FourPXBaseBLL order, query and print flow for one carrier host: a sender
 * is required, envelopes are posted as UTF-8 text/xml, and orders go through the
 * createAndPreAlertOrderService operation.
 */
using System;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    public class EtsExpressLogisticsBLL : FourPXBaseBLL
    {
        public override bool HasSender
        {
            get
            {
                return true;
            }
        }

        public override string XmlType
        {
            get
            {
                return "text/xml; charset=utf-8";
            }
        }
        public override string ElementServer
        {
            get
            {
                return "createAndPreAlertOrderService";
            }
        }

        public override string Uri
        {
            get
            {
                return "http://api.ets-express.com";
            }
        }
    }
}
