/*
 * Replaces local image references with photo bank URLs for one shop, through an IImageAPI taken
 * from ImageQmAPI.Current. A string without "http" counts as not yet uploaded and is sent to the
 * API. A string that contains "http" is returned as it is. Aliimages and Aliimage go through
 * TryUploadImage, while AliimageUploadTempImage uses the temporary upload directly.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Entity;
using System;
using System.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    public class ALiImages
    {
        readonly IImageAPI _imageAPI;

        public ALiImages(OnlineShop shop)
        {
            _imageAPI = ImageQmAPI.Current(shop);
        }

        /// <summary>
        /// 阿里的图片
        /// </summary>
        /// <param name="strs"></param>
        /// <returns></returns>
        public string[] Aliimages(string[] strs)
        {
            bool he = false;
            for (int i = 0; i < strs.Count(); i++)
            {
                string image = strs[i];
                if (image?.Contains("http") != true)
                {
                    try
                    {
                        if (TryUploadImage(ref image, null))
                        {
                            strs[i] = image;
                        }
                    }
                    catch (Exception ex)
                    {
                        he = true;
                        if (ex is JSON.GTA.Ali.Exceptions.ImageBankFullException)
                        {
                            throw ex;
                        }
                    }
                }
            }
            if (he)
            {
                throw new ImageUploadFailException("上传图片失败，请重试");
            }

            return strs;
        }

        /// <summary>
        /// 通用的传并返回获取图片线上URL
        /// </summary>
        /// <param name="imageURL"></param>
        /// <param name="aeImageUris"></param>
        /// <returns></returns>
        public bool TryUploadImage(ref string imageURL, string[] aeImageUris)
        {
            if (aeImageUris != null && aeImageUris.Contains(imageURL))
            {
                return false;
            }
            UploadImageResult uploadImageResult = _imageAPI.UploadImage(imageURL, DateTime.Now.ToString("'P'yyyyMMddHHmm"), null);
            switch (uploadImageResult.Status)
            {
                case UploadImageStatus.NOCAPACITY:
                    throw new ImageBankFullException(uploadImageResult.PhotobankTotalSize, uploadImageResult.PhotobankUsedSize);
                case UploadImageStatus.DUPLICATE:
                    imageURL = uploadImageResult.PhotobankUrl;
                    return true;
                case UploadImageStatus.SUCCESS:
                    imageURL = uploadImageResult.PhotobankUrl;
                    return true;
                default:
                    throw new ImageUploadFailException("上传图片到图片银行失败，速卖通未知异常。");
            }
        }

        /// <summary>
        /// 阿里图片
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string AliimageUploadTempImage(string str)
        {
            string image = str;
            if (image?.Contains("http") != true)
            {
                try
                {
                    return _imageAPI.UploadTempImage(image, DateTime.Now.ToString("'P'yyyyMMddHHmm"));
                }
                catch (Exception secondEx)
                {
                    if (secondEx is JSON.GTA.Ali.Exceptions.ImageBankFullException)
                    {
                        throw new ImageUploadFailException("上传图片失败，请重试");
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// 阿里图片
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string Aliimage(string str)
        {
            string image = str;
            if (image?.Contains("http") != true)
            {
                try
                {
                    if (TryUploadImage(ref image, null))
                    {
                        return image;
                    }
                }
                catch (Exception secondEx)
                {
                    if (secondEx is JSON.GTA.Ali.Exceptions.ImageBankFullException)
                    {
                        throw new ImageUploadFailException("上传图片失败，请重试");
                    }
                }
            }
            return image;
        }
    }
}
