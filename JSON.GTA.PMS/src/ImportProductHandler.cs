using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.PMS.IConvert
{
    /// <summary>
    /// MutualShop 导入所选产品时调用的方法（IProductManagerPMS.ImportProduct 的形式）
    /// </summary>
    public delegate Dictionary<string, string> ImportProductHandler(PMSProduct[] products, OnlineShop sourceShop, bool isDirectImport, params OnlineShop[] toShops);
}
