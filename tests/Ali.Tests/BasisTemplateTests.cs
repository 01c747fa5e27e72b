using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product editor's attribute templates (ProductBasisInfoBLL): a system-attribute template is one
    /// per name within its category (saved again it replaces the old one), a rename keeps it, and a
    /// delete takes it out, each kept in the program's Ali settings.
    /// </summary>
    public class BasisTemplateTests
    {
        [Fact]
        public void AnAttributeTemplateIsReplacedByNameWithinItsCategoryRenamedAndDeleted()
        {
            // AppContext (first used through the settings path) starts a program-long AsyncOperation: not under xunit's context
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            File.Delete(Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "CategoryProAttrTemplates.json"));
            var bll = ProductBasisInfoBLL.CreateInstances();
            int sys = (int)TemplateType.SysProperty;

            bll.SaveAttrTemsData(new CategoryProAttrTemplate { CategoryId = 5, TemplateName = "Shoes", TemplateType = sys });
            bll.SaveAttrTemsData(new CategoryProAttrTemplate { CategoryId = 6, TemplateName = "Shoes", TemplateType = sys });
            bll.SaveAttrTemsData(new CategoryProAttrTemplate { CategoryId = 5, TemplateName = "Shoes", TemplateType = sys, IsEmpty = true });
            Assert.Equal(new[] { "5 True", "6 False" }, bll.GetAttrTems().Select(t => t.CategoryId + " " + t.IsEmpty).OrderBy(t => t).ToArray());

            Assert.True(bll.UpdateTemplateName(5, "Shoes", "Boots", TemplateType.SysProperty));
            Assert.True(bll.DeleteProAttrTemplate(6, "Shoes"));
            Assert.Equal(new[] { "5 Boots" }, bll.GetAttrTems().Select(t => t.CategoryId + " " + t.TemplateName).ToArray());
            Assert.False(bll.DeleteProAttrTemplate(6, "Shoes"));
        }
    }
}
