/*
 * Turns image data into a product image reference and exposes the MelroDex service address read
 * from the app config. A local file, or any source when upload is forced, goes through
 * MainUploadDatumProcessor. A remote address is used as it stands.
 */
using System;
using System.Configuration;
using System.IO;
using JSON.GTA.ControlLibrary.MelroDex;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 图片数据（041 ImagesData）做成商品图片
    /// </summary>
    public static class ImagesDataExtensions
    {
        /// <summary>
        /// 该图片做成商品 identity 的图片：原图为下载到本机的文件（LocalFilePath，没有时为 InitialImagesUrl）。
        /// 已是网上的图片且不强制上传（forceSendImage 为假）时直接用其地址，否则上传到当前店铺的图片银行。
        /// 没有图片数据或上传失败时为 null
        /// </summary>
        public static UploadedProductImage CreateAliProductImage(this ImagesData data, string identity, bool forceSendImage = false)
        {
            if (data == null)
                return null;
            // The local path is used only if that file still exists. Otherwise the initial URL is
            // used, and it may itself be a local path.
            string source = !string.IsNullOrWhiteSpace(data.LocalFilePath) && File.Exists(data.LocalFilePath) ? data.LocalFilePath : data.InitialImagesUrl;
            if (string.IsNullOrWhiteSpace(source))
                return null;
            // A source that is not an existing file is treated as already online and kept as is
            // unless forceSendImage is true. If the upload returns null, so does this method.
            string uri = !forceSendImage && !File.Exists(source) ? source : MainUploadDatumProcessor.Upload(source);
            if (uri == null)
                return null;
            // The query string is cut before taking the file name. For example, identity "123"
            // with source "img/a.jpg?w=1" gives Id "123/a.jpg".
            return new UploadedProductImage { ImageUri = uri, Id = identity + "/" + Path.GetFileName(source.Split('?')[0]) };
        }
    }

    /// <summary>
    /// 做成的商品图片：ImageUri 为地址，Id 为图片标识（商品标识/原图文件名）
    /// </summary>
    public class UploadedProductImage
    {
        public string ImageUri { get; set; }

        public string Id { get; set; }
    }

    /// <summary>
    /// 图片处理服务（海王，041 MelroDex）的设置
    /// </summary>
    public static class MelroDex
    {
        /// <summary>
        /// 服务地址（设置 MelroDexUri）；为空时 SKU 属性图由本程序下载
        /// </summary>
        public static string MelroDexUrl
        {
            // ConfigurationManager returns null when the MelroDexUri key is absent.
            get { return ConfigurationManager.AppSettings["MelroDexUri"]; }
        }
    }
}
