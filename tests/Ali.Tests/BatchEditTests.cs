using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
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
    }
}
