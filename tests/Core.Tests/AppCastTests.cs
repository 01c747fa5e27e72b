/*
 * Writes a two-item appcast to a temp file and reads it through Sparkle and NetSparkleAppCast by
 * file URI. It checks which main version and data packages are offered against the test assembly's
 * version. It also checks that data already recorded as installed in the configuration is not
 * offered again.
 */
using System.IO;
using System.Linq;
using JSON.GTA.Update.Core;
using Xunit;

namespace Core.Tests
{
    public class AppCastTests
    {
        /// <summary>
        /// Only the second item carries IsMust, MD5, Operation and a Datas list; its Data IDs come
        /// back as versions of the form mainversion|ID.
        /// </summary>
        private const string Cast = @"<?xml version=""1.0"" encoding=""utf-8""?>
<rss version=""2.0"" xmlns:sparkle=""http://www.andymatuschak.org/xml-namespaces/sparkle"">
  <channel>
    <item>
      <sparkle:releaseNotesLink>http://127.0.0.1/notes/1.1.0.html</sparkle:releaseNotesLink>
      <enclosure url=""http://127.0.0.1/1.1.0.zip"" sparkle:version=""1.1.0.0"" sparkle:dsaSignature=""sig"" />
    </item>
    <item>
      <sparkle:releaseNotesLink>http://127.0.0.1/notes/1.2.0.html</sparkle:releaseNotesLink>
      <IsMust>true</IsMust>
      <enclosure url=""http://127.0.0.1/1.2.0.zip"" sparkle:version=""1.2.0.0"" sparkle:dsaSignature=""sig"" MD5=""abc"" Operation=""Extract"" />
      <Datas>
        <Data ID=""1"" Url=""http://127.0.0.1/data1.zip"" Operation=""K"" />
        <Data ID=""2"" Url=""http://127.0.0.1/data2.zip"" />
      </Datas>
    </item>
  </channel>
</rss>";

        [Fact]
        public void ANewerMainVersionIsOfferedWithItsDataPackages()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Cast);
            try
            {
                // the test assembly is version 0.0.0.0, older than every item
                var sparkle = new Sparkle(new System.Uri(file).AbsoluteUri, typeof(AppCastTests).Assembly.Location);
                var config = new NetSparkleConfiguration(typeof(AppCastTests).Assembly.Location);
                var updates = sparkle.GetUpdates(config);

                Assert.Equal(new[] { "1.2.0.0", "1.2.0.0|1", "1.2.0.0|2" }, updates.Select(u => u.Version));
                Assert.Equal(UpdateType.MainVersion, updates[0].UpdateType);
                Assert.True(updates[0].IsMust);
                Assert.Equal(UpdateOperation.Extract, updates[0].UpdateOperation);
                Assert.Equal(UpdateOperation.K, updates[1].UpdateOperation);
                // The download file name is taken from the last segment of the Data element's Url.
                Assert.Equal("data1.zip", new UpdateDownloadFile(updates[1]).FileName);

                // data already installed up to ID 1 of this version is not offered again
                config.Data = "1.2.0.0|1";
                var latest = new NetSparkleAppCast(new System.Uri(file).AbsoluteUri, config).GetLatestVersion();
                Assert.Equal(new[] { "1.2.0.0|2" }, latest.Data.Select(d => d.Version));
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(file);
            }
        }
    }
}
