using System.Linq;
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
}
