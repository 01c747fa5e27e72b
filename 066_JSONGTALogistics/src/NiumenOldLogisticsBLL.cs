/*
 * Carries out the older protocol of this carrier family, where each call is a plain URL under
 * ServiceUri and every signature appends the account's secret key to the signed data. Channel
 * lists and queries are GET requests that return JSON or comma-separated text. Submission first
 * tries to obtain a tracking number, then posts the order as XML without its root element,
 * followed by an MD5 tag. Accounts are checked locally, and label printing is not supported.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 旧版扭门(GInfo)系统的物流公司：各公司只提供自己的服务器地址(ServiceUri)。
    /// 请求地址为ServiceUri + "cgi-bin/GInfo.dll?" + 方法名，签名为MD5(数据 + 密钥)
    /// </summary>
    public abstract class NiumenOldLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// This epoch has no DateTimeKind and is subtracted from DateTime.Now, so
        /// GetTrackingNumber's timestamp counts milliseconds on the local clock.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1);

        /// <summary>
        /// 服务器地址，以"/"结尾
        /// </summary>
        public abstract string ServiceUri { get; }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { return LogisticsClientAccountFields.Id | LogisticsClientAccountFields.SecretKey; }
        }

        private string CreateApiUri(string methodName)
        {
            // Only ServiceUri passes through LogisticsServer.GetUri; the method name follows the
            // question mark, and callers add further parameters with "&".
            return LogisticsServer.GetUri(ServiceUri) + "cgi-bin/GInfo.dll?" + methodName;
        }

        /// <summary>
        /// 小写十六进制的MD5(数据 + 密钥)
        /// </summary>
        private string GenMD5(string data, Encoding encoding)
        {
            using (var md5 = MD5.Create())
            {
                // The key is appended after the data, so data "AB1" with key "k" hashes "AB1k".
                // The key comes from the Account property, so a current account must be set.
                return string.Concat(md5.ComputeHash(encoding.GetBytes(data + Account.AccountSecretKey)).Select(b => b.ToString("x2")));
            }
        }

        private static string Download(string uri)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    return client.DownloadString(uri);
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // No request is sent: the account is accepted as soon as the null check and both
            // ValidateProperty calls return, so wrong credentials only show up on later calls.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            ValidateProperty(account.AccountId?.ToString(), "客户ID");
            ValidateProperty(account.AccountSecretKey, "密钥");
            return true;
        }

        public override LogisticsChannel[] GetChannels()
        {
            var list = JObject.Parse(Download(CreateApiUri("ajxEmsQueryEmsKind"))).Value<JArray>("List");
            // A reply without a List array yields no channels rather than an error; otherwise each
            // entry's oName names one channel.
            return list == null ? new LogisticsChannel[0] : list.Select(k => new LogisticsChannel(k.Value<string>("oName"))).ToArray();
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new PrintParameterBase();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new NiumenOldSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<NiumenOldSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// 向物流公司获取渠道的运单号(EmsApiGetNo)，应答"1,运单号"以外时返回空字符串
        /// </summary>
        private string GetTrackingNumber(string emsKind)
        {
            var timestamp = (long)(DateTime.Now - _startDate).TotalMilliseconds;
            // 渠道名在地址和签名里都用GB2312编码
            var encoding = Encoding.GetEncoding("gb2312");
            // The signed text is the channel name followed by the timestamp with no separator, so
            // "EMS" and 345 sign "EMS345" before the key is added.
            var texts = Download(CreateApiUri("EmsApiGetNo") + string.Format("&icid={0}&cemskind={1}&timestamp={2}&md5={3}",
                Account.AccountId, HttpUtility.UrlEncode(emsKind, encoding), timestamp, GenMD5(emsKind + timestamp, encoding))).Split(',');
            int isSuccess;
            // The reply must have exactly two comma-separated parts and the first must parse to 1:
            // "1,RR1" gives "RR1", while "1,RR1,x" or "0,msg" gives an empty string.
            return texts.Length == 2 && int.TryParse(texts[0], out isSuccess) && isSuccess == 1 ? texts[1] : string.Empty;
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            var trackingNumber = GetTrackingNumber(logisticsOrder.LogisticsWay);
            // When the carrier supplies no number, the order's existing tracking number is sent
            // instead, and it is also the number returned.
            if (string.IsNullOrEmpty(trackingNumber))
            {
                trackingNumber = logisticsOrder.TrackingNumber;
            }
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Xml");
                WriteElement(writer, "ICID", Account.AccountId.ToString());
                WriteElement(writer, "DATE", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
                WriteElement(writer, "CODEPAGE", "65001");
                WriteElement(writer, "NUM", logisticsOrder.Number);
                WriteElement(writer, "CRNO", logisticsOrder.Number);
                WriteElement(writer, "CNNO", trackingNumber);
                WriteElement(writer, "EMSKIND", logisticsOrder.LogisticsWay);
                WriteElement(writer, "RECEIVER", logisticsOrder.Name);
                WriteElement(writer, "DES", logisticsOrder.CountryCn);
                WriteElement(writer, "RADDR", string.Join(Environment.NewLine, new[] { logisticsOrder.Street1, logisticsOrder.Street2 }.Where(s => !string.IsNullOrWhiteSpace(s))));
                WriteElement(writer, "RCITY", logisticsOrder.City);
                WriteElement(writer, "RPROVINCE", logisticsOrder.Province);
                WriteElement(writer, "RCOUNTRY", logisticsOrder.CountryEn);
                WriteElement(writer, "REMAIL", logisticsOrder.Email);
                WriteElement(writer, "RPOSTCODE", logisticsOrder.Postcode);
                // Phone and mobile that are not blank are joined by "/", giving "123/456", or just
                // one number when the other is blank.
                WriteElement(writer, "RPHONE", string.Join("/", new[] { logisticsOrder.Tel, logisticsOrder.Mobile }.Where(v => !string.IsNullOrWhiteSpace(v))));
                // The declared total is unit value times quantity summed over the products: 2 ×
                // 1.50 + 1 × 3.00 gives "6.00", formatted with the current culture.
                WriteElement(writer, "DVALUE", logisticsOrder.ProductList.Sum(p => p.DeclareValue * p.Quantity).ToString("0.00"));
                // GOODS is always written, so the root always has content and is never shortened
                // to an empty element, which the cut below relies on.
                writer.WriteStartElement("GOODS");
                foreach (var p in logisticsOrder.ProductList)
                {
                    WriteElement(writer, "GNAME", p.TradeNameEn);
                    WriteElement(writer, "GQUANTITY", p.Quantity.ToString());
                    // GPRICE is the line total rather than the unit price, so 2 × 1.50 gives
                    // "3.00".
                    WriteElement(writer, "GPRICE", (p.DeclareValue * p.Quantity).ToString("0.00"));
                    WriteElement(writer, "GOODSA", p.TradeNameCn);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // 签名的是Xml根元素内的文本
            var data = builder.ToString();
            // Removes the 5 characters of "<Xml>" and the 6 of "</Xml>", so
            // "<Xml><ICID>7</ICID></Xml>" becomes "<ICID>7</ICID>".
            data = data.Substring(5, data.Length - 11);
            string result;
            using (WebClient client = new WebClient())
            {
                try
                {
                    // The body is the inner XML followed by an MD5 element that holds the hash of
                    // that same text plus the key, all encoded as UTF-8.
                    result = Encoding.UTF8.GetString(client.UploadData(CreateApiUri("EmsApi"), Encoding.UTF8.GetBytes(string.Format("{0}<MD5>{1}</MD5>", data, GenMD5(data, Encoding.UTF8)))));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
            long errCode;
            // Success means the first non-empty reply line parses as a positive number; otherwise
            // the whole reply text becomes the exception message.
            if (!long.TryParse(result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(), out errCode) || errCode <= 0)
            {
                throw new Exception(result);
            }
            return new LogisticsSubmitReslut(trackingNumber, logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number),
                LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark)
            {
                Weight = (double)logisticsOrder.ProductList.Sum(p => p.DeclareWeight * p.Quantity)
            };
        }

        private static void WriteElement(XmlWriter writer, string name, string value)
        {
            // Null, empty and whitespace-only values are skipped entirely, so the server receives
            // no element for them at all.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// 按运单号(没有时用订单号)查询：应答为错误码，或"单号,运单号,状态"的多行文本
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // Prefers the tracking number and falls back to the order number when it is blank; the
            // chosen value is both sent and signed.
            var number = string.IsNullOrWhiteSpace(condition.TrackingNumber) ? condition.Number : condition.TrackingNumber;
            var result = Download(CreateApiUri("EmsApiQuery") + string.Format("&icid={0}&cno={1}&ntype=1000&md5={2}", Account.AccountId, number, GenMD5(number, Encoding.UTF8)));
            long errCode;
            if (long.TryParse(result, out errCode))
            {
                throw new Exception(string.Format("未知错误，错误代码：{0}", errCode));
            }
            // Picks the first line with exactly three fields whose first field equals the number,
            // ignoring case, and whose second field is not blank. Number "A1" matches "a1,RR1,ok",
            // which gives tracking number RR1 and status ok.
            var line = result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split(','))
                .FirstOrDefault(s => s.Length == 3 && string.Compare(s[0], number, true) == 0 && !string.IsNullOrWhiteSpace(s[1]));
            if (line == null)
            {
                throw new Exception("没有找到该单号的物流信息");
            }
            return new LogisticsSubmitReslut(line[1], line[2]);
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException(string.Format(Properties.Resources.NotSupplyPrint, DisplayHelper.GetDisplayName(Company)));
        }
    }
}
