using System;
using System.IO;
using JSON.GTA.Utilities;
using Xunit;

namespace Core.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void APacketIsPackedAndItsCsvComesBackAsTempCsv()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string source = Path.Combine(root, "source");
            Directory.CreateDirectory(Path.Combine(source, "images"));
            File.WriteAllText(Path.Combine(source, "config.inf"), "version=1");
            File.WriteAllText(Path.Combine(source, "products.csv"), "title,price");
            File.WriteAllBytes(Path.Combine(source, "images", "1.png"), new byte[] { 137, 80, 78, 71, 13, 10 });
            try
            {
                string packet = Path.Combine(root, "products.packet");
                FileUtility.PackFiles(packet, source);
                Assert.Equal(FileType.ZIP, FileUtility.GetFileType(packet));

                string target = Path.Combine(root, "target");
                Assert.True(FileUtility.UnpackSpecifiedFilesExt(packet, target, "csv"));
                Assert.Equal("title,price", File.ReadAllText(Path.Combine(target, "temp.csv")));
                Assert.False(FileUtility.UnpackSpecifiedFiles(packet, target, "missing.inf"));

                FileUtility.UnpackFiles(packet, target);
                Assert.Equal(FileType.PNG, FileUtility.GetFileType(Path.Combine(target, "images", "1.png")));
                Assert.Equal(FileUtility.GetMD5Hash(Path.Combine(source, "config.inf")), FileUtility.GetMD5Hash(Path.Combine(target, "config.inf")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
