/*
 * Checks ChinaPostImportNumber.UseNumber against the server's number pool. Each test seeds the
 * pool through the fixture's Admin calls with three Serial numbers and one PS number for account
 * CP01. It then draws Serial numbers into one queue passed by ref across calls. The assertions
 * cover what the queue holds, the refusal once the Serial numbers are used up, and that the PS
 * pool is untouched.
 */
using System.Collections.Generic;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// ChinaPostImportNumber.UseNumber, which the order screens call to fill China Post mail numbers,
    /// against the stand-in server's number pool.
    /// </summary>
    [Collection("ApiServer")]
    public class ChinaPostNumberTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// The fixture is kept for the Admin calls that seed the pool.
        /// </summary>
        private readonly ApiServerFixture _server;

        public ChinaPostNumberTests(ApiServerFixture server)
        {
            _server = server;
            ContextInit.Ensure();
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
        }

        [Fact]
        public void Numbers_are_taken_once_from_the_accounts_pool_of_that_kind()
        {
            _server.Admin("AddChinaPostNumbers", new { accountId = "CP01", numberType = ChinaPostNumberType.Serial, numbers = new[] { "RR1CN", "RR2CN", "RR3CN" } });
            _server.Admin("AddChinaPostNumbers", new { accountId = "CP01", numberType = ChinaPostNumberType.PS, numbers = new[] { "PS1CN" } });
            var account = new ChinaPostAccount { AccountId = "CP01" };
            // The queue starts null; UseNumber receives it by ref and the calls below fill it.
            Queue<string> numbers = null;

            Assert.True(ChinaPostImportNumber.UseNumber(account, ChinaPostNumberType.Serial, "shop", 2, ref numbers));
            Assert.True(ChinaPostImportNumber.UseNumber(account, ChinaPostNumberType.Serial, "shop", 2, ref numbers));

            // After two requests for 2, the queue holds all three Serial numbers in the order they
            // were added.
            Assert.Equal(new[] { "RR1CN", "RR2CN", "RR3CN" }, numbers.ToArray());
            // With every Serial number taken, a further request returns false.
            Assert.False(ChinaPostImportNumber.UseNumber(account, ChinaPostNumberType.Serial, "shop", 1, ref numbers));
            // A TotalCount of 1 shows that drawing Serial numbers left the PS number in the pool.
            Assert.Equal(1, ApiClient.GetChinaPostClient().QueryNumbers("CP01", ChinaPostNumberType.PS, false, null, 1, 10).TotalCount);
        }
    }
}
