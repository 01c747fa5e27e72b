/*
 * Builds, signs and posts JSON requests to the DoApp endpoint, and turns the replies into channel
 * lists and submitted orders. The base address comes from appSettings, and the client Id and key
 * pair comes from LogisticsClientHelper. ValidationLogin opens the InputClientAccount dialog when
 * no usable pair is stored. Every request starts in CreateRequest, which adds an MD5 signature
 * over the Id, a millisecond timestamp and the key, and is then sent through Post. Submit checks a
 * SelberiaOrder, fetches a tracking number with DoGetNo if the order has none, uploads it with
 * PreInputSet, and writes the outcome back onto the order and its Source.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Selberia
{
    /// <summary>
    /// 扭门(EmsData.dll DoApp)接口：地址、签名、账号(客户Id、授权密钥)、提交
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 服务地址：appSettings SelberiaServiceUri(没有内置地址，未设置时报错)
        /// </summary>
        public static string ServiceUri
        {
            get
            {
                string uri = ConfigurationManager.AppSettings["SelberiaServiceUri"];
                if (string.IsNullOrWhiteSpace(uri))
                {
                    throw new ConfigurationErrorsException("SelberiaServiceUri");
                }
                // A trailing slash is added when missing, so that appending "cgi-bin/..." in doApp
                // never runs the last path segment into it. A value that already ends in "/" is
                // returned unchanged.
                return uri.EndsWith("/") ? uri : uri + "/";
            }
        }

        public static string doApp
        {
            // Rebuilt from ServiceUri on every access, so each Post throws the same configuration
            // exception while the setting is unset.
            get { return ServiceUri + "cgi-bin/EmsData.dll?DoApp"; }
        }

        /// <summary>
        /// The Unix epoch in UTC, used as the zero point for ToTimestamp.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 保存的[客户Id, 授权密钥]，都不为空时返回，否则为null
        /// </summary>
        public static string[] GetClientAccount()
        {
            var account = LogisticsClientHelper.Read(LogisticsCompany.SelberiaExpress);
            // Returns null unless the stored array has exactly two entries and both are non-blank,
            // so callers can index [0] and [1] without further checks.
            return account != null && account.Length == 2 && !string.IsNullOrWhiteSpace(account[0]) && !string.IsNullOrWhiteSpace(account[1]) ? account : null;
        }

        public static bool ValidationLogin()
        {
            // Short-circuits: the dialog opens only when no valid pair is saved. The result is
            // true if a pair already exists or the user confirmed the dialog, whose OK handler
            // saves the pair for the next GetClientAccount.
            return GetClientAccount() != null || InputAccount();
        }

        private static bool InputAccount()
        {
            return InputClientAccount.ShowWindow();
        }

        public static long ToTimestamp()
        {
            // Whole milliseconds since the epoch; the cast drops the fraction, so 1.5 seconds
            // after the epoch gives 1500.
            return (long)(DateTime.UtcNow - _startDate).TotalMilliseconds;
        }

        /// <summary>
        /// 小写十六进制的MD5
        /// </summary>
        public static string GenMD5(string data, Encoding encoding)
        {
            using (var md5 = MD5.Create())
            {
                // Each byte is formatted with "x2" as two lowercase hex digits with a leading zero
                // (byte 10 becomes "0a"), so the result is always 32 characters.
                return string.Concat(md5.ComputeHash(encoding.GetBytes(data)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 返回值(ReturnValue)的说明
        /// </summary>
        public static string GetErrorMessage(string returnValue)
        {
            // Any code not listed, including positive ones, falls through to the generic
            // unknown-error text. Submit uses this when the reply carries no server message.
            switch (returnValue)
            {
                case "0": return "没有结果或零处理";
                case "-1": return "唯一性字段值重复，操作失败";
                case "-2": return "记录不存在，操作失败";
                case "-3": return "未提供必须的请求参数，操作失败";
                case "-7": return "安全效验失败，不是配置的IP或数字签名错误";
                case "-8": return "未获授权";
                case "-14": return "未提供快递类别(cEmsKind)";
                case "-711": return "iCID错误，客户不存在";
                case "-731": return "MD5 错误，不匹配";
                default: return "未知错误";
            }
        }

        /// <summary>
        /// 带签名的请求：icID、TimeStamp、MD5(客户Id + 时间戳 + 授权密钥)
        /// </summary>
        public static JObject CreateRequest(string requestName, string[] account, long timestamp)
        {
            // account[0] must parse as a long, otherwise long.Parse throws a FormatException; the
            // dialog only saves Ids that parse. The signature is the MD5 of the Id, the
            // timestamp's decimal digits and the key, in that order: Id "12", timestamp 1000 and
            // key "ab" hash "121000ab". The same timestamp is sent as TimeStamp.
            return new JObject
            {
                ["RequestName"] = requestName,
                ["icID"] = long.Parse(account[0]),
                ["TimeStamp"] = timestamp,
                ["MD5"] = GenMD5(account[0] + timestamp + account[1], Encoding.UTF8)
            };
        }

        public static JObject Post(JObject request)
        {
            using (var client = new WebClient())
            {
                try
                {
                    // The request is serialized without indentation, posted as UTF-8 bytes through
                    // UploadData, and the reply is decoded as UTF-8 and parsed. A reply that is
                    // not a JSON object throws from JObject.Parse and is not caught here.
                    return JObject.Parse(Encoding.UTF8.GetString(client.UploadData(doApp, Encoding.UTF8.GetBytes(request.ToString(Formatting.None)))));
                }
                catch (WebException)
                {
                    // Any WebException, whether a connection or an HTTP failure, reaches callers
                    // as NotFoundServiceException, and the original exception is not kept.
                    throw new NotFoundServiceException();
                }
            }
        }

        /// <summary>
        /// 物流商的快递类别(渠道)名称
        /// </summary>
        public static string[] GetEmsKinds(string[] account)
        {
            var result = Post(CreateRequest("EmsKindList", account, ToTimestamp()));
            // Any ReturnValue of zero or below counts as rejected credentials, whatever the
            // specific code.
            if (result["ReturnValue"].Value<int>() <= 0)
            {
                throw new UnlicensedException("用户Id或授权密钥不正确!");
            }
            // One name per List entry, taken from its oName field.
            return result["List"].Select(k => k["oName"].Value<string>()).ToArray();
        }

        /// <summary>
        /// 提交一个订单：没有跟踪号时先取号(DoGetNo)，再上传(PreInputSet)；成功时写回原订单
        /// </summary>
        public static bool Submit(string[] account, SelberiaOrder order)
        {
            // An order that is already submitted counts as a success without any request, so
            // submitting a batch again does not resend it.
            if (order.IsSubmitted)
            {
                return true;
            }
            // Checks run in this order: the order's own Error, then the channel, then the first
            // product error. Only the first stage that fails is reported, and the method returns
            // false before any network call.
            string error = order.Error;
            if (string.IsNullOrWhiteSpace(error) && string.IsNullOrWhiteSpace(order.EMSKIND))
            {
                error = "快递类别" + Properties.Resources.NotNull;
            }
            if (string.IsNullOrWhiteSpace(error) && order.ContainProducts != null)
            {
                // FirstOrDefault gives null when every product passes, which keeps error blank.
                error = order.ContainProducts.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            try
            {
                // One timestamp signs both the DoGetNo and the PreInputSet request.
                long timestamp = ToTimestamp();
                string cNo = order.TrackingNumber;
                // A preset tracking number, copied by Reset from OldLogistics, skips the number
                // request.
                if (string.IsNullOrWhiteSpace(cNo))
                {
                    var getNo = CreateRequest("DoGetNo", account, timestamp);
                    getNo["cEmsKind"] = order.EMSKIND;
                    getNo["iType"] = 0;
                    var no = Post(getNo);
                    // Only a ReturnValue of exactly 1 yields a number. Anything else leaves cNo
                    // empty, and the upload still goes ahead with a blank cNo.
                    cNo = no["ReturnValue"].Value<int>() == 1 ? no["cNo"].Value<string>() : string.Empty;
                }
                // A null product collection is treated as empty, which gives a weight of 0 and an
                // empty GoodsList.
                var products = order.ContainProducts ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>();
                // Total weight is each piece weight times its quantity, summed: 0.1 kg × 3 plus
                // 0.5 kg × 1 gives 0.8.
                double weight = products.Sum(p => p.DeclareWeight * p.DeclareQuantity);
                // The country's Chinese name goes into cDes and its English name into cRCountry,
                // and both are null without a country. The two street lines are joined with a
                // space and trimmed, so a missing Street2 leaves no trailing space.
                var record = new JObject
                {
                    ["nItemType"] = 1,
                    ["nLanguage"] = 0,
                    ["nPayWay"] = 0,
                    ["cEmsKind"] = order.EMSKIND,
                    ["cDes"] = order.Rcountry == null ? null : order.Rcountry.NameCN,
                    ["cNum"] = order.NUM,
                    ["cNo"] = cNo,
                    ["cReceiver"] = order.Receiver,
                    ["cRUnit"] = order.RuinitName,
                    ["cRAddr"] = string.Join(" ", order.Street1, order.Street2).Trim(),
                    ["cRCity"] = order.RCity,
                    ["cRPostcode"] = order.RPostCode,
                    ["cRProvince"] = order.RProvince,
                    ["cRCountry"] = order.Rcountry == null ? null : order.Rcountry.NameEN,
                    ["cRPhone"] = order.RPhone,
                    ["cRSms"] = order.RSMS,
                    ["cREMail"] = order.REmail,
                    ["cRIDCard"] = order.CRIDCard,
                    ["cSIDCard"] = order.CSIDCard,
                    ["cMemo"] = order.Memo,
                    ["fWeight"] = weight,
                    ["GoodsList"] = new JArray(products.Select(p => new JObject
                    {
                        ["cxGoods"] = p.DeclareNameCn,
                        ["cxGoodsA"] = p.DeclareNameEn,
                        ["ixQuantity"] = p.DeclareQuantity,
                        ["fxPrice"] = p.DeclarePrice,
                        ["cxGCodeA"] = p.CxGCodeA,
                        ["cxGCodeB"] = p.CxGCodeB,
                        ["cxGoodsUrl"] = p.ProductUrl
                    }))
                };
                var request = CreateRequest("PreInputSet", account, timestamp);
                // The order is sent as the only record in RecList.
                request["RecList"] = new JArray(record);
                var result = Post(request);
                int returnValue = result["ReturnValue"].Value<int>();
                // Only the first ErrList entry is read. It supplies the error text on failure and
                // the tracking number on success.
                var item = result["ErrList"] == null ? null : result["ErrList"].FirstOrDefault();
                // Success needs a positive ReturnValue and a positive OK count; a missing OK field
                // counts as failure.
                if (returnValue <= 0 || result["OK"] == null || result["OK"].Value<int>() <= 0)
                {
                    // The server's cMess text is preferred; otherwise the ReturnValue is mapped
                    // through GetErrorMessage.
                    order.ErrorMessage = item != null && item["cMess"] != null ? item["cMess"].Value<string>() : GetErrorMessage(returnValue.ToString());
                    return false;
                }
                // A cNo returned by the server takes precedence over the one fetched or preset.
                string trackingNumber = item != null && item["cNo"] != null ? item["cNo"].Value<string>() : cNo;
                // The result goes onto the source order. Declared value is price times quantity
                // summed, so 5 × 2 plus 3 × 1 gives 13.
                order.Source.NewLogistics = new LogisticsResult2(trackingNumber, order.EMSKIND, products.Sum(p => p.DeclarePrice * p.DeclareQuantity), weight, order.NUM);
                order.ErrorMessage = string.Empty;
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Every exception, including NotFoundServiceException, configuration errors and
                // parse errors, becomes the order's message instead of propagating. One failing
                // order therefore does not stop the caller.
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
