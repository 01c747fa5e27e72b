/*
 * A loopback HTTP server for tests. The constructor picks a free port and starts an HttpListener
 * on it. A background thread then answers requests one at a time: it reads each UTF-8 body, passes
 * it to the answer function and writes the result back. Dispose closes the listener, which makes
 * the waiting GetContext call throw, and the catch ends the thread quietly.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Core.Tests
{
    /// <summary>
    /// Answers every request on 127.0.0.1 (a free port): with one saved reply, or with what
    /// answer makes of the request body.
    /// </summary>
    internal sealed class ReplyServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Fixed reply: every request gets the same text, whatever its body.
        /// </summary>
        public ReplyServer(string reply)
            : this(body => reply)
        {
        }

        public ReplyServer(Func<string, string> answer)
        {
            // A TcpListener on port 0 lets the system choose a free port. It is stopped at once so
            // that HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Ends with a slash, as HttpListener prefixes must; callers append their path to it.
            Uri = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Uri);
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = _listener.GetContext();
                        string body;
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            body = reader.ReadToEnd();
                        byte[] data = Encoding.UTF8.GetBytes(answer(body));
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public string Uri { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
