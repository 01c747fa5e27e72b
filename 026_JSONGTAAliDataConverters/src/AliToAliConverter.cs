/*
 * Prepares an Ali product for copying within Ali by rebuilding its SKU data and resetting its
 * promise template, without any category or attribute matching. ConvertFrom casts the source to
 * AliProduct and replaces SkuPropertyList with newly constructed property objects. It then
 * rebuilds every SKU price so that its properties point at those new objects rather than the
 * originals. Both shop types report Ali, and Correspond and CorrespondAndSave return the input
 * array unchanged instead of running the base class's dialogs.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.CrossPlatform;
using System.Linq;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 阿里巴巴转阿里巴巴转换
    /// </summary>
    public class AliToAliConverter: BaseConverter, IProductConverter, IDataCorrespond
    {
        public override ICrossPlatform ConvertFrom(ICrossPlatform source)
        {
            AliProduct product = source as AliProduct;
            if (product.SkuPropertyList != null)
            {
                // Each property is rebuilt from its id, value id, custom value and custom image,
                // so the product stops sharing property instances with the list it came with.
                List<AliProductSkuProperty> tempSkuPropertyList = new List<AliProductSkuProperty>();
                foreach (AliProductSkuProperty skuProperty in product.SkuPropertyList)
                {
                    tempSkuPropertyList.Add(new AliProductSkuProperty(skuProperty.AttrId, skuProperty.AttrValueId)
                    {
                        CustomAttrValue = skuProperty.CustomAttrValue, CustomImage = skuProperty.CustomImage
                    });
                }
                product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(tempSkuPropertyList);

                List<AliProductSkuPrice> skuPriceList = new List<AliProductSkuPrice>();
                foreach (AliProductSkuPrice skuPrice in product.SkuPriceList)
                {
                    tempSkuPropertyList = new List<AliProductSkuProperty>();
                    foreach (AliProductSkuProperty skuProperty in skuPrice.SkuPropertyList)
                    {
                        // Looks up the rebuilt property by both AttrId and AttrValueId, so each
                        // new price refers to instances in the new SkuPropertyList; First throws
                        // if a price names a pair that is absent from that list.
                        tempSkuPropertyList.Add(product.SkuPropertyList.First(pro => pro.AttrId == skuProperty.AttrId && pro.AttrValueId == skuProperty.AttrValueId));
                    }
                    skuPriceList.Add(new AliProductSkuPrice(tempSkuPropertyList)
                    {
                        SkuCode = skuPrice.SkuCode, SkuPrice = skuPrice.SkuPrice, IpmSkuStock = skuPrice.IpmSkuStock 
                    });
                }
                product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
            }
            else
            {
                // With no property list the price list is cleared too, so a product without
                // properties never keeps prices.
                product.SkuPropertyList = null;
                product.SkuPriceList = null;
            }
            // The promise template id is reset to 0 on both branches.
            product.PromiseTemplateID = 0;
            // Returns the same object that was modified in place, not a new product.
            return source;
        }

        public override int FromShopType
        {
            get { return (int)JSON.GTA.API.Contract.ShopType.Ali; }
        }

         public override ICrossPlatform[] Correspond(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return datas;
        }

        public override ICrossPlatform[] CorrespondAndSave(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return datas;
        }


        public override int ToShopType
        {
            get { return (int)JSON.GTA.API.Contract.ShopType.Ali; }
        }
    }
}
