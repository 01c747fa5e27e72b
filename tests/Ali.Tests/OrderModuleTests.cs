using JSON.GTA.Ali.Views;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order module's screens (017 JSON.GTA.Ali), through the logic beneath them.
    /// </summary>
    public class OrderModuleTests
    {
        [Fact]
        public void EvaluationTemplateIsSavedOnlyWithTitleAndNonChineseContent()
        {
            // EvaluationTemplate's save and save-and-close go ahead only when the template's Error is empty.
            var template = new TemplateEvaluation { Title = "Good buyer", Content = "Thank you, welcome back!" };
            Assert.Equal(string.Empty, template.Error);
            Assert.True(template.IsUpdate);

            template.Content = "谢谢";
            Assert.Equal("评价内容不能输入中文", template.Error);

            template.Content = "Thanks";
            template.Title = " ";
            Assert.Equal(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty, template.Error);
            Assert.False(string.IsNullOrEmpty(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty));
        }

        [Fact]
        public void AliLoginControllerRefusesWithoutCodeAndLogsInOnlyWithToken()
        {
            // The older host path's login (AliModule registers it): no code, no login; the sign-in
            // stand-in accepts no code, so the login reports failure; a shop with a live token logs in.
            var controller = new JSON.GTA.Ali.AliLoginController();
            var error = Assert.Throws<System.ArgumentException>(() => controller.Add());
            Assert.Equal(JSON.GTA.Ali.lang.AuthorizationCodeEmpty, error.Message);

            controller.AuthorizationCode = "code";
            var args = new JSON.GTA.Entity.RequireLoginEventArgs(new JSON.GTA.Entity.OnlineShop(0, JSON.GTA.API.Contract.ShopType.Ali, "seller"));
            Assert.False(controller.Login(args));
            Assert.False(args.Result);

            var shop = new JSON.GTA.Entity.ONLINE_SHOP((byte)JSON.GTA.API.Contract.ShopType.Ali, "seller") { SHOP_AccessToken = "token" };
            Assert.True(controller.Login(shop));
            shop.Expired = true;
            Assert.False(controller.Login(shop));
        }
    }
}
