using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// A product's customs declaration (what the order side's declare and export call): the declaration
    /// saved for an online product is kept in the shop's product store, read back for the declare, and
    /// fills the declare setter's name template; an unknown product isn't looked up when the caller says so.
    /// </summary>
    [Collection("stand-in")]
    public class ProductDeclareTests
    {
        [Fact]
        public void TheSavedDeclarationIsKeptInTheStoreAndFillsTheDeclare()
        {
            using (var standIn = new StandIn())
            {
                var refrence = new AliProductRefrence { TradeName = "Scarf", TradeNameCN = "围巾", DeclareWeight = 0.2, HsCode = "6117100000" };
                Assert.True(Product.SaveRefrence(standIn.Shop, 301, refrence, false));

                Assert.Equal("Scarf", Product.GetProductRefrenceForLocal(standIn.Shop, 301).TradeName);
                var declare = Product.GetRefrence(301, standIn.Shop, false);
                Assert.Equal("围巾", declare.TradeNameCN);
                Assert.Equal(0.2, declare.DeclareWeight);
                Assert.Null(Product.GetRefrence(302, standIn.Shop, false));

                var setter = new DeclareSetterInfo { DecalreReadWay = DeclareSetterInfo.DecalreReadType.OnlineAPI, TradeName = "[英文品名] parts" };
                var online = Product.GetDeclare(standIn.Shop, 301, setter);
                Assert.Equal("Scarf parts", online.TradeName);
                Assert.Equal("6117100000", online.HsCode);
            }
        }
    }
}
