using System;
using Api.Tests;
using Data.Tests;
using JSON.GTA.View;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The login's account check (BasicLogin, the login dialog's account and password way) against
    /// the API server's stand-in, started on 127.0.0.1 at a free port; run in the program's domain
    /// (ProgramHost), as the program runs it.
    /// </summary>
    public class LoginTests : IDisposable
    {
        private const string Account = ApiServerFixture.Account;
        private const string Password = ApiServerFixture.Password;

        private readonly ApiServerFixture _api;

        public LoginTests()
        {
            _api = new ApiServerFixture();
        }

        [Fact]
        public void TheAccountIsAcceptedAndAWrongPasswordRefused()
        {
            ProgramHost.Run(SignIn);
        }

        private static void SignIn()
        {
            var member = new BasicLogin { AccountName = Account, Password = Password }.Login();
            Assert.Equal(Account, member.Account, true);

            Assert.ThrowsAny<Exception>(() => new BasicLogin { AccountName = Account, Password = "wrong" }.Login());
        }

        public void Dispose()
        {
            _api.Dispose();
        }
    }
}
