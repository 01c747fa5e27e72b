using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The batch edit's SKU models (017 BatchEdit): a saved argument is restored against the category's
    /// attributes from the stand-in, as a saved batch-edit task restores it, and the model runs it on a product.
    /// </summary>
    [Collection("stand-in")]
    public class BatchEditTests
    {
        static BatchEditTests()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db), and the
            // window keeps its common fields in the program's Settings folder (AppUtility)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        private const long Color = 14, Red = 29, Blue = 30, Size = 15, Small = 40;

        private static void AddScarves(StandIn standIn)
        {
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:10,parentId:0,level:1,isleaf:false,names:{zh:'服装',en:'Apparel'}}"));
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:11,parentId:10,level:2,isleaf:true,names:{zh:'围巾',en:'Scarves'}}"));
            standIn.Server.SetAttributes(StandIn.ShopIdentity, 11, JArray.Parse(@"[
                {id:14,names:{zh:'颜色',en:'Color'},sku:true,spec:1,attributeShowTypeValue:'check_box',values:[{id:29,names:{zh:'红色',en:'Red'}},{id:30,names:{zh:'蓝色',en:'Blue'}}]},
                {id:15,names:{zh:'尺寸',en:'Size'},sku:true,spec:2,attributeShowTypeValue:'check_box',values:[{id:40,names:{zh:'小',en:'S'}}]},
                {id:3,names:{zh:'材质',en:'Material'},attributeShowTypeValue:'input',inputType:'STRING'}]"));
            ProductCategory2BLL.CreateInstance(standIn.Shop).GetProductAttributes(11, true);
        }

        private static string Selection(params long[][] attrAndValue)
        {
            return new JArray(attrAndValue.Select(p => new JObject { { "attrId", p[0] }, { "attrValueId", p[1] } })).ToString();
        }

        private static AliProductSkuPrice Row(double price, long stock, string code, params long[][] attrAndValue)
        {
            return new AliProductSkuPrice(attrAndValue.Select(p => new AliProductSkuProperty(p[0], p[1])).ToList()) { SkuPrice = price, IpmSkuStock = stock, SkuCode = code };
        }

        [Fact]
        public void AddedSkuValuesAreCombinedWithTheOldRowsAndRemovedValuesTakeTheirRowsAlong()
        {
            using (var standIn = new StandIn())
            {
                AddScarves(standIn);
                var red = new AliProductSkuProperty(Color, Red);
                var product = new AliProduct
                {
                    CategoryId = 11,
                    SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(new[] { red }),
                    SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(new[] { Row(10, 5, "R", new[] { Color, Red }) }),
                };
                var model = new SkuProperty(standIn.Shop, () => null);
                var add = new ProductSkuPropertyAttributeArgument(standIn.Shop);
                add.DeserializeObject("{SelectedCategoryId:11,AliProductPropertylist:" + Selection(new[] { Color, Blue }, new[] { Size, Small }) + "}");
                Assert.Equal(string.Empty, add.Error);

                Assert.True(model.Process(ref product, 0, add));

                Assert.Equal(3, product.SkuPropertyList.Count);
                Assert.Equal(2, product.SkuPriceList.Count);
                var redSmall = product.SkuPriceList.Single(r => r.SkuPropertyList.Any(p => p.AttrValueId == Red));
                Assert.Equal(new[] { Red, Small }, redSmall.SkuPropertyList.Select(p => p.AttrValueId));
                Assert.Equal(5, redSmall.IpmSkuStock);
                Assert.Equal("R", redSmall.SkuCode);
                var blueSmall = product.SkuPriceList.Single(r => r.SkuPropertyList.Any(p => p.AttrValueId == Blue));
                Assert.Equal(10, blueSmall.SkuPrice);
                Assert.Null(blueSmall.SkuCode);

                // the argument saved with the task comes back with the same choice
                var remove = new ProductSkuPropertyAttributeArgument(standIn.Shop);
                remove.DeserializeObject("{SelectedCategoryId:11,AliProductPropertylist:" + Selection(new[] { Color, Blue }) + "}");
                var copy = new ProductSkuPropertyAttributeArgument(standIn.Shop);
                copy.DeserializeObject(remove.SerializeObject());
                Assert.Equal(remove.ToString(), copy.ToString());

                Assert.True(model.Process(ref product, 1, copy));

                Assert.DoesNotContain(product.SkuPropertyList, p => p.AttrValueId == Blue);
                Assert.Same(redSmall, product.SkuPriceList.Single());

                // a product of another category is left alone
                var hat = new AliProduct { CategoryId = 12, SkuPriceList = product.SkuPriceList };
                model.Process(ref hat, 0, add);
                Assert.Single(hat.SkuPriceList);
            }
        }

        [Fact]
        public void StockChangesOnlyOnTheRowsHoldingTheChosenValues()
        {
            using (var standIn = new StandIn())
            {
                AddScarves(standIn);
                var product = new AliProduct
                {
                    CategoryId = 11,
                    SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(new[]
                    {
                        Row(10, 7, "R", new[] { Color, Red }, new[] { Size, Small }),
                        Row(10, 200, "B", new[] { Color, Blue }, new[] { Size, Small }),
                    }),
                };
                var argument = new ProductSkupropertyQuantityAttributeArgument(standIn.Shop);
                argument.DeserializeObject("{SelectedCategoryId:11,SelectNumberEdit:" + (int)JSON.GTA.Ali.BatchEdit.NumberEditType.PercentPlus
                    + ",SkuPriceVal:15,AliProductPropertylist:" + Selection(new[] { Color, Blue }) + "}");
                var errors = (IDataErrorInfo)argument;
                Assert.Equal(string.Empty, errors.Error);

                new SkuPropertyQuantity(standIn.Shop).Process(ref product, 0, argument);

                Assert.Equal(7, product.SkuPriceList[0].IpmSkuStock);
                Assert.Equal(230, product.SkuPriceList[1].IpmSkuStock);
                Assert.Equal(15, argument.SkuQuantityVal);

                // a stock can be set to zero, not below
                argument.SkuQuantityVal = 0;
                Assert.Equal(string.Empty, errors["SkuQuantityVal"]);
                argument.SkuQuantityVal = -1;
                Assert.Contains("库存", errors.Error);
            }
        }
            private static JObject Online(long id, string subject, long groupId)
        {
            return new JObject
            {
                { "productId", id }, { "subject", subject }, { "productStatusType", "onSelling" }, { "groupId", groupId },
                { "categoryId", 11 }, { "detail", "<p><img src=\"https://img.example/size.jpg\"/>" + subject + "</p>" },
            };
        }

        /// <summary>
        /// The batch-edit window's job as the product page opens it (BatchEditHelper): edits chosen on a
        /// field run over each selected product in turn; saved as a template they come back, in a later
        /// window, as the same edits.
        /// </summary>
        [Fact]
        public void EditsChosenInTheWindowRunOverTheSelectedProductsAndASavedTemplateRestoresThem()
        {
            using (var standIn = new StandIn())
            {
                AddScarves(standIn);
                var groups = standIn.Server.GetShop(StandIn.ShopIdentity).Groups;
                groups.Add(JObject.Parse("{groupId:1,groupName:'Scarves',childGroup:[{groupId:2,groupName:'Silk'}]}"));
                groups.Add(JObject.Parse("{groupId:3,groupName:'Hats',childGroup:[]}"));
                ProductGroupBLL.EnsureInstance(standIn.Shop).LoadDatas(true);
                var bll = standIn.DownloadProducts(Online(101, "Scarf", 5), Online(102, "Hat", 3));
                var items = bll.SummaryProducts.OrderBy(p => p.ProductId).ToArray();

                var window = new BatchEditViewModel(standIn.Shop, items, () => null);
                var model = window.FindModel(JSON.GTA.Ali.BatchEdit.lang.Group);
                model.SelectedProcessorIndex = 3;
                window.AddActionItem(new ActionItem(model));
                model.SelectedProcessorIndex = 2;
                var appoint = (GroupAppointReplaceProcessorArgument)model.GetSelectedProcessor().GetArgument();
                Assert.Equal(new[] { "未知分组(5)", "Hats" }, appoint.GroupList.Select(g => g.Name));
                appoint.SourceGroupId = 3;
                Assert.NotEqual(string.Empty, appoint.Error);
                appoint.TargetGroupId = 2;
                window.AddActionItem(new ActionItem(model));
                Assert.Equal("“Hats”替换为“Silk”", window.ActionItems[1].DisplayArgumnet);

                // saved as a template (as the server keeps it), a later window restores the edits and runs them
                var template = JsonConvert.DeserializeObject<BatchEditTemplateInfo>(JsonConvert.SerializeObject(window.CreateTemplate("groups")));
                var later = new BatchEditViewModel(standIn.Shop, items, () => null);
                later.SelectedItemTemplate(template);
                Assert.Equal(2, later.ActionItems.Count);
                // as the batch task does: each product read from the store in turn, every edit run in order
                var products = items.Select(item => bll.GetLocalProductById(item.ID)).ToArray();
                foreach (var product in products)
                    foreach (var action in later.ActionItems)
                        action.Process(product);

                Assert.Empty(products[0].GroupIds);
                Assert.Equal(new long[] { 2 }, products[1].GroupIds.ToArray());

                // the details' pictures are counted over the selected products
                later.LoadDetails();
                var picture = later.ImagesInDetail.Single();
                Assert.Equal(2, picture.Count);
                Assert.Equal(new[] { 0, 1 }, picture.Indexs);
            }
        }

        /// <summary>
        /// A field made common is listed a second time under the common category (found by title as the
        /// plain one); a category change stays the one edit of its kind and runs first.
        /// </summary>
        [Fact]
        public void CommonFieldsAreListedTwiceAndAUniqueEditReplacesTheEarlierOne()
        {
            using (var standIn = new StandIn())
            {
                var window = new BatchEditViewModel(standIn.Shop, new AliProductItem[0], () => null);
                window.SaveCommonModel(new[] { JSON.GTA.Ali.BatchEdit.lang.Group });
                try
                {
                    window.InitModels();
                    var groups = window.Models.Where(m => m.Title == JSON.GTA.Ali.BatchEdit.lang.Group).ToArray();
                    Assert.Equal(2, groups.Length);
                    Assert.True(groups.All(m => m.IsCommon));
                    Assert.Equal(BatchEditViewModel.CommonCategory, groups[0].Category);
                    Assert.Same(groups[1], window.FindModel(JSON.GTA.Ali.BatchEdit.lang.Group));
                    Assert.False(window.FindModel(JSON.GTA.Ali.BatchEdit.lang.Images).IsCommon);
                }
                finally
                {
                    window.SaveCommonModel(new string[0]);
                }

                var name = window.FindModel(JSON.GTA.Ali.BatchEdit.lang.TradeName);
                name.SelectedProcessorIndex = 0;
                name.GetSelectedProcessor().SetArgument("Silk ");
                window.AddActionItem(new ActionItem(name));
                var category = window.FindModel("类目");
                category.GetSelectedProcessor().SetArgument(new AliProductCategory { ID = 11 });
                window.AddActionItem(new ActionItem(category));
                category.GetSelectedProcessor().SetArgument(new AliProductCategory { ID = 12 });
                window.AddActionItem(new ActionItem(category));

                Assert.Equal(2, window.ActionItems.Count);
                Assert.Same(category, window.ActionItems[0].Model);
                Assert.Equal(12, ((AliProductCategory)window.ActionItems[0].Argument).ID);
            }
        }
            /// <summary>
        /// Removing chosen pictures from the detail (MultilingualDetail, "移除详描中的图片"): the picture leaves
        /// the rich text and the picture blocks of the PC description, a block left without pictures goes,
        /// other pictures and the mobile description stay.
        /// </summary>
        [Fact]
        public void RemovingAChosenDetailPictureDropsItFromTextAndPictureBlocks()
        {
            const string a = "https://img.example/a.jpg", b = "https://img.example/b.jpg";
            var web = new System.Collections.Generic.List<ProductDetailNew>
            {
                new ProductDetailNewForHtml { Contents = "<p><img src=\"" + a + "\"/>text</p>" },
                new ProductDetailNewForImge { Images = new[] { new MobileDetailForImageItem { ImgUrl = a } } },
                new ProductDetailNewForImge { Images = new[] { new MobileDetailForImageItem { ImgUrl = a }, new MobileDetailForImageItem { ImgUrl = b } } },
            };
            var mobile = new System.Collections.Generic.List<ProductDetailNew> { new ProductDetailNewForImge { Images = new[] { new MobileDetailForImageItem { ImgUrl = a } } } };
            var product = new AliProduct
            {
                DetailSourceList = new ReadOnlyCollection<DeTailLocale>(new[] { new DeTailLocale { LocaleType = Locale.en_US, WebDetail = web, MobileDetail = mobile } }),
            };
            var model = new MultilingualDetail(null, () => null);
            int index = System.Array.FindIndex(model.Processors, p => p is RemoveImageInDetailProcessor);
            var argument = (DetailImageInfoImageInDetailProcessor)model.Processors[index].GetArgument();
            argument.IsMobileDetail = false;
            argument.imageUrls.Add(new JSON.GTA.BatchEditBase.DetailImageInfo(a, 3, 0));
            argument.imageUrls.Add(null);

            Assert.True(model.Process(ref product, index, argument));

            var detail = product.DetailSourceList.Single(d => d.LocaleType == Locale.en_US);
            Assert.Equal(2, detail.WebDetail.Count);
            Assert.Equal("<p>text</p>", ((ProductDetailNewForHtml)detail.WebDetail[0]).Contents);
            Assert.Equal(new[] { b }, ((ProductDetailNewForImge)detail.WebDetail[1]).Images.Select(i => i.ImgUrl));
            Assert.Equal(a, ((ProductDetailNewForImge)detail.MobileDetail.Single()).Images.Single().ImgUrl);
        }
    }
}
