using System;
using JSON.GTA.Service;
using Xunit;

namespace Basic.Tests
{
    public class ServiceClientTests
    {
        /// <summary>
        /// The module licence service has no endpoint in a configuration that does not name one, so
        /// the licence client cannot be built and every module check refuses.
        /// </summary>
        [Fact]
        public void LicenceClientWithoutAConfiguredServiceRefuses()
        {
            Assert.Throws<InvalidOperationException>(() => ModuleClient.EnsureInstance().Verify(Guid.NewGuid(), false));
        }
    }
}
