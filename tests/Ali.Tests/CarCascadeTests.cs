using System;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// Publishing car models (vehicle fitments) from the products page (017 CarCascadeConfirm ->
    /// CarCascadePublishProduct): the chosen afids are added to or removed from each product online,
    /// then the product's local copy is replaced by the fitments the platform answers.
    /// </summary>
    [Collection("stand-in")]
    public class CarCascadeTests
    {
        [Fact]
        public void PublishedFitmentsGoOnlineAndTheLocalCopyFollows()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCarModel(StandIn.ShopIdentity, JObject.Parse("{afid:'A1',country:'US',make:'Toyota',model:'Corolla',year:'2018',trim:'LE',engine:'1.8L',carType:1}"));
                standIn.Server.AddCarModel(StandIn.ShopIdentity, JObject.Parse("{afid:'A2',country:'US',make:'Toyota',model:'Corolla',year:'2019',trim:'SE',engine:'2.0L',carType:1}"));
                var bll = standIn.DownloadProducts(JObject.Parse("{productId:501,subject:'Floor mat',productStatusType:'onSelling',categoryId:11}"));
                AliProductItem mat = bll.SummaryProducts.Single(p => p.ProductId == 501);
                var carmodels = ProductCategory2BLL.CreateInstance(standIn.Shop);
                var store = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(standIn.Shop);

                Assert.True(carmodels.CarmodelUpdateProductCarInfo(mat.ProductId, new[] { "A1", "A2" }, null));
                Assert.True(store.UpdateCarCascadeDatas(mat.ID, carmodels.CarmodelFindListByProductId(501).ToArray()));
                var fitted = bll.GetLocalProductById(mat.ID).CarCascadeDatas;
                Assert.Equal(new[] { "A1", "A2" }, fitted.Select(c => c.Afid));
                Assert.Equal("2.0L", fitted[1].Engine);

                // removing takes only the chosen one off; an afid the platform doesn't know is refused
                carmodels.CarmodelUpdateProductCarInfo(mat.ProductId, null, new[] { "A1" });
                store.UpdateCarCascadeDatas(mat.ID, carmodels.CarmodelFindListByProductId(501).ToArray());
                Assert.Equal(new[] { "A2" }, bll.GetLocalProductById(mat.ID).CarCascadeDatas.Select(c => c.Afid));
                Assert.ThrowsAny<Exception>(() => carmodels.CarmodelUpdateProductCarInfo(mat.ProductId, new[] { "X9" }, null));
            }
        }
    }
}
