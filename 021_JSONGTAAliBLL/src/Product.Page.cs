using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品管理页（017 ProductsManage）直接用到的状态与操作：忙碌提示、SKU 属性图的替换、按编号读取与同步
    /// </summary>
    public partial class Product
    {
        private string _waitMessage;

        /// <summary>
        /// 忙碌时（IsLoadingData）显示的提示
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        private readonly ObservableCollection<ImagesData> _imagesData = new ObservableCollection<ImagesData>();

        /// <summary>
        /// DownLoadChangeSkuAttributeVauleImage 找到的替换图片（InitialImagesUrl 为替换图的地址，Type 为 Main）
        /// </summary>
        public ObservableCollection<ImagesData> ImagesData
        {
            get { return _imagesData; }
        }

        /// <summary>
        /// 标题优化中、尚未上报的线上产品编号
        /// </summary>
        public ConcurrentDictionary<long, bool> OptimizationProductIDs { get; } = new ConcurrentDictionary<long, bool>();

        /// <summary>
        /// 按线上编号读取产品的入口（GetEntity）
        /// </summary>
        public Product ProductLogic
        {
            get { return this; }
        }

        /// <summary>
        /// 线上编号为 productId 的产品（带详情）：本地有时读本地，没有时从线上下载存入
        /// </summary>
        public AliProduct GetEntity(long productId)
        {
            return GetProductByOnlineIDForDAL(productId, false) ?? DownloadOnlineProduct(productId, false);
        }

        /// <summary>
        /// 店铺商品库中存下的产品（带详情，未经界面改动）
        /// </summary>
        public AliProduct GetOriginalProductById(int localId)
        {
            return GetProductByLocalIdForDAL(localId, false);
        }

        /// <summary>
        /// 保存替换过 SKU 属性图的产品，并更新列表中的一行
        /// </summary>
        public void UpdateProductStableNumberId(AliProduct product)
        {
            SaveLocal(product);
        }

        /// <summary>
        /// 发布前：产品的类目有不在店铺类目中的，重新从线上取店铺的类目
        /// </summary>
        public void AddShopDefaultCategory(AliProductItem[] items)
        {
            if (items == null || items.Length == 0)
                return;
            if (items.Any(i => i.CategoryId > 0 && !_productDAL.GetCategory(i.CategoryId)))
                CategoryBLL.GetLocalShopCategoryList(LanguageSwitcher.ALL, true);
        }

        /// <summary>
        /// 已发布的产品：这些 SKU 属性（attrIds）的属性值图片换为线上的图片，并存入店铺商品库
        /// </summary>
        public void UpdateSkuAttributeVauleImage(AliProductItem[] items, long[] attrIds)
        {
            foreach (var item in (items ?? new AliProductItem[0]).Where(i => i.ProductId != null))
            {
                AliProduct local = GetProductByLocalIdForDAL(item.ID, false);
                if (local == null || local.SkuPropertyList == null)
                    continue;
                AliProduct online = _productAPI.GetProductInfo(item.ProductId.Value, true);
                bool changed = false;
                foreach (var property in local.SkuPropertyList.Where(p => attrIds == null || attrIds.Contains(p.AttrId)))
                {
                    var image = FindOnlineSkuImage(online, property);
                    if (image != null && (property.CustomImage == null || property.CustomImage.ImageUri != image))
                    {
                        property.CustomImage = AliProductImage.Create(image);
                        changed = true;
                    }
                }
                if (changed)
                    SaveLocal(local);
            }
        }

        /// <summary>
        /// 已发布的产品中本地 SKU 属性图与线上不同的：键为本地的图片地址，值为线上的图片地址（也加入 ImagesData）
        /// </summary>
        public Dictionary<string, string> DownLoadChangeSkuAttributeVauleImage(AliProductItem[] selected)
        {
            var result = new Dictionary<string, string>();
            _imagesData.ClearForThread();
            foreach (var item in (selected ?? new AliProductItem[0]).Where(i => i.ProductId != null))
            {
                AliProduct local = GetProductByLocalIdForDAL(item.ID, false);
                if (local == null || local.SkuPropertyList == null)
                    continue;
                AliProduct online = _productAPI.GetProductInfo(item.ProductId.Value, true);
                foreach (var property in local.SkuPropertyList.Where(p => p.CustomImage != null && !string.IsNullOrWhiteSpace(p.CustomImage.ImageUri)))
                {
                    var image = FindOnlineSkuImage(online, property);
                    if (image != null && image != property.CustomImage.ImageUri && !result.ContainsKey(property.CustomImage.ImageUri))
                    {
                        result.Add(property.CustomImage.ImageUri, image);
                        _imagesData.AddForThread(new ImagesData(image) { Type = ImagesDataType.Main });
                    }
                }
            }
            return result;
        }

        private static string FindOnlineSkuImage(AliProduct online, AliProductSkuProperty property)
        {
            var match = online == null || online.SkuPropertyList == null ? null
                : online.SkuPropertyList.FirstOrDefault(p => p.AttrId == property.AttrId && p.AttrValueId == property.AttrValueId);
            return match == null || match.CustomImage == null || string.IsNullOrWhiteSpace(match.CustomImage.ImageUri) ? null : match.CustomImage.ImageUri;
        }

        /// <summary>
        /// 从线上重新下载该产品，覆盖本地
        /// </summary>
        public void DownloadByProductIds(long productId)
        {
            DownloadOnlineProduct(productId, true);
        }

        /// <summary>
        /// 同步速卖通的铺货（草稿）数据：下载该状态的产品（不覆盖本地的修改）
        /// </summary>
        public void Download1688Product(ProductOnlineState? state, GTATask task)
        {
            DownloadAll(false, state == null ? null : new[] { state.Value }, null, task);
        }

        /// <summary>
        /// 产品编辑用新版（多语种标题与详描）的界面：旧版的编辑器不在本程序中，切换到新版后不能切回（017 ProductsManage.3 CutNewUI）
        /// </summary>
        public bool IsNewUI
        {
            get { return true; }
        }

        /// <summary>
        /// 编辑器的“同步”：从线上下载该产品存入店铺商品库（覆盖本地）并返回
        /// </summary>
        public AliProduct DownloadSingle(long productId)
        {
            return DownloadOnlineProduct(productId, true);
        }

        /// <summary>
        /// 在售、下架产品的线上编辑稿（带详情，不存入本地；本地编号由调用方填上）
        /// </summary>
        public AliProduct GetDraftProductDetail(long productId)
        {
            AliProduct product = _productAPI.GetProductInfo(productId, true);
            if (product == null)
                throw new Exception(string.Format("线上没有编号为 {0} 的产品", productId));
            return product;
        }

        /// <summary>
        /// 发布后同步线上数据：这些产品从线上重新下载存入店铺商品库
        /// </summary>
        public void UpdateAuditingProducts(long[] productIds)
        {
            foreach (long productId in productIds ?? new long[0])
                DownloadOnlineProduct(productId, true);
        }

        /// <summary>
        /// 下架这些线上商品，并在本地记为已下架（列表中的行随之更新）
        /// </summary>
        public void OfflineAeProducts(long[] productIds)
        {
            if (productIds == null || productIds.Length == 0)
                return;
            if (!_productAPI.OfflineAeProducts(productIds))
                return;
            _productDAL.OfflineAeProducts(productIds);
            foreach (long productId in productIds)
            {
                AliProduct saved = _productDAL.GetProductList(true, null, productId).FirstOrDefault();
                if (saved != null)
                    SummaryProducts.InsertOrReplaceForThread(ToItem(saved), AliProductItem.Compare);
            }
        }

        /// <summary>
        /// 下载线上产品（带详情）存入店铺商品库，更新列表中的一行；返回存入后的产品
        /// </summary>
        private AliProduct DownloadOnlineProduct(long productId, bool isCover)
        {
            AliProduct product = _productAPI.GetProductInfo(productId, true);
            if (product == null)
                throw new Exception(string.Format("线上没有编号为 {0} 的产品", productId));
            int localId = _productDAL.SaveDownloaded(product, isCover);
            AliProduct saved = GetProductByLocalIdForDAL(localId, false);
            if (saved != null)
                SummaryProducts.InsertOrReplaceForThread(ToItem(saved), AliProductItem.Compare);
            return saved;
        }

        /// <summary>
        /// 存入店铺商品库，并更新列表中的一行
        /// </summary>
        private void SaveLocal(AliProduct product)
        {
            product.UpdateTime = DateTime.Now;
            _productDAL.Save(product);
            SummaryProducts.InsertOrReplaceForThread(ToItem(product), AliProductItem.Compare);
        }
    }
}
