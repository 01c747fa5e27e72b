/*
 * Base class for translation clients. CreateInstance maps a TranslatorType to a subclass, and each
 * subclass implements Translate and sends its request through the shared Post helper. Post sends a
 * UTF-8 form body and returns the reply body as text. The service addresses are static, loaded
 * from appSettings once by the static constructor, and open to reassignment.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace JSON.Translators
{
    /// <summary>
    /// 翻译器：CreateInstance 按翻译服务创建，Translate 把文本从一种语言译为另一种。
    /// 服务地址来自程序配置（appSettings：YouDaoTranslateUri、GoogleTranslateUri），没有配置时用服务的公开地址。
    /// </summary>
    public abstract class Translator
    {
        static Translator()
        {
            YouDaoTranslateUri = ConfigurationManager.AppSettings["YouDaoTranslateUri"] ?? "http://fanyi.youdao.com/translate?smartresult=dict&smartresult=rule";
            GoogleTranslateUri = ConfigurationManager.AppSettings["GoogleTranslateUri"] ?? "http://translate.google.cn/translate_a/t";
        }

        /// <summary>
        /// 有道翻译的地址
        /// </summary>
        public static string YouDaoTranslateUri { get; set; }

        /// <summary>
        /// Google 翻译的地址
        /// </summary>
        public static string GoogleTranslateUri { get; set; }

        /// <summary>
        /// 创建翻译器；Default 为有道。本库没有客户端的服务（Aliyun、Ali 由程序的翻译服务完成）抛出 NotSupportedException
        /// </summary>
        public static Translator CreateInstance(TranslatorType type)
        {
            switch (type)
            {
                case TranslatorType.Default:
                case TranslatorType.YouDao:
                    return new YouDaoTranslator();
                case TranslatorType.Google:
                    return new GoogleTranslator();
                default:
                    throw new NotSupportedException(string.Format("没有 {0} 翻译的客户端", type));
            }
        }

        /// <summary>
        /// 翻译文本
        /// </summary>
        public abstract string Translate(string text, TransloatorLanguages from, TransloatorLanguages to);

        /// <summary>
        /// 以表单方式提交，返回回复的文本
        /// </summary>
        protected static string Post(string uri, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // GZip and deflate replies are decompressed automatically before they are read.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // Turns off the Expect: 100-continue handshake, so the body goes out with the headers
            // instead of waiting for the server's interim reply.
            request.ServicePoint.Expect100Continue = false;
            // ContentLength is set from the UTF-8 byte count, not the string length, so multi-byte
            // characters are counted correctly.
            byte[] datas = Encoding.UTF8.GetBytes(form);
            request.ContentLength = datas.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(datas, 0, datas.Length);
            }
            // GetResponse throws WebException for HTTP error statuses. The body is always decoded
            // as UTF-8, whatever charset the response declares.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
