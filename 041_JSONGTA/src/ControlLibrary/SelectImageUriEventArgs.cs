/*
 * Event data for selecting images: it carries the shop and SelectImageType given at construction,
 * an image list the handler can set, and a Cancel flag.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选择图片事件事件参数
    /// </summary>
    public class SelectImageUriEventArgs : EventArgs
    {
        /// <summary>
        /// 图片列表
        /// </summary>
        public IEnumerable<Uri> Images { get; set; }

        /// <summary>
        /// 空间类型
        /// </summary>
        public SelectImageType Type { get; private set; }

        /// <summary>
        /// Fixed at construction, like Type.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Starts false; a handler can set it to true.
        /// </summary>
        public bool Cancel { get; set; }

        public SelectImageUriEventArgs(OnlineShop currentShop, SelectImageType type)
        {
            this.Type = type;
            this.CurrentShop = currentShop;

            this.Cancel = false;
        }
    }
}
