using System.Xml.Linq;
using JSON.GTA.Plugins.Verification;
using Xunit;

namespace Capture.Tests
{
    [Collection("program")]
    public class LicenceTests
    {
        private const string ModuleId = "0c6f1f8e-3d0a-4a53-9b7e-5d2a61a1c001";

        /// <summary>
        /// A plug-in as the program marks one: the module id its calls are licensed under.
        /// </summary>
        [Plugin(ModuleId)]
        private class ProductPacketPlugin
        {
        }

        /// <summary>
        /// The licence gate asks the module service for the plug-in's module and refuses the call
        /// when it is not licensed; within five minutes it refuses again without asking.
        /// </summary>
        [Fact]
        public void PluginCallIsRefusedByTheLicenceGate()
        {
            using (var server = new ModuleServer.ModuleServer())
            {
                var serviceModel = new XElement("system.serviceModel", new XElement("client", new XElement("endpoint",
                    new XAttribute("address", server.Address), new XAttribute("binding", "basicHttpBinding"),
                    new XAttribute("contract", "NORSALIO.Service.Contract.INorsalioModule"))));
                ProgramHost.Run(Refuse, serviceModel);
                Assert.Equal(new[] { "Verify " + ModuleId }, server.Calls);
            }
        }

        private static void Refuse()
        {
            var gate = new DefaultVerifyProvider();
            Assert.False(gate.Verify(new ProductPacketPlugin()));
            Assert.False(gate.Verify(new ProductPacketPlugin()));
        }
    }
}
