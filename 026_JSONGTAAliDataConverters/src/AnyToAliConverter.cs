/*
 * Handles products that arrive as Ali products by letting the user assign categories by name.
 * ConvertFrom only casts the input to AliProduct. Correspond collects the distinct non-blank
 * category names of products still lacking a category id and shows one matching dialog for them.
 * It then writes the chosen category id back to every product with that name. CorrespondAndSave
 * skips all of this and returns the input unchanged.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.CrossPlatform;
using System.Linq;
using JSON.GTA.TaoBao.Entity;


namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 其他平台转阿里巴巴转换
    /// </summary>
    public class AnyToAliConverter: BaseConverter, IProductConverter, IDataCorrespond
    {
        public override ICrossPlatform ConvertFrom(ICrossPlatform sourceProduct)
        {
            AliProduct product = sourceProduct as AliProduct;
            return product;
        }
        public override int FromShopType
        {
            get { return (int)JSON.GTA.API.Contract.ShopType.Ali; }
        }

        public override ICrossPlatform[] Correspond(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            List<string> categorys = new List<string>();
            foreach (ICrossPlatform data in datas)
            {
                AliProduct product = (AliProduct)data;
                // Each name is gathered once, and only from products whose CategoryId is 0, so
                // products that already have a category do not prompt the user.
                if (!string.IsNullOrWhiteSpace(product.CategoryName) && product.CategoryId == 0 && !categorys.Contains(product.CategoryName))
                {
                    categorys.Add(product.CategoryName);
                }
            }

            // With nothing to ask about, no dialog is shown and the products are untouched.
            if (categorys.Count == 0)
            {
                return datas;
            }
            MatchCategoryByString.Item[] items = MatchCategoryByString.ShowDialog(categorys.ToArray());
            foreach (var item in datas)
            {
                AliProduct product = (AliProduct)item;
                // Every product with a name is updated here, including those that already had an
                // id; a name left unmatched in the dialog resets that product's id to 0.
                if (!string.IsNullOrWhiteSpace(product.CategoryName))
                {
                    MatchCategoryByString.Item match = items.FirstOrDefault(s => s.Key == product.CategoryName);
                    if (match != null && match.Value != null)
                    {
                        product.CategoryId = match.Value.ID;
                    }
                    else
                    {
                        product.CategoryId = 0;
                    }
                }
            }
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
