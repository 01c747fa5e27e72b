using System.IO;
using System.Linq;
using Api.Tests;
using Data.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.View;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The program's start as LoginDialog and UpgradeDBProgress run it, up to the main window: User.db
    /// created, the account signed in against the API server's stand-in, the member's shops handed to
    /// AppContext (the main window's shop list) with the account remembered for the next start, and each
    /// shop's stores created. The windows themselves are WPF and don't load under Mono.
    /// </summary>
    public class StartPathTests : System.IDisposable
    {
        private readonly ApiServerFixture _api = new ApiServerFixture();

        [Fact]
        public void TheSignedInMembersShopsReachTheMainWindowWithTheirStores()
        {
            ProgramHost.Run(Start);
        }

        private static void Start()
        {
            if (Directory.Exists(AppUtility.DataPath))
                Directory.Delete(AppUtility.DataPath, true);
            Maintainer.UserDBCreateOrUpgrade();
            var login = new BasicLogin { AccountName = ApiServerFixture.Account, Password = ApiServerFixture.Password };
            login.Login();
            ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).ShopBind(new GtaShop { ShopType = ShopType.Wish, ShopIdentity = "merchant-9", NickName = "Wish one", ShopAccessToken = "at", ShopRefreshToken = "rt", IsValidToken = true });

            // LoginDialog: the dialog's login, then the account and its shops saved on this machine
            var member = login.Login();
            Assert.Equal(0, ApiClient.GetLoginClient().IsDefaultVersion());
            new AccountBLL().Update(member, null, true);

            // the Wish shop, and the one Wish entry the main window opens for every Wish shop
            var shop = Assert.Single(AppContext.AssociatedShops, s => s.ShopIdentity == "merchant-9");
            Assert.Contains(AppContext.AssociatedShops, s => s.ShopType == ShopType.Wish && s.ShopId == AppContext.WishLocalParentId);
            Assert.Equal(ApiServerFixture.Account, AppContext.LocalAccount.AccountName, true);
            Assert.Contains(new AccountBLL().GetList(), a => string.Equals(a.AccountName, ApiServerFixture.Account, System.StringComparison.OrdinalIgnoreCase));

            // UpgradeDBProgress: the shared stores, then the shop's own
            new Maintainer().CreateOrUpgrade();
            Assert.True(File.Exists(shop.Databases[DatabaseType.Order].FullFilePath));
            Assert.True(File.Exists(shop.Databases[DatabaseType.Product].FullFilePath));
        }

        public void Dispose()
        {
            _api.Dispose();
        }
    }
}
