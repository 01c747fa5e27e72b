/*
 * A plain enum with no explicit values, so each member's number comes only from its position in
 * the whole list, across all the commented groups.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 图片种类：下载图片、批量水印、美图、翻译图片等窗口列出的选项（DownloadImages、ProductImageSelect
    /// 的列表按名称显示），以及产品 BLL 处理图片时据以分组的标志。
    /// </summary>
    public enum DownLoadWatermark
    {
        // 批量水印 / 下载图片（041 BatchWatermarks、DownloadImages）
        Main,
        /// <summary>
        /// ModifyMain is 1 because Main is 0; inserting or moving a member anywhere shifts the
        /// number of every member after it.
        /// </summary>
        ModifyMain,
        原始图片,
        原始图主图,

        // 产品图片处理（021 Product）
        MobileDescription,
        ProductDetail,
        Sku,
        Marketing,
        ThisSite,
        Product,
        AddWarterMark,
        AttributeImage,
        WenKeDescription,

        // 下载产品图片（017 ProductsManageViewModel.DownloadImagesPath）
        有标识,
        线型图有标识,
        线型图无标识,
        详情无标识,
        主图无标识,
        营销图无标识,

        // 下载图片（017 ProductsManage.Download / .4）
        商品主图,
        描述图片,
        SKU主图,
        ProductMasterImg,
        SkuImg,
        SkuAttrImg,
        SkuDetail,
        ProductSizeChart,

        // 美图（017 ProductsManage.6）
        MainImage,
        DetailsImage,
        CarouselPicturesPlatform,
        SKUImage,
        CarouselVideoPlatform,

        // 图片翻译（017 ProductsManage.8）
        MainImg,
        MobileImg,
        DescriptionImg,
        Watermark,

        // 017 ProductsManage.5
        MainPic,
        Sub,
        Cert,
        GraphicDesc,

        // 017 ProductsManage.7
        Image,
        /// <summary>
        /// SkuImage differs from SKUImage only in letter case; both are valid distinct members, but
        /// a case-insensitive name lookup cannot keep them apart.
        /// </summary>
        SkuImage,
        SkuCustomImage,
        Detail,
        MainVideo,
        MarketImg,

        // 选择产品图片（017 ProductImageSelect）
        All,
        FirstImageHasWatermark,
        OtherImageHasWatermark,
        FirstImageHasNotWatermark
    }
}
