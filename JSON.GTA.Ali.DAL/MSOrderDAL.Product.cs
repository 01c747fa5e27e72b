/*
 * Maps a sub-order id to the PRODUCT_ID on its first ALI_ORDER_PRODUCT row, then asks a ProductDAL
 * for the same shop for that product's declaration reference. No matching row, or a null column,
 * yields null.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    public partial interface IMSOrderDAL
    {
        /// <summary>
        /// 子订单（订单产品的 ChildId）所卖产品的报关备注（店铺商品库中的）
        /// </summary>
        AliProductRefrence GetProductRefrenceByProductId(OnlineShop shop, long childOrderId);
    }

    public partial class MSOrderDAL
    {
        public AliProductRefrence GetProductRefrenceByProductId(OnlineShop shop, long childOrderId)
        {
            object productId;
            // The using covers only the scalar query, so the order database is closed before
            // ProductDAL is called.
            using (var connection = Open(shop))
                productId = Db.Scalar(connection, "SELECT [PRODUCT_ID] FROM [ALI_ORDER_PRODUCT] WHERE [ChildId] = @ChildId LIMIT 1", new { ChildId = childOrderId });
            if (productId == null || productId == System.DBNull.Value)
                return null;
            return new ProductDAL(shop).GetProductRefrenceByProductId(System.Convert.ToInt64(productId));
        }
    }
}
