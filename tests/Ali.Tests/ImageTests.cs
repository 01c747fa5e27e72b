/*
 * Covers the photo bank through ImageBLL and Product. The first test loads a photo file into the
 * StandIn server. GetImageDatas2 then reads one group, fills the shop's store and returns the
 * unreferenced pictures, and the store is read back a page at a time. The second test shows that
 * Product.TryUploadImage sends identical files only once, and that a bank lowered below what the
 * next picture needs throws ImageBankFullException.
 */
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The photo bank page (ImageManage): a group's pictures are downloaded from the gateway into the shop's
    /// store, the unreferenced ones offered for deletion, and the page then reads them from the store.
    /// </summary>
    [Collection("stand-in")]
    public class ImageTests
    {
        [Fact]
        public void AGroupsPicturesComeIntoTheStoreAndTheUnreferencedAreOffered()
        {
            using (var standIn = new StandIn())
            {
                string file = Path.Combine(standIn.Folder, "photos.json");
                // Photos are keyed by the shop identity. Three sit in group 7 and one in group 8,
                // so picture 4 must never show up for group 7.
                File.WriteAllText(file, "{'" + StandIn.ShopIdentity + "':{photos:["
                    + "{iid:1,display_name:'red',url:'https://ae01.example/1.jpg',group_id:'7',width:800,height:800,reference_count:0,file_size:1000},"
                    + "{iid:2,display_name:'blue',url:'https://ae01.example/2.jpg',group_id:'7',width:800,height:800,reference_count:2,file_size:3000},"
                    + "{iid:3,display_name:'green',url:'https://ae01.example/3.jpg',group_id:'7',width:800,height:800,reference_count:0,file_size:2000},"
                    + "{iid:4,display_name:'other',url:'https://ae01.example/4.jpg',group_id:'8',width:800,height:800,reference_count:0,file_size:10}]}}");
                standIn.Server.Load(file);
                var bll = new ImageBLL(standIn.Shop);
                var group = new AliImageGroup2(7, "colours");

                // Only group-7 pictures with reference_count 0 come back: ids 1 and 3, not 2
                // (count 2) or 4 (group 8). The result is sorted before comparing because its
                // order is not asserted.
                AliImage2[] unused = bll.GetImageDatas2(group);

                Assert.Equal(new long[] { 1, 3 }, unused.Select(i => i.Id).OrderBy(i => i).ToArray());
                int total;
                // Page 1 of size 50 holds all three group-7 pictures in file order. The total
                // counts the referenced one too, unlike the list above.
                AliImage2[] stored = bll.GetImageDadas(group, 1, 50, out total);
                Assert.Equal(3, total);
                Assert.Equal(new[] { "red", "blue", "green" }, stored.Select(i => i.DisplayName).ToArray());
            }
        }
    

        [Fact]
        public void APictureGoesIntoThePhotoBankOnceAndAFullBankStopsTheUpload()
        {
            using (var standIn = new StandIn())
            {
                string picture = Path.Combine(standIn.Folder, "red.jpg");
                File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
                var bll = Product.EnsureInstance(standIn.Shop, false);

                string first = picture, second = picture;
                // The path is passed by ref and replaced with the bank's URL. The second upload of
                // the same file gets the first URL back and adds no second photo.
                Assert.True(bll.TryUploadImage(ref first, null));
                Assert.True(bll.TryUploadImage(ref second, null));

                Assert.StartsWith("https://", first);
                Assert.Equal(first, second);
                Assert.Single(standIn.Server.GetShop(StandIn.ShopIdentity).Photos);
                // After the capacity is lowered, the file's content is changed so the next upload
                // is a new picture and not a repeat, which makes it reach the full-bank check.
                standIn.Server.GetShop(StandIn.ShopIdentity).PhotoCapacity = 5;
                File.WriteAllBytes(picture, new byte[] { 5, 6 });
                string third = picture;
                Assert.Throws<JSON.GTA.Ali.Exceptions.ImageBankFullException>(() => bll.TryUploadImage(ref third, null));
            }
        }
    }
}
