using System;
using System.IO;
using System.Threading;
using JSON.GTA.Caching;
using Xunit;

namespace Core.Tests
{
    public class ImageCacheTests
    {
        [Fact]
        public void ASecondDownloadOfAnImageIsServedFromTheCache()
        {
            ProgramDomain.Run(CacheHit);
        }

        static void CacheHit()
        {
            string first, second, imageUri;
            const string gif = "GIF89a-image";
            using (var server = new ReplyServer(gif))
            {
                imageUri = server.Uri + "images/1.gif?size=80";
                first = Download(imageUri);
                Assert.Equal(gif, File.ReadAllText(first));
                // the image starts with the GIF header: a .gif copy stands beside the cache file
                Assert.True(File.Exists(Path.ChangeExtension(first, ".gif")));
                server.Dispose();

                // the server is gone: the same address still comes from the cache
                second = Download(imageUri);
                Assert.Equal(first, second);
                Assert.Equal(ImageDownloader.GetCacheFile(imageUri), second);

                // the cache is keyed by the whole address
                Assert.NotEqual(first, ImageDownloader.GetCacheFile(server.Uri + "images/1.gif?size=160"));
            }
            ImageDownloader.DeleteCacheImage(imageUri);
            Assert.False(File.Exists(first));
        }

        static string Download(string imageUri)
        {
            ImageDownlaodResult result = null;
            using (var done = new ManualResetEvent(false))
            {
                ImageDownloader.Download(imageUri, r => { result = r; done.Set(); });
                Assert.True(done.WaitOne(20000));
            }
            return result.LocalFile;
        }
    }
}
