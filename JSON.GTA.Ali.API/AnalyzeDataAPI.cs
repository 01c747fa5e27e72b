/*
 * Holds the shop for store data analysis calls. The shop is set once at construction and can't be
 * changed afterwards.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 店铺的数据分析接口（新一代，按 OnlineShop）；021 Order 为每个店铺建一个
    /// </summary>
    public class AnalyzeDataAPI : QmApiBase
    {
        public AnalyzeDataAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }
    }
}
