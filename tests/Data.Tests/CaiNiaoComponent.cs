/*
 * Serves the WebSocket protocol on loopback port 13528 for IPv4 and IPv6, with one background
 * thread per connection, and answers JSON commands: getPrinters lists two printers, and print
 * records the task in Jobs, replies success, then adds either a preview URL to a small PDF file in
 * a temporary folder or a notifyPrintResult message. Current creates the single instance on first
 * use, which starts the listeners; nothing stops them, and background threads let the test process
 * exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Data.Tests
{
    /// <summary>
    /// Test stand-in for the CaiNiao print component (a local printing program the code reaches on
    /// ws://localhost:13528, its fixed port): a WebSocket server that lists its printers, takes print
    /// jobs, answers a preview with a file URL holding a PDF and a print with "printed". It runs until
    /// the test process ends (the program's socket warns the user when the component closes).
    /// </summary>
    public sealed class CaiNiaoComponent
    {
        private static CaiNiaoComponent _current;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cainiao-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every print task received, in arrival order; connection threads add to it under a lock
        /// on the list itself.
        /// </summary>
        public readonly List<JObject> Jobs = new List<JObject>();

        public static CaiNiaoComponent Current
        {
            get
            {
                if (_current == null)
                    _current = new CaiNiaoComponent();
                return _current;
            }
        }

        private CaiNiaoComponent()
        {
            Directory.CreateDirectory(_folder);
            foreach (var address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
            {
                var listener = new TcpListener(address, 13528);
                listener.Start();
                new Thread(() => { while (true) { var client = listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            // the connection ends when the test process does
            using (client)
            {
                // Any error, including the IOException Read throws when the peer closes, ends only
                // this connection.
                try { Talk(client); } catch (Exception) { }
            }
        }

        private void Talk(TcpClient client)
        {
            var stream = client.GetStream();
            var request = new StringBuilder();
            // Reads the HTTP upgrade request a byte at a time up to the blank line; if the stream
            // closes first, the connection is dropped without a reply.
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                    return;
                request.Append((char)b);
            }
            var key = "";
            foreach (var line in request.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                    key = line.Substring(line.IndexOf(':') + 1).Trim();
            // The handshake answer is the Base64 SHA-1 of the client's key joined with the
            // WebSocket protocol's fixed GUID.
            var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(reply, 0, reply.Length);
            while (true)
            {
                var head = Read(stream, 2);
                // The low four bits of the first byte give the opcode and the low seven bits of
                // the second the length; 126 means a 16-bit length follows and 127 a 64-bit one,
                // both big-endian.
                var opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                if (length == 126)
                    length = (Read(stream, 1)[0] << 8) | Read(stream, 1)[0];
                else if (length == 127)
                {
                    length = 0;
                    foreach (var b in Read(stream, 8))
                        length = (length << 8) | b;
                }
                // Client frames carry a four-byte mask when bit 0x80 is set; otherwise a zero mask
                // leaves the payload unchanged under the XOR below.
                var mask = (head[1] & 0x80) != 0 ? Read(stream, 4) : new byte[4];
                var payload = Read(stream, (int)length);
                for (var i = 0; i < payload.Length; i++)
                    payload[i] ^= mask[i % 4];
                // Close ends the connection, text frames are answered, and any other opcode is
                // read and ignored.
                if (opcode == 8)
                    return;
                if (opcode == 1)
                    foreach (var answer in Answer(JObject.Parse(Encoding.UTF8.GetString(payload))))
                        Send(stream, answer);
            }
        }

        /// <summary>
        /// The replies are built as JObjects: built from anonymous types in an iterator, they made the
        /// same test assembly's HttpListener stand-in (ApiServerFixture) stop answering under Mono.
        /// </summary>
        private List<JObject> Answer(JObject message)
        {
            var requestId = (string)message["requestID"];
            var answers = new List<JObject>();
            switch ((string)message["cmd"])
            {
                case "getPrinters":
                    answers.Add(new JObject
                    {
                        ["cmd"] = "getPrinters",
                        ["requestID"] = requestId,
                        ["printers"] = new JArray(Printer("Label-1", "enable"), Printer("Broken", "disable")),
                    });
                    break;
                case "print":
                    lock (Jobs)
                        Jobs.Add((JObject)message["task"]);
                    var reply = new JObject { ["cmd"] = "print", ["requestID"] = requestId, ["status"] = "success" };
                    answers.Add(reply);
                    // The reply is already in answers, so adding previewURL here still reaches the
                    // message sent; the PDF file holds only a header and the first document's
                    // orderId.
                    if ((bool)message["task"]["preview"])
                    {
                        var pdf = Path.Combine(_folder, requestId + ".pdf");
                        File.WriteAllText(pdf, "%PDF-1.4 " + message["task"]["documents"][0]["orderId"]);
                        reply["previewURL"] = new Uri(pdf).AbsoluteUri;
                    }
                    else
                    {
                        // A real print adds a second message, notifyPrintResult with taskStatus
                        // printed, sent after the success reply.
                        var status = new JObject { ["status"] = "success", ["msg"] = "", ["detail"] = "" };
                        answers.Add(new JObject { ["cmd"] = "notifyPrintResult", ["requestID"] = requestId, ["taskStatus"] = "printed", ["printStatus"] = new JArray(status) });
                    }
                    break;
            }
            // An unknown cmd gives an empty list, so nothing is sent back.
            return answers;
        }

        private static JObject Printer(string name, string status)
        {
            return new JObject { ["name"] = name, ["status"] = status };
        }

        private static void Send(NetworkStream stream, JObject message)
        {
            var payload = Encoding.UTF8.GetBytes(message.ToString());
            // 0x81 marks a final text frame, and server frames go unmasked; a 300-byte payload
            // gets 126 then 0x01 0x2C before the payload.
            var frame = new List<byte> { 0x81 };
            if (payload.Length < 126)
                frame.Add((byte)payload.Length);
            else
            {
                frame.Add(126);
                frame.Add((byte)(payload.Length >> 8));
                frame.Add((byte)payload.Length);
            }
            frame.AddRange(payload);
            lock (stream)
                stream.Write(frame.ToArray(), 0, frame.Count);
        }

        private static byte[] Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                // Stream.Read may return fewer bytes than asked, so it loops until count bytes
                // arrive; zero means the peer closed.
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new IOException("closed");
                read += n;
            }
            return buffer;
        }
    }
}
