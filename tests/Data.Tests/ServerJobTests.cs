using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GtaApiServer;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The jobs whose data the member keeps on the program's server (the stand-in on 127.0.0.1),
    /// signed in as the program signs in.
    /// </summary>
    public class ServerJobTests : IDisposable
    {
        private readonly ApiServer _server;
        private readonly string _uri;

        public ServerJobTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new ApiServer(port);
            _server.RegisterAccount("seller01", "pass-01");
            _server.Start();
            _uri = string.Format("http://127.0.0.1:{0}/", port);
            SetApiUri(_uri);
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = "seller01", Password = StringUtility.StringToMD5Hash("pass-01"), Version = "1.0" });
        }

        /// <summary>
        /// WebUtility.GetApiUri reads appSettings on each call; Mono keeps the loaded configuration
        /// past RefreshSection, so its copy is dropped too.
        /// </summary>
        private static void SetApiUri(string uri)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("ApiUri");
            config.AppSettings.Settings.Add("ApiUri", uri);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
        }

        /// <summary>
        /// The stand-in's Admin service, which only tests call (licences).
        /// </summary>
        private void Admin(string method, object args)
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                Assert.Contains("\"Code\":0", client.UploadString(_uri + "api/Admin/" + method, Newtonsoft.Json.JsonConvert.SerializeObject(args)));
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TemplatesAndMarketingWatermarksListTogetherAndTheShopDefaultPicksItsTemplate()
        {
            var bll = WatermarkTemplateDatasBLL.EnsureInstance();
            bll.load();
            bll.load1();
            Assert.True(bll.AddWatermarkSettings(new WatermarkSetting { TemplateName = "Logo", Text = "SHOP" }));
            Assert.True(bll.Save(new WatermarkPromotion { TempName = "Sale", StyleId = 1, Discount = 20 }));
            Assert.Equal(new[] { "Logo:CaiNiao", "Sale:Promotion" }, bll.WatermarlTemplatDatas.Select(t => t.TemplateName + ":" + t.WatermarkType));

            var shop = new OnlineShop(9, ShopType.Ali, "9");
            var template = bll.WatermarlTemplatDatas.First(t => t.WatermarkType == WatermarkType.CaiNiao);
            var watermark = ImageWaterMark.EnsureInstance(shop);
            Assert.Null(watermark.Setting);

            Assert.True(WatermarkTemplateDefaultBLL.EnsureInstance(shop).DefaultWatermarkSetting(new WatermarkSettingDefault { ShopId = 9, WatermarkTemplateId = template.Id, WatermarkType = WatermarkType.CaiNiao, MainFigureWatermark = true, DescribeWatermark = true }));
            Assert.Equal(new[] { "主图", "描述图片" }, watermark.Setting.ImagePeciess);
            Assert.Equal("SHOP", watermark.GetWatermarkSetting().Text);
            Assert.Null(watermark.GetWatermarkPromotion());

            // the template goes: the shop's default no longer finds it
            Assert.True(bll.DeleteWatermarkSettings(template));
            Assert.Null(watermark.Setting);
            Assert.Equal("Sale", bll.WatermarlTemplatDatas.Single().TemplateName);
        }

        [Fact]
        public void ChinaPostAccountsAreAddedAndChangedOnTheServer()
        {
            var bll = ChinaPostBLL.EnsureInstance();
            Assert.Empty(bll.GetAccounts());
            Assert.True(bll.IsEmpty);

            var account = new ChinaPostAccount { AccountId = "CP01", AccountName = "Shenzhen", AccountKey = "k-1" };
            bll.SaveAccount(account);
            Assert.True(account.SeqId > 0);
            Assert.False(bll.IsEmpty);

            account.AccountName = "Guangzhou";
            bll.SaveAccount(account);
            Assert.Equal("Guangzhou", bll.GetAccounts().Single().AccountName);
        }

        [Fact]
        public void AModuleIsUsableOnlyWhileTheServerLicensesIt()
        {
            Assert.False(VerifyHelper.Verify(Modules.Wish, false, false));

            // one counted use left: granted once, then the trial is over
            Admin("SetLicense", new { account = "seller01", module = (int)Modules.Wish, licenseResult = (int)ModuleLicenseResult.Limited, licenseValue = 1 });
            Assert.True(VerifyHelper.Verify(Modules.Wish, true, false));
            Assert.False(VerifyHelper.Verify(Modules.Wish, true, false));

            Admin("SetLicense", new { account = "seller01", module = (int)Modules.DHgate, licenseResult = (int)ModuleLicenseResult.Exist, licenseValue = 30 });
            Assert.True(VerifyHelper.Verify(Modules.DHgate, false, false));
        }
    }
}
