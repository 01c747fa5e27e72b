/*
 * Runs a minimal WebSocket server on the loopback address. InitWebSocket binds the listener and
 * starts an accept thread. Each accepted connection gets its own receive thread, which performs
 * the handshake, becomes the current _client and reassembles text messages into Result.
 * WebSocketRequest writes one unmasked text frame to the current client. DisposeWebSocket stops
 * the listener and closes that client, so the blocking accept and read calls fail and the threads
 * end. _client is swapped atomically when a new connection arrives and is cleared only by the
 * thread that owns it; writes to a client's stream lock on that client.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 采集插件的连接：本程序在 127.0.0.1 上开一个 WebSocket 服务（端口为程序配置 CaptureWebSocketPort，没有时取空闲端口），
    /// 浏览器中的采集插件连上来（插件页面的地址带有 ?port=端口）。WebSocketRequest 向插件发送请求，插件的回复保存在 Result 中。
    /// </summary>
    public static class CaptureWebSocket
    {
        /// <summary>
        /// Fixed GUID from the WebSocket handshake, appended to the client's key before hashing to
        /// build Sec-WebSocket-Accept.
        /// </summary>
        private const string AcceptKeyGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        /// <summary>
        /// Guards only starting and stopping the server; other readers of _client take a local copy
        /// instead of locking.
        /// </summary>
        private static readonly object _lock = new object();
        private static TcpListener _listener;
        private static TcpClient _client;

        /// <summary>
        /// 服务的端口（InitWebSocket 之后有效）
        /// </summary>
        public static int Port { get; private set; }

        /// <summary>
        /// 插件最后发来的消息
        /// </summary>
        public static string Result { get; private set; }

        /// <summary>
        /// 当前采集的平台
        /// </summary>
        public static Enum ShopType { get; set; }

        /// <summary>
        /// 开始服务（已开始时不做什么）
        /// </summary>
        public static void InitWebSocket()
        {
            lock (_lock)
            {
                if (_listener != null)
                    return;
                int port;
                // A missing or non-numeric setting leaves port at 0, so the OS assigns a free
                // port, which is read back from LocalEndpoint into Port.
                int.TryParse(ConfigurationManager.AppSettings["CaptureWebSocketPort"], out port);
                _listener = new TcpListener(IPAddress.Loopback, port);
                _listener.Start();
                Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
                // The listener is passed as thread state so the loop keeps using the instance it
                // started with after _listener is reset; background threads do not keep the
                // process alive.
                new Thread(Accept) { IsBackground = true, Name = "CaptureWebSocket" }.Start(_listener);
            }
        }

        /// <summary>
        /// 结束服务并断开插件
        /// </summary>
        public static void DisposeWebSocket()
        {
            lock (_lock)
            {
                if (_listener != null)
                    _listener.Stop();
                // Clearing the field lets a later InitWebSocket start a new server.
                _listener = null;
                if (_client != null)
                    _client.Close();
                _client = null;
            }
        }

        /// <summary>
        /// 插件是否已连接
        /// </summary>
        public static bool IsConnect()
        {
            // The field is read once, so a concurrent swap to null cannot strike between the check
            // and the Connected read; Connected reflects the most recent I/O on the socket.
            var client = _client;
            return client != null && client.Connected;
        }

        /// <summary>
        /// 向插件发送请求（文本）
        /// </summary>
        public static void WebSocketRequest(string json)
        {
            var client = _client;
            if (client == null || !client.Connected)
                throw new InvalidOperationException("采集插件没有连接");
            byte[] payload = Encoding.UTF8.GetBytes(json);
            using (var frame = new MemoryStream())
            {
                // 0x81 is FIN plus the text opcode, so the whole message goes out as one final
                // text frame; server frames carry no mask.
                frame.WriteByte(0x81);
                // Payloads under 126 bytes put the length in the second byte; up to 65535 bytes
                // use marker 126 and a 16-bit big-endian length; larger ones use 127 and 64 bits.
                // For example, 300 bytes gives 126, 0x01, 0x2C.
                if (payload.Length < 126)
                {
                    frame.WriteByte((byte)payload.Length);
                }
                else if (payload.Length <= ushort.MaxValue)
                {
                    frame.WriteByte(126);
                    frame.WriteByte((byte)(payload.Length >> 8));
                    frame.WriteByte((byte)payload.Length);
                }
                else
                {
                    frame.WriteByte(127);
                    for (int i = 7; i >= 0; i--)
                        frame.WriteByte((byte)((long)payload.Length >> (8 * i)));
                }
                frame.Write(payload, 0, payload.Length);
                // Locking on the client keeps this frame from interleaving with a pong that the
                // receive thread writes.
                lock (client)
                {
                    client.GetStream().Write(frame.ToArray(), 0, (int)frame.Length);
                }
            }
        }

        private static void Accept(object state)
        {
            var listener = (TcpListener)state;
            try
            {
                while (true)
                {
                    // Blocks until a connection arrives; after Stop it throws, which ends the
                    // loop.
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(Receive) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception)
            {
                // 服务已结束
            }
        }

        private static void Receive(object state)
        {
            var client = (TcpClient)state;
            try
            {
                NetworkStream stream = client.GetStream();
                // A failed handshake closes only this connection and leaves the current _client
                // untouched.
                if (!Handshake(stream))
                {
                    client.Close();
                    return;
                }
                // 新连上的插件取代原来的
                var old = Interlocked.Exchange(ref _client, client);
                // Closing the replaced connection makes its own receive thread fail out of its
                // read loop.
                if (old != null && old != client)
                    old.Close();
                using (var message = new MemoryStream())
                {
                    while (true)
                    {
                        // Each frame starts with FIN and opcode, then the mask flag and 7-bit
                        // length; end of stream before these bytes ends the loop.
                        int head = stream.ReadByte();
                        int second = stream.ReadByte();
                        if (head < 0 || second < 0)
                            break;
                        long length = second & 0x7F;
                        // 126 means a 16-bit big-endian length follows; C# evaluates the operands
                        // left to right, so the first byte read is the high one.
                        if (length == 126)
                            length = (ReadExactly(stream, 1)[0] << 8) | ReadExactly(stream, 1)[0];
                        else if (length == 127)
                        {
                            // 127 means an 8-byte big-endian length follows, folded in high byte
                            // first.
                            length = 0;
                            foreach (byte b in ReadExactly(stream, 8))
                                length = (length << 8) | b;
                        }
                        // Client frames carry a 4-byte mask that is XORed over the payload
                        // cyclically; for example, payload byte 5 uses mask[1].
                        byte[] mask = (second & 0x80) != 0 ? ReadExactly(stream, 4) : null;
                        byte[] payload = ReadExactly(stream, (int)length);
                        if (mask != null)
                        {
                            for (int i = 0; i < payload.Length; i++)
                                payload[i] ^= mask[i % 4];
                        }
                        int opcode = head & 0x0F;
                        // Opcode 8 is close: the loop ends and the connection is then closed.
                        if (opcode == 8)
                            break;
                        // Opcode 9 is ping, answered with an empty pong (0x8A, length 0) under the
                        // client lock.
                        if (opcode == 9)
                        {
                            lock (client)
                            {
                                stream.Write(new byte[] { 0x8A, 0 }, 0, 2);
                            }
                            continue;
                        }
                        // Text (1) and continuation (0) frames append to the buffer; when FIN is
                        // set, the buffered bytes are decoded as UTF-8 into Result and the buffer
                        // is cleared. Frames with other opcodes are read and ignored.
                        if (opcode == 1 || opcode == 0)
                        {
                            message.Write(payload, 0, payload.Length);
                            if ((head & 0x80) != 0)
                            {
                                Result = Encoding.UTF8.GetString(message.ToArray());
                                message.SetLength(0);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 连接断开
            }
            // Clears _client only if it still refers to this connection, so a newer connection
            // that already replaced it stays current.
            Interlocked.CompareExchange(ref _client, null, client);
            client.Close();
        }

        private static bool Handshake(NetworkStream stream)
        {
            var request = new StringBuilder();
            // Reads the upgrade request one byte at a time up to the blank line, so no byte of the
            // first frame is consumed; each byte is cast straight to char.
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return false;
                request.Append((char)b);
            }
            // The key is the first non-space run after the header name, matched
            // case-insensitively.
            Match key = Regex.Match(request.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase);
            if (!key.Success)
                return false;
            string accept;
            using (SHA1 sha1 = SHA1.Create())
            {
                // The accept value is the Base64 of the SHA-1 of the key followed by the GUID.
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + AcceptKeyGuid)));
            }
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(response, 0, response.Length);
            return true;
        }

        /// <summary>
        /// Loops because Read may return fewer bytes than asked; zero means the peer closed,
        /// reported as EndOfStreamException so the receive loop exits.
        /// </summary>
        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    throw new EndOfStreamException();
                offset += read;
            }
            return buffer;
        }
    }
}
