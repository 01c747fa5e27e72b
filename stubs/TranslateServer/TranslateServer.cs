// Stand-in for the Google (translate_a/t) and Youdao (translate) translation servers, which can't
// be had here: a StandInServer on 127.0.0.1 that answers the form posts of 112's providers in the
// reply shapes they read, translating each line by a glossary (longest phrase first; words it
// doesn't know pass unchanged).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TranslateServer
{
    public sealed class TranslateServer : CarrierServers.StandInServer
    {
        private readonly KeyValuePair<string, string>[] _glossary;

        /// <summary>
        /// glossary: source phrase → its translation (one language pair, as a test needs it)
        /// </summary>
        public TranslateServer(IDictionary<string, string> glossary)
        {
            _glossary = glossary.OrderByDescending(p => p.Key.Length).ToArray();
            Start(FreePort());
        }

        /// <summary>
        /// The base address to give the program (setting TranslateServerUri).
        /// </summary>
        public string Uri
        {
            get { return Address; }
        }

        /// <summary>
        /// The language pairs asked for, as "from>to".
        /// </summary>
        public List<string> Requests = new List<string>();

        protected override void Handle(HttpListenerContext context)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(ReadBody(context), Encoding.UTF8);
            string path = context.Request.Url.AbsolutePath;
            if (path.EndsWith("/translate_a/t"))
            {
                Reply(context, Google(form), "text/plain");
            }
            else if (path.EndsWith("/translate"))
            {
                Reply(context, Youdao(form), "text/plain");
            }
            else
            {
                Reply(context, "", "text/plain", 404);
            }
        }

        /// <summary>
        /// Google: fields sl, tl, text; reply [[["target","source","",""],…],…] with one sentence per line.
        /// </summary>
        private string Google(NameValueCollection form)
        {
            lock (Requests) Requests.Add(form["sl"] + ">" + form["tl"]);
            string[] lines = (form["text"] ?? "").Split('\n');
            var sentences = lines.Select((line, i) =>
            {
                string source = i < lines.Length - 1 ? line + "\n" : line;
                return new JArray(Translate(source), source, "", "");
            });
            return new JArray(new JArray(sentences), "zh-CN").ToString(Formatting.None);
        }

        /// <summary>
        /// Youdao: fields type ("FROM2TO") and i; reply {"errorCode":0,"translateResult":[[{"src","tgt"}],…]}, one array per line.
        /// </summary>
        private string Youdao(NameValueCollection form)
        {
            string type = form["type"] ?? "";
            lock (Requests) Requests.Add(type.Replace("2", ">"));
            var paragraphs = (form["i"] ?? "").Replace("\r\n", "\n").Split('\n')
                .Select(line => new JArray(new JObject { { "src", line }, { "tgt", Translate(line) } }));
            return new JObject { { "type", type }, { "errorCode", 0 }, { "translateResult", new JArray(paragraphs) } }.ToString(Formatting.None);
        }

        private string Translate(string text)
        {
            var result = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                var hit = _glossary.FirstOrDefault(p => string.CompareOrdinal(text, i, p.Key, 0, p.Key.Length) == 0);
                if (hit.Key != null && hit.Key.Length > 0)
                {
                    result.Append(hit.Value);
                    i += hit.Key.Length;
                }
                else
                {
                    result.Append(text[i]);
                    i++;
                }
            }
            return result.ToString();
        }
    }
}
