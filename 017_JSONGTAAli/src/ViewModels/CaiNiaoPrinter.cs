/*
 * Talks to a local print service over a WebSocket. The constructor connects and wires the event
 * handlers, and GetPrinters and PrintOrder send JSON commands. Replies and errors are not returned
 * but recorded in the public state and message fields, so callers read those fields after the
 * service answers. Open is called before each send to wait out a pending connection and reopen a
 * socket that is not open.
 */
using System;
using System.Collections;
using JSON.GTA.ControlLibrary;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using WebSocket4Net;

namespace JSON.GTA.Ali.ViewModels
{
    public class CaiNiaoPrinter
    {
        private readonly WebSocket _socket;
        /// <summary>
        /// Null until the first event arrives. It becomes true after any reply and false after a
        /// socket error.
        /// </summary>
        public bool? state;
        /// <summary>
        /// Holds the raw text of the last reply, or the message of the last socket error.
        /// </summary>
        public string message = string.Empty;

        /// <summary>
        /// Starts connecting at once to a fixed local endpoint with no subprotocol, cookies or TLS,
        /// and subscribes the reply, close and error handlers first.
        /// </summary>
        public CaiNiaoPrinter()
        {
            _socket = new WebSocket("ws://localhost:13528", "", null, null, "", "",
                WebSocketVersion.None, null, System.Security.Authentication.SslProtocols.None, 0);
            _socket.MessageReceived += this.Socket_MessageReceived;
            _socket.Closed += websocket_Closed;
            _socket.Error += websocket_Error;
            _socket.Open();
        }

        private void websocket_Error(object sender, ErrorEventArgs e)
        {
            state = false;
            message = e.Exception.Message;
        }

        /// <summary>
        /// Spins while the socket is still connecting, then reopens it if the connection did not
        /// end up open.
        /// </summary>
        public void Open()
        {
            while (_socket.State == WebSocketState.Connecting)
            {
            }
            if (_socket.State != WebSocketState.Open)
            {
                _socket.Open();
            }
        }


        /// <summary>
        /// Every close of the connection shows a message box.
        /// </summary>
        private void websocket_Closed(object sender, EventArgs e)
        {
            MessageBoxHelper.ShowMessage("close");
        }

        public void Dispose()
        {
            _socket.Close();
            _socket.Dispose();
        }


        /// <summary>
        /// Each request gets a fresh GUID as its requestID. The printer list comes back only
        /// through the reply handler.
        /// </summary>
        public void GetPrinters()
        {
            Open();
            _socket.Send(JsonConvert.SerializeObject(new
            {
                cmd = "getPrinters",
                requestID = Guid.NewGuid().ToString(),
                version = "1.0"
            }));
        }

        /// <summary>
        /// The tuple holds the template URL in Item1 and the JSON print data in Item2. Item2 must
        /// parse as a JSON object.
        /// </summary>
        public void PrintOrder(string printerName, string preview, Tuple<string, string,string> tuple)
        {
            var collection = new ArrayList()
            {
                new
                {
                    templateURL = tuple.Item1,
                    data = new ArrayList()
                    {
                        JObject.Parse(tuple.Item2),
                    }
                }
            };

            DateTime dateStart = new DateTime(1970, 1, 1);
            DateTime dateEnd = TimeZone.CurrentTimeZone.ToLocalTime(dateStart);
            // Milliseconds between now and the Unix epoch expressed in local time. This makes each
            // documentID unique per template and millisecond, for example "tpl_1700000000000".
            long timeStampEnd = (long)(DateTime.Now - dateEnd).TotalMilliseconds;

            var param = new
            {
                cmd = "print",
                task = tuple.Item1,
                version = "1.0",
                action = new
                {
                    documentID = tuple.Item1+"_"+timeStampEnd,
                    previewImage = preview,
                    printer = printerName,
                    duplex = "oneByOne",
                    copies = 1,
                    pageCount = 100,
                    contents = collection
                }
            };
            this.Open();
            _socket.Send(JsonConvert.SerializeObject(param));
        }

        private void Socket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            state = true;
            message = e.Message;
        }
    }
}
