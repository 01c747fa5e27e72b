/*
 * Opens the NewAddImages window with the image source, shop, allowed count and selection type, and
 * returns its ImageUrls when the user confirms.
 */
using System;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA
{
    public static partial class SelectImageHelper
    {
        /// <summary>
        /// 从图片银行（及产品已有的图片）中选择图片；count 为可选张数
        /// </summary>
        public static bool NewSelectOnlineImages(Func<string[]> getImages, OnlineShop currentShop, out string[] imageURLs, bool isLazada = false, int count = 0, JSON.GTA.Entity.SelectImageType selectImageType = JSON.GTA.Entity.SelectImageType.OnlineBank)
        {
            var window = new NewAddImages(getImages, currentShop, count, selectImageType);
            if (window.ShowDialog() == true)
            {
                imageURLs = window.ImageUrls;
                // A confirmed window still counts as a failure when it yields no ImageUrls; a
                // cancelled one sets imageURLs to null.
                return imageURLs != null;
            }
            imageURLs = null;
            return false;
        }
    }
}
