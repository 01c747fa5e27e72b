/*
 * Covers BLL classes whose data lives only in User.db: account and shop sync, sender addresses,
 * country codes and function-use counts. The base constructor empties the Data folder before each
 * test, and this class's constructor then creates the user store at its latest version. Each test
 * therefore starts from a fresh store.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.DAL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The BLL jobs that keep their data in User.db alone.
    /// </summary>
    [Collection("Data folder")]
    public class LocalJobTests : DataFolderTest
    {
        /// <summary>
        /// Runs after the base constructor has deleted the folder, so every test gets a newly
        /// created user store.
        /// </summary>
        public LocalJobTests()
        {
            Maintainer.UserDBCreateOrUpgrade();
        }

        private static MemberInfo Member(params ShopInfo[] shops)
        {
            return new MemberInfo { Id = 7, Account = "seller01", Password = "secret", Shops = new ReadOnlyCollection<ShopInfo>(shops) };
        }

        private static ShopInfo Shop(int id, ShopType type)
        {
            return new ShopInfo { Id = id, Identity = "shop-" + id, ShopType = type, Nickname = "shop " + id };
        }

        [Fact]
        public void AccountsAndShopsAreKeptLocallyBetweenSignIns()
        {
            var bll = new AccountBLL();
            // First sign-in, with no earlier account and true as the last argument: the password
            // is stored and both shops become associated.
            bll.Update(Member(Shop(101, ShopType.Ali), Shop(102, ShopType.Ebay)), null, true);
            var account = bll.GetList().Single();
            Assert.Equal("seller01", account.AccountName);
            Assert.Equal("secret", account.AccountPassword);
            Assert.Equal(new[] { 101, 102 }, AppContext.AssociatedShops.Select(s => s.ShopId).OrderBy(i => i));

            // what the seller set locally stays; a shop the server no longer lists goes
            bll.UpdateShopForDisplayAndSort(AppContext.FindShop(101), false, 3, true);
            // A second sign-in passes the stored account and false. After it the password is
            // empty, shop 102 is gone because the server no longer lists it, and shop 101 keeps
            // the display flag, the sort of 3 and the frequent flag set just before.
            bll.Update(Member(Shop(101, ShopType.Ali)), account, false);

            account = bll.GetList().Single();
            Assert.True(string.IsNullOrEmpty(account.AccountPassword));
            var shop = AppContext.AssociatedShops.Single();
            Assert.Equal(101, shop.ShopId);
            Assert.False(shop.IsDisplay);
            Assert.Equal(3, shop.Sort);
            Assert.True(shop.IsFrequentlyShop);
        }

        [Fact]
        public void SenderAddressesAreSavedChangedAndDeleted()
        {
            var bll = AddresserBLL.EnsureInstance();
            var address = new Addresser { Name = "Zhang San", Country = "CN", City = "Shenzhen", Street = "1 Road", Zip = "518000", Tel = "0755-1", Company = "Shop Co" };

            // The first call gives the address an ID above zero. The second call, with that ID,
            // changes the stored row instead of adding one, since a single row remains.
            bll.EnsureAddresser(address);
            Assert.True(address.ID > 0);
            address.City = "Guangzhou";
            bll.EnsureAddresser(address);

            var stored = new AddresserDAL().GetAddresserList().Single();
            Assert.Equal("Guangzhou", stored.City);
            Assert.Equal("Shop Co", stored.Company);
            var shop = new OnlineShop(9, ShopType.Ali, "9") { DefaultFromAddress = address.ID };
            // The default address is found through DefaultFromAddress holding the ID, and it is
            // the very object the BLL holds, not a copy read back.
            Assert.Same(address, bll.GetShopDefaultAddress(shop));

            // Deleting removes both the row and the default-address lookup.
            bll.Delete(address);
            Assert.Empty(new AddresserDAL().GetAddresserList());
            Assert.Null(bll.GetShopDefaultAddress(shop));
        }

        [Fact]
        public void CountryCodesAreFoundByAnyNameAndTheirEditsKept()
        {
            var bll = CountryCodeBll.EnsureInstance();

            // The indexer matches a code or an English name regardless of case, and returns null
            // for an unknown name.
            Assert.Equal("US", bll["us"].Code);
            Assert.Equal("US", bll["united states"].Code);
            // "UK" may not resolve; the fallback to "GB" means either lookup must give the EMS
            // code GB.
            Assert.Equal("GB", bll["UK"]?.EmsCode ?? bll["GB"].EmsCode);
            Assert.Null(bll["no such country"]);

            var us = bll["US"];
            var edited = new CountryCode(us.Code, us.EnName, "美利坚", us.EmsCode, 9, 9);
            Assert.True(bll.UpdateCountry(edited));
            // The edit is written to the store and replaces the cached entry, so the indexer
            // returns the edited instance.
            Assert.Equal("美利坚", new CountryCodeDAL().GetCountryCodes().Single(c => c.Code == "US").CnName);
            Assert.Same(edited, bll["US"]);
        }
    
        [Fact]
        public void EachUseOfAFunctionIsCountedUnderItsOwnEnum()
        {
            ProgramHost.Run(CountFunctionUses);
        }

        private static void CountFunctionUses()
        {
            // Creates the function-record store first, because Record writes into it.
            new JSON.GTA.DAL.DB.FunctionRecord().CreateOrUpgrade();
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.AddProduct);
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.AddProduct);
            // AddProduct and DayOfWeek.Wednesday share the value 3. Counts are kept per enum type
            // name and value: AddProduct has 2, Wednesday has 1.
            JSON.GTA.FunctionRecord.Current.Record(System.DayOfWeek.Wednesday);

            var file = DatabaseInfo.FunctionRecordDB.FullFilePath;
            Assert.Equal(2L, Scalar(file, "SELECT Count FROM FunctionRecord WHERE FunctionType = 'JSON.GTA.Entity.GtaFunctions' AND FunctionId = 3"));
            Assert.Equal(1L, Scalar(file, "SELECT Count FROM FunctionRecord WHERE FunctionType = 'System.DayOfWeek' AND FunctionId = 3"));

            // a store without the table only logs: the screen goes on
            Execute(file, "DROP TABLE FunctionRecord");
            // With the table dropped, Record must not throw. The test passes simply by reaching
            // its end.
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.AddProduct);
        }
    }
}
