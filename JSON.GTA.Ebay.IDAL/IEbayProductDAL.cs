using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.IDAL
{
    /// <summary>
    /// eBay 刊登（商品、运输和退货设置、运输模板）的本地存储
    /// </summary>
    public interface IEbayProductDAL
    {
        EbayProductBasicInfo[] GetEbayAllProduct();

        void SaveEbayProduct(EbayItemBusinessProduct item);

        EbayItemBusinessProduct UpdateEbayProduct(EbayItemBusinessProduct product);

        void UpdateEbayOnlyProduct(EbayProductBasicInfo product);

        void DeleteEbayProduct(EbayProductBasicInfo[] item);

        void SaveShipping(EbayItemShippingDetails shipping);

        void SaveReturnPolicy(EbayItemReturnPolicyDetails returnPolicy);

        EbayItemShippingDetails[] GetShippingDetails();

        EbayItemReturnPolicyDetails[] GetReturnPolicyDetails();

        EbayItemBusinessProduct GetOneItem(int seqID);

        void UpdateStatus(EbayProductBasicInfo[] item, ProductLocalStatus? localStatus, ProductOnLineStatus? onLineStatus);

        void SaveShippingTemplate(ShipPingTemplate shipping);

        ShipPingTemplate[] GetShipPingTemplateAll();

        void DeleteServiceTemplate(ShipPingTemplate item);

        int GetMaxProductLocalID();
    }

    /// <summary>
    /// eBay 类目的本地缓存
    /// </summary>
    public interface ICategoryDAL
    {
        System.Collections.Generic.IList<EbayCategoryType> GetCategorys(int siteID);

        EbayCategoryType GetOneCategory(int siteID, string categoryID);

        void SaveCategory(System.Collections.Generic.IList<EbayCategoryType> categorys);
    }

    /// <summary>
    /// 上传到 eBay 的图片的本地记录
    /// </summary>
    public interface IEbayImageDAL
    {
        EbayPictures[] GetImagesByID(string ids);

        void SaveImage(EbayPictures picture);

        EbayPictures GetPictures(string imageUrl);

        void DeleteImage(int seqID);
    }

    /// <summary>
    /// eBay 店铺（店铺类目）的本地缓存
    /// </summary>
    public interface IStoreDAL
    {
    }
}
