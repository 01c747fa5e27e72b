/*
 * Translates text through the Google Translate web endpoint by posting a form-encoded query and
 * pulling sentence pieces out of the bracketed reply. The constructor loads the supported
 * languages from an embedded JSON resource and picks the default source and target codes from it,
 * and TranslateByDefault later uses those codes. Plain text goes straight to GetUrl. Any other
 * content type is handed to TranslateHtmlHelper, which calls back into TranslateNoVerify with
 * plain text for each text node. Network failures surface as RequestWebException.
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
using JSON.GTA.Plugins.Exceptions;

namespace JSON.GTA.Plugins.Translate
{
    public class GoogleTranslateProvider : ITranslateProvider, IDisposable
    {
        #region ITranslateProvider 成员

        public GoogleTranslateProvider()
        {
             // Enable always returns true here, so the language list and the two defaults are
             // always bound at construction.
             if (Enable)
             {
                 translateableCollection = BindLanguages();
             }
        }

        /// <summary>
        /// Deserializes the embedded resource as a flat string-to-string map and builds one
        /// LanguageInfo per entry, passing the value first and the key second. The key "zh" (any
        /// case) becomes DefaultFromLanguage and "en" becomes DefaultToLanguage. If the resource
        /// lacks either key, that default stays null.
        /// </summary>
        IList<LanguageInfo> BindLanguages()
        {
            DataContractJsonSerializer obj = new DataContractJsonSerializer(typeof(Dictionary<string, string>));

            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(JSON.GTA.Plugins.Translate.Properties.Resources.GoogleLanguage)))
            {
                Dictionary<string, string> language = (Dictionary<string, string>)obj.ReadObject(ms);

                // Assigns the field as well as returning it, so the constructor's assignment
                // stores this same list.
                translateableCollection = new List<LanguageInfo>();

                LanguageInfo info;

                foreach (string key in language.Keys)
                {
                    info = new LanguageInfo(language[key], key);
                    if (string.Compare(key, "zh", true) == 0)
                    {
                        DefaultFromLanguage = key;
                        info.FromDefault = true;
                    }
                    else if (string.Compare(key, "en", true) == 0)
                    {
                        DefaultToLanguage = key;
                        info.ToDefault = true;
                    }
                    translateableCollection.Add(info);
                }
            }
            return translateableCollection;
        }

        public string Title
        {
            get
            {
                return "Google翻译";
            }
        }
         /// <summary>
         /// Filled by BindLanguages during construction; the setter lets callers replace the whole
         /// list.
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
        /// Performs no checks of its own and forwards to TranslateNoVerify, so the two methods
        /// behave the same.
        /// </summary>
        public string Translate(string fromLanguage, string toLanguage, string text, ContentType contentType)
        {
            return TranslateNoVerify(fromLanguage, toLanguage, text, contentType);
        }

        public string TranslateNoVerify(string fromLanguage, string toLanguage, string text, ContentType contentType)
        {
            try
            {

                // Enum.Equals resolves to object.Equals on the boxed values, so only PureText
                // takes the direct request path and every other ContentType is treated as HTML.
                if (System.Enum.Equals(contentType, ContentType.PureText))
                {
                    // NeedTranslate is false for blank text, and for text made only of single-byte
                    // characters going to English; either way the input comes back unchanged and
                    // no request is made.
                    if (Helper.NeedTranslate(text, toLanguage))
                    {
                        StringBuilder builder = new StringBuilder();
                        // Only the text is URL-encoded, so language codes go into the body as
                        // given, and the source code fills both hl and sl.
                        builder.Append("client=t"); builder.Append("&hl=" + fromLanguage);
                        builder.Append("&multires=1");
                        builder.Append("&otf=1");
                        builder.Append("&pc=1");
                        builder.Append("&sc=1");
                        builder.Append("&sl=").Append(fromLanguage); builder.Append("&ssel=0"); builder.Append("&text=").Append(HttpUtility.UrlEncode(text));
                        builder.Append("&tl=").Append(toLanguage); builder.Append("&tsel=0");
                        // GetServerUri lets configuration redirect the host. The non-empty body
                        // makes GetUrl send a POST.
                        string result = GetUrl(Helper.GetServerUri("http://translate.google.cn/translate_a/t"), builder.ToString(), true);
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
                // Only WebException is wrapped; other exception types from GetUrl propagate as
                // they are.
                throw new RequestWebException(ex);
            }
        }

        /// <summary>
        /// Sends the request and reduces the reply to the concatenated first fields of each
        /// sentence entry. Without post data the method stays at HttpWebRequest's default GET and
        /// no body is written. Accept-Encoding is only advertised when GZip is true, but the reply
        /// is decompressed according to its Content-Encoding header either way.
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

            if (!String.IsNullOrEmpty(PostData))
            {
                httpWebRequest.Method = "POST";

                byte[] postBuffer = Encoding.UTF8.GetBytes(PostData);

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
                // Text is decoded with the charset the response declares.
                StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding(webResponse.CharacterSet));

                string jsonString = streamReader.ReadToEnd();

                webResponse.Close();
                responseStream.Close();

                // Takes the text between the first "[[[" and the next "]]", then splits it on
                // "],[" into sentence entries. Example: a reply starting
                // [["Hola","Hello","",""],["Adios","Bye","",""]] (with a third leading bracket)
                // yields two segments, which ParseString turns into "Hola" and "Adios". The result
                // is "HolaAdios", because sentences are appended with no separator.
                int startindex = jsonString.IndexOf("[[[");
                if (startindex >= 0)
                {
                    startindex = startindex + 3;
                    int endindex = jsonString.IndexOf("]]", startindex);
                    if (endindex > startindex)
                    {
                        string[] sentence = jsonString.Substring(startindex, endindex - startindex).Split(new string[] { "],[" }, StringSplitOptions.None);
                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (string s in sentence)
                        {
                            stringBuilder.Append(ParseString(s));
                        }
                        string result = stringBuilder.ToString();
                        return result;
                    }
                }

                // Empty when "[[[" is absent or no "]]" follows it with content in between.
                return "";
            }
        }


        /// <summary>
        /// Drops the segment's first and last characters (the outer quotes) and splits on
        /// quote-comma-quote. Only a segment with exactly four fields contributes, giving its first
        /// field; anything else contributes an empty string. Example: "Hola","Hello","","" becomes
        /// Hola","Hello",""," which splits into Hola, Hello, empty, empty, so "Hola" is returned.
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

        #endregion

        #region ITranslateProvider 成员


        /// <summary>
        /// Set by BindLanguages from the "zh" entry; TranslateByDefault reads it.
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
        /// Passes the bound defaults. A null default goes into the body as an empty value, because
        /// appending a null string adds nothing.
        /// </summary>
        public string TranslateByDefault(string text, ContentType contentType)
        {
            return this.Translate(DefaultFromLanguage, DefaultToLanguage, text, contentType);
        }
        /// <summary>
        /// 谷歌翻译
        /// </summary>
        public bool Enable
        {
            // Constant true, which makes the constructor's language binding unconditional.
            get { return true; }
        }
        #endregion
    }
}
