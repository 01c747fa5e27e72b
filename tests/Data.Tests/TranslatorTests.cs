/*
 * Tests that TranslatorBLL translates the marked string properties of an object in place, nested
 * lists included, through the translator chosen in GTASetting. A local HTTP service answers in the
 * form the YouDao client reads. It returns each text prefixed with the requested language pair, so
 * the results show which texts were sent and how. The work runs inside ProgramHost.Run, and the
 * service URI is set on Translator before the translator is selected.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.Translators;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Data.Tests
{
    public class TranslatorTests
    {
        /// <summary>
        /// Title and Description are marked for translation and Sku is not. Variants holds nested
        /// listings that are translated as well.
        /// </summary>
        public class Listing : ITranslate
        {
            [TranslateAble]
            public string Title { get; set; }

            /// <summary>
            /// Marked with true: the test expects its HTML tags kept and each text run translated
            /// on its own.
            /// </summary>
            [TranslateAble(true)]
            public string Description { get; set; }

            public string Sku { get; set; }

            public List<Listing> Variants { get; set; }
        }

        // GTASetting (the chosen translator) lives under the program folder: run as the program runs
        [Fact]
        public void MarkedTextOfAnObjectIsTranslatedInPlace()
        {
            ProgramHost.Run(TranslateAListing);
        }

        /// <summary>
        /// A translation service on 127.0.0.1 answering in YouDao's form: each text comes back
        /// prefixed with the language pair it was asked for.
        /// </summary>
        private static HttpListener StartTranslationService(out string uri)
        {
            // Binds port 0 to learn a free port, then frees it so the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            uri = string.Format("http://127.0.0.1:{0}/translate/", port);
            var listener = new HttpListener();
            listener.Prefixes.Add(uri);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        // Disposing the listener makes GetContext throw, which ends the thread.
                        return;
                    }
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    // Splits the form body into name/value pairs and URL-decodes each value; "i"
                    // is the text and "type" is the language pair.
                    var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
                    // tgt is "[" + type + "]" + text, so type ZH_CN2EN with text 蓝色 gives
                    // "[ZH_CN2EN]蓝色".
                    var reply = new JObject
                    {
                        ["errorCode"] = "0",
                        ["translateResult"] = new JArray { new JArray { new JObject { ["src"] = form["i"], ["tgt"] = "[" + form["type"] + "]" + form["i"] } } },
                    };
                    var bytes = Encoding.UTF8.GetBytes(reply.ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void TranslateAListing()
        {
            string uri;
            using (var service = StartTranslationService(out uri))
            {
                Translator.YouDaoTranslateUri = uri;
                GTASetting.Current.SelectedTranslator = TranslatorType.YouDao;
                var bll = new TranslatorBLL();
                Assert.Contains(LanguagesEnum.All, bll.Langs);
                Assert.Contains(LanguagesEnum.German, bll.Langs);

                var listing = new Listing
                {
                    Title = "红色连衣裙",
                    Description = "<p>大码 <b>纯棉</b></p>",
                    Sku = "A-1",
                    Variants = new List<Listing> { new Listing { Title = "蓝色" } },
                };
                // Chinese to English reaches the service as the pair ZH_CN2EN.
                bll.Translate(listing, LanguagesEnum.Chinese, LanguagesEnum.English);

                Assert.Equal("[ZH_CN2EN]红色连衣裙", listing.Title);
                // The space after the first text run is dropped, and the text inside <b> is sent
                // as its own run.
                Assert.Equal("<p>[ZH_CN2EN]大码<b>[ZH_CN2EN]纯棉</b></p>", listing.Description);
                Assert.Equal("A-1", listing.Sku);
                Assert.Equal("[ZH_CN2EN]蓝色", listing.Variants[0].Title);

                // a service the program has no client for offers no languages
                GTASetting.Current.SelectedTranslator = TranslatorType.Aliyun;
                // Langs comes back as null, not as an empty list.
                Assert.Null(bll.Langs);
            }
        }
    }
}
