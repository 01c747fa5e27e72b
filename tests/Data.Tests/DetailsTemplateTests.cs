/*
 * Runs the detail-template flow inside ProgramHost.Run. It creates the user store, signs in to the
 * fixture's API server, stores the account and brings the other stores up to date. It then checks
 * two blocks, saves them through OnlineServerDatas as one JSON text and parses that text back into
 * typed blocks.
 */
using System.Linq;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.DAL.DB;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Detail templates (041 DetailsTemplateManage/DetailsTemplateAdd, the product editor's 详描模板): the blocks a
    /// seller lays out are checked, saved to the server as the template's JSON and read back into the same blocks.
    /// </summary>
    [Collection("Data folder")]
    public class DetailsTemplateTests : DataFolderTest, IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Taking the class fixture makes xunit start the shared API server before any test of this
        /// class runs.
        /// </summary>
        public DetailsTemplateTests(ApiServerFixture server)
        {
        }

        [Fact]
        public void A_template_is_checked_saved_and_read_back_block_by_block()
        {
            ProgramHost.Run(SaveAndReadBack);
        }

        private static void SaveAndReadBack()
        {
            // The user store must exist before AccountBLL.Update writes the signed-in member into
            // it. The password goes to the login as its MD5 hash.
            Maintainer.UserDBCreateOrUpgrade();
            var member = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = ApiServerFixture.Account, Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password), Version = "1.0" });
            new AccountBLL().Update(member, null, true);
            new Maintainer().CreateOrUpgrade();

            var text = new TemplateText { ContentTitle = "Size", Content = "S M L" };
            var image = new TemplateImage { ImageUrls = new[] { new TemplateImageItem { ImgUrl = "" } } };
            // Error() returns an empty string for a valid block. An image whose only URL is empty
            // reports an error; the same block with a URL and a width of 750 passes.
            Assert.Equal(string.Empty, text.Error());
            Assert.NotEqual(string.Empty, image.Error());
            image.ImageUrls = new[] { new TemplateImageItem { ImgUrl = "http://img.example/1.jpg", Width = 750 } };
            Assert.Equal(string.Empty, image.Error());

            // as DetailsTemplateAdd's Save: the blocks as JSON, kept by the server for the shop's platform
            var shop = new OnlineShop(5, ShopType.Ali, "5");
            var datas = OnlineServerDatas.EnsureInstance(shop);
            // TemContext holds both blocks as one JSON array, text first and image second.
            datas.Save(shop, new GtaTemplateInfo { Name = "Dress", TemContext = new Template[] { text, image }.ToJsonData() });

            var saved = datas.DetailsDatas.Single(t => t.Name == "Dress");
            // The same ToJsonData name, given the stored string, parses it back into Template
            // objects in saved order. The Type of each block names its kind.
            var blocks = Template.ToJsonData(saved.TemContext);
            Assert.Equal(new[] { "Text", "Image" }, blocks.Select(b => b.Type.ToString()));
            Assert.Equal("S M L", ((TemplateText)blocks[0]).Content);
            Assert.Contains("http://img.example/1.jpg", blocks[1].ConvertHtml());
            // The display setting lists the saved template by the Id the server gave it.
            Assert.Contains(saved.Id, datas.GetDisplaySetting());
        }
    }
}
