/*
 * Carries out one shared JSON protocol for every carrier derived from this class, and subclasses
 * supply only the server address. Each operation builds a signed object with CreateRequest, adds
 * its own fields and sends it through Post. Post routes the address through LogisticsServer.GetUri
 * and turns network failures into NotFoundServiceException. Submission first asks for a tracking
 * number with GetCNO, then sends the order as PreInputSet under the same timestamp. Printing sends
 * its own request because the answer may be a PDF rather than JSON.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using JSON.GTA.API.Contract;
using WebUtility = JSON.GTA.Utilities.WebUtility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 扭门(EMMIS)系统的物流公司：各公司只提供自己的服务器地址(ServiceUri)。
    /// 所有请求都是POST到ServiceUri + DoApp的JSON(RequestName、icID、TimeStamp、MD5(icID + TimeStamp + 密钥))，
    /// 应答的ReturnValue大于0为成功
    /// </summary>
    public abstract class NiumenLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// Unix epoch in UTC; ToTimestamp subtracts it from DateTime.UtcNow, so the stamp does not
        /// depend on the machine's time zone.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 服务器地址，以"/"结尾
        /// </summary>
        public abstract string ServiceUri { get; }

        /// <summary>
        /// 会被拼到ServiceUri后面
        /// </summary>
        protected virtual string DoApp
        {
            get { return "cgi-bin/EmsData.dll?DoApp"; }
        }

        /// <summary>
        /// 标签请求的地址，会被拼到ServiceUri后面
        /// </summary>
        protected virtual string printTypeUri
        {
            get { return DoApp; }
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { return LogisticsClientAccountFields.Id | LogisticsClientAccountFields.SecretKey; }
        }

        /// <summary>
        /// 当前时间(1970年以来的毫秒数)
        /// </summary>
        protected static long ToTimestamp()
        {
            return (long)(DateTime.UtcNow - _startDate).TotalMilliseconds;
        }

        /// <summary>
        /// 小写十六进制的MD5
        /// </summary>
        protected static string GenMD5(string value, Encoding encoding)
        {
            using (var md5 = MD5.Create())
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving the
                // 32-character string whose length and match codes -730 and -731 describe.
                return string.Concat(md5.ComputeHash(encoding.GetBytes(value)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// ReturnValue的错误说明
        /// </summary>
        protected static string GetErrorMessage(string returnValue)
        {
            // Codes are matched as strings, so callers pass the integer ReturnValue through
            // ToString. Any code not listed, positive ones included, yields the generic
            // unknown-error text.
            switch (returnValue)
            {
                case "0": return "没有结果或零处理";
                case "-1": return "唯一性字段值重复，操作失败";
                case "-2": return "记录不存在，操作失败";
                case "-3": return "未提供必须的请求参数，操作失败";
                case "-4": return "请求不支持，版本错误或请求未实现";
                case "-7": return "安全效验失败，不是配置的IP或数字签名错误";
                case "-8": return "未获授权";
                case "-9": return "EMSDate.dll程序错误，通常为数据库查询失败";
                case "-14": return "未提供快递类别(cEmsKind)";
                case "-15": return "未定义快递类别的转单获取";
                case "-710": return "iCID错误，未提供或小于1";
                case "-711": return "iCID错误，客户不存在";
                case "-720": return "TimeStamp 错误，超出了同步阈值";
                case "-730": return "MD5 错误，长度不是32字符";
                case "-731": return "MD5 错误，不匹配";
                default: return "未知错误";
            }
        }

        /// <summary>
        /// 以帐号签名一个请求：RequestName、icID、TimeStamp、MD5，再加上其它字段
        /// </summary>
        private JObject CreateRequest(LogisticsClientAccount account, string requestName, long timestamp)
        {
            // The signed text is the id, the timestamp and the key joined with no separator: id
            // 12, timestamp 345 and key "k" sign "12345k". The timestamp is a parameter so that
            // Sumbit can sign two requests with one value.
            return new JObject
            {
                ["RequestName"] = requestName,
                ["icID"] = account.AccountId,
                ["TimeStamp"] = timestamp,
                ["MD5"] = GenMD5(account.AccountId.ToString() + timestamp.ToString() + account.AccountSecretKey, Encoding.UTF8)
            };
        }

        /// <summary>
        /// 发送请求，返回应答的JSON
        /// </summary>
        private JObject Post(string uri, JObject request)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // Compact JSON is sent as UTF-8 with UploadData's default POST, and the reply
                    // is decoded as UTF-8 and parsed. A reply that is not a JSON object makes the
                    // parse throw, and that exception is not caught here.
                    return JObject.Parse(Encoding.UTF8.GetString(client.UploadData(LogisticsServer.GetUri(uri), Encoding.UTF8.GetBytes(request.ToString(Formatting.None)))));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Uses the channel-list request as a credential probe: any positive ReturnValue means
            // the id and key were accepted.
            return Post(ServiceUri + DoApp, CreateRequest(account, "EmsKindList", ToTimestamp()))["ReturnValue"].Value<int>() > 0;
        }

        public override LogisticsChannel[] GetChannels()
        {
            var result = Post(ServiceUri + DoApp, CreateRequest(Account, "EmsKindList", ToTimestamp()));
            if (result["ReturnValue"].Value<int>() <= 0)
            {
                throw new UnlicensedException("用户Id或授权密钥不正确!");
            }
            return result["List"].Select(k => new LogisticsChannel(k["oName"].Value<string>())).ToArray();
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            var parameters = new NiumenPrintParameters();
            parameters.PrintTypes.Add(new Map("EMMisPDF文件下载", "FILE_STORE_PDF"));
            parameters.PrintTypes.Add(new Map("E邮宝A4纸张输出", "EUB_A4_PDF_BATCH"));
            parameters.PrintTypes.Add(new Map("E邮宝4*4标签输出", "EUB_44_PDF_BATCH"));
            return parameters;
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new NiumenSubmitParameters();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<NiumenSubmitParameters>(jsonStr);
        }

        /// <summary>
        /// 向物流公司获取渠道(LogisticsWay)的运单号(DoGetNo)，取不到时返回空字符串
        /// </summary>
        public virtual string GetCNO(LogisticsOrder logisticsOrder, long timestamp)
        {
            // Takes the caller's timestamp so that this request and the submission that follows
            // are signed with the same value.
            var request = CreateRequest(Account, "DoGetNo", timestamp);
            request["cEmsKind"] = logisticsOrder.LogisticsWay;
            request["iType"] = 0;
            var result = Post(ServiceUri + DoApp, request);
            // Only a ReturnValue of exactly 1 yields the number. Every other code gives an empty
            // string instead of an error, and Sumbit then sends that empty cNo.
            return result["ReturnValue"].Value<int>() == 1 ? result["cNo"].Value<string>() : string.Empty;
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // A missing parameter object or one of another type quietly falls back to default
            // options instead of failing.
            var parameters = logisticsOrder.SubmitParameters as NiumenSubmitParameters ?? new NiumenSubmitParameters();
            long timestamp = ToTimestamp();
            string cNo = GetCNO(logisticsOrder, timestamp);
            // Total weight is each product's declared weight times its quantity, for example 0.2 ×
            // 3 + 0.5 × 1 = 1.1.
            var weight = logisticsOrder.ProductList.Sum(p => p.DeclareWeight * p.Quantity);
            // cRAddr joins the two street lines with a space and trims the result, so a null
            // Street2 leaves just Street1. The receiver's mobile number goes into cRSms.
            var record = new RecListForJson
            {
                nItemType = (int)parameters.ItemType,
                nLanguage = (int)parameters.NLanguage,
                nPayWay = (int)parameters.NpayWay,
                cEmsKind = logisticsOrder.LogisticsWay,
                cDes = logisticsOrder.CountryCn,
                cNum = logisticsOrder.Number,
                cNo = cNo,
                cReceiver = logisticsOrder.Name,
                cRAddr = string.Join(" ", logisticsOrder.Street1, logisticsOrder.Street2).Trim(),
                cRCity = logisticsOrder.City,
                cRPostcode = logisticsOrder.Postcode,
                cRProvince = logisticsOrder.Province,
                cRCountry = logisticsOrder.CountryEn,
                cRPhone = logisticsOrder.Tel,
                cREMail = logisticsOrder.Email,
                cRSms = logisticsOrder.Mobile,
                fWeight = (double)weight,
                GoodsList = logisticsOrder.ProductList.Select(p => new NiumenOrderProductForJson { cxGoods = p.TradeNameCn, cxGoodsA = p.TradeNameEn, ixQuantity = p.Quantity, fxPrice = p.DeclareValue }).ToList()
            };
            var request = CreateRequest(Account, "PreInputSet", timestamp);
            request["RecList"] = new JArray(JObject.FromObject(record));
            var result = Post(ServiceUri + DoApp, request);
            int returnValue = result["ReturnValue"].Value<int>();
            // Failure is checked at two levels: ReturnValue covers the request as a whole, and OK
            // below reports whether the record itself was accepted.
            if (returnValue <= 0)
            {
                throw new Exception(GetErrorMessage(returnValue.ToString()));
            }
            var item = result["ErrList"]?.FirstOrDefault();
            if (result["OK"].Value<int>() <= 0)
            {
                // The record's error text comes from the first ErrList entry; if there is none,
                // the message for code 0 is used.
                throw new Exception(item == null ? GetErrorMessage("0") : item["cMess"].Value<string>());
            }
            // The tracking number comes from the first ErrList entry when one exists, otherwise
            // from GetCNO. Convert.ToInt64 throws FormatException when the order number is not
            // numeric.
            return new LogisticsSubmitReslut(item == null ? cNo : item["cNo"].Value<string>(), logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number),
                LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark)
            {
                Weight = (double)weight
            };
        }

        /// <summary>
        /// 按订单号查询运单号(RecList)
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // Searches by order number alone, asking only for the first page of up to 100 records,
            // and reads only the first record.
            var request = CreateRequest(Account, "RecList", ToTimestamp());
            request["iPage"] = 1;
            request["iPagePer"] = 100;
            request["cqNum"] = condition.Number;
            var result = Post(ServiceUri + DoApp, request);
            int returnValue = result["ReturnValue"].Value<int>();
            if (returnValue > 0)
            {
                return new LogisticsSubmitReslut(result["RecList"][0]["cNo"].Value<string>());
            }
            throw new Exception(GetErrorMessage(returnValue.ToString()));
        }

        /// <summary>
        /// 按选择的标签格式生成标签(sGetLabel)：返回PDF时保存到临时文件并打开，返回链接时打开链接
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            var parameters = printParameters as NiumenPrintParameters;
            // Rejects a parameter object of another type, or one with no label format chosen,
            // before any request is made.
            if (parameters == null || parameters.SelectPrintTypes == null)
            {
                throw new Exception("未选择打印标签");
            }
            var request = CreateRequest(Account, "sGetLabel", ToTimestamp());
            request["iType"] = 1;
            request["cLabelKind"] = parameters.SelectPrintTypes.Value;
            // All requested packages go into one request, identified by their tracking numbers, so
            // one file or link covers the whole batch.
            request["aNo"] = new JArray(conditions.Select(c => c.TrackingNumber));
            // Sent here rather than through Post, to ServiceUri plus printTypeUri, because the
            // reply may be raw PDF bytes that Post would try to parse as JSON.
            using (WebClient client = new WebClient())
            {
                byte[] buffer;
                try
                {
                    buffer = client.UploadData(LogisticsServer.GetUri(ServiceUri + printTypeUri), Encoding.UTF8.GetBytes(request.ToString(Formatting.None)));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
                // The header must equal application/pdf exactly; any other content type, including
                // one with added parameters, is read as a JSON answer.
                if (client.ResponseHeaders[HttpResponseHeader.ContentType] == "application/pdf")
                {
                    // The name is the company plus local time to the second, so two prints for the
                    // same company within one second share a name and the second overwrites the
                    // first.
                    var file = Path.Combine(Path.GetTempPath(), Company + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf");
                    File.WriteAllBytes(file, buffer);
                    WebUtility.OpenUri(new Uri(file), true);
                    return true;
                }
                var result = JObject.Parse(Encoding.UTF8.GetString(buffer));
                if (result["ReturnValue"].Value<int>() > 0)
                {
                    WebUtility.OpenUri(new Uri(result["cMess"].Value<string>()), true);
                    return true;
                }
                throw new Exception(result["cMess"].Value<string>());
            }
        }
    }
}
