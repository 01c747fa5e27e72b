using System.Collections.Generic;
using System.Xml.Linq;
using JSON.GTA;
using JSON.GTA.Plugins.Translate;
using JSON.GTA.Plugins.Verification;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Capture.Tests
{
    [Collection("program")]
    public class TranslateTests
    {
        private static readonly Dictionary<string, string> Glossary = new Dictionary<string, string>
        {
            { "纯棉衬衫", "Cotton shirt" }, { "柔软", "soft" }, { "透气", "breathable" }, { "白色", "white" },
        };

        /// <summary>
        /// A captured product's title (plain text) and description (HTML, its text nodes only) go to
        /// the translation server the setting names and come back translated, the markup kept.
        /// </summary>
        [Fact]
        public void ProductFieldsAreTranslatedThroughTheServer()
        {
            using (var server = new TranslateServer.TranslateServer(Glossary))
            {
                ProgramHost.Run(TranslateProductFields, "TranslateServerUri", server.Uri);
                Assert.Equal(new[] { "ZH_CN>EN", "ZH_CN>EN", "zh-CN>en", "zh-CN>en", "zh-CN>en" }, server.Requests);
            }
        }

        /// <summary>
        /// With the translation plug-in installed (its record and its folder), a product's marked
        /// fields go through the provider the settings choose to the server and come back
        /// translated; fields not marked stay; the install check asks the module service for updates.
        /// (One marked field is set: with more, the lines are joined by Environment.NewLine, which
        /// under Mono is not the separator the providers split the reply on.)
        /// </summary>
        [Fact]
        public void ProductFieldsAreTranslatedThroughTheTranslationPlugin()
        {
            using (var server = new TranslateServer.TranslateServer(Glossary))
            using (var modules = new ModuleServer.ModuleServer())
            {
                var serviceModel = new XElement("system.serviceModel", new XElement("client", new XElement("endpoint",
                    new XAttribute("address", modules.Address), new XAttribute("binding", "basicHttpBinding"),
                    new XAttribute("contract", "NORSALIO.Service.Contract.INorsalioModule"))));
                ProgramHost.Run(TranslateProduct, serviceModel, "TranslateServerUri", server.Uri);
                Assert.Single(server.Requests);
                Assert.Contains("ShouldUpdate " + TranslateHelper.ExtentId.ToLower(), modules.Calls);
            }
        }

        private static void TranslateProduct()
        {
            PluginInstallManage.Init(AppUtility.ExecPath).InstallPlugins.Add(new PluginInfo { ExtentId = TranslateHelper.ExtentId, MD5 = "" });
            JSON.GTA.BLL.GTASetting.Default.USETranslateProvider = "有道";
            var product = new WishProduct { Name = "纯棉衬衫 白色", Tags = "白色" };
            product.Translate("ZH_CN", "EN");
            Assert.Equal("Cotton shirt white", product.Name);
            Assert.Equal("白色", product.Tags);
        }

        private static void TranslateProductFields()
        {
            var youdao = new YoudaoTranslate();
            Assert.Equal("Cotton shirt white", youdao.Translate("ZH_CN", "EN", "纯棉衬衫 白色", ContentType.PureText));
            Assert.Equal("<p>soft</p><ul><li>breathable</li></ul>", youdao.Translate("ZH_CN", "EN", "<p>柔软</p><ul><li>透气</li></ul>", ContentType.Html));

            var google = new GoogleTranslateProvider();
            Assert.Equal("Cotton shirt", google.Translate("zh-CN", "en", "纯棉衬衫", ContentType.PureText));
            Assert.Equal("<p>soft</p><b>breathable</b>", google.Translate("zh-CN", "en", "<p>柔软</p><b>透气</b>", ContentType.Html));
        }

        /// <summary>
        /// Blank text, and text already in Latin letters bound for English, is not sent at all.
        /// </summary>
        [Fact]
        public void TextThatNeedsNoTranslationIsNotSent()
        {
            using (var server = new TranslateServer.TranslateServer(Glossary))
            {
                ProgramHost.Run(TranslateNothing, "TranslateServerUri", server.Uri);
                Assert.Empty(server.Requests);
            }
        }

        private static void TranslateNothing()
        {
            var youdao = new YoudaoTranslate();
            Assert.Equal("Cotton shirt", youdao.Translate("ZH_CN", "EN", "Cotton shirt", ContentType.PureText));
            Assert.Equal("  ", new GoogleTranslateProvider().Translate("zh-CN", "en", "  ", ContentType.PureText));
        }
    }
}
