/*
 * Checks LogisticsServer.GetUri, which swaps the host and port of carrier servers written as IP
 * addresses for the server named in the program's LogisticsServerUri appSetting. It also supplies
 * SetProgramSetting, which this class and RuleSubmissionTests use to write that setting into the
 * program's configuration file.
 */
using System.Configuration;
using JSON.GTA.Logistics;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so two tests never write the
    /// configuration file at the same time.
    /// </summary>
    [Collection("program settings")]
    public class LogisticsServerTests
    {
        /// <summary>
        /// Sets (or, with null, removes) an appSettings key of the program's configuration file,
        /// which the next ProgramHost.Run reads.
        /// </summary>
        internal static void SetProgramSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = typeof(ProgramHost).Assembly.Location + ".config" };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            config.Save(value == null ? ConfigurationSaveMode.Full : ConfigurationSaveMode.Modified);
        }

        [Fact]
        public void CarrierServersWrittenAsIpAddressesGoToTheConfiguredServer()
        {
            // Runs before the setting is written, to show that an address passes through unchanged
            // when the setting is absent.
            ProgramHost.Run(AsWritten);
            SetProgramSetting("LogisticsServerUri", "http://127.0.0.1:5090/");
            try
            {
                ProgramHost.Run(Configured);
            }
            finally
            {
                // Removed in finally, so a failed assertion cannot leave later runs pointing at
                // the local server.
                SetProgramSetting("LogisticsServerUri", null);
            }
        }

        static void AsWritten()
        {
            Assert.Equal("http://121.37.63.182", LogisticsServer.GetUri("http://121.37.63.182"));
        }

        static void Configured()
        {
            // The host and port are replaced and the original path and query are kept, while the
            // configured value's trailing slash is dropped.
            Assert.Equal("http://127.0.0.1:5090", LogisticsServer.GetUri("http://121.37.63.182"));
            Assert.Equal("http://127.0.0.1:5090/cgi-bin/EmsData.dll?DoApp", LogisticsServer.GetUri("http://112.124.2.7:80/cgi-bin/EmsData.dll?DoApp"));
            // the HualeiSystem carriers take two addresses joined by "-"
            Assert.Equal("http://127.0.0.1:5090-http://127.0.0.1:5090", LogisticsServer.GetUri("http://120.24.155.2:8082-http://120.24.155.2:80"));
            // A server written as a host name is left as it is.
            Assert.Equal("http://api.cnexps.com/", LogisticsServer.GetUri("http://api.cnexps.com/"));
        }
    }
}
