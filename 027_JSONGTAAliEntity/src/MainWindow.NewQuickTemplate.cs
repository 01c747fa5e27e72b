using System;
using System.Collections.Generic;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 事件参数类
    /// </summary>
    public class SelectImageEventArgs : EventArgs
    {
        /// <summary>
        /// 图片
        /// </summary>
        public IEnumerable<string> Images { get; set; }
        /// <summary>
        /// 取消事件
        /// </summary>
        public bool Cancel { get; set; }
        /// <summary>
        /// 选择图片的类型
        /// </summary>
        public SelectImageType Type { get; private set; }
        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        /// <summary>
        /// 选择图片事件参数
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="type">选择图片的类型</param>
        public SelectImageEventArgs(OnlineShop currentShop, SelectImageType type)
        {
            // Cancel starts false and handlers may set it. Type and CurrentShop have private
            // setters, so they are fixed by this constructor.
            this.CurrentShop = currentShop;
            this.Type = type;
            this.Cancel = false;
        }
    }
}
