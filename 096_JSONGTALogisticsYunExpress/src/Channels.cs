/*
 * Fetches the list of shipping methods from a remote web API and turns its JSON reply into
 * Channels objects. GetChannelsByXml sends a GET request that carries the authorization value from
 * the second element of its argument. It reads the whole UTF-8 body, checks the reply's Code field
 * and maps each entry of Items onto the five properties. Request failures and parse failures are
 * both turned into either UnlicensedException or NotFoundServiceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 快递方式
    /// </summary>
    public class Channels
    {
        /// <summary>
        /// Code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// EnglishName
        /// </summary>
        public string EnglishName { get; set; }

        /// <summary>
        /// HaveTrackingNum
        /// </summary>
        public bool HaveTrackingNum { get; set; }

        /// <summary>
        /// DisplayName
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///  获取快递方式 
        /// </summary>
        /// <param name="datas">代理客户ID和授权码</param>
        /// <returns>快递方式</returns>
        public static Channels[] GetChannelsByXml(string[] datas)
        {
            // 授权码  （获取渠道当中需要）
            string authorizationCode = datas[1];
            // The path is appended to the address from Helper.GetSubUri with no separator between
            // them.
            WebRequest request = WebRequest.Create(Helper.GetSubUri() + "api/Common/GetShippingMethods");

            request.Method = "Get";
            request.Headers.Add("version", "1.0");
            // datas[1] is sent unchanged as the Authorization header value.
            request.Headers.Add("Authorization", authorizationCode);

            String result = null;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while requesting or reading lands here. A message containing 401 is
                // read as a rejected authorization code, and every other failure as an unreachable
                // service.
                if (ex.Message.Contains("401"))
                {
                    throw new UnlicensedException("验证码输入错误,请重新输入后再试！");
                }
                else
                {
                    throw new NotFoundServiceException();
                }
            }

            // A blank body skips parsing, so the method returns null rather than an empty array.
            if (!string.IsNullOrWhiteSpace(result))
            {
                List<Channels> channels = new List<Channels>();

                JObject jsonResult = JObject.Parse(result);
                try
                {
                    string code = jsonResult["Code"].Value<string>();

                    Channels channel = null;
                    // 0000 marks success. Any other code is raised with the server's ResultDesc
                    // text.
                    if (string.Compare(code, "0000") == 0)
                    {
                        foreach (JObject jobject in jsonResult["Items"].Value<JArray>())
                        {
                            channel = new Channels();

                            channel.Code = jobject["Code"].Value<string>();
                            channel.FullName = jobject["CName"].Value<string>();
                            channel.EnglishName = jobject["EName"].Value<string>();
                            channel.HaveTrackingNum = jobject["HasTrackingNumber"].Value<bool>();
                            channel.DisplayName = jobject["DisplayName"].Value<string>();
                            channels.Add(channel);
                        }
                        return channels.ToArray();
                    }
                    else
                    {
                        // This exception is caught by the handler below. Unless its text matches
                        // the check there, the caller receives NotFoundServiceException, not the
                        // ResultDesc message.
                        throw new Exception(jsonResult["ResultDesc"].Value<string>());
                    }
                }
                catch (Exception exc)
                {
                    // Matches the Chinese-localized ArgumentNullException text for a parameter
                    // named source and treats it like a 401, as a wrong authorization code. The
                    // match depends on the language of the runtime's messages.
                    if (exc.Message.Contains("值不能为 null。\r\n参数名: source"))
                    {
                        throw new UnlicensedException("验证码输入错误,请重新输入后再试！");
                    }
                    throw new NotFoundServiceException();
                }
            }
            return null;
        }
    }
}
