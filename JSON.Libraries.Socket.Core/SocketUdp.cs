/*
 * Opens a UDP channel to a notification server. Creating a client connects a UdpClient to the
 * server endpoint and sends the identity once as a UTF-8 JSON datagram. It then starts a
 * background thread that parses each incoming datagram as a SocketMessage and passes it to the
 * callback, which runs on that receive thread. Dispose closes the socket, which ends the receive
 * loop. The identity is sent only at creation.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JSON.Libraries.Socket.Core.Message;
using Newtonsoft.Json;

namespace JSON.Libraries.Socket.Core.Message
{
    public enum MessageType
    {
        /// <summary>
        /// 通知：显示给用户
        /// </summary>
        Notice,
    }

    /// <summary>
    /// 服务器发来的一条消息（一个数据报，JSON）
    /// </summary>
    public class SocketMessage
    {
        public MessageType MessageType { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public DateTime MessageTime { get; set; }
    }
}

namespace JSON.Libraries.Socket.Core
{
    /// <summary>
    /// 客户端的身份：登记时发给服务器
    /// </summary>
    public class ClientIndentity
    {
        public ClientIndentity(string clientId, string version, int accountId, string accountName)
        {
            ClientId = clientId;
            Version = version;
            AccountId = accountId;
            AccountName = accountName;
        }

        public string ClientId { get; private set; }

        public string Version { get; private set; }

        public int AccountId { get; private set; }

        public string AccountName { get; private set; }
    }

    /// <summary>
    /// 一个打开的通知通道；Dispose 关闭它
    /// </summary>
    public interface ISocketInfo : IDisposable
    {
        ClientIndentity Identity { get; }
    }

    public static class SocketUdpFactory
    {
        /// <summary>
        /// 向服务器登记身份（一个 JSON 数据报），之后在后台线程接收服务器的消息并交给 received
        /// </summary>
        public static ISocketInfo CreateClient(ClientIndentity identity, IPEndPoint server, Action<SocketMessage> received)
        {
            return new UdpSocketInfo(identity, server, received);
        }

        private class UdpSocketInfo : ISocketInfo
        {
            private readonly UdpClient _client;
            private readonly Action<SocketMessage> _received;

            public UdpSocketInfo(ClientIndentity identity, IPEndPoint server, Action<SocketMessage> received)
            {
                Identity = identity;
                _received = received;
                // The socket takes the server's address family, so an IPv6 endpoint works as well
                // as an IPv4 one.
                _client = new UdpClient(server.AddressFamily);
                // A connected UDP socket needs no address in Send and only receives datagrams from
                // that server.
                _client.Connect(server);
                // Json.NET writes the four public properties ClientId, Version, AccountId and
                // AccountName by name.
                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(identity));
                _client.Send(data, data.Length);
                // A background thread does not keep the process alive while it is blocked in
                // Receive.
                new Thread(Receive) { IsBackground = true }.Start();
            }

            public ClientIndentity Identity { get; private set; }

            private void Receive()
            {
                while (true)
                {
                    SocketMessage message;
                    try
                    {
                        // Receive requires a ref endpoint; the sender address it fills in is not
                        // used.
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        message = JsonConvert.DeserializeObject<SocketMessage>(Encoding.UTF8.GetString(_client.Receive(ref remote)));
                    }
                    catch (ObjectDisposedException)
                    {
                        // Thrown once Dispose has closed the client; the thread ends here.
                        return;
                    }
                    catch (SocketException)
                    {
                        // 服务器未监听时对方回 ICMP 端口不可达；通道关闭后也到这里
                        if (_client.Client == null)
                            return;
                        continue;
                    }
                    catch (JsonException)
                    {
                        // A datagram that is not valid JSON for SocketMessage is dropped, and the
                        // loop waits for the next one.
                        continue;
                    }
                    // DeserializeObject returns null for an empty or literal null payload, and
                    // such datagrams are skipped.
                    if (message != null)
                        _received(message);
                }
            }

            public void Dispose()
            {
                _client.Close();
            }
        }
    }
}
