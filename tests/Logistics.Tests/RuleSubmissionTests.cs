/*
 * Submits a packet's order through LogisticsBLL for the Mxe56 carrier to a local HttpListener. The
 * listener answers the carrier's login, channel list and order creation requests.
 * LogisticsServerUri points at the listener's port, so the carrier's address is redirected there.
 * The test checks the channels returned, the tracking number and order id passed back, and the
 * JSON order the listener received. It also checks the messages raised for a refused channel and a
 * wrong password. A second test checks that asking for a BLL for a company that has none throws,
 * and that the message names the company.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using Newtonsoft.Json.Linq;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    /// <summary>
    /// Rule-based submission (066 LogisticsBLL): an order of a packet submitted to a HuaLei-system
    /// carrier, whose server (written as an IP address) is a stand-in on this machine.
    /// </summary>
    [Collection("program settings")]
    public class RuleSubmissionTests
    {
        /// <summary>
        /// Stand-in for a HuaLei-system carrier server: one login, one channel, and orders it
        /// numbers itself; it keeps the orders it is sent.
        /// </summary>
        class HuaLeiServer : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Filled on the listener's thread and read by the test after submitting. The count of
            /// orders numbers each reply.
            /// </summary>
            public readonly List<JObject> Orders = new List<JObject>();

            public HuaLeiServer(string prefix)
            {
                _listener.Prefixes.Add(prefix);
                _listener.Start();
                // Requests are served on a background thread, so the thread does not keep the
                // process alive; listening has already started when the constructor returns.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                // GetContext throws HttpListenerException once Dispose closes the listener, and
                // that ends the loop.
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    string reply;
                    var query = context.Request.QueryString;
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/selectAuth.htm":
                            // Login succeeds only for the user name and password the test sets on
                            // the account. It returns customer_userid 99, which every accepted
                            // order must carry.
                            reply = query["username"] == "seller" && query["password"] == "secret"
                                ? "{'ack':'true','customer_id':'21','customer_userid':'99'}" : "{'ack':'false','message':'login'}";
                            break;
                        case "/getProductList.htm":
                            // Two channels, with ids 1 and 2; only id 1 is accepted when ordering.
                            reply = "[{'product_id':'1','product_shortname':'EUB'},{'product_id':'2','product_shortname':'DHL'}]";
                            break;
                        case "/createOrderApi.htm":
                            // The order arrives form-encoded, with its JSON in the param field.
                            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                            var order = JObject.Parse(form["param"]);
                            Orders.Add(order);
                            // An accepted order n gets tracking number LX{n}CN and order id
                            // 900{n}, so the first gives LX1CN and 9001; a refused order gets a
                            // URL-encoded message.
                            reply = (string)order["customer_userid"] == "99" && (string)order["product_id"] == "1"
                                ? "{'ack':'true','tracking_number':'LX" + Orders.Count + "CN','order_id':'900" + Orders.Count + "'}"
                                : "{'ack':'false','message':'" + HttpUtility.UrlEncode("渠道不存在") + "'}";
                            break;
                        default:
                            reply = "{}";
                            break;
                    }
                    var buffer = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        [Fact]
        public void APacketIsSubmittedToTheCarrierAndItsTrackingNumberComesBack()
        {
            var port = FreePort();
            // Written before ProgramHost.Run, so the program domain reads the listener's address.
            LogisticsServerTests.SetProgramSetting("LogisticsServerUri", "http://127.0.0.1:" + port);
            try
            {
                ProgramHost.Run(Submit);
            }
            finally
            {
                LogisticsServerTests.SetProgramSetting("LogisticsServerUri", null);
            }
        }

        /// <summary>
        /// Binding port 0 lets the operating system pick an unused loopback port, which is then
        /// released for the listener.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void Submit()
        {
            // HttpListener prefixes must end in a slash, so one is added to the configured
            // address.
            using (var server = new HuaLeiServer(ConfigurationManager.AppSettings["LogisticsServerUri"] + "/"))
            {
                // Mxe56's server is written as an IP address: the setting sends it here
                var bll = LogisticsBLL.CreateInstance(LogisticsCompany.Mxe56);
                Assert.Equal(LogisticsCompany.Mxe56, bll.Company);
                bll.Account = new LogisticsClientAccount { SeqId = 7, AccountName = "seller", AccountPassword = "secret" };
                // The rule's PlatformLogisticsWay is what the result reports back.
                bll.LogisticsRule = new LogisticsRule { PlatformLogisticsWay = "EMS" };
                // Channel names are the product_shortname values from the listener's list.
                Assert.Equal(new[] { "EUB", "DHL" }, bll.GetChannels().Select(c => c.Name));

                // LogisticsWay carries the channel id, here 1, which the listener accepts.
                var order = new LogisticsOrder(LogisticsOrderTests.CreateOrder("US"), LogisticsCompany.Mxe56) { LogisticsWay = "1" };
                var result = bll.Sumbit(order);
                Assert.Equal("LX1CN", result.TrackingNumber);
                // PostAccountId holds the order_id the carrier returned.
                Assert.Equal("9001", result.PostAccountId);
                Assert.Equal("EMS", result.PlatformLogisticsWay);
                var sent = server.Orders.Single();
                Assert.Equal("80011001", (string)sent["order_customerinvoicecode"]);
                Assert.Equal("US", (string)sent["country"]);
                // Two invoice lines, one for each product, including the one with quantity 0.
                Assert.Equal(2, sent["orderInvoiceParam"].Count());

                order.LogisticsWay = "2";
                // Channel 2 is refused, and the exception carries the listener's message
                // URL-decoded.
                Assert.Equal("渠道不存在", Assert.Throws<Exception>(() => bll.Sumbit(order)).Message);
                bll.Account.AccountPassword = "wrong";
                // With the wrong password, login fails first, and the message differs from the
                // listener's login reply.
                Assert.Equal("用户名或密码错误", Assert.Throws<Exception>(() => bll.Sumbit(order)).Message);
            }
        }

        [Fact]
        public void ACarrierWithoutABllIsRefusedByName()
        {
            ProgramHost.Run(Refused);
        }

        static void Refused()
        {
            var error = Assert.Throws<Exception>(() => LogisticsBLL.CreateInstance(LogisticsCompany.ShuiHu));
            // The message names the company by its display name.
            Assert.Equal("未实现该物流公司(水浒国际)的接口", error.Message);
        }
    }
}
