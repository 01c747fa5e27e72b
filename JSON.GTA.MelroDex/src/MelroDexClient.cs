/*
 * Posts JSON to a translation service and unwraps the reply envelope. Invoke builds the URL from
 * the MelroDexUri app setting and the method name, then sends args (an empty object when null),
 * adding the token header when one is set. It throws ApiException on a non-zero Code and converts
 * Data to T. MelroDexHttp is a lazily created shared instance that wraps the image-translation
 * submit and result calls. TitleRewrite only carries input fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Text;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.MelroDex
{
    /// <summary>
    /// 调用翻译服务：地址为设置 MelroDexUri，POST {地址}{方法} 发送 JSON，带令牌（Token 头），
    /// 回复 {"Code":0,"Message":…,"Data":…}
    /// </summary>
    public abstract class MelroDexClient
    {
        /// <summary>
        /// 调用服务所用的令牌
        /// </summary>
        public string token;

        protected T Invoke<T>(string method, object args = null)
        {
            string baseUri = ConfigurationManager.AppSettings["MelroDexUri"];
            if (string.IsNullOrEmpty(baseUri))
            {
                throw new ConfigurationErrorsException("MelroDexUri");
            }
            // Trailing slashes are trimmed, so a setting of "base/" and method "GetToken" yield
            // "base/GetToken" with a single slash.
            string url = baseUri.TrimEnd('/') + "/" + method;
            string text;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                if (!string.IsNullOrEmpty(token))
                {
                    client.Headers["Token"] = token;
                }
                // Null args serialize as {} rather than null, so the service always receives a
                // JSON object body.
                text = client.UploadString(url, "POST", JsonConvert.SerializeObject(args ?? new object()));
            }
            JObject reply = JObject.Parse(text);
            // A missing Code counts as success (0).
            int code = reply.Value<int?>("Code") ?? 0;
            if (code != 0)
            {
                // The raw reply text goes into Description, so whoever catches the exception can
                // see the full response, not only the Message.
                throw new ApiException(code.ToString(), url, reply.Value<string>("Message")) { Description = text };
            }
            JToken data = reply["Data"];
            // Missing or JSON-null Data yields default(T): null for reference types, 0 for long
            // and false for bool.
            return data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>();
        }
    }

    /// <summary>
    /// 图片翻译任务
    /// </summary>
    public class MelroDexHttp : MelroDexClient
    {
        private static MelroDexHttp _instance;

        public static MelroDexHttp CreateInstance()
        {
            // The instance is created on first call and reused afterwards, so the token field is
            // shared by everyone using it.
            return _instance ?? (_instance = new MelroDexHttp());
        }

        /// <summary>
        /// 提交图片翻译任务，返回任务编号
        /// </summary>
        public long ImagetranslateSubmit(List<JSON.GTA.BasicLibrary.MelroDex.Entity.Imagetranslate> images)
        {
            // The list is wrapped as { images }, so the body is an object with an "images"
            // property rather than a bare array.
            return Invoke<long>("ImagetranslateSubmit", new { images });
        }

        /// <summary>
        /// 图片翻译任务的结果（完成的图片）
        /// </summary>
        public List<JSON.GTA.BasicLibrary.MelroDex.Entity.TaskResult> ImagetranslateResult(long taskId)
        {
            return Invoke<List<JSON.GTA.BasicLibrary.MelroDex.Entity.TaskResult>>("ImagetranslateResult", new { taskId });
        }
    }

    /// <summary>
    /// 标题优化的来源：商品的标题、类目、属性和目标语言
    /// </summary>
    public class TitleRewrite
    {
        public string Title { get; set; }

        public long CategoryId { get; set; }

        public NameValueCollection Properties { get; set; }

        public LanguagesEnum TargetLang { get; set; }
    }
}
