/*
 * Inherits the base protocol but replaces Query. Query builds a signed JSON request, posts it to
 * ServiceUri plus DoApp through LogisticsServer.GetUri, and parses the JSON reply. A positive
 * ReturnValue yields the cNo tracking number; any other value throws with the text GetErrorMessage
 * returns for that code.
 */
using JSON.GTA.API.Contract;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Net;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class HengJieLogisticsBLL : NiumenLogisticsBLL
    { 
        public override string ServiceUri
        {
            get
            {
                return "http://114.215.188.226/";
            }
        }

        /// <summary>
        /// Any failure during the upload becomes NotFoundServiceException, while parse errors on
        /// the reply propagate unchanged.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            using (WebClient mywebclient = new WebClient())
            {
                var json_timestamp = ToTimestamp();
                var json = GetQueryJosnStr(json_timestamp, condition.Number);
                string str = null;
                try
                {
                    str = Encoding.UTF8.GetString(mywebclient.UploadData(LogisticsServer.GetUri(ServiceUri + DoApp), Encoding.UTF8.GetBytes(json)));
                }
                catch
                {
                    throw new NotFoundServiceException();
                }
                
                JObject result = JObject.Parse(str);
                // Value<int> throws if ReturnValue is missing or not numeric; zero or a negative
                // value is treated as an error code.
                int result_num = result["ReturnValue"].Value<int>();
                if (result_num > 0)
                {
                    return new LogisticsSubmitReslut(result["cNo"].Value<string>(), string.Empty, LogisticsCompany.None, 0, 0, string.Empty, string.Empty, string.Empty);
                }
                throw new Exception(GetErrorMessage(result_num.ToString()));
            }
        }
       

        /// <summary>
        /// Signs the request with an MD5 over the account id, the timestamp and the secret key
        /// concatenated in that order: id 12, timestamp 1000 and key "k" hash the text "121000k".
        /// The id and timestamp are written as bare JSON numbers, and the order id as a quoted
        /// string that is inserted as given.
        /// </summary>
        private string GetQueryJosnStr(long timestamp, string orderId)
        {
            var md5str = GenMD5(Account.AccountId.ToString() + timestamp.ToString() + Account.AccountSecretKey, Encoding.UTF8);
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("{\"RequestName\":\"PreInputData\",");
            jsonBuilder.Append("\"icID\":" + Account.AccountId.ToString() + ",");
            jsonBuilder.Append("\"TimeStamp\":" + timestamp.ToString() + ",");
            jsonBuilder.Append("\"MD5\":\"" + md5str + "\",");
            jsonBuilder.Append("\"cNum\":\"" + orderId + "\"}");
            return jsonBuilder.ToString();
        }

      
    }
}
