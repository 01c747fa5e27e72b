using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CarrierServers
{
    /// <summary>
    /// Shared by the carrier stand-in servers of stubs/CarrierServers and the AliExpress, DHGate, Magento and Wish stand-ins (those servers can't
    /// be had): a small HTTP server on 127.0.0.1 that hands every request to its family's Handle.
    /// </summary>
    public abstract class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        protected StandInServer()
        {
        }

        /// <summary>
        /// A server that listens on port once started (Start()).
        /// </summary>
        protected StandInServer(int port)
        {
            Port = port;
        }

        public int Port { get; private set; }

        /// <summary>
        /// http://127.0.0.1:port/
        /// </summary>
        public string Address
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public StandInServer Start(int port)
        {
            Port = port;
            _listener.Prefixes.Add(Address);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        public StandInServer Start()
        {
            return Start(Port);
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
                    lock (this)
                    {
                        Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Reply(context, ex.Message, "text/plain", 500);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        /// <summary>
        /// Answers one request (the server's stores are locked meanwhile).
        /// </summary>
        protected abstract void Handle(HttpListenerContext context);

        protected static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        protected static void Reply(HttpListenerContext context, string text, string contentType, int status = 200)
        {
            Reply(context, Encoding.UTF8.GetBytes(text), contentType + "; charset=utf-8", status);
        }

        protected static void Reply(HttpListenerContext context, byte[] data, string contentType, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// A port no one listens on now.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The servers' Main: &lt;server&gt; port, until Enter is pressed.
        /// </summary>
        public static void Run(StandInServer server, string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("usage: " + server.GetType().Name + " <port>");
                return;
            }
            using (server.Start(port))
            {
                Console.WriteLine(server.GetType().Name + " listening on " + server.Address + " (Enter stops it)");
                Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Writes the labels the stand-ins hand out: a one-page PDF holding the given lines.
    /// </summary>
    public static class Pdf
    {
        public static byte[] Create(params string[] lines)
        {
            var text = new StringBuilder("BT /F1 12 Tf 40 800 Td 16 TL");
            foreach (var line in lines)
            {
                text.Append(" (");
                foreach (var c in line ?? string.Empty)
                {
                    text.Append(c == '(' || c == ')' || c == '\\' ? "\\" + c : c < 32 || c > 126 ? "?" : c.ToString());
                }
                text.Append(") '");
            }
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
