/*
 * Event data for an image selection request. The shop and selection type are fixed by the
 * constructor, while Images, ImagesUrl and Cancel stay writable for whoever handles the event.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Entity;
    using System;
    using System.Collections.Generic;

    public class SelectImageEventArgs : System.EventArgs
    {
        public IEnumerable<Uri> ImagesUrl;

        /// <summary>
        /// 选中的图片
        /// </summary>
        public IEnumerable<EbayPictures> Images { get; set; }

        /// <summary>
        /// 是否取消
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// 图片选择类型
        /// </summary>
        public SelectImageType Type { get; private set; }

        /// <summary>
        /// 当前店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        public SelectImageEventArgs(ONLINE_SHOP currentShop, SelectImageType type)
        {
            this.CurrentShop = currentShop;
            this.Type = type;
            // Cancel starts false, so a request counts as not cancelled unless something sets it.
            this.Cancel = false;
        }
    }
}
