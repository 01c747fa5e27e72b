using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The shop picker the Ali pages open (017 SelectShops over SelectShopsViewModel): it offers the
    /// account's AliExpress shops only.
    /// </summary>
    public class ShopPickerTests
    {
        static ShopPickerTests()
        {
            // AppContext starts a program-long AsyncOperation when first used: not under xunit's context
            System.Threading.Tasks.Task.Run(() => AppContext.AssociatedShops).Wait();
        }

        [Fact]
        public void PickerOffersTheAccountsAliShopsOnly()
        {
            var first = new OnlineShop(9101, ShopType.Ali, "cn9101");
            var second = new OnlineShop(9102, ShopType.Ali, "cn9102");
            var ebay = new OnlineShop(9103, ShopType.Ebay, "eb9103");
            var shops = AppContext.AssociatedShops;
            AppContext.AssociatedShops = new ObservableCollection<OnlineShop> { first, ebay, second };
            try
            {
                Assert.Equal(new[] { first, second }, new SelectShopsViewModel().Shops.ToArray());
            }
            finally
            {
                AppContext.AssociatedShops = shops;
            }
        }
    }
}
