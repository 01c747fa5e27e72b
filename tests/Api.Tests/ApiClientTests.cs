/*
 * Calls the program's ApiClient factories against a GtaApiServer shared by every class in the
 * "api" collection. Most tests sign in first, and ApiClient then hands the signed-in member to the
 * clients it creates. The server's state lasts across tests, so checks pick out their own records
 * by id or name rather than assuming empty lists. Notices and licences are set through the
 * fixture's Admin calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// The program's own clients (ApiClient) against the stand-in server, the address reaching
    /// them through the ApiUri setting.
    /// </summary>
    [Collection("api")]
    public class ApiClientTests
    {
        /// <summary>
        /// xunit injects one fixture instance for the whole collection, so every test talks to the
        /// same server and account.
        /// </summary>
        private readonly ApiServerFixture _server;

        public ApiClientTests(ApiServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Sends the account name with an MD5 hash of the password produced by StringUtility, not
        /// the plain text. The test at the top shows that the returned MemberInfo is the same
        /// object ApiClient.GetMemberInfo hands out afterwards.
        /// </summary>
        private static MemberInfo SignIn(string password = ApiServerFixture.Password)
        {
            return ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(password),
                Version = "1.0",
            });
        }

        [Fact]
        public void Login_accepts_the_registered_account_and_refuses_a_wrong_password()
        {
            var member = SignIn();

            Assert.Equal(ApiServerFixture.Account, member.Account);
            Assert.False(string.IsNullOrEmpty(member.Token));
            Assert.Same(member, ApiClient.GetMemberInfo());
            // A wrong password arrives as an ApiException carrying the server's error code "1",
            // not as a null member.
            var error = Assert.Throws<ApiException>(() => SignIn("wrong"));
            Assert.Equal("1", error.ErrorCode);
        }

        [Fact]
        public void A_bound_shop_is_read_back_and_listed_with_the_member()
        {
            SignIn();
            var login = ApiClient.GtaLoginClient(ApiClient.GetMemberInfo());

            // The returned shop carries the server-assigned id used to read it back.
            var bound = login.ShopBind(new GtaShop { ShopType = ShopType.Wish, ShopIdentity = "merchant-7", NickName = "My Wish shop", ShopAccessToken = "at", ShopRefreshToken = "rt", IsValidToken = true });
            var read = login.GetShopById(bound.Id);

            Assert.True(bound.Id > 0);
            Assert.Equal("merchant-7", read.ShopIdentity);
            Assert.Equal("rt", read.ShopRefreshToken);
            // A new sign-in returns the member's shop list, which now includes the bound shop.
            Assert.Contains(SignIn().Shops, s => s.Id == bound.Id && s.Identity == "merchant-7" && s.ShopType == ShopType.Wish);
        }

        [Fact]
        public void A_saved_order_filter_is_listed_by_its_type_and_can_be_switched_off()
        {
            SignIn();
            var client = ApiClient.GetOrderFilterClient();

            // Save returns the new filter's SeqId. The item value is stored as an opaque JSON
            // string and compared verbatim.
            var id = client.Save(new OrderFilterInfo
            {
                Name = "Unpaid over 50",
                FilterType = FilterType.Custom,
                IsEnable = true,
                OrderFilterItems = new List<OrderFilterItem> { new OrderFilterItem { FieldId = 3, Value = "{\"Min\":50}" } },
            });

            // Single with the id tolerates Custom filters that other tests left on the shared
            // server.
            var saved = client.GetList(FilterType.Custom).Single(f => f.SeqId == id);
            Assert.Equal("Unpaid over 50", saved.Name);
            Assert.Equal("{\"Min\":50}", saved.OrderFilterItems.Single().Value);
            // Filters are listed by type, so a Custom filter does not appear among the Forbid
            // ones.
            Assert.DoesNotContain(client.GetList(FilterType.Forbid), f => f.SeqId == id);
            Assert.True(client.SetEnable(id, false));
            Assert.False(client.GetById(id).IsEnable);
        }

        [Fact]
        public void Shared_order_rules_are_imported_by_their_code_and_an_unknown_code_imports_nothing()
        {
            SignIn();
            var client = ApiClient.GetOrderFilterClient();
            var id = client.Save(new OrderFilterInfo { Name = "Shared rule", FilterType = FilterType.OrderRule, IsEnable = true });

            // The share code covers the listed filter ids.
            var code = client.CreateSharePassword(new[] { id });

            Assert.False(string.IsNullOrWhiteSpace(code));
            Assert.False(client.ImportBySharePassword("no-such-code"));
            Assert.True(client.ImportBySharePassword(code));
            // Importing this member's own code adds a copy, so exactly two "Shared rule" entries
            // exist: the original and the import.
            Assert.Equal(2, client.GetList(FilterType.OrderRule).Count(f => f.Name == "Shared rule"));
        }

        [Fact]
        public void Notices_are_read_newest_first_and_by_type()
        {
            SignIn();
            // Notices are added in the order "old", "new", then a notice of another type. The
            // expected reply has "new" before "old" and leaves out the KnowledgeExchange notice.
            _server.Admin("AddNotice", new { notice = new GtaNotice { Title = "old", NoticeType = GtaNoticeType.Announcement } });
            _server.Admin("AddNotice", new { notice = new GtaNotice { Title = "new", NoticeType = GtaNoticeType.Announcement, Url = "http://127.0.0.1/n" } });
            _server.Admin("AddNotice", new { notice = new GtaNotice { Title = "talk", NoticeType = GtaNoticeType.KnowledgeExchange } });

            var notices = ApiClient.GetGtaNoticeClient().GetList(2, GtaNoticeType.Announcement);

            Assert.Equal(new[] { "new", "old" }, notices.Select(n => n.Title).ToArray());
            // Get by id returns the Url field that the list call's check does not cover.
            Assert.Equal("http://127.0.0.1/n", ApiClient.GetGtaNoticeClient().Get(notices[0].Id).Url);
        }

        [Fact]
        public void A_module_stays_unlicensed_until_a_licence_is_set()
        {
            SignIn();

            // Before any licence is set, the module reports NotExist. This first check passes
            // false.
            Assert.Equal(ModuleLicenseResult.NotExist, ApiClient.GetMemberClient().VerifyModule(Modules.Print, false).LicenseResult);
            // The licence is set to Limited with a licence value of 1.
            _server.Admin("SetLicense", new { account = ApiServerFixture.Account, module = Modules.Print, licenseResult = ModuleLicenseResult.Limited, licenseValue = 1 });
            Assert.Equal(ModuleLicenseResult.Limited, ApiClient.GetMemberClient().VerifyModule(Modules.Print, true).LicenseResult);
            // After one check passing true reports Limited, the next one reports TrialOver.
            Assert.Equal(ModuleLicenseResult.TrialOver, ApiClient.GetMemberClient().VerifyModule(Modules.Print, true).LicenseResult);
        }

        [Fact]
        public void A_call_without_a_sign_in_is_refused_with_the_programs_exception()
        {
            // A MemberInfo with no token is refused with code "401", raised as the program's
            // ApiException.
            var error = Assert.Throws<ApiException>(() => new MemberClient(new MemberInfo()).GetAllMarks());

            Assert.Equal("401", error.ErrorCode);
        }

        [Fact]
        public void An_unreachable_server_raises_a_request_error()
        {
            // The listener is stopped before the call, so nothing accepts on that port. The
            // failure is then a request error, not a refusal from the server.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // A token is set so the failure cannot come from a missing sign-in.
            Assert.Throws<RequestWebException>(() => new MemberClient(string.Format("http://127.0.0.1:{0}/", port), new MemberInfo { Token = "t" }).GetAllMarks());
        }
    }

    /// <summary>
    /// Binds the name "api" to ApiServerFixture. xunit creates one fixture for every class in the
    /// collection and disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiServerFixture>
    {
    }
}
