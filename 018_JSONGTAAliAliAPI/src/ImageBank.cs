/*
 * Talks to a remote photo bank over HTTP on behalf of the shop in CurrentShop. It can build the
 * tree of image groups, upload local image files as templates or as grouped images, list the
 * images of a group and its subgroups page by page, report bank capacity and delete an image. Each
 * operation builds its request URL through CommonData from CurrentShop, sends it through
 * RequestHelper and reads the JSON reply with Json.NET. CurrentShop must therefore be set before
 * any call. Request failures that carry a description are wrapped in ApiException together with
 * the request URL, and those without one are rethrown unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System.Net;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Ali.IAli;
using System.Drawing.Imaging;
using System.IO;
using JSON.GTA.Ali.Exceptions;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// ali图片银行API
    /// </summary>
    [Authorize]
    public class ImageBank : ContextBoundObject, IImageBankAPI, IBaseAliAPI
    {
        /// <summary>
        /// 获取子分组(这样可以获取树形图)
        /// </summary>
        /// <param name="groupId">父分组id</param>
        /// <returns>子分组集合</returns>
        [AutoLogin("CurrentShop", new string[] { })]
        public ObservableCollection<AliImageGroup> GetChildGroups(long groupId)
        {
            // Any unsuccessful reply or RequestWebException becomes a null result instead of an
            // exception, and GetAllGroups reads that null as "stop descending here".
            try
            {
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(CommonData.GetImageGroups(CurrentShop, groupId)))
                {
                    string result = RequestHelper.GetResponseString(response);
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    // The success flag is compared as text ignoring case, so a JSON boolean true
                    // and the string "True" both pass; a body that is not a JSON object also
                    // yields null.
                    if (json != null && json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0)
                    {
                        ObservableCollection<AliImageGroup> ret = new ObservableCollection<AliImageGroup>();
                        JArray groups = json["photoBankImageGroupList"] as JArray;
                        AliImageGroup g;
                        foreach (JToken item in groups)
                        {
                            g = new AliImageGroup();
                            g.GroupId = Convert.ToInt64(item["groupId"].ToString());
                            g.Name = item["groupName"].ToString();
                            // ParentGroupId comes from the argument rather than the reply, so
                            // top-level groups fetched through GetAllGroups get -1.
                            g.ParentGroupId = groupId;
                            ret.Add(g);
                        }
                        return ret;
                    }
                    else
                        return null;
                }
            }
            catch (RequestWebException)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取所有的分组(这样可以获取树形图)
        /// </summary>
        /// <returns>所有的分组集合</returns>
        [AutoLogin("CurrentShop", new string[] { })]
        public IList<AliImageGroup> GetAllGroups()
        {
            // Passing null starts the walk at the root, which the private overload maps to group
            // id -1.
            return GetAllGroups(null);
        }

        /// <summary>
        /// 获取树形图辅助方法
        /// </summary>
        /// <param name="theGroup">父分组</param>
        /// <returns>子分组集合</returns>
        [AutoLogin("CurrentShop", new string[] { })]
        private ObservableCollection<AliImageGroup> GetAllGroups(AliImageGroup theGroup)
        {
            // Walks the tree depth first with one request per group. For a root holding A and B,
            // where A has child C, requests go out for -1, A, C, B in that order. A null reply
            // leaves that branch's ChildGroups null, and a null at the root makes the whole result
            // null; a leaf gets an empty collection.
            ObservableCollection<AliImageGroup> groups = GetChildGroups(theGroup == null ? -1 : theGroup.GroupId);
            if (groups != null)
            {
                foreach (var item in groups)
                {
                    item.ChildGroups = GetAllGroups(item);
                }
            }
            return groups;
        }

        /// <summary>
        /// 上传图片(无分组)
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileName">文件名</param>
        /// <returns>上传后的图片对象</returns>
        [RetryIfError]
        public AliImage UploadTemplate(string filePath, string fileName = null)
        {
            // A null fileName is replaced later by the file name taken from filePath.
            AliImage img = new AliImage(CurrentShop, filePath);
            img.SrcFileName = fileName;
            return UploadTemplate(img);
        }

        [RetryIfError]
        [AutoLogin("CurrentShop", new string[] { })]
        public AliImage UploadTemplate(AliImage img)
        {
            try
            {
                // The JPEG buffer is built before the size check and is rebuilt only when the file
                // had to be shrunk.
                byte[] buffer = ImageUtility.ConvertImageFormatTo(img.Url, ImageFormat.Jpeg);
                // The 200 KB limit is checked against the file at img.Url, not against the JPEG
                // bytes in buffer.
                int fileKB = FileUtility.GetFileKB(img.Url);
                if (fileKB >= 200)
                {
                    int zoomRate = 98;
                    do
                    {
                        // Source and destination are the same path, so each pass shrinks the
                        // output of the previous pass. The rate runs 0.98, 0.97 and so on, and the
                        // loop stops once the file is under 200 KB or after the pass at 0.61,
                        // giving at most 38 passes.
                        ImageUtility.Resize(img.Url, img.Url, ZoomMode.SameRateZoom, zoomRate / 100.0);
                        zoomRate--;
                    } while (FileUtility.GetFileKB(img.Url) >= 200 && zoomRate > 60);
                    //重新设置图像缓存
                    buffer = ImageUtility.ConvertImageFormatTo(img.Url, ImageFormat.Jpeg);
                }
                using (System.IO.Stream stream = new MemoryStream(buffer))
                {
                    if (string.IsNullOrEmpty(img.SrcFileName))
                    {
                        img.SrcFileName = Path.GetFileName(img.Url);
                    }
                    // Posts the raw JPEG bytes. An empty reply or a reply that is not a JSON
                    // object returns null and leaves img unchanged.
                    string result = RequestHelper.CreatePostHttpResponse(CommonData.UploadImageTemplate(CurrentShop, img.SrcFileName), stream, null, "application/octet-stream");
                    if (string.IsNullOrEmpty(result))
                    {
                        return null;
                    }
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    if (json == null)
                    {
                        return null;
                    }
                    // On success, img.Url switches from the local path to the uploaded copy's URL,
                    // and the name and size come from the reply. ImageState is not touched here,
                    // unlike in UploadImage.
                    img.Url = json["url"].ToString();
                    img.ImageType = ImageType.Template;
                    img.Height = Convert.ToInt32(json["height"].ToString());
                    img.Width = Convert.ToInt32(json["width"].ToString());
                    img.SrcFileName = json["srcFileName"].ToString();
                    img.ErrorMessage = null;
                    return img;
                }
            }
            catch (RequestWebException e)
            {
                // The failure is written onto img before rethrowing, so the caller's object
                // records it even though the exception still propagates. Without a description the
                // original exception is rethrown; with one, it is wrapped with the upload URL.
                img.ImageState = ImageState.UploadFailed;
                img.ErrorMessage = e.Description;
                if (string.IsNullOrEmpty(e.Description))
                {
                    throw;
                }
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException, CommonData.UploadImageTemplate(CurrentShop, img.SrcFileName), img.Url);
            }
        }

        /// <summary>
        /// 上传图片(可以指定分组)
        /// </summary>
        /// <param name="img">要上传的图片对象</param>
        /// <returns>上传后的图片对象</returns>
        [AutoLogin("CurrentShop", new string[] { })]
        [RetryIfError(typeof(ImageDuplicateException))]
        public AliImage UploadImage(AliImage img)
        {
            try
            {
                byte[] buffer = ImageUtility.ConvertImageFormatTo(img.Url, ImageFormat.Jpeg);
                int fileKB = FileUtility.GetFileKB(img.Url);
                // This is the same shrink-below-200-KB step as in UploadTemplate(AliImage).
                if(fileKB >= 200)
                {
                    int zoomRate = 98;
                    do
                    {
                        ImageUtility.Resize(img.Url, img.Url, ZoomMode.SameRateZoom, zoomRate / 100.0);
                        zoomRate--;
                    } while (FileUtility.GetFileKB(img.Url) >= 200 && zoomRate > 60);
                    //重新设置图像缓存
                    buffer = ImageUtility.ConvertImageFormatTo(img.Url, ImageFormat.Jpeg);
                }
                using (System.IO.Stream stream = new MemoryStream(buffer))
                {
                    if (string.IsNullOrEmpty(img.SrcFileName))
                    {
                        img.SrcFileName = Path.GetFileName(img.Url);
                    }
                    // GroupID becomes part of the upload URL; the string overload passes 0 unless
                    // told otherwise.
                    string result = RequestHelper.CreatePostHttpResponse(CommonData.GetUploadImageUrl(CurrentShop, img.SrcFileName, img.GroupID), stream, null, "application/octet-stream");
                    if (string.IsNullOrEmpty(result))
                    {
                        return null;
                    }
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    if (json == null)
                    {
                        return null;
                    }
                    // NOCAPACITY is checked before any field is copied, so a full bank leaves
                    // img's data as it was. The ImageBankFullException thrown here is caught below
                    // and turned into a returned img.
                    if (string.Compare(json["status"].ToString(), "NOCAPACITY", true) == 0)
                    {
                        //图片银行已满
                        double photobankTotalSize = double.Parse(json["photobankTotalSize"].ToString());
                        double photobankUsedSize = double.Parse(json["photobankUsedSize"].ToString());
                        throw new ImageBankFullException(photobankTotalSize, photobankUsedSize);
                    }
                    // Fields are copied from the reply before the DUPLICATE check, so even a
                    // duplicate leaves img holding the bank's URL, size and file name.
                    img.Url = json["photobankUrl"].ToString();
                    img.ImageType = ImageType.Image;
                    img.Height = Convert.ToInt32(json["height"].ToString());
                    img.Width = Convert.ToInt32(json["width"].ToString());
                    img.SrcFileName = json["fileName"].ToString();
                    img.ImageState = ImageState.ImageFinished;
                    img.ErrorMessage = null;
                    if (string.Compare(json["status"].ToString(), "DUPLICATE", true) == 0)
                    {
                        //重复
                        ImageDuplicateException exe = new ImageDuplicateException(img);
                        // This overrides the ImageFinished state set above and stores the
                        // exception's message. The exception is not caught in this method and
                        // reaches the caller.
                        img.ImageState = ImageState.Duplicate;
                        img.ErrorMessage = exe.Message;
                        throw exe;
                    }
                    return img;
                }
            }
            catch (ImageBankFullException e)
            {
                // A full bank does not throw: the caller gets img back with UploadFailed and the
                // message, and must check ImageState.
                img.ImageState = ImageState.UploadFailed;
                img.ErrorMessage = e.Message;
                return img;
            }
            catch (RequestWebException e)
            {
                // The handling matches UploadTemplate(AliImage): the failure is recorded on img,
                // then the exception is rethrown or wrapped depending on its description.
                img.ImageState = ImageState.UploadFailed;
                img.ErrorMessage = e.Description;
                if (string.IsNullOrEmpty(e.Description))
                {
                    throw;
                }
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException, CommonData.GetUploadImageUrl(CurrentShop, img.SrcFileName, img.GroupID), img.Url);
            }
        }

        /// <summary>
        /// 上传图片(可以指定分组)
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileName">文件名</param>
        /// <param name="groupId">分组</param>
        /// <returns>上传后的图片对象</returns>
        [RetryIfError]
        public AliImage UploadImage(string filePath, string fileName = null, long groupId = 0)
        {
            // A groupId of 0 is passed on into the upload URL unchanged.
            AliImage img = new AliImage(CurrentShop, filePath);
            img.SrcFileName = fileName;
            img.GroupID = groupId;
            return UploadImage(img);
        }

        /// <summary>
        /// 获取分组下的图片
        /// </summary>
        /// <param name="group">分组</param>
        /// <returns>图片对象集合</returns>
        [AutoLogin("CurrentShop", new string[] { })]
        public IEnumerable<AliImage> GetImages(AliImageGroup group)
        {
            // This is an iterator, so no request is made until enumeration begins. Each further
            // page is fetched only after the images of the previous page have been consumed.
            int pageCount = 0;
            uint totalImageCount = 0;
            JArray jsons = GetImagesWithReturnPageCount(group, 1, out pageCount, out totalImageCount);
            if (jsons != null)
            {
                foreach (JObject perJson in jsons)
                {
                    var img = GenImage(perJson);
                    img.TotalCount = totalImageCount;
                    yield return img;
                }
            }
            // Every page request reassigns pageCount, so the loop bound follows the latest reply.
            // For example, a first reply with totalPage 3 leads to requests for pages 2 and 3.
            // When page 1 returns null, pageCount is 0 and no further page is requested.
            for (int i = 2; i <= pageCount; i++)
            {
                jsons = GetImagesWithReturnPageCount(group, i, out pageCount, out totalImageCount);
                foreach (JObject perJson in jsons)
                {
                    var img = GenImage(perJson);
                    // TotalCount is the total reported by the reply of the page the image came
                    // from.
                    img.TotalCount = totalImageCount;
                    yield return img;
                }
            }
            // Child groups are visited only after the group's own pages, depth first. This happens
            // only when the group has a positive id and filled ChildGroups, for example from
            // GetAllGroups; a null group gets no recursion.
            if (group != null && group.GroupId > 0 && group.ChildGroups != null && group.ChildGroups.Count > 0)
            {
                for (int i = 0; i < group.ChildGroups.Count; i++)
                {
                    foreach (var item in GetImages(group.ChildGroups[i]))
                    {
                        yield return item;
                    }
                }
            }
        }

        private AliImage GenImage(JObject perImage)
        {
            // Every field except groupId must be present in the entry, and numbers are parsed with
            // the current culture.
            AliImage img = new AliImage(CurrentShop, perImage["url"].ToString());
            img.FileSize = long.Parse(perImage["fileSize"].ToString());
            img.Height = int.Parse(perImage["height"].ToString());
            img.Width = int.Parse(perImage["width"].ToString());
            img.ImageID = long.Parse(perImage["iid"].ToString());
            img.ReferenceCount = int.Parse(perImage["referenceCount"].ToString());
            img.SrcFileName = perImage["displayName"].ToString();
            // groupId is optional; when it is absent, GroupID keeps the value AliImage was
            // constructed with.
            if (perImage["groupId"] != null)
            {
                img.GroupID = long.Parse(perImage["groupId"].ToString());
            }
            // Images listed from the bank are marked finished and of type Image.
            img.ImageState = ImageState.ImageFinished;
            img.ImageType = ImageType.Image;
            return img;
        }


        [AutoLogin("CurrentShop", new string[] { })]
        private JArray GetImagesWithReturnPageCount(AliImageGroup group, int pageIndex, out int pageCount, out uint totalImageCount)
        {
            try
            {
                // The out parameters are zeroed first, so every null return reports 0 pages and 0
                // images.
                pageCount = 0;
                totalImageCount = 0;
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(CommonData.GetImages(group, CurrentShop, pageIndex)))
                {
                    string result = RequestHelper.GetResponseString(response);
                    JObject json = JsonConvert.DeserializeObject<JObject>(result);
                    // The success flag is compared as text ignoring case; an unsuccessful reply
                    // returns null with zero counts.
                    if (json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0)
                    {
                        //无图片
                        if (json["images"] == null)
                            return null;
                        // The totals are read only when an images field exists.
                        totalImageCount = uint.Parse(json["total"].ToString());
                        pageCount = int.Parse(json["totalPage"].ToString());
                        return json["images"] as JArray;
                    }
                    return null;
                }
            }
            catch (RequestWebException e)
            {
                if (string.IsNullOrEmpty(e.Description))
                    throw;
                // The wrapped exception reports the page-1 URL, whichever pageIndex was requested.
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException, CommonData.GetImages(group, CurrentShop, 1));
            }

        }

        /// <summary>
        /// 店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            // Every CommonData URL in this class is built from this shop.
            get;
            set;
        }

        /// <summary>
        /// 获取图片银行使用情况
        /// </summary>
        /// <returns>图片银行大小</returns>
        public AliImageBankInfo GetPhotoBankInfo()
        {
            try
            {
                // The reply is read as two text fields; this method returns the sizes but never
                // throws when a field is empty.
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(CommonData.GetPhotoBankInfo(CurrentShop)))
                {
                    string result = RequestHelper.GetResponseString(response);
                    AliImageBankInfo info = new AliImageBankInfo();
                    JObject json = JsonConvert.DeserializeObject<JObject>(result);
                    // A JSON null turns into an empty string through ToString, which leaves the
                    // matching field of info at its default.
                    string capicity = json["capicity"].ToString();
                    string useage = json["useage"].ToString();
                    if (!string.IsNullOrEmpty(capicity))
                    {
                        // 1048576 is 1024 × 1024, so raw bytes become megabytes. Capacity is
                        // rounded to whole megabytes and usage to two decimals with
                        // midpoint-to-even rounding; for example, a usage of "5767168" gives 5.5.
                        info.Capicity = Math.Round(Convert.ToDouble(capicity) / 1048576, 0);
                    }
                    if (!string.IsNullOrEmpty(useage))
                    {
                        info.Useage = Math.Round(Convert.ToDouble(useage) / 1048576, 2);
                    }
                    return info;
                }
            }
            catch (RequestWebException e)
            {
                if (string.IsNullOrEmpty(e.Description)) throw;
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException, CommonData.GetPhotoBankInfo(CurrentShop));
            }
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="imageRepositoryId">图片id(imageRepositoryId)</param>
        /// <returns>是否删除成功</returns>
        public bool DelUnUsePhoto(long imageRepositoryId)
        {
            try
            {
                // The delete is sent as a GET. The result is true only when the success flag,
                // lowercased, equals "true"; a missing or different flag gives false.
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(CommonData.DelUnUsePhoto(CurrentShop, imageRepositoryId)))
                {
                    string result = RequestHelper.GetResponseString(response);
                    JObject json = JsonConvert.DeserializeObject<JObject>(result);
                    if (json["success"] != null && json["success"].ToString().ToLower() == "true")
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (RequestWebException e)
            {
                if (string.IsNullOrEmpty(e.Description)) throw;
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException, CommonData.DelUnUsePhoto(CurrentShop, imageRepositoryId));
            }
        }
    }
}
