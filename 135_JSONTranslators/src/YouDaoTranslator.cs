/*
 * Translates text through the YouDao endpoint. It builds the type parameter from two YouDao
 * language codes joined by "2" and posts it with the encoded text through Translator.Post. It then
 * checks errorCode and joins the tgt values of each paragraph, putting a newline between
 * paragraphs.
 */
using System;
using System.Text;
using System.Web;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.Translators
{
    /// <summary>
    /// 有道翻译：提交 type=源2目标（如 ZH_CN2EN）与 i=文本，回复的 translateResult 每段一组、每组若干 tgt
    /// </summary>
    public class YouDaoTranslator : Translator
    {
        public override string Translate(string text, TransloatorLanguages from, TransloatorLanguages to)
        {
            string form = "type=" + GetCode(from) + "2" + GetCode(to) + "&doctype=json&ue=UTF-8&i=" + HttpUtility.UrlEncode(text);
            JObject reply = JObject.Parse(Post(YouDaoTranslateUri, form));
            string errorCode = (string)reply["errorCode"];
            // Any errorCode other than the string "0" throws ApiException. A missing errorCode
            // reads as null and also throws.
            if (errorCode != "0")
                throw new ApiException(errorCode, YouDaoTranslateUri, "有道翻译失败，错误码：" + errorCode);
            var builder = new StringBuilder();
            var paragraphs = (JArray)reply["translateResult"];
            for (int i = 0; i < paragraphs.Count; i++)
            {
                foreach (JToken segment in paragraphs[i])
                    builder.Append((string)segment["tgt"]);
                // The newline goes only between paragraphs, never after the last one, so two
                // paragraphs "a" and "b" give "a", a newline, then "b".
                if (i < paragraphs.Count - 1)
                    builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 有道的语言代码
        /// </summary>
        private static string GetCode(TransloatorLanguages language)
        {
            switch (language)
            {
                case TransloatorLanguages.Auto:
                    return "AUTO";
                case TransloatorLanguages.CN:
                    return "ZH_CN";
                case TransloatorLanguages.ES:
                    return "SP";
                default:
                    // Other languages use the enum name unchanged. For example, CN to EN gives the
                    // type ZH_CN2EN.
                    return language.ToString();
            }
        }
    }
}
