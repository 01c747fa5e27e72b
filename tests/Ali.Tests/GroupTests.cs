using System.Linq;
using JSON.GTA.Ali.BLL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The shop's product groups (021 ProductGroupBLL over SimpleBaseBLL): downloaded when the shop
    /// store holds none, read from the store after that, replaced on a refresh.
    /// </summary>
    [Collection("stand-in")]
    public class GroupTests
    {
        [Fact]
        public void GroupsAreDownloadedOnceThenReadFromTheStoreAndReplacedOnRefresh()
        {
            using (var standIn = new StandIn())
            {
                var online = standIn.Server.GetShop(StandIn.ShopIdentity).Groups;
                online.Add(JObject.Parse("{groupId:1,groupName:'Scarves',childGroup:[{groupId:2,groupName:'Silk'}]}"));
                online.Add(JObject.Parse("{groupId:3,groupName:'Hats',childGroup:[]}"));
                var bll = ProductGroupBLL.EnsureInstance(standIn.Shop);

                bll.LoadDatas(false);
                Assert.Equal(new[] { "Scarves", "Hats" }, bll.Datas.Select(g => g.Name));
                Assert.Equal("Silk", bll.Datas[0].ChildGroups.Single().Name);
                // a product can stand in a group without children or in a child group
                Assert.True(bll.Contains(2));
                Assert.True(bll.Contains(3));
                Assert.False(bll.Contains(1));

                online.Clear();
                bll.LoadDatas(false);
                Assert.Equal(2, bll.Datas.Count);

                bll.LoadDatas(true);
                Assert.Empty(bll.Datas);
            }
        }
    }
}
