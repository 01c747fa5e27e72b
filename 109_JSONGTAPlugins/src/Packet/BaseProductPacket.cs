using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Plugins.Packet
{
    /// <summary>
    /// 商品数据包（其他平台导出的商品文件）：识别数据包属于哪个平台，导入其中的商品
    /// </summary>
    public abstract class BaseProductPacket : ICloneable
    {
        /// <summary>
        /// 数据包所属平台（ShopType 的值）
        /// </summary>
        public abstract int ExportShopType { get; }

        /// <summary>
        /// 数据包所属平台（ShopType 的值），不是本插件能导入的数据包时为 0
        /// </summary>
        public abstract int GetImportShopType(string packetFile);

        /// <summary>
        /// 导入数据包中的商品，每个商品经 SaveProvider 保存到目标店铺
        /// </summary>
        public abstract IList<ICrossPlatform> Import(string packetFile, ONLINE_SHOP toShop);

        /// <summary>
        /// 把商品导出为数据包；不能导出的数据包不支持
        /// </summary>
        public virtual void Export(string savePath, IList<ICrossPlatform> products, ONLINE_SHOP shop)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 把导入的商品保存到目标店铺的插件（从 ExportShopType 到目标店铺平台），由宿主给出
        /// </summary>
        public IProductSavePlugin SaveProvider { get; set; }

        public abstract object Clone();
    }
}
