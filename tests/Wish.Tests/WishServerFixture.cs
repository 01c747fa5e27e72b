using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json.Linq;
using Xunit;


namespace Wish.Tests
{
    /// <summary>
    /// Starts the Wish stand-in on 127.0.0.1 at a free port with one merchant, and points the
    /// program's Wish addresses (WishUrl, WishUrlV3) at it; the program's server stand-in likewise
    /// (ApiUri, one member); stops both after the tests.
    /// </summary>
    public sealed class WishServerFixture : IDisposable
    {
        public const string MerchantId = "merchant-01";

        public WishServerFixture()
        {
            Server = new WishServer.WishServer(FreePort());
            Server.AddMerchant(MerchantId, "code-01");
            Server.Start();
            SetSetting("WishUrl", Server.BaseUri);
            SetSetting("WishUrlV3", Server.BaseUri);
            int apiPort = FreePort();
            ApiServer = new GtaApiServer.ApiServer(apiPort);
            ApiServer.RegisterAccount("seller01", "pass-01");
            ApiServer.Start();
            SetSetting("ApiUri", string.Format("http://127.0.0.1:{0}/", apiPort));
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public WishServer.WishServer Server { get; private set; }

        public GtaApiServer.ApiServer ApiServer { get; private set; }

        /// <summary>
        /// Signs the program in to its server as the program does (in the program domain)
        /// </summary>
        public static void SignIn()
        {
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = "seller01", Password = StringUtility.StringToMD5Hash("pass-01"), Version = "1.0" });
        }

        /// <summary>
        /// An order of the merchant on the stand-in, released daysAgo days ago
        /// </summary>
        public void AddOrder(string merchantId, string id, string state, int daysAgo)
        {
            DateTime released = DateTime.UtcNow.AddDays(-daysAgo);
            Server.AddOrder(merchantId, JObject.FromObject(new
            {
                Id = id,
                TransactionId = "T" + id,
                State = state,
                Releasedat = released,
                Updatedat = released,
                OrderPayment = new { GeneralPaymentDetails = new { ProductPrice = new { Amount = 12.5m, CurrencyCode = "USD" }, ProductQuantity = 3, PaymentTotal = new { Amount = 40m, CurrencyCode = "USD" }, ProductMerchantPayment = new { Amount = 30m, CurrencyCode = "USD" }, ProductShippingPrice = new { Amount = 2.5m, CurrencyCode = "USD" }, ShippingMerchantPayment = new { Amount = 2m, CurrencyCode = "USD" } } },
                ProductInformation = new { Id = "P" + id, VariationId = "V" + id, Sku = "SKU-" + id, Name = "Mug", Color = "red", Size = "M" },
                FullAddress = new { ShippingDetail = new { Name = "Ann Lee", StreetAddress1 = "1 Main St", StreetAddress2 = "Apt 2", StreetAddress3 = "Floor 3", City = "Austin", State = "TX", Zipcode = "73301", CountryCode = "US", PhoneNumber = new { CountryCode = "1", Number = "5550100" } } }
            }));
        }

        /// <summary>
        /// A Wish account of the program bound to the stand-in's merchant (in the program domain:
        /// the token comes in as its "token" value)
        /// </summary>
        public static WishShop NewShop()
        {
            return new WishShop { ShopSeqID = 1, ShopName = "wish-01", ShopMerchantId = MerchantId, ShopToken = ProgramHost.Arg("token"), IsEnable = true };
        }

        /// <summary>
        /// Runs the action in the program domain with a fresh token of the merchant
        /// </summary>
        public void Run(CrossAppDomainDelegate action)
        {
            ProgramHost.Run(action, "token", Server.IssueToken(MerchantId));
        }

        /// <summary>
        /// Writes the appSettings key into the test's own configuration file and reloads it (Mono
        /// keeps the loaded configuration, so that copy is dropped too).
        /// </summary>
        private static void SetSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
        }

        public void Dispose()
        {
            Server.Dispose();
            ApiServer.Dispose();
        }
    }

    [CollectionDefinition("WishServer")]
    public class WishServerCollection : ICollectionFixture<WishServerFixture>
    {
    }
}
