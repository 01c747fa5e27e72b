/*
 * Configures the shared FourPXBaseBLL flow for this carrier: a sender is required, orders go
 * through createAndPreAlertOrderService, and label printing is not offered.
 */
using System;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 新加坡 Ralvivan
    /// </summary>
    public class RalvivanLogisticsBLL : FourPXBaseBLL
    {
        public override bool HasSender
        {
            get
            {
                return true;
            }
        }
        public override string Uri
        {
            get { return "http://api.ralvivan.cc"; }
        }

        public override string XmlType
        {
            get
            {
                // The XML envelopes from the base class are posted under this form-encoded content
                // type.
                return "application/x-www-form-urlencoded;charset=utf-8";
            }
        }
        public override string ElementServer
        {
            get
            {
                return "createAndPreAlertOrderService";
            }
        }

        /// <summary>
        /// Always throws, naming the carrier by Company's display name, so callers learn that
        /// printing is unsupported.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new Exception(string.Format("{0}未提供打印接口！", Company.GetDisplayName()));
        }
    }
}
