/*
 * ShopApi is a ContextBoundObject marked [Authorize], and its methods carry AutoLogin and
 * RetryIfError. The tests observe their effect through the Calls counter. Each test adds an
 * OnlineShop with the same id and identity as the ONLINE_SHOP entity to
 * AppContext.AssociatedShops. Each test also hooks Grant onto OnlineShop's static RequireLogin
 * event, and Dispose undoes both. Grant sets a new token or refuses, depending on _grant.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Exceptions.Configuration;
using JSON.GTA.Security.AutoLogin;
using Xunit;

namespace Basic.Tests
{
    /// <summary>
    /// A shop API as the platform API parts write one: [Authorize], a CurrentShop, marked methods.
    /// </summary>
    [Authorize]
    public class ShopApi : ContextBoundObject
    {
        /// <summary>
        /// The entity passed in is what AutoLogin("CurrentShop") reads through the property name,
        /// so the property must stay public under that name.
        /// </summary>
        public ShopApi(ONLINE_SHOP shop) { CurrentShop = shop; }

        public ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// Counts how many times method bodies actually ran, which shows retries and skipped calls.
        /// </summary>
        public int Calls;

        [AutoLogin("CurrentShop")]
        public string GetOrders()
        {
            Calls++;
            // Only the token "fresh" succeeds, which is the token Grant writes.
            if (CurrentShop.SHOP_AccessToken != "fresh")
                throw new UnauthorizedException();
            return "orders of " + CurrentShop.SHOP_IDENTITY;
        }

        /// <summary>
        /// "Missing" names no member of ShopApi. The test below expects AuthMemberNotFoundException
        /// before the body runs.
        /// </summary>
        [AutoLogin("Missing")]
        public void Misconfigured() { Calls++; }

        /// <summary>
        /// The test below runs the body three times for other exception types and once for
        /// ArgumentException.
        /// </summary>
        [RetryIfError(typeof(ArgumentException))]
        public void Fails(Exception error)
        {
            Calls++;
            throw error;
        }
    }

    public class AutoLoginTests : IDisposable
    {
        /// <summary>
        /// Id 7001 and identity "seller-1" match the entity below. The test where the token expires
        /// shows the token Grant sets ending up on that entity.
        /// </summary>
        private readonly OnlineShop _shop = new OnlineShop(7001, ShopType.Ali, "seller-1") { AccessToken = "expired" };
        private readonly ONLINE_SHOP _old = new ONLINE_SHOP { SHOP_ID = 7001, SHOP_IDENTITY = "seller-1", SHOP_AccessToken = "expired" };
        private bool _grant = true;
        private int _prompts;

        public AutoLoginTests()
        {
            // Both AssociatedShops and RequireLogin are static, so Dispose must undo these steps
            // or later tests would still see this shop and handler.
            JSON.GTA.AppContext.AssociatedShops.Add(_shop);
            OnlineShop.RequireLogin += Grant;
        }

        public void Dispose()
        {
            OnlineShop.RequireLogin -= Grant;
            JSON.GTA.AppContext.AssociatedShops.Remove(_shop);
        }

        /// <summary>
        /// Counts each login prompt. When _grant is true it writes the accepted token and reports
        /// success, otherwise it reports refusal.
        /// </summary>
        private void Grant(object sender, RequireLoginEventArgs e)
        {
            _prompts++;
            if (_grant)
                e.Shop.AccessToken = "fresh";
            e.Result = _grant;
        }

        [Fact]
        public void ExpiredTokenLogsTheShopInAndRetriesTheCall()
        {
            var api = new ShopApi(_old);

            // The first run fails on "expired", one prompt sets "fresh", and the retried run
            // succeeds, for 2 runs and 1 prompt.
            Assert.Equal("orders of seller-1", api.GetOrders());
            Assert.Equal(2, api.Calls);
            Assert.Equal(1, _prompts);
            Assert.Equal("fresh", _old.SHOP_AccessToken);
        }

        [Fact]
        public void RefusedLoginHandsTheUnauthorizedErrorToTheCaller()
        {
            // With the login refused, the UnauthorizedException from the single run reaches the
            // caller unchanged.
            _grant = false;
            var api = new ShopApi(_old);

            Assert.Throws<UnauthorizedException>(() => api.GetOrders());
            Assert.Equal(1, api.Calls);
        }

        [Fact]
        public void ShopWithoutTokenLogsInBeforeTheCall()
        {
            // With no token at all, login happens before the call, so the body runs once and
            // succeeds.
            _old.SHOP_AccessToken = null;
            var api = new ShopApi(_old);

            api.GetOrders();
            Assert.Equal(1, api.Calls);
        }

        [Fact]
        public void MissingShopMemberIsAConfigurationError()
        {
            var api = new ShopApi(_old);
            Assert.Throws<AuthMemberNotFoundException>(() => api.Misconfigured());
            Assert.Equal(0, api.Calls);
        }

        [Fact]
        public void ErrorsAreRetriedTryCountTimesButExcludedOnesAreNot()
        {
            var api = new ShopApi(_old);
            // InvalidOperationException runs the body three times before it reaches the caller.
            // ArgumentException is named in RetryIfError and gets one run.
            Assert.Throws<InvalidOperationException>(() => api.Fails(new InvalidOperationException()));
            Assert.Equal(3, api.Calls);

            api.Calls = 0;
            Assert.Throws<ArgumentException>(() => api.Fails(new ArgumentException()));
            Assert.Equal(1, api.Calls);
        }
    }
}
