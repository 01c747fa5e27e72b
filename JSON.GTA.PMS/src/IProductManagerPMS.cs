using System.Collections.Generic;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.PMS.IConvert
{
    /// <summary>
    /// 平台的产品导入：把产品库（PMS）或其他店铺的产品、抓取的产品转成本平台的产品并保存
    /// </summary>
    public interface IProductManagerPMS
    {
        /// <summary>
        /// 产品导入到目标店铺；返回以产品标识为键的导入结果
        /// </summary>
        /// <param name="isDirectImport">是否直接导入（true 无需匹配模板直接转换，false 需要匹配模板再处理）</param>
        Dictionary<string, string> ImportProduct(PMSProduct[] products, OnlineShop sourceShop, bool isDirectImport, params OnlineShop[] toShops);

        /// <summary>
        /// 抓取的产品批量导入
        /// </summary>
        bool CaptureImport(CaptureProduct[] products);
    }
}
