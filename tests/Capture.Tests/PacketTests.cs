/*
 * Tests the Taobao CSV packet importer against files written into a fresh temporary folder that
 * the constructor creates and Dispose deletes for each test. WritePacket writes a CSV with the
 * Taobao header row and the given rows, plus a picture file in a "shop" folder beside it. The
 * packet hands each parsed product to SavePlugin, which records it, or throws SavedButHasException
 * for the subject named in Refuse. The tests check the detected shop type, the parsed fields and
 * pictures, and which rows are left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Exceptions;
using JSON.GTA.TaoBao.Entity;
using JSON.GTA.TaoBao.Plugins.ProductPacket;
using Xunit;

namespace Capture.Tests
{
    public class PacketTests : IDisposable
    {
        /// <summary>
        /// The "N" GUID gives each test instance its own folder, so leftovers from one test never
        /// reach another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "capture-packet-" + Guid.NewGuid().ToString("N"));

        public PacketTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Recursive, so the CSV and the "shop" folder go with it.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The host's save plug-in: records what the packet hands it, and refuses the products it is told to.
        /// </summary>
        private class SavePlugin : IProductSavePlugin
        {
            public readonly List<ICrossPlatform> Saved = new List<ICrossPlatform>();
            public string Refuse;

            public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform product, bool downloadImages = true)
            {
                if (((TaoBaoProduct)product).Subject == Refuse)
                    throw new SavedButHasException(product, new Exception("saved without its pictures"));
                Saved.Add(product);
                return product;
            }

            public object Tag { get; set; }
        }

        private string WritePacket(params string[] rows)
        {
            string csv = Path.Combine(_folder, "shop.csv");
            // The last column lists pictures; in the first test one entry is a URL and one names
            // a1b2, which the importer resolves against the "shop" folder named after the CSV.
            File.WriteAllText(csv, "宝贝名称,宝贝类目,宝贝价格,宝贝描述,新图片\r\n" + string.Join("\r\n", rows), Encoding.UTF8);
            Directory.CreateDirectory(Path.Combine(_folder, "shop"));
            File.WriteAllBytes(Path.Combine(_folder, "shop", "a1b2.tbi"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            return csv;
        }

        [Fact]
        public void TaobaoCsvPacketIsImportedWithItsImages()
        {
            // Doubled quotes inside a quoted cell read back as one quote, as asserted below.
            string csv = WritePacket("\"Cotton shirt\",50011123,19.90,\"<p>soft \"\"cotton\"\"</p>\",\"http://img.example/x.jpg:1:0:|;a1b2:1:1:|;\"");
            var packet = new TaobaoProductPacket();
            var save = new SavePlugin();
            packet.SaveProvider = save;

            // 3 marks a Taobao packet; a CSV without these columns gives 0 (see the last test).
            Assert.Equal(3, packet.GetImportShopType(csv));
            var products = packet.Import(csv, null).Cast<TaoBaoProduct>().ToList();

            var product = Assert.Single(products);
            Assert.Same(product, Assert.Single(save.Saved));
            Assert.Equal("Cotton shirt", product.Subject);
            Assert.Equal(19.90m, product.Price);
            Assert.Equal("<p>soft \"cotton\"</p>", product.Descrption);
            string image = Path.Combine(_folder, "shop", "a1b2.jpg");
            // The URL stays as given; the local name becomes the path of a .jpg copy beside the
            // .tbi file.
            Assert.Equal(new[] { "http://img.example/x.jpg", image }, product.Images);
            Assert.True(File.Exists(image));
        }

        [Fact]
        public void RowsTheSaveRefusesOrWithoutNameAreLeftOutAndTheRestImport()
        {
            // Three rows: one the save refuses, one with an empty name, and one whose price "oops"
            // does not parse.
            string csv = WritePacket("\"Refused\",1,5,\"d\",\"\"", "\"\",1,5,\"d\",\"\"", "\"Kept\",1,oops,\"d\",\"\"");
            var save = new SavePlugin { Refuse = "Refused" };
            var packet = new TaobaoProductPacket { SaveProvider = save };

            var products = packet.Import(csv, null).Cast<TaoBaoProduct>().ToList();

            // The refused and nameless rows are dropped; the unparsable price falls back to 0.
            var kept = Assert.Single(products);
            Assert.Equal("Kept", kept.Subject);
            Assert.Equal(0m, kept.Price);
        }

        [Fact]
        public void ACsvWithoutTheTaobaoColumnsIsNotATaobaoPacket()
        {
            string csv = Path.Combine(_folder, "other.csv");
            File.WriteAllText(csv, "title,price\r\nx,1", Encoding.UTF8);

            Assert.Equal(0, new TaobaoProductPacket().GetImportShopType(csv));
        }
    }
}
