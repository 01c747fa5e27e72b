/*
 * Declares product operations: reading full info by numeric id, listing ids, looking up an id by
 * SKU with a nullable int result, removal, publishing into an attribute set id, and fetching an
 * attribute set.
 */
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtProductApi : IMgtBaseAPI
    {
        /// <summary>
        /// 获取Magento产品SKU相关信息 SKU  InsId
        /// </summary>
        MgtProduct GetFullInfo(int productId);

        int[] GetProductIds();

        bool Remove(MgtProduct value);

        void Publish(MgtProduct value, int attrSetId);

        MgtProductAttributeSet GetAttributeSet();

        int? GetProductId(string sku);
    }
}
