/*
 * Adapts the Niumen-style client to another carrier by swapping in its own service address and API
 * path. GetCNO yields an empty string and Query always throws. Print builds a label URL signed
 * with an MD5 of the account id, the tracking numbers and the secret key, then opens it through
 * WebUtility.OpenUri.
 */
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Text;

namespace JSON.GTA.Logistics
{
    public class CnexpsLogisticsBLL : NiumenLogisticsBLL
    {
        #region 取得url信息
        /// <summary>
        /// 接口地址
        /// </summary>
        public override string ServiceUri
        {
            get { return "http://api.cnexps.com/"; }
        }


        /// <summary>
        /// 会被拼到ServiceUri后面
        /// </summary>
        protected override string DoApp
        {
            get { return "cgi-bin/EmsData.dll?DoApi"; }
        }

        #endregion

        /// <summary>
        /// cne物流无法获取CNO
        /// </summary>
        /// <param name="logisticsOrder"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public override string GetCNO(LogisticsOrder logisticsOrder, long timestamp)
        {
            // Returns an empty string instead of throwing, so callers receive no CNO rather than
            // an error.
            return string.Empty;
        }

        /// <summary>
        /// 打印请求
        /// </summary>
        /// <param name="printParameters">打印参数</param>
        /// <param name="conditions">追踪号</param>
        /// <returns></returns>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            NiumenPrintParameters SelectPrintParameter = printParameters as NiumenPrintParameters;
            #region 参数校验
            // A null argument and a parameter object of another type both arrive here as null
            // through the as cast.
            if(null == SelectPrintParameter)
            {
                throw new Exception("打印参数为空");
            }
            if(null == SelectPrintParameter.SelectPrintTypes)
            {
                throw new Exception("未选择打印标签");
            }
            // Only tracking numbers are taken from the conditions; a null conditions array makes
            // Select throw.
            var trackingNumbers = conditions.Select(p => p.TrackingNumber).ToList();
            #endregion

            var printType = SelectPrintParameter.SelectPrintTypes.Value;
            string uri = ServiceUri + printTypeUri;
            long timestamp = ToTimestamp();
            string trackingNum = string.Join(",", trackingNumbers);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("http://label.cnexps.com/CnePrint?", ServiceUri);
            sb.AppendFormat("icID={0}&", Account.AccountId.ToString());
            sb.AppendFormat("cNums={0}&", trackingNum);
            sb.AppendFormat("ptemp={0}&", printType);
            // The signature hashes the account id, the comma-joined tracking list and the secret
            // key with no separators, e.g. id 100, numbers A1,B2 and key k hash the text
            // 100A1,B2k.
            sb.AppendFormat("signature={0}", GenMD5(Account.AccountId.ToString() + trackingNum + Account.AccountSecretKey, Encoding.UTF8));
            // Every api substring anywhere in the finished URL becomes label before the URL is
            // opened.
            WebUtility.OpenUri(new Uri(sb.ToString().Replace("api", "label")), false);
            return true;
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // Always throws, so tracking queries cannot be made through this carrier.
            throw new NotImplementedException("CNE物流未支持物流查询功能");
        }

    }
}
