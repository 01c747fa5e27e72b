/*
 * Turns source images, given as local files or download URLs, into product image entries.
 * TryChgImgUrl walks the paths and calls TryNewMainImageData for each one. That method either
 * reuses a matching image the product already has or calls Upload. Upload sends new images to the
 * image bank of AppContext.CurrentShop, the only shared state here, so the current shop decides
 * where new images land.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary.MelroDex;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 商品图片（AliProduct.ImagesInfo）的上传资料：把原图（本地文件或下载地址）换成商品已有的图片，或上传为新图片。
    /// 上传到当前店铺（AppContext.CurrentShop）的图片银行。
    /// </summary>
    public static class MainUploadDatumProcessor
    {
        /// <summary>
        /// 这些原图（本地文件或地址）做成商品的图片：商品已有由它做成的图片（imgs 中原图或地址相同的）时用那一张，否则上传到图片银行。
        /// Item1 为做成的张数，Item2 为失败的张数，Item3 为做成的图片（按 paths 的次序），Item4 为失败的原图
        /// </summary>
        public static Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> TryChgImgUrl(string[] paths, AliProduct.AliImages[] imgs)
        {
            var done = new List<AliProduct.AliImages>();
            var failed = new List<ImagesData>();
            // Null or blank paths are skipped and counted nowhere. For example, three paths with
            // one blank, one reused and one failed upload give Item1 1 and Item2 1.
            foreach (var path in (paths ?? new string[0]).Where(p => !string.IsNullOrWhiteSpace(p)))
            {
                var image = TryNewMainImageData(path, imgs, 0, new AliProduct.AliImages());
                if (image.Img != null)
                    done.Add(image);
                else
                    failed.Add(new ImagesData(path) { Type = ImagesDataType.Main, LocalFilePath = File.Exists(path) ? path : null });
            }
            return Tuple.Create(done.Count, failed.Count, done, failed);
        }

        /// <summary>
        /// 原图 path 做成 img（排序 sortOrder）：商品已有由它做成的图片（imgs 中原图或地址为 path 的）时用那一张的地址，
        /// 否则上传到图片银行。上传失败时 img.Img 为 null
        /// </summary>
        public static AliProduct.AliImages TryNewMainImageData(string path, AliProduct.AliImages[] imgs, int sortOrder, AliProduct.AliImages img)
        {
            img.SortOrder = (byte)sortOrder;
            img.OrigImage = path;
            img.origImgPath = path;
            // Matching either the original source or the bank address means a path that is already
            // an uploaded image is not uploaded again. Entries with a blank Img never match.
            var existing = (imgs ?? new AliProduct.AliImages[0])
                .FirstOrDefault(i => i != null && !string.IsNullOrWhiteSpace(i.Img) && (i.OrigImage == path || i.Img == path));
            img.Img = existing != null ? existing.Img : Upload(path);
            return img;
        }

        /// <summary>
        /// 上传一张图片（本地文件或地址）到当前店铺的图片银行，返回图片银行的地址；没有当前店铺或上传失败时为 null
        /// </summary>
        internal static string Upload(string path)
        {
            var shop = AppContext.CurrentShop;
            if (shop == null || string.IsNullOrWhiteSpace(path))
                return null;
            string url = path;
            try
            {
                // TryUploadImage rewrites url by reference to the bank address, and url is
                // returned only when the call reports success.
                return Product.EnsureInstance(shop).TryUploadImage(ref url, null) ? url : null;
            }
            catch (Exception)
            {
                // 读不到原图、图片银行已满或上传出错：调用方提示并记下这张图片
                return null;
            }
        }
    }
}
