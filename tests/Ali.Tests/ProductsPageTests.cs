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
}
