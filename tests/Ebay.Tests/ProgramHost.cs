using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ebay.Tests
{
    /// <summary>
    /// Runs test code as the program runs: in a fresh application domain whose base folder is the
    /// test output folder (the program folder), so the eBay settings read once per program
    /// (Platforms/Ebay/Account/testAccountData.xml) are read again for each test.
    /// </summary>
    public static class ProgramHost
    {
        public const string Token = "seller-token-1";

        public static void Main(string[] args)
        {
        }

        public static void Run(CrossAppDomainDelegate action)
        {
            var assembly = typeof(ProgramHost).Assembly.Location;
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            try
            {
                domain.ExecuteAssembly(assembly);
                domain.SetData("action", action);
                domain.DoCallBack(RunAction);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void RunAction()
        {
            try
            {
                SynchronizationContext.SetSynchronizationContext(null);
                RuntimeHelpers.RunClassConstructor(typeof(JSON.GTA.AppContext).TypeHandle);
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("action"))();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.ToString());
            }
        }

        /// <summary>
        /// Starts the eBay stand-in on a free port and points the program's eBay settings at it.
        /// </summary>
        public static EbayServer.TradingServer StartServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new EbayServer.TradingServer(port, Token);
            server.Start();
            string url = "http://127.0.0.1:" + port + "/";
            string folder = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), "Account");
            Directory.CreateDirectory(folder);
            new XDocument(new XElement("EbayAccountToken",
                new XElement("ApiUrl", url + "wsapi"), new XElement("Signin", url + "signin"), new XElement("EPSServerUrl", url + "ws/api.dll"),
                new XElement("DeveloperID", "dev"), new XElement("ApplicationID", "app"), new XElement("CertificateID", "cert"), new XElement("RuName", "ru"))
                ).Save(Path.Combine(folder, "testAccountData.xml"));
            return server;
        }

        /// <summary>
        /// A signed-in eBay shop with its order store created, as the program opens it.
        /// </summary>
        public static OnlineShop CreateShop()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(7, ShopType.Ebay, "seller1") { Nickname = "seller1", AccessToken = Token };
            new Maintainer().CreateOrUpgrade(shop);
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new System.Collections.Generic.List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop });
            return shop;
        }
    }
}
