/*
 * Contract for a shop's product and order services: downloading products by status and optional
 * group id, uploading SKU options, querying logistics for a trade order and listing product
 * groups.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 产品下载
    /// </summary>
    public interface IDownLoadProduct
    {
        /// <summary>
        /// A plain EventHandler, so no progress text travels in its signature; DownloadProduct also
        /// takes a BackgroundWorker for the same long download.
        /// </summary>
        event EventHandler DownProductProgressMessage;
        /// <summary>
        /// 下载产品
        /// </summary>
        ProductInfo[] DownloadProduct(ShopInfo shop, ProductStatus[] status, long? GroupId, BackgroundWorker back);

        bool UploadProduct(ShopInfo shop,string productId,ProductInfo[] skuOptions);

        /// <summary>
        /// 物流信息
        /// </summary>
        JSON.GTA.Ali.Entity.LogisticsInfo[] QueryLogisticsOrderDetail(Entity.OnlineShop currentShop, long tradeOrderId);

        /// <summary>
        /// The Ali product groups returned here are the kind of grouping that DownloadProduct's
        /// nullable GroupId refers to.
        /// </summary>
        List<Ali.Entity.AliProductGroup> GetProductGroupIds(ShopInfo shop);
        /// <summary>
        /// 加载特定产品
        /// </summary>
        ProductInfo[] DownloadSpecificProduct(ShopInfo shop, long[] productIds);
    }
}
