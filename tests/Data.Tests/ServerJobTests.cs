/*
 * Tests data jobs that keep the member's data on the program's server, using a local API server
 * from ApiServerFixture and the program's own login call. xUnit builds a new instance for each
 * test, so each test starts its own server and signs in as seller01, and Dispose stops that server
 * afterwards. Licences and trending words are set through the server's Admin endpoint before the
 * code under test reads them.
 */
using System;
using System.Linq;
using System.Net;
using Api.Tests;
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
        private readonly ApiServerFixture _api;

        public ServerJobTests()
        {
            _api = new ApiServerFixture();
            // Signing in here means every test runs as seller01. The password is sent as its MD5
            // hash, not as plain text.
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = "seller01", Password = StringUtility.StringToMD5Hash("pass-01"), Version = "1.0" });
        }

        /// <summary>
        /// The stand-in's Admin service, which only tests call (licences).
        /// </summary>
        private void Admin(string method, object args)
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Posts the arguments as JSON to api/Admin/{method} and fails the test unless the
                // reply holds "Code":0.
                Assert.Contains("\"Code\":0", client.UploadString(_api.Uri + "api/Admin/" + method, Newtonsoft.Json.JsonConvert.SerializeObject(args)));
            }
        }

        public void Dispose()
        {
            _api.Dispose();
        }

        [Fact]
        public void TemplatesAndMarketingWatermarksListTogetherAndTheShopDefaultPicksItsTemplate()
        {
            var bll = WatermarkTemplateDatasBLL.EnsureInstance();
            // Both loads run before the add and save below. The list assertion then expects
            // exactly the two items those calls create.
            bll.load();
            bll.load1();
            Assert.True(bll.AddWatermarkSettings(new WatermarkSetting { TemplateName = "Logo", Text = "SHOP" }));
            Assert.True(bll.Save(new WatermarkPromotion { TempName = "Sale", StyleId = 1, Discount = 20 }));
            // The plain setting is listed with type CaiNiao and the promotion with type Promotion,
            // so both kinds share one list in the order they were added.
            Assert.Equal(new[] { "Logo:CaiNiao", "Sale:Promotion" }, bll.WatermarlTemplatDatas.Select(t => t.TemplateName + ":" + t.WatermarkType));

            var shop = new OnlineShop(9, ShopType.Ali, "9");
            var template = bll.WatermarlTemplatDatas.First(t => t.WatermarkType == WatermarkType.CaiNiao);
            var watermark = ImageWaterMark.EnsureInstance(shop);
            // Before any default is set, the shop has no watermark setting.
            Assert.Null(watermark.Setting);

            // Making the CaiNiao template the shop's default fills the watermark's Setting at
            // once. The two flags set to true give the two image kinds asserted next, and the text
            // comes from the template.
            Assert.True(WatermarkTemplateDefaultBLL.EnsureInstance(shop).DefaultWatermarkSetting(new WatermarkSettingDefault { ShopId = 9, WatermarkTemplateId = template.Id, WatermarkType = WatermarkType.CaiNiao, MainFigureWatermark = true, DescribeWatermark = true }));
            Assert.Equal(new[] { "主图", "描述图片" }, watermark.Setting.ImagePeciess);
            Assert.Equal("SHOP", watermark.GetWatermarkSetting().Text);
            // No promotion is expected, because the default names a CaiNiao template.
            Assert.Null(watermark.GetWatermarkPromotion());

            // the template goes: the shop's default no longer finds it
            Assert.True(bll.DeleteWatermarkSettings(template));
            Assert.Null(watermark.Setting);
            // Only the promotion is left in the shared list.
            Assert.Equal("Sale", bll.WatermarlTemplatDatas.Single().TemplateName);
        }

        [Fact]
        public void ChinaPostAccountsAreAddedAndChangedOnTheServer()
        {
            var bll = ChinaPostBLL.EnsureInstance();
            // A fresh server has no China Post accounts, and IsEmpty agrees.
            Assert.Empty(bll.GetAccounts());
            Assert.True(bll.IsEmpty);

            var account = new ChinaPostAccount { AccountId = "CP01", AccountName = "Shenzhen", AccountKey = "k-1" };
            bll.SaveAccount(account);
            // Saving a new account gives it a sequence id above zero.
            Assert.True(account.SeqId > 0);
            Assert.False(bll.IsEmpty);

            account.AccountName = "Guangzhou";
            // Saving the same object again changes the stored account rather than adding a second
            // one, which Single would reject.
            bll.SaveAccount(account);
            Assert.Equal("Guangzhou", bll.GetAccounts().Single().AccountName);
        }

        [Fact]
        public void AModuleIsUsableOnlyWhileTheServerLicensesIt()
        {
            // Without a licence, the module is refused.
            Assert.False(VerifyHelper.Verify(Modules.Wish, false, false));

            // one counted use left: granted once, then the trial is over
            Admin("SetLicense", new { account = "seller01", module = (int)Modules.Wish, licenseResult = (int)ModuleLicenseResult.Limited, licenseValue = 1 });
            // Both calls under the one-use licence pass true as the second argument, unlike the
            // unlicensed and DHgate checks.
            Assert.True(VerifyHelper.Verify(Modules.Wish, true, false));
            Assert.False(VerifyHelper.Verify(Modules.Wish, true, false));

            Admin("SetLicense", new { account = "seller01", module = (int)Modules.DHgate, licenseResult = (int)ModuleLicenseResult.Exist, licenseValue = 30 });
            // An Exist licence passes even with the second argument false.
            Assert.True(VerifyHelper.Verify(Modules.DHgate, false, false));
        }
    
        [Fact]
        public void AProductCategorysHotAndSoaringWordsComeFromTheServer()
        {
            // Category 200 gets one hot and one soaring word, while category 300 gets only a hot
            // word, so the soaring list for 300 must come back empty.
            Admin("AddTrendingWords", new { kind = "hotWords", words = new object[] { new { CategoryId = 200, Keyword = "dress", SearchCnt = 1200, Languages = "EN" }, new { CategoryId = 300, Keyword = "phone", SearchCnt = 80, Languages = "EN" } } });
            Admin("AddTrendingWords", new { kind = "soarWords", words = new object[] { new { CategoryId = 200, Keyword = "vestido", SearchCnt = 300, Languages = "ES" } } });

            var bll = TrendingSearchBLL.CreateInstance();

            // Assert.Single also checks that the hot list for 200 leaves out category 300's word.
            var hot = Assert.Single(bll.GetHotWords(200));
            Assert.Equal("dress", hot.Keyword);
            Assert.Equal(1200, hot.SearchCnt);
            Assert.Equal("ES", Assert.Single(bll.GetSoarWords(200)).Languages);
            Assert.Empty(bll.GetSoarWords(300));
        }
}
}
