using System;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product page's timed publishing list (Product.OfflinePublish and the queue's actions): products
    /// handed to a later time wait in the scheduled list, spaced by the interval; a cancelled one moves to
    /// the cancelled list, and downloaded back it is a changed local product again.
    /// </summary>
    [Collection("stand-in")]
    public class OfflinePublishTests
    {
        [Fact]
        public void ScheduledProductsWaitInTheListAndACancelledOneComesBackToTheStore()
        {
            using (var standIn = new StandIn())
            {
                var bll = standIn.DownloadProducts(JObject.Parse("{productId:501,subject:'Scarf',productStatusType:'onSelling',categoryId:11}"),
                    JObject.Parse("{productId:502,subject:'Hat',productStatusType:'onSelling',categoryId:11}"));
                var products = bll.SummaryProducts.OrderBy(p => p.ProductId).Select(p => bll.GetLocalProductById(p.ID)).ToArray();
                DateTime time = DateTime.Now.AddDays(1);

                bll.OfflinePublish(products, ProhibitedProcessModes.Ignore, false, time, 30, null);
                bll.SelectCategory = OfflineCategory.定时发布;

                var scheduled = bll.OfflineProducts.OrderBy(t => t.ScheduledTime).ToArray();
                Assert.Equal(new[] { "Scarf", "Hat" }, scheduled.Select(t => t.Title).ToArray());
                Assert.Equal(time.AddMinutes(30), scheduled[1].ScheduledTime);

                bll.Cancel(scheduled[0].Id);
                Assert.Equal(new[] { "Hat" }, bll.OfflineProducts.Select(t => t.Title).ToArray());
                bll.SelectCategory = OfflineCategory.Cancel;
                var cancelled = bll.OfflineProducts.Single();
                Assert.Equal("Scarf", cancelled.Title);

                bll.DownLoadProduct(new[] { cancelled }, null);
                var restored = bll.GetLocalProductById(products[0].ID);
                Assert.Equal(LocalState.Changed, restored.LocalState);
                Assert.True(bll.OfflineProducts.Single().IsDownLoad);
            }
        }
    }
}
