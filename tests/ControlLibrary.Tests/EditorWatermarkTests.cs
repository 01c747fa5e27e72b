using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The description editor's "add watermark" on chosen pictures (KindEditor's Image view): a
    /// template saved as AddWatermark saves it, picked from the template list as the editor picks
    /// it, drawn by ImageWaterMark.SaveImage into the shop's picture folder. (One collection with
    /// the other server tests: each fixture rewrites the test's configuration file.)
    /// </summary>
    [Collection("ApiServer")]
    public class EditorWatermarkTests : IClassFixture<ApiServerFixture>
    {
        public EditorWatermarkTests(ApiServerFixture server)
        {
            ContextInit.Ensure();
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
        }

        [Fact]
        public void TheChosenTemplateIsDrawnOnACopyOfTheEditorsPicture()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string picture = Path.Combine(dir, "desc.jpg");
            string mark = Path.Combine(dir, "logo.png");
            using (var blank = new Bitmap(300, 200))
            {
                using (var graphics = Graphics.FromImage(blank))
                    graphics.Clear(Color.White);
                blank.Save(picture, ImageFormat.Jpeg);
            }
            using (var red = new Bitmap(40, 20))
            {
                using (var graphics = Graphics.FromImage(red))
                    graphics.Clear(Color.Red);
                red.Save(mark, ImageFormat.Png);
            }
            try
            {
                var bll = WatermarkTemplateDatasBLL.EnsureInstance();
                Assert.True(bll.AddWatermarkSettings(new WatermarkSetting { TemplateName = "EditorLogo", ImageFile = mark, Position = WatermarkPosition.BottomRight, Margin = 10 }));
                string chosen = bll.Datas.Single(d => d.TemplateName == "EditorLogo").Id.ToString();

                // the editor's pick: the id saved from its menu, among the ordinary templates
                var template = bll.WatermarlTemplatDatas.FirstOrDefault(o => o.Id.ToString() == chosen && o.WatermarkType == WatermarkType.CaiNiao);
                string output = Path.Combine(dir, "shop");
                string saved = ImageWaterMark.SaveImage(new Uri(picture).AbsoluteUri, template, output, "PImg1_", 0);

                Assert.StartsWith(Path.Combine(output, "PImg1_"), saved);
                using (var result = new Bitmap(saved))
                {
                    Color corner = result.GetPixel(300 - 10 - 20, 200 - 10 - 10);
                    Assert.True(corner.R > 200 && corner.G < 80, corner.ToString());
                    Color other = result.GetPixel(5, 5);
                    Assert.True(other.R > 240 && other.G > 240, other.ToString());
                }
                // the source stays as it was
                using (var source = new Bitmap(picture))
                    Assert.True(source.GetPixel(300 - 30, 200 - 20).G > 240);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
