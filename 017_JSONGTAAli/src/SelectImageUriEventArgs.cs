using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// 选图的参数（017 AddImages、MatchingProduct 添加图片）：本地、在线选图得到地址（Uri），取消时 Cancel
    /// </summary>
    public class SelectImageUriEventArgs : EventArgs
    {
        public SelectImageUriEventArgs(OnlineShop currentShop, SelectImageType type)
        {
            this.CurrentShop = currentShop;
            this.Type = type;
        }

        /// <summary>
        /// 选中的图片
        /// </summary>
        public IEnumerable<Uri> Images { get; set; }

        public bool Cancel { get; set; }

        public SelectImageType Type { get; private set; }

        public OnlineShop CurrentShop { get; private set; }
    }
}
