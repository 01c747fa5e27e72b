/*
 * Declares the data-access contracts for shop products, categories and websites, each scoped to
 * the shop set through CurrentShop. Products can be read as a summary list or as full info by
 * sequence id. They can also be saved, removed, given a new SKU or new categories, or linked to an
 * online id by SKU. Categories load as a single tree root.
 */
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IDAL
{
    public interface IMgtProductDAL
    {
        ONLINE_SHOP CurrentShop { get; set; }
        void Save(MgtProduct value);
        MgtSimpleProduct[] GetSummaryList();
        MgtProduct GetFullInfo(int productSeqId);
        MgtProductSource[] GetProdcutSourceByProductId(int productId);
        void UpdateLocalState(MgtSimpleProduct[] products, MgtProductLocalStatus localStatus);
        void Remove(MgtSimpleProduct[] products);
        bool UpdateSku(int seqId, string sku);
        bool UpdateCategory(int seqId, int[] categoryIds);
        MgtSimpleProduct UpdateOnlineIdBySku(string sku, int productId);
    }

    public interface IMgtCategoryDAL
    {
        ONLINE_SHOP CurrentShop { get; set; }
        void Save(MgtCategory value);
        MgtCategory GetTree();
    }

    public interface IMgtWebsiteDAL
    {
        ONLINE_SHOP CurrentShop { get; set; }
        bool Save(MgtWebsite value);
        bool Remove(MgtWebsite value);
        MgtWebsite[] GetList();
    }
}
