using System;
using System.Globalization;
using System.Linq;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product page's place-of-production window (017 PlaceProduction): the selected products'
    /// categories that have the place attribute (219) get one row each; the place chosen in a row is
    /// written into every product of that category as its attribute-219 property.
    /// </summary>
    [Collection("stand-in")]
    public class ProductPlaceOfProductionTests
    {
        [Fact]
        public void ThePlaceChosenForACategoryIsWrittenIntoEachOfItsProducts()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:30,parentId:0,level:1,isleaf:true,names:{zh:'帽子',en:'Hats'}}"));
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 30, JArray.Parse(@"[
                    {id:219,names:{zh:'产地',en:'Origin'},attributeShowTypeValue:'list_box',values:[{id:9441,names:{zh:'中国',en:'CN(Origin)'}},{id:9442,names:{zh:'美国',en:'US(Origin)'}}]}]"));
                var bll = standIn.DownloadProducts(
                    JObject.Parse("{productId:701,subject:'Cap',productStatusType:'onSelling',categoryId:30}"),
                    JObject.Parse("{productId:702,subject:'Beanie',productStatusType:'onSelling',categoryId:30}"));
                AliProductItem[] items = bll.SummaryProducts.OrderBy(p => p.ProductId).ToArray();

                var viewModel = new JSON.GTA.Ali.Views.PlaceProductionViewModels(items, standIn.Shop);
                for (int i = 0; i < 200 && viewModel.IsWaiting; i++)
                    System.Threading.Thread.Sleep(50);
                var row = Assert.Single(viewModel.Data);
                var place = (AliProductAttribute2ForListBox)row.BasicAttribute;
                place.SelectedItem = place.Values.Single(v => v.Id == 9442);

                Assert.True(viewModel.UpdatePlaceProduction(viewModel.Data.ToArray()));

                var properties = bll.GetSysProperties(items.Select(i => i.ID).ToArray());
                Assert.All(items, item => Assert.Contains(properties[item.ID], p => p.AttrId == 219 && p.AttrValueId == 9442));
            }
        }
    }
    /// <summary>
    /// The product page's tool buttons that go to the platform for the selected products (021 Product, as
    /// ProductsManageViewModel's 延长有效期 and 检索产品 tasks call it): renewing extends each online product's
    /// offline date by its validity days from the later of now and its current date, and an unknown product
    /// fails the call; retrieving counts the platform's diagnosis results, skipping unpublished products.
    /// </summary>
    [Collection("stand-in")]
    public class ProductsPageToolTests
    {
        private static DateTime OfflineDate(StandIn standIn, long productId)
        {
            var product = standIn.Server.GetShop(StandIn.ShopIdentity).Products.Single(p => (long)p["productId"] == productId);
            return DateTime.ParseExact(((string)product["wsOfflineDate"]).Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void RenewingExtendsTheOfflineDateOfEachSelectedOnlineProduct()
        {
            using (var standIn = new StandIn())
            {
                var bll = standIn.DownloadProducts(
                    JObject.Parse("{productId:801,subject:'Cap',productStatusType:'onSelling',wsValidNum:14,wsOfflineDate:'20200101000000000-0800'}"),
                    JObject.Parse("{productId:802,subject:'Beanie',productStatusType:'onSelling',wsOfflineDate:'20991231000000000-0800'}"));

                Assert.Equal(2, bll.RenewExpire(new long[] { 801, 802 }));

                Assert.InRange(OfflineDate(standIn, 801), DateTime.Now.AddDays(14).AddMinutes(-5), DateTime.Now.AddDays(14).AddMinutes(5));
                Assert.Equal(new DateTime(2100, 1, 30), OfflineDate(standIn, 802));
                Assert.Throws<AliApiException>(() => bll.RenewExpire(new long[] { 801, 9999 }));
                Assert.Equal(new DateTime(2100, 1, 30), OfflineDate(standIn, 802));
            }
        }

        [Fact]
        public void RetrievingCountsTheDiagnosisResultsOfThePublishedProducts()
        {
            using (var standIn = new StandIn())
            {
                var bll = standIn.DownloadProducts(
                    JObject.Parse("{productId:811,subject:'Cap',productStatusType:'onSelling',diagnosis:{RetrieveProduct:['passed','freight'],RetrieveProductImages:['noRemind']}}"),
                    JObject.Parse("{productId:812,subject:'Beanie',productStatusType:'onSelling',diagnosis:{RetrieveProduct:['noPassed','productIdentify']}}"));
                var items = bll.SummaryProducts.ToList();
                items.Add(new AliProductItem { ID = 99, Subject = "draft" });

                Assert.Equal(new[] { 1, 1, 0, 1, 0, 1 }, bll.RetrieveProducts(AliDiagnosisType.RetrieveProduct, items.ToArray()));
                Assert.Equal(new[] { 0, 0, 1, 0, 0, 0 }, bll.RetrieveProducts(AliDiagnosisType.RetrieveProductImages, items.ToArray()));
            }
        }
    }
    /// <summary>
    /// 026's Taobao-to-AliExpress converter (the cross-platform save plugins' converter): the title becomes the
    /// keyword without punctuation, the description loses links, e-mail addresses and payment words but keeps
    /// its pictures, properties become custom properties, and the source link is recorded.
    /// </summary>
    public class DataConverterTests
    {
        static DataConverterTests()
        {
            // product entities may read defaults from the local settings store (Data/Setting.db): create it first
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        [Fact]
        public void ATaobaoProductConvertsToAnAliProductWithACleanedDescription()
        {
            var source = new JSON.GTA.TaoBao.Entity.TaoBaoProduct
            {
                Subject = "Wool hat, warm!",
                Price = 12.5m,
                Descrption = "<p>Pay by PayPal: shop@example.com <a href='http://shop.example.com'>more</a></p><img src='http://img.example.com/a.jpg'/>",
                Source = new Uri("http://item.taobao.com/item.htm?id=1"),
            };
            source.Propertys.Add(new JSON.GTA.TaoBao.Entity.Property { Key = "Material", Value = "Wool" });

            var product = (AliProduct)new JSON.GTA.Ali.DataConverters.TaobaoToAliConverter().ConvertFrom(source);

            Assert.Equal("Wool hat warm", product.Keyword);
            Assert.Equal(12.5, product.ProductPrice);
            Assert.DoesNotContain("PayPal", product.Detail, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain("shop@example.com", product.Detail);
            Assert.DoesNotContain("shop.example.com'", product.Detail);
            Assert.Contains("http://img.example.com/a.jpg", product.Detail);
            Assert.Equal("Wool", Assert.Single(product.CustomPropertyList, p => p.Name == "Material").Value);
            Assert.Equal("http://item.taobao.com/item.htm?id=1", Assert.Single(product.SourceList).Uri);
            Assert.Equal(JSON.GTA.API.Contract.ShopType.TaoBao, product.FromShopType);
        }
    }
}
