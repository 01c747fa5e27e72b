/*
 * Shared base for the AliExpress API classes. Call checks the shop, passes the current account (if
 * any) to QimenTools, runs one named API and turns an error answer into ApiException, and CallAli
 * rewraps that exception as AliApiException. Params flattens alternating name/value arguments into
 * the string dictionary that Call sends. The reader helpers turn missing or JSON-null fields into
 * null, 0, false, an empty sequence or a caller's default rather than throwing, so callers can map
 * an answer without null checks of their own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using MS.Qm.Sdk;
using MS.Qm.SDK.Common;
using Newtonsoft.Json.Linq;
using QimenCloud.Api;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通开放平台接口的公共部分：经 MS.Qm.Sdk 的网关客户端调接口（签名、网关地址见 QimenTools），
    /// 未授权的店铺抛 UnauthorizedException，接口回答的错误抛 ApiException；以及解析回答的小工具。
    /// </summary>
    public abstract class QmApiBase
    {
        /// <summary>
        /// 接口时间的格式（如 20240131235959000-0800 取前 17 位）
        /// </summary>
        public const string TimeFormat = "yyyyMMddHHmmssfff";

        protected static JObject Call(OnlineShop shop, string apiName, IDictionary<string, string> parameters)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            if (!shop.Authrized)
                throw new UnauthorizedException();
            // With no online account the gateway tools get a null user; otherwise a UserInfo is
            // built from the current account id, name and password.
            UserInfo user = AppContext.OnlineAccount == null ? null : new UserInfo(AppContext.AccountId, AppContext.AccountName, AppContext.AccountPassword);
            var tools = new QimenTools(shop.ShopIdentity, user, false);
            // A null parameter dictionary is sent as an empty one.
            QimenCloudResponse response = tools.Execute(apiName, parameters ?? new Dictionary<string, string>());
            if (response.IsError)
                throw new ApiException(string.IsNullOrEmpty(response.ErrorMsg) ? response.ErrorCode : response.ErrorMsg);
            // An answer without JSON becomes an empty object, so readers such as Items and Str
            // yield empty results instead of failing on null.
            return response.Json ?? new JObject();
        }

        /// <summary>
        /// As Call, with a refusal thrown as AliApiException (the product and category callers catch that)
        /// </summary>
        protected static JObject CallAli(OnlineShop shop, string apiName, IDictionary<string, string> parameters)
        {
            try
            {
                return Call(shop, apiName, parameters);
            }
            catch (ApiException ex)
            {
                // Only ApiException is converted; anything else thrown by Call, such as the
                // null-shop argument error, passes through unchanged.
                throw new AliApiException(apiName, string.Empty, ex.Message);
            }
        }

        protected static Dictionary<string, string> Params(params object[] pairs)
        {
            var result = new Dictionary<string, string>();
            // Walks the arguments two at a time as name then value. A trailing name without a
            // value is ignored, a null value leaves that parameter out, and a repeated name keeps
            // the last value. For example, Params("templateId", -1) gives templateId = "-1".
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                object value = pairs[i + 1];
                if (value == null)
                    continue;
                string text;
                if (value is DateTime)
                    text = ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                else if (value is bool)
                    text = ((bool)value) ? "true" : "false";
                else if (value is string)
                    text = (string)value;
                else if (value is JToken)
                    text = ((JToken)value).ToString(Newtonsoft.Json.Formatting.None);
                else if (value is System.Collections.IEnumerable)
                    text = string.Join(",", ((System.Collections.IEnumerable)value).Cast<object>());
                else
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                // The name must be a string; any other type makes this cast throw
                // InvalidCastException.
                result[(string)pairs[i]] = text;
            }
            return result;
        }

        #region 读取回答
        protected static string Str(JToken token, string name)
        {
            JToken value = token == null ? null : token[name];
            // An absent field and an explicit JSON null both give null; objects and arrays come
            // back as their JSON text.
            return value == null || value.Type == JTokenType.Null ? null : value.ToString();
        }

        protected static long Long(JToken token, string name)
        {
            long result;
            // Parses the field's text with the invariant culture. An absent, null or unparseable
            // field gives 0, so a failed read cannot be told apart from a real zero; Int and Dbl
            // behave the same way.
            return long.TryParse(Str(token, name), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0L;
        }

        protected static int Int(JToken token, string name)
        {
            int result;
            return int.TryParse(Str(token, name), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        protected static double Dbl(JToken token, string name)
        {
            double result;
            return double.TryParse(Str(token, name), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        protected static bool Bool(JToken token, string name)
        {
            bool result;
            // True only when the text parses as a boolean and is true. A JSON true reads as
            // "True", which bool.TryParse accepts, while anything else, including "1", gives
            // false.
            return bool.TryParse(Str(token, name), out result) && result;
        }

        /// <summary>
        /// 金额对象 {"amount":..,"currencyCode":..} 的金额；也接受直接的数值。
        /// </summary>
        protected static double Money(JToken token, string name)
        {
            JToken value = token == null ? null : token[name];
            if (value == null || value.Type == JTokenType.Null)
                return 0d;
            if (value.Type == JTokenType.Object)
                return Dbl(value, "amount");
            // A plain number or numeric string is converted directly; unlike the object case, a
            // value that is not numeric throws rather than giving 0.
            return value.Value<double>();
        }

        protected static string MoneyCurrency(JToken token, string name)
        {
            JToken value = token == null ? null : token[name];
            if (value == null || value.Type != JTokenType.Object)
                return null;
            // Looks first for currencyCode on the money object, then inside a nested currency
            // object; a money value that is not an object gives null.
            return Str(value, "currencyCode") ?? Str(value["currency"], "currencyCode");
        }

        protected static DateTime? Time(JToken token, string name)
        {
            string text = Str(token, name);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            DateTime result;
            // Tries the 17-digit millisecond form first, then a 14-digit seconds-only form, then a
            // general invariant parse. Anything after the first 17 or 14 characters, such as a
            // time-zone offset, is dropped, and the result is not adjusted for it.
            if (text.Length >= 17 && DateTime.TryParseExact(text.Substring(0, 17), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            if (text.Length >= 14 && DateTime.TryParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : (DateTime?)null;
        }

        protected static T Enum<T>(JToken token, string name, T defaultValue) where T : struct
        {
            string text = Str(token, name);
            T result;
            // Matching ignores case. Enum.TryParse also accepts numeric text, so a number that
            // names no member still parses. A null or unmatched text gives defaultValue.
            return text != null && System.Enum.TryParse(text, true, out result) ? result : defaultValue;
        }

        protected static IEnumerable<JToken> Items(JToken token, string name)
        {
            JToken value = token == null ? null : token[name];
            // A missing, null or non-array field gives an empty sequence.
            if (value is JArray)
                return (JArray)value;
            return new JToken[0];
        }
        #endregion
    }
}
