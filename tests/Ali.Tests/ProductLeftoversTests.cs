using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// 017's product-side leftovers brought into the build, through the logic their views call.
    /// </summary>
    [Collection("stand-in")]
    public class ProductLeftoversTests
    {
        /// <summary>
        /// The editor's attribute list (017 ProductAttributeControl) hosts the car-cascade row
        /// (ProductAttribute2ForCarCascade) for the category's car_cascade attribute: the category's
        /// attributes read through ProductCategory2BLL give it as the fitment attribute, whose
        /// country values leave out the empty value.
        /// </summary>
        [Fact]
        public void ACarCategorysCascadeAttributeIsTheFitmentRowsAttribute()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:20,parentId:0,level:1,isleaf:false,names:{zh:'汽车用品',en:'Auto'}}"));
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:21,parentId:20,level:2,isleaf:true,names:{zh:'脚垫',en:'Floor Mats'}}"));
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 21, JArray.Parse(@"[
                    {id:7,names:{zh:'适用车型',en:'Fitment'},attributeShowTypeValue:'car_cascade',values:[{id:0,names:{zh:'请选择',en:'Select'}},{id:71,names:{zh:'美国',en:'US'}},{id:72,names:{zh:'德国',en:'DE'}}]},
                    {id:3,names:{zh:'材质',en:'Material'},attributeShowTypeValue:'input',inputType:'STRING'}]"));

                var attributes = ProductCategory2BLL.CreateInstance(standIn.Shop).GetProductAttributes(21, true);

                var fitment = Assert.IsType<AliProductAttribute2Button>(attributes.Single(a => a.Id == 7));
                Assert.Equal(new long[] { 71, 72 }, fitment.CountryValues.Select(v => v.Value.Id));
                Assert.DoesNotContain(attributes.Where(a => a.Id != 7), a => a is AliProductAttribute2Button);
            }
        }

        /// <summary>
        /// The editor's qualification block (017 ProductCertification, hosted by the editor over
        /// ProductViewModel.QualificationDatas): the category's qualifications come from the
        /// platform through ProductCategory2BLL; a required one is in error until it has a value.
        /// </summary>
        [Fact]
        public void ACategorysQualificationsAreReadAndARequiredOneWantsAValue()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse(@"{id:31,parentId:0,level:1,isleaf:true,names:{zh:'清洁剂',en:'Cleaners'},
                    qualifications:[{key:'sds',label:'SDS',tips:'safety data sheet',required:true,type:'image'},{key:'brand',label:'Brand licence',required:false,type:'text'}]}"));

                var qualifications = ProductCategory2BLL.CreateInstance(standIn.Shop).CategoryQualificationsList(31);

                Assert.Equal(new[] { "sds", "brand" }, qualifications.Select(q => q.Key));
                var sds = qualifications[0];
                Assert.Equal(CategoryQualificationsType.image, sds.Type);
                Assert.Equal("SDS 属性值必填", sds.Error);
                Assert.Equal(string.Empty, qualifications[1].Error);
                int changes = 0;
                sds.ValueChage = () => changes++;
                sds.Value = "https://ae01.alicdn.com/kf/sds.pdf";
                sds.Value = "https://ae01.alicdn.com/kf/sds.pdf";
                Assert.Equal(string.Empty, sds.Error);
                Assert.Equal(1, changes);
                Assert.Empty(ProductCategory2BLL.CreateInstance(standIn.Shop).CategoryQualificationsList(99));
            }
        }

        /// <summary>
        /// The description block editor (017 MobileDetailControlNew, hosted by the editor for the
        /// PC and the mobile description): its PC-to-mobile conversion reads the PC rich text into
        /// mobile text blocks (021 DetailHtmlAnalysis, 027 DeTailLocale.mobileDescribeConvert), the
        /// first line a block's title when titles are split.
        /// </summary>
        [Fact]
        public void APcRichTextBecomesMobileTextBlocksWithTheFirstLineAsTitle()
        {
            var details = DetailHtmlAnalysis.GetMobileDetails("<p>Size guide</p><p>Fits 40 cm</p>", DetailExtractType.Text, 0, 0, true);

            var split = DeTailLocale.mobileDescribeConvert(details, true).Cast<ProductDetailNewForText>().Single();
            var whole = DeTailLocale.mobileDescribeConvert(details, false).Cast<ProductDetailNewForText>().Single();

            Assert.Equal("Size guide", split.ContentTitle);
            // the rest after the title's line break (the program's CR LF; Environment.NewLine joins the lines)
            Assert.EndsWith("its 40 cm", split.Content);
            Assert.DoesNotContain("Size guide", split.Content);
            Assert.Equal(string.Empty, whole.ContentTitle);
            Assert.Contains("Size guide", whole.Content);
        }

        /// <summary>
        /// The older mobile description editor (017 MobileDetailControl): 转换为手机详描 reads the
        /// PC description's pictures and text, in their order, into mobile blocks (no size filter).
        /// </summary>
        [Fact]
        public void APcDescriptionBecomesMobileTextAndPictureBlocksInOrder()
        {
            var blocks = DetailHtmlAnalysis.GetMobileDetails("<p>Intro</p><img src=\"https://ae01.alicdn.com/kf/a.jpg\"/><img src=\"https://ae01.alicdn.com/kf/b.jpg\"/><p>Care</p>", DetailExtractType.ImageAndText, 0, 0, false);

            Assert.Equal(new[] { "Text", "Image", "Text" }, blocks.Select(b => b.Type.ToString()));
            Assert.Equal(new[] { "https://ae01.alicdn.com/kf/a.jpg", "https://ae01.alicdn.com/kf/b.jpg" }, ((MobileDetailForImage)blocks[1]).Images.Select(i => i.ImgUrl));
            Assert.Equal("Care", ((MobileDetailForText)blocks[2]).Content);
        }

        /// <summary>
        /// The purchase hint (017 ShopPurchaseHint) stays over the page unless the current shop is
        /// one the account bought: a free-trial shop or a shop the account does not hold keeps it.
        /// </summary>
        [Fact]
        public void ThePurchaseHintHidesOnlyForAShopTheAccountBought()
        {
            try
            {
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new List<JSON.GTA.API.Contract.ShopInfo>
                {
                    new JSON.GTA.API.Contract.ShopInfo { Identity = "cn1", ShopSource = JSON.GTA.API.Contract.Enum.ShopSource.Purchase },
                    new JSON.GTA.API.Contract.ShopInfo { Identity = "cn2", ShopSource = JSON.GTA.API.Contract.Enum.ShopSource.FreeTrail },
                }), null, null);

                Assert.True(JSON.GTA.AppContext.CheckUpShopIsPurchase("cn1"));
                Assert.False(JSON.GTA.AppContext.CheckUpShopIsPurchase("cn2"));
                Assert.False(JSON.GTA.AppContext.CheckUpShopIsPurchase("cn3"));
            }
            finally
            {
                JSON.GTA.AppContext.SetAccount(null, null, null);
            }
            Assert.False(JSON.GTA.AppContext.CheckUpShopIsPurchase("cn1"));
        }

        /// <summary>
        /// The automatic delivery message setting (017 SettingDeliveryMessage, opened from the
        /// order page): what the window saves (one "Template" entry: the chosen template's place,
        /// the picture, on or off) is what it restores next time; the XML form refuses the dictionary.
        /// </summary>
        [Fact]
        public void TheDeliveryMessageSettingIsSavedAndRestored()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AliTests_" + System.Guid.NewGuid().ToString("N") + ".xml");
            var saved = new Dictionary<string, JSON.GTA.Ali.Views.Message.TemplateInfo>
            {
                { "Template", new JSON.GTA.Ali.Views.Message.TemplateInfo { SqlId = 12, Title = "Shipped", Content = "Your order [订单号] is on its way", TheIndex = 2, ImageURL = "https://ae01.alicdn.com/kf/box.jpg", Open = true } },
            };
            try
            {
                JSON.GTA.Utilities.SerializeHelper.Serialize(saved, path, JSON.GTA.Utilities.SerializeType.Binary);

                var restored = JSON.GTA.Utilities.SerializeHelper.Deserialize<Dictionary<string, JSON.GTA.Ali.Views.Message.TemplateInfo>>(path, JSON.GTA.Utilities.SerializeType.Binary).Values.Single();
                Assert.True(restored.Open);
                Assert.Equal(2, restored.TheIndex);
                Assert.Equal("https://ae01.alicdn.com/kf/box.jpg", restored.ImageURL);
                Assert.Equal("Shipped", restored.Title);
                Assert.ThrowsAny<System.Exception>(() => JSON.GTA.Utilities.SerializeHelper.Serialize(saved, path + ".x", JSON.GTA.Utilities.SerializeType.Xml));
            }
            finally
            {
                System.IO.File.Delete(path);
                System.IO.File.Delete(path + ".x");
            }
        }
    }
}
