/*
 * Turns error responses from the remote API into readable text. It reads error_code and
 * error_message from JSON and matches the code against the id attribute of Error elements in the
 * XML held in RSApi.Errors. One overload fills an ApiException in place, one only extracts code
 * and message, and one maps a code to its configured text; each lookup reloads the XML.
 */
using System;
using System.Linq;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.IO;

namespace JSON.GTA.Ali.AliAPI
{
    public class APIErrorHander
    {
        /// <summary>
        /// 从json返回的数据取得错误信息，并且根据配置信息XML取得对应的错误解释
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="errorMessage"></param>
        public static void ParseException(ApiException exception, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Any parse or lookup failure is swallowed by the empty catch below, so the
                // exception keeps whatever it already had; Description is only set when the JSON
                // parses and the lookup does not throw.
                try
                {
                    JObject jo = JsonConvert.DeserializeObject<JObject>(errorMessage);
                    if (jo["error_code"] != null)
                    {
                        exception.ErrorCode = jo["error_code"].ToString();
                        using (System.IO.TextReader tr = new StringReader(RSApi.Errors))
                        {
                            XElement all = XElement.Load(tr);
                            XElement xe = all.Descendants("Error").FirstOrDefault(x => x.Attribute("id").Value == exception.ErrorCode);
                            if (xe != null)
                            {
                                exception.InnertMessage = xe.Value.Trim('\n');
                            }
                            else if (jo["error_message"] != null)
                            {
                                // Example: {"error_code":"7","error_message":"bad"} with no Error
                                // element whose id is 7 gives InnertMessage "7 bad".
                                exception.InnertMessage = exception.ErrorCode + " " + jo["error_message"].ToString();
                            }
                            else
                            {
                                exception.InnertMessage = errorMessage;
                            }
                        }
                    }
                    exception.Description = errorMessage;
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true only when error_code is non-blank; invalid JSON throws from
        /// DeserializeObject straight to the caller.
        /// </summary>
        public static bool ParseException(string errorContent, out string errorCode, out string errorMessage)
        {
            JObject json = JsonConvert.DeserializeObject<JObject>(errorContent);
            errorCode = json.Value<string>("error_code");
            errorMessage = json.Value<string>("error_message");
            return !string.IsNullOrWhiteSpace(errorCode);
        }

        public static string ParseException(string errorCode)
        {
            if (!string.IsNullOrEmpty(errorCode))
            {
                using (StringReader sr = new StringReader(RSApi.Errors))
                {
                    XElement all = XElement.Load(sr);
                    XElement xe = all.Descendants("Error").FirstOrDefault(x => x.Attribute("id").Value == errorCode);
                    // The matched element's text is returned untrimmed, unlike the Trim('\n') in
                    // the first overload; an empty code or no match yields string.Empty, never
                    // null.
                    return xe == null ? string.Empty : xe.Value;
                }
            }
            return string.Empty;
        }
    }
}
