/*
 * Checks the lists the product editor chooses from. UnitBLL holds the units and picks a singular
 * or plural name from a quantity. Area price templates are saved through ProductBasisInfoBLL and
 * read back from the store. Detail modules and freight templates are fetched from StandIn's Server
 * into the shop's store. The download tests change the server's lists between two loads to show
 * what a later load does with entries that are no longer online.
 */
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// What the product editor and the batch edit choose from: the units (021 UnitBLL), the area price
    /// templates (ProductBasisInfoBLL, in AliCommon.db) and the shop's detail modules (ProductDetailModule).
    /// </summary>
    [Collection("stand-in")]
    public class ProductBasisTests
    {
        [Fact]
        public void UnitsAreReadFromThePlatformFolderAndNamedForTheQuantity()
        {
            var piece = UnitBLL.Instance.Units.Single(u => u.Id == 100000015);
            Assert.Equal("piece", piece.EnName);
            // GetActualUnitName picks the form from the quantity: 3 turns piece into pieces, and 1
            // turns pieces back into piece.
            Assert.Equal("pieces", UnitBLL.Instance.GetActualUnitName("piece", 3));
            Assert.Equal("piece", UnitBLL.Instance.GetActualUnitName("pieces", 1));
            // a unit the list doesn't hold keeps its name
            Assert.Equal("lot", UnitBLL.Instance.GetActualUnitName("lot", 2));
        }

        [Fact]
        public void AreaPriceTemplatesAreSavedAndReadBackWithTheirPrices()
        {
            using (new StandIn())
            {
                // The database is created or upgraded before the template is saved into it.
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                var bll = ProductBasisInfoBLL.CreateInstances();
                var template = new NewNationQuoteTemplate
                {
                    TempName = "EU +10",
                    CategoryId = 11,
                    Attrs = new[] { new NationQuoteAttrTemplate { AttributeId = NewNationQuoteTemplate.CountryAttrId, AttributeName = "Country" } },
                };

                // Saving a new template gives it a positive SeqId and adds it to
                // TemplateItemsData; the DAL read below shows it also reached the store with its
                // country attribute.
                Assert.True(bll.SaveOrUpdateNationTemp(template));
                Assert.True(template.SeqId > 0);
                Assert.Contains(template, bll.TemplateItemsData);

                var stored = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateNationQuoteTemplateDAL().GetAll().Single(t => t.SeqId == template.SeqId);
                Assert.Equal("EU +10", stored.TempName);
                Assert.Equal(11, stored.CategoryId);
                Assert.Equal(NewNationQuoteTemplate.CountryAttrId, stored.Attrs.Single().AttributeId);

                // Saving a template that already has a SeqId updates it, leaving one entry with
                // that id and the new name in NationalTemps.
                stored.TempName = "EU +12";
                Assert.True(bll.SaveOrUpdateNationTemp(stored));
                Assert.Equal("EU +12", bll.NationalTemps.Single(t => t.SeqId == template.SeqId).TempName);
            }
        }

        [Fact]
        public void DetailModulesAreDownloadedIntoTheStoreAndRemovedWhenGoneOnline()
        {
            using (var standIn = new StandIn())
            {
                var online = standIn.Server.GetShop(StandIn.ShopIdentity).DetailModules;
                online.Add(JObject.Parse("{id:501,name:'Hot sellers',type:'relation',status:'approved'}"));
                online.Add(JObject.Parse("{id:502,name:'Size chart',type:'custom',status:'approved',moduleContents:'<p>S M L</p>'}"));
                // Only approved modules are taken: 503 is still auditing, so two modules result.
                online.Add(JObject.Parse("{id:503,name:'Waiting',type:'custom',status:'auditing'}"));
                var bll = ProductDetailModule.EnsureInstance(standIn.Shop);

                bll.GetOnlineAllModules();
                Assert.Equal(new long[] { 501, 502 }, bll.ProductDetailModuleInfos.Select(m => m.Id).OrderBy(i => i));
                var sizeChart = bll.ProductDetailModuleInfos.Single(m => m.Id == 502);
                Assert.Equal(ModuleType.Custom, sizeChart.Type);
                // Reg must match the module's HTML even with other markup ahead of it.
                Assert.Matches(sizeChart.Reg, "<p>x</p>" + sizeChart.ToHtml());

                // After 501 is removed online, the next load drops it from both the list and the
                // shop's store.
                online.RemoveAt(0);
                bll.GetOnlineAllModules();
                Assert.Equal(502, bll.ProductDetailModuleInfos.Single().Id);
                Assert.Equal(502, JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDetailModuleDAL(standIn.Shop).GetAllModules().Single().Id);
            }
        }

        [Fact]
        public void FreightTemplatesAreDownloadedWhenTheStoreHoldsNoneAndKept()
        {
            using (var standIn = new StandIn())
            {
                var online = standIn.Server.GetShop(StandIn.ShopIdentity).FreightTemplates;
                online.Add(JObject.Parse("{templateId:1000,templateName:'Shipping Cost Template for New Sellers','default':true}"));
                online.Add(JObject.Parse("{templateId:7001,templateName:'Free to EU','default':false}"));
                var bll = FreightTemplateBLL.EnsureInstance(standIn.Shop);

                // With an empty store, the load fetches both templates in the server's order, and
                // the first is marked default.
                bll.LoadDatas(false);
                Assert.Equal(new long[] { 1000, 7001 }, bll.Datas.Select(t => t.ID));
                Assert.True(bll.Datas[0].IsDefault);

                // Emptying the server's list changes nothing on the next load, because the store
                // already holds the templates.
                online.Clear();
                bll.LoadDatas(false);
                Assert.Equal("Free to EU", bll.Datas[1].Name);
            }
        }
    }
}
