/*
 * Translates text through the Youdao web translation endpoint by posting a form-encoded request
 * and reading the JSON reply with Json.NET. Construction loads the supported languages from an
 * embedded JSON resource and records the default source and target codes for TranslateByDefault.
 * Plain text is sent directly. Other content types go to TranslateHtmlHelper, which, because this
 * provider is neither Google nor Bing, joins all text nodes into one newline-separated request and
 * splits the reply back by line. GetUrl therefore puts newlines between result entries so the
 * helper can match them to nodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Web;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Plugins.Exceptions;

namespace JSON.GTA.Plugins.Translate
{
    public class YoudaoTranslate : ContextBoundObject, ITranslateProvider, IDisposable
    {
        #region ITranslateProvider 成员

        public YoudaoTranslate()
        {
            // Enable is constant true, so languages and defaults are always bound here.
            if (Enable)
            {
                translateableCollection = BindLanguages();
            }
        }

        public string Title
        {
            get
            {
                return "有道";
            }
        }


        /// <summary>
        /// Same loading as the Google provider, but the defaults come from the keys "ZH_CN"
        /// (source) and "EN" (target), compared ignoring case; a missing key leaves that default
        /// null.
        /// </summary>
        IList<LanguageInfo> BindLanguages()
        {
            DataContractJsonSerializer obj = new DataContractJsonSerializer(typeof(Dictionary<string, string>));

            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(JSON.GTA.Plugins.Translate.Properties.Resources.YouDao)))
            {
                Dictionary<string, string> language = (Dictionary<string, string>)obj.ReadObject(ms);

                // The field is assigned here as well as returned, so the constructor stores the
                // same list.
                translateableCollection = new List<LanguageInfo>();

                LanguageInfo info;

                foreach (string key in language.Keys)
                {
                    info = new LanguageInfo(language[key], key);
                    if (string.Compare(key, "ZH_CN", true) == 0)
                    {
                        DefaultFromLanguage = key;
                        info.FromDefault = true;
                    }
                    else if (string.Compare(key, "EN", true) == 0)
                    {
                        DefaultToLanguage = key;
                        info.ToDefault = true;
                    }
                    translateableCollection.Add(info);
                }
            }
            return translateableCollection;
        }

        /// <summary>
        /// Filled during construction; the public setter can replace it.
        /// </summary>
        IList<LanguageInfo> translateableCollection;

        public IList<LanguageInfo> TranslatableCollection
        {
            get
            {
                return translateableCollection;
            }
            set
            {
                translateableCollection = value;
            }

        }

        /// <summary>
        /// Set by BindLanguages. TranslateByDefault reads it, and so does TranslateHtmlHelper's
        /// batch path, which uses these defaults instead of the caller's languages for this
        /// provider.
        /// </summary>
        public string DefaultFromLanguage
        {
            get;
            set;
        }


        public string DefaultToLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// Forwards without further checks, so Translate and TranslateNoVerify behave identically.
        /// </summary>
        public string Translate(string fromLanguage, string toLanguage, string text, ContentType contentType)
        {
            return TranslateNoVerify(fromLanguage, toLanguage, text, contentType);
        }

        public string TranslateNoVerify(string fromLanguage, string toLanguage, string text, ContentType contentType)
        {

            try
            {
                if (System.Enum.Equals(contentType, ContentType.PureText))
                {
                    // Skips the request for blank text or for single-byte-only text headed to
                    // "EN", returning the input unchanged.
                    if (Helper.NeedTranslate(text, toLanguage))
                    {
                        StringBuilder builder = new StringBuilder();
                        // The two codes are joined around "2": "ZH_CN" and "EN" give
                        // "type=ZH_CN2EN". Only the text itself is URL-encoded.
                        builder.Append("type=").Append(fromLanguage).Append("2").Append(toLanguage);
                        builder.Append("&doctype=json&xmlVersion=1.6&keyfrom=fanyi.com&ue=UTF-8&typoResult=true");
                        builder.Append("&i=").Append(HttpUtility.UrlEncode(text));
                        // GetServerUri keeps the path and query string, so configuration can only
                        // change the scheme, host and port.
                        string result = GetUrl(Helper.GetServerUri("http://fanyi.youdao.com/translate?smartresult=dict&smartresult=rule&smartresult=ugc&sessionFrom=http://www.google.com.hk/url"), builder.ToString(), true);
                        return result;
                    }
                    return text;
                }
                else
                {
                    return TranslateHtmlHelper.TranslateHtml(text, this, fromLanguage, toLanguage);
                }
            }
            catch (System.Net.WebException ex)
            {
                // Only WebException is wrapped into RequestWebException.
                throw new RequestWebException(ex);
            }
        }

        /// <summary>
        /// Posts the body and turns the JSON reply into the translated text, or an empty string
        /// when errorCode is anything other than 0.
        /// </summary>
        public string GetUrl(string Url, string PostData, bool GZip)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(Url);

            if (GZip)
            {
                httpWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
            }

            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "zh-cn");
            httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.0; Trident/4.0)";
            // Disabling Expect100Continue sends the body with the headers instead of waiting for a
            // 100 Continue reply first.
            httpWebRequest.ServicePoint.Expect100Continue = false;

            if (!String.IsNullOrEmpty(PostData))
            {
                httpWebRequest.Method = "POST";

                byte[] postBuffer = Encoding.UTF8.GetBytes(PostData);
                // The length is the UTF-8 byte count, not the character count: "你" is one
                // character but three bytes.
                httpWebRequest.ContentLength = postBuffer.Length;
                Stream requestStream = httpWebRequest.GetRequestStream();

                requestStream.Write(postBuffer, 0, postBuffer.Length);
                requestStream.Close();
            }

            using (HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                Stream responseStream = responseStream = webResponse.GetResponseStream();
                if (webResponse.ContentEncoding.ToLower().Contains("gzip"))
                {
                    responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);

                }
                else if (webResponse.ContentEncoding.ToLower().Contains("deflate"))
                {
                    responseStream = new System.IO.Compression.DeflateStream(responseStream, System.IO.Compression.CompressionMode.Decompress);

                }
                StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding(webResponse.CharacterSet));

                string jsonString = streamReader.ReadToEnd();

                webResponse.Close();
                responseStream.Close();
                // errorCode is compared as text, so only a value whose string form is exactly "0"
                // counts as success.
                JObject jsonObject = JsonConvert.DeserializeObject<JObject>(jsonString);
                string ret = jsonObject["errorCode"].ToString();
                if (ret == "0")
                {
                    StringBuilder builder = new StringBuilder();
                    // translateResult is an array of arrays. Every "tgt" in an inner array is
                    // concatenated, and a NewLine goes between outer entries but not after the
                    // last. Example: [[{tgt:"A"},{tgt:"B"}],[{tgt:"C"}]] gives "AB", a NewLine,
                    // then "C".
                    JArray translateResult = jsonObject["translateResult"] as JArray;
                    for (int ii = 0; ii < translateResult.Count; ii++)
                    {
                        foreach (JToken item in translateResult[ii])
                        {
                            var jitem = ((JObject)item);
                            builder.Append(jitem["tgt"].ToString().Replace("& NBSP;", "&nbsp;").Replace(": \"", ":'"));
                        }
                        if (ii < translateResult.Count - 1)
                        {
                            builder.Append(System.Environment.NewLine);
                        }
                    }
                    string result = builder.ToString(); ;
                    return result;
                }

                // An empty return makes TranslateHtmlHelper return the document with its original
                // text.
                return "";
            }
        }


        /// <summary>
        /// Same segment parser as the Google provider: strips the outer characters, splits on
        /// quote-comma-quote, and returns the first of exactly four fields or else an empty string.
        /// </summary>
        static string ParseString(string jsonString)
        {
            string[] subs = jsonString.Substring(1, jsonString.Length - 2).Split(new string[] { "\",\"" }, StringSplitOptions.None);
            if (subs.Length == 4)
            {
                return subs[0];
            }
            return "";

        }

        /// <summary>
        /// Uses the "ZH_CN"/"EN" defaults bound at construction.
        /// </summary>
        public string TranslateByDefault(string text, ContentType contentType)
        {
            return this.Translate(DefaultFromLanguage, DefaultToLanguage, text, contentType);
        }


        /// <summary>
        /// String conversion yields the display title.
        /// </summary>
        public override string ToString()
        {
            return this.Title;
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {

        }
        /// <summary>
        /// 有道翻译
        /// </summary>
        public bool Enable
        {
            // Constant true, so the constructor always binds languages.
            get { return true; }
        }
        #endregion
    }
}
