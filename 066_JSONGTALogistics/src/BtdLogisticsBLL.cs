/*
 * Extends the EmmisBaseBLL client with a fixed service address and a Print override. Print does
 * not post anything itself: it turns the chosen tracking numbers and label options into a
 * label-page URL and hands that URL to LogisticsClientHelper.OpenUri.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class BtdLogisticsBLL : EmmisBaseBLL
    {
        /// <summary>
        /// Path appended to Uri when the label URL is built; its trailing question mark lets the
        /// first query parameter, clientId, follow with no ampersand.
        /// </summary>
        private string printUriEnd = "/GenerateLabels.ashx?";

        /// <summary>
        /// 接口地址
        /// </summary>
        public override string Uri
        {
            get { return "http://121.15.2.131:8099"; }
        }

        /// <summary>
        /// 开通客户介绍: 支持标签及发票的打印功能
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            StringBuilder sb = new StringBuilder();
            // The as cast yields null both for a null argument and for any other parameter type,
            // so both cases throw.
            EmmisPrintParameter SelectPrintParameters = printParameters as EmmisPrintParameter;
            if (null == SelectPrintParameters)
            {
                throw new Exception("打印参数为null");
            }
            // Null or empty conditions open nothing and return false.
            if (conditions != null && conditions.Length > 0)
            {
                List<string> Numbers = new List<string>();
                foreach (var condition in conditions)
                {
                    Numbers.Add(condition.TrackingNumber);
                }

                sb.Append(Uri + printUriEnd + "clientId=" + this.Account.AccountId.ToString());
                sb.AppendFormat("&type={0}", SelectPrintParameters.LabelSize.GetDisplayDescription());
                // Tracking numbers are comma-joined, e.g. A1 and B2 give &Number=A1,B2.
                sb.Append("&Number=").Append(HttpUtility.UrlDecode(string.Join(",", Numbers)));
                if (SelectPrintParameters.IsInvoice)
                {
                    sb.Append("&HasInvoice=1");
                }
                LogisticsClientHelper.OpenUri(sb.ToString());
                return true;
            }
            return false;
        }
    }
}
