/*
 * Uploads images to a shop's photo bank, to temporary storage or to cloud storage, and lists,
 * queries and deletes photo bank images. An image source can be a local file path or a web
 * address: ReadImage picks between the two, and FileName derives the upload name. Instances are
 * cached per shop id, and each call goes through CallAli with the shop of that instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 图片银行与临时图片的接口（021 Product、ImageBLL 经它上传、查询图片）
    /// </summary>
    public interface IImageAPI
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 上传图片到图片银行（groupName 为图片名，groupId 为分组）
        /// </summary>
        UploadImageResult UploadImage(string imageURL, string imageName, long? groupId = null);

        /// <summary>
        /// 上传临时图片，返回其地址
        /// </summary>
        string UploadTempImage(string imageURL, string fileName);

        /// <summary>
        /// 上传图片到云存储（035 OfflineApiHelper：bucketName 空间，以内容的 MD5 为名），返回其地址；isUploadWebImgByOss 为否时网络图片不上传，原样返回
        /// </summary>
        string UploadImageByOss(string imageURL, string folder, bool isUploadWebImgByOss, OssBucketName bucketName);

        /// <summary>
        /// 这些地址中已在图片银行的那些
        /// </summary>
        string[] QueryPhotoBankImageByPaths(string[] paths);

        /// <summary>
        /// 图片银行的容量与已用（字节）
        /// </summary>
        bool GetPhotoBankInfo(out long capacity, out long used);

        /// <summary>
        /// 图片银行的分组（parentId 为空时为一级分组）
        /// </summary>
        AliImageGroup2[] ListGroup(long? parentId = null);

        /// <summary>
        /// 一页图片（pageIndex 从 1 起）：allGroup 全部，unGroup 未分组，subGroup 该分组的
        /// </summary>
        AliImage2[] ListImagePagination(ImageLocationType locationType, long? groupId, int pageIndex, int pageSize, out int totalCount);

        /// <summary>
        /// 删除图片银行中未被引用的图片
        /// </summary>
        bool DelUnUsePhoto(long imageId);
    }

    public class ImageQmAPI : QmApiBase, IImageAPI
    {
        /// <summary>
        /// One instance per shop id, shared by all callers; every access goes through the lock in
        /// Current.
        /// </summary>
        private static readonly Dictionary<long, ImageQmAPI> _instances = new Dictionary<long, ImageQmAPI>();

        private ImageQmAPI(OnlineShop shop)
        {
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public static IImageAPI Current(OnlineShop shop)
        {
            lock (_instances)
            {
                ImageQmAPI instance;
                // The cached instance is replaced when its CurrentShop compares unequal to the
                // given shop with !=. The shop must not be null, because ShopId is read first.
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance.CurrentShop != shop)
                    _instances[shop.ShopId] = instance = new ImageQmAPI(shop);
                return instance;
            }
        }

        /// <summary>
        /// 本地文件或网络图片的内容
        /// </summary>
        private static byte[] ReadImage(string imageURL)
        {
            // A path that exists on disk is read from the file; anything else is downloaded.
            if (File.Exists(imageURL))
                return File.ReadAllBytes(imageURL);
            using (var client = new WebClient())
                return client.DownloadData(imageURL);
        }

        private static string FileName(string imageURL, string name)
        {
            // The query string is cut off first. Example: "photos/shoe.png?v=2" with no name gives
            // "shoe.png", and with the name "red" it gives "red.png". A source of "photos/shoe"
            // gives "shoe.jpg".
            string extension = Path.GetExtension(imageURL.Split('?')[0]);
            if (string.IsNullOrEmpty(extension))
                extension = ".jpg";
            return (string.IsNullOrWhiteSpace(name) ? Path.GetFileNameWithoutExtension(imageURL.Split('?')[0]) : name) + extension;
        }

        public UploadImageResult UploadImage(string imageURL, string imageName, long? groupId = null)
        {
            // The whole image goes inline in the request as base64 text.
            JObject json = CallAli(CurrentShop, "api.uploadImage", Params("fileName", FileName(imageURL, imageName), "groupId", groupId,
                "imageBytes", Convert.ToBase64String(ReadImage(imageURL))));
            return new UploadImageResult
            {
                Status = Enum(json, "status", UploadImageStatus.EXCEPTION),
                PhotobankUrl = Str(json, "photobankUrl"),
                PhotobankTotalSize = Dbl(json, "photobankTotalSize"),
                PhotobankUsedSize = Dbl(json, "photobankUsedSize"),
            };
        }

        public string UploadTempImage(string imageURL, string fileName)
        {
            JObject json = CallAli(CurrentShop, "api.uploadTempImage", Params("srcFileName", FileName(imageURL, fileName),
                "fileData", Convert.ToBase64String(ReadImage(imageURL))));
            return Str(json, "url");
        }

        public string UploadImageByOss(string imageURL, string folder, bool isUploadWebImgByOss, OssBucketName bucketName)
        {
            // A local file goes straight to storage whatever isUploadWebImgByOss says. A web image
            // is returned as it is when that flag is false.
            if (File.Exists(imageURL))
                return JSON.GTA.BLL.OfflineApiHelper.UploadImageByOss(imageURL, bucketName);
            if (!isUploadWebImgByOss)
                return imageURL;
            // A web image is saved to a temp file with a unique name and its own extension, or
            // ".jpg" when it has none, because the storage helper takes a file path. The finally
            // block deletes the file even if the upload throws.
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(FileName(imageURL, null)));
            File.WriteAllBytes(temp, ReadImage(imageURL));
            try
            {
                return JSON.GTA.BLL.OfflineApiHelper.UploadImageByOss(temp, bucketName);
            }
            finally
            {
                File.Delete(temp);
            }
        }

        public string[] QueryPhotoBankImageByPaths(string[] paths)
        {
            // Null or empty input returns an empty array without making a remote call.
            if (paths == null || paths.Length == 0)
                return new string[0];
            // The paths are sent as one string separated by semicolons.
            JObject json = CallAli(CurrentShop, "api.queryPhotoBankImageByPaths", Params("paths", string.Join(";", paths)));
            return ((json["paths"] as JArray) ?? new JArray()).Select(p => p.ToString()).ToArray();
        }

        public bool GetPhotoBankInfo(out long capacity, out long used)
        {
            JObject json = CallAli(CurrentShop, "api.getPhotoBankInfo", null);
            capacity = Long(json, "capacity");
            used = Long(json, "useage");
            // Returns true only when the reply has a capacity field; the out values are set either
            // way.
            return json["capacity"] != null;
        }
    

        public AliImageGroup2[] ListGroup(long? parentId = null)
        {
            JObject json = CallAli(CurrentShop, "aliexpress.photobank.listgroup", Params("group_id", parentId));
            return Items(json["result"], "photo_bank_image_group_list").Select(g => new AliImageGroup2(Long(g, "group_id"), Str(g, "group_name"))).ToArray();
        }

        public AliImage2[] ListImagePagination(ImageLocationType locationType, long? groupId, int pageIndex, int pageSize, out int totalCount)
        {
            var request = new JObject { { "location_type", locationType.ToString() }, { "current_page", pageIndex }, { "page_size", pageSize } };
            // The group id is sent as a string, and only when one is given.
            if (groupId != null)
                request["group_id"] = groupId.Value.ToString();
            JObject json = CallAli(CurrentShop, "aliexpress.photobank.listimagepaginatio", Params("aeop_image_pagination_request", request));
            JToken result = json["result"];
            totalCount = Int(result, "total");
            // The total is read from the result node. Each image passes its id, name, url, group,
            // width, height, reference count and file size to the constructor in that order.
            return Items(result, "images").Select(i => new AliImage2(Long(i, "iid"), Str(i, "display_name"), Str(i, "url"), Long(i, "group_id"),
                Int(i, "width"), Int(i, "height"), Int(i, "reference_count"), Long(i, "file_size"))).ToArray();
        }

        public bool DelUnUsePhoto(long imageId)
        {
            return Bool(CallAli(CurrentShop, "api.delUnUsePhoto", Params("imageRepositoryId", imageId)), "success");
        }
    }
}
