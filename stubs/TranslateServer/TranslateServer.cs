// Stand-in for the Google (translate_a/t) and Youdao (translate) translation servers, which can't
// be had here: an HttpListener on 127.0.0.1 that answers the form posts of 112's providers in the
// reply shapes they read, translating each line by a glossary (longest phrase first; words it
// doesn't know pass unchanged).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TranslateServer
{
    public sealed class TranslateServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly KeyValuePair<string, string>[] _glossary;
        private readonly Thread _thread;

        /// <summary>
        /// glossary: source phrase → its translation (one language pair, as a test needs it)
        /// </summary>
        public TranslateServer(IDictionary<string, string> glossary)
        {
            _glossary = glossary.OrderByDescending(p => p.Key.Length).ToArray();
            Port = FreePort();
            _listener.Prefixes.Add(Uri);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public int Port { get; private set; }

        /// <summary>
        /// The base address to give the program (setting TranslateServerUri).
        /// </summary>
        public string Uri
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// The language pairs asked for, as "from>to".
        /// </summary>
        public List<string> Requests = new List<string>();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    NameValueCollection form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
                    string path = context.Request.Url.AbsolutePath;
                    string reply;
                    if (path.EndsWith("/translate_a/t"))
                    {
                        reply = Google(form);
                    }
                    else if (path.EndsWith("/translate"))
                    {
                        reply = Youdao(form);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                        reply = "";
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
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

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
