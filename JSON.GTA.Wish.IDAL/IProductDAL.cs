/*
 * Declares storage for products and their variants: single and batch save, update and delete, a
 * combined batch delete-and-save, enabling or disabling a product or one variant, and reading
 * products for given shops. SaveProduct and UpdateProduct return bool. It also declares the same
 * three SKU-keyed ProductDeclare methods as IOrderDAL.
 */
using System.Collections.Generic;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.IDAL
{
    /// <summary>
    /// 产品数据访问
    /// </summary>
    public interface IProductDAL
    {
        bool SaveProduct(WishProduct product);
        WishProduct[] GetAllProduct(WishShop[] wishShops, bool isAll = true);
        WishProduct GetOneProduct(WishProduct product);
        bool UpdateProduct(WishProduct product);
        void DeleteProduct(WishProduct[] products);
        void DeleteVariants(WishProductVariants variants);
        void ProductEnableOrDisable(WishProduct product, bool isEnable);
        void VariantsEnableOrDisable(WishProductVariants variants, bool isEnable);
        void SaveProducts(WishProduct[] products);
        void BatchDeleteAndSave(WishProduct[] delProducts, WishProduct[] saveProducts);
        void UpdateProducts(WishProduct[] products);
        List<ProductDeclare> LoadProductDeclare(List<string> listSku);
        void SaveProductDeclare(ProductDeclare[] datas);
        ProductDeclare GetProductDeclareBySku(string sku);
    }
}
