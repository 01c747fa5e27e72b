/*
 * Tests utility helpers. RateHelper converts prices through saved exchange rates with the yuan as
 * base. FileUtility packs and unpacks .packet archives and detects file types. CaptureWebSocket
 * serves a local WebSocket for a capture plugin, and CSVHelper reads tab-separated exports. The
 * rates test runs through ProgramDomain so that the program folder is the test output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Xunit;

namespace Core.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void PricesAreConvertedThroughTheSavedRatesWithTheYuanAsBase()
        {
            ProgramDomain.Run(Rates);
        }

        static void Rates()
        {
            // Worked example for the conversion below: 14 USD at a rate of 7 is 98 yuan, and 98
            // divided by EUR's 8 gives 12.25.
            RateHelper.Current.SaveRate(RateHelper.AllRateKey, new List<ExchangeRate>
            {
                new ExchangeRate("美元", "USD", 7m, 7.1m),
                new ExchangeRate("欧元", "EUR", 0m, 8m),
            }, SerializeType.Json);
            // read back from the settings file, as the program does at start
            Assert.Equal(7d, RateHelper.Current.ReadRate());
            // The EUR conversion matches the number 8, not the 0 saved first for EUR.
            Assert.Equal(12.25m, RateHelper.Current.GetRateConverPrice(14m, "USD", "EUR"));
            // 7 yuan at the rate of 7 read above gives 1.
            Assert.Equal(1d, RateHelper.Current.GetRateConverPrice(7d, "CNY"));
            Assert.Equal(0.14d, RateHelper.Current.GetRateConverPrice(1d, "CNY", "USD", true));
            // With false the result is the exact 1/7, compared to ten places; with true it is
            // rounded to two places, 0.14.
            Assert.Equal(1d / 7, RateHelper.Current.GetRateConverPrice(1d, "CNY", "USD", false), 10);
            Assert.Null(RateHelper.Current.GetRate("GBP"));
            // For an unknown code, GetRate gives null, while a conversion throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => RateHelper.Current.GetRateConverPrice(1d, "GBP"));
        }

        [Fact]
        public void APacketIsPackedAndItsCsvComesBackAsTempCsv()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string source = Path.Combine(root, "source");
            Directory.CreateDirectory(Path.Combine(source, "images"));
            File.WriteAllText(Path.Combine(source, "config.inf"), "version=1");
            File.WriteAllText(Path.Combine(source, "products.csv"), "title,price");
            File.WriteAllBytes(Path.Combine(source, "images", "1.png"), new byte[] { 137, 80, 78, 71, 13, 10 });
            try
            {
                string packet = Path.Combine(root, "products.packet");
                // The packed file is expected to be detected as a ZIP by GetFileType.
                FileUtility.PackFiles(packet, source);
                Assert.Equal(FileType.ZIP, FileUtility.GetFileType(packet));

                string target = Path.Combine(root, "target");
                // Unpacking by extension writes the csv under the fixed name temp.csv. Asking for
                // a file that is not in the packet returns false.
                Assert.True(FileUtility.UnpackSpecifiedFilesExt(packet, target, "csv"));
                Assert.Equal("title,price", File.ReadAllText(Path.Combine(target, "temp.csv")));
                Assert.False(FileUtility.UnpackSpecifiedFiles(packet, target, "missing.inf"));

                // A full unpack restores the tree, including the images folder, and content is
                // compared through MD5.
                FileUtility.UnpackFiles(packet, target);
                Assert.Equal(FileType.PNG, FileUtility.GetFileType(Path.Combine(target, "images", "1.png")));
                Assert.Equal(FileUtility.GetMD5Hash(Path.Combine(source, "config.inf")), FileUtility.GetMD5Hash(Path.Combine(target, "config.inf")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TheCapturePluginConnectsAndItsRepliesAreKept()
        {
            // The server starts before any client connects, so IsConnect stays false until the
            // plugin connects.
            CaptureWebSocket.InitWebSocket();
            try
            {
                Assert.False(CaptureWebSocket.IsConnect());
                using (var plugin = new ClientWebSocket())
                {
                    plugin.ConnectAsync(new Uri("ws://127.0.0.1:" + CaptureWebSocket.Port + "/"), CancellationToken.None).Wait(10000);
                    // The connection is noticed asynchronously, so the test polls up to 100 times
                    // at 50 ms.
                    for (int i = 0; i < 100 && !CaptureWebSocket.IsConnect(); i++) Thread.Sleep(50);
                    Assert.True(CaptureWebSocket.IsConnect());

                    // The request text is expected to reach the client unchanged.
                    CaptureWebSocket.WebSocketRequest("{\"method\":\"GetCookies\"}");
                    var buffer = new byte[1024];
                    var received = plugin.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    Assert.Equal("{\"method\":\"GetCookies\"}", Encoding.UTF8.GetString(buffer, 0, received.Count));

                    // The padded reply must come back whole, spaces included, in Result.
                    string reply = "{\"method\":\"GetCookies\",\"cookies\":[]}" + new string(' ', 300);
                    plugin.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(reply)), WebSocketMessageType.Text, true, CancellationToken.None).Wait(10000);
                    for (int i = 0; i < 100 && CaptureWebSocket.Result != reply; i++) Thread.Sleep(50);
                    Assert.Equal(reply, CaptureWebSocket.Result);
                }
            }
            finally
            {
                // After disposal, the socket reports no connection and a request throws
                // InvalidOperationException.
                CaptureWebSocket.DisposeWebSocket();
            }
            Assert.False(CaptureWebSocket.IsConnect());
            Assert.Throws<InvalidOperationException>(() => CaptureWebSocket.WebSocketRequest("{}"));
        }

        [Fact]
        public void ATaobaoCsvIsReadWithItsHeaderAndQuotedMultiLineFields()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The file is UTF-16. A version line comes before the tab-separated header. The
                // quoted description spans two lines and holds a tab and doubled quotes, and the
                // last line repeats two header names.
                File.WriteAllText(file, "version 1.00\r\n宝贝名称\t宝贝价格\t宝贝描述\r\n\"Lamp, red\"\t12.5\t\"<p>line 1\r\nsay \"\"hi\"\"\t!</p>\"\r\n宝贝名称\t宝贝价格\r\n", Encoding.Unicode);
                Assert.Equal(new[] { "宝贝名称", "宝贝价格", "宝贝描述" }, CSVHelper.GetCsvHeadFromCsv(file));
                var table = CSVHelper.ToDataTable2(file);
                // Two rows: the multi-line record counts as one.
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("Lamp, red", table.Rows[0]["宝贝名称"]);
                // Doubled quotes become single ones, while the embedded line break and tab are
                // kept.
                Assert.Equal("<p>line 1\r\nsay \"hi\"\t!</p>", table.Rows[0]["宝贝描述"]);
                // The repeated header line is read as ordinary data, not skipped.
                Assert.Equal("宝贝名称", table.Rows[1]["宝贝名称"]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
