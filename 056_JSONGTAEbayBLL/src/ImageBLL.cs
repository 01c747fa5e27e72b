/*
 * Moves a shop's eBay pictures between an upload API and a data-access object, both built from the
 * shop given to the constructor. Pictures are uploaded through UploadPictures or
 * UploadLocalPictures and stored through the DAL, and the IsUpload flag records whether a picture
 * still needs uploading. URLs on the loopback host are treated as local files and turned into file
 * paths first.
 */
using System;
using System.Linq;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BLL
{
    public class ImageBLL : BaseBLL
    {
        private IEbayImageDAL _imageDAL;
        private UploadPicturesAPI _imageAPI;
        public ImageBLL(JSON.GTA.Entity.OnlineShop currentShop)
            :base(currentShop)
        {
            this._imageDAL = Ebay.DAL.DALFactory.ImageDAL((JSON.GTA.Entity.ONLINE_SHOP)currentShop);
            _imageAPI = new UploadPicturesAPI(currentShop);
        }
        public EbayPictures[] UpdateImage(EbayPictures[] url)
        {
            if (null != url && url.Count() > 0)
            {
                for (int i = 0; i < url.Length; i++)
                {
                    // Deleting by SeqID before saving replaces the stored record instead of adding
                    // a second one for the same picture.
                    DeleteImage(url[i]);
                    SavePicures(url[i]);
                }
                return url;
            }
            // Null or empty input yields an empty array, not null.
            return new EbayPictures[0];
        }
        public EbayPictures[] SaveImage(EbayPictures[] url)
        {
            if (null != url && url.Count() > 0)
            {
                for (int i = 0; i < url.Length; i++)
                {
                    SavePicures(url[i]);
                }
                return url;
            }
            return new EbayPictures[0];
        }
        public EbayPictures[] GetImagesByID(string ids)
        {
            return this._imageDAL.GetImagesByID(ids);
        }
        public EbayPictures[] UploadPicures(EbayPictures[] url)
        {
            if (null!= url && url.Count() > 0)
            {
                for (int i = 0; i < url.Length; i++)
                {
                    // Pictures already flagged as uploaded are skipped; unlike the save methods,
                    // null or empty input returns null.
                    if (!url[i].IsUpload)
                    {
                        //判断是不是本地的,重debug里直接加载本地的
                        Uri uri = new Uri(url[i].FullURL);
                        if (uri.IsLoopback)
                        {
                            url[i].FullURL = uri.LocalPath;
                            url[i] =  _imageAPI.UploadLocalPictures(url[i]);
                        }
                        else
                        {
                            url[i] = _imageAPI.UploadPictures(url[i]);
                        }
                    }
                }
                return url;
            }
            return null;
        }

        public EbayPictures UploadAndSavePicures(EbayPictures url)
        {
            if (null != url)
            {
                if (!url.IsUpload)
                {
                    //判断是不是本地的,重debug里直接加载本地的
                    Uri uri = new Uri(url.FullURL);
                    if (uri.IsLoopback)
                    {
                        url.FullURL = uri.LocalPath;
                    }
                    else
                    {
                        url = _imageAPI.UploadPictures(url);
                    }

                    // Both branches then go through UploadLocalPictures, so a remote picture
                    // passes through both upload calls.
                    url = _imageAPI.UploadLocalPictures(url);
                    // FullURL is rebuilt from the returned BaseURL, a fixed "10." segment and
                    // PictureFormat; with format "jpg" it ends in "10.jpg".
                    url.FullURL = url.BaseURL + "10." + url.PictureFormat;
                    SavePicures(url);
                }

                // Pictures already flagged as uploaded come back unchanged and are not saved
                // again.
                return url;
            }
            return null;
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="url"></param>
        private void SavePicures(EbayPictures url)
        {
            //debug里的
            Uri uri = new Uri(url.FullURL);
            // Only non-loopback URLs are marked uploaded, so local pictures keep IsUpload false
            // and are picked up by a later UploadPicures call; a relative or malformed FullURL
            // makes the Uri constructor throw.
            if (!uri.IsLoopback)
            {
                url.IsUpload = true;
            }
            this._imageDAL.SaveImage(url);
        }

        public EbayPictures GetImage(string imageUrl)
        {
            // Null or empty strings return null without querying the DAL.
            if ((null == imageUrl) || (imageUrl == ""))
            {
                return null;
            }
            return this._imageDAL.GetPictures(imageUrl);
        }
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="pictures"></param>
        private void DeleteImage(EbayPictures pictures)
        {
            this._imageDAL.DeleteImage(pictures.SeqID);
        }
    }
}
