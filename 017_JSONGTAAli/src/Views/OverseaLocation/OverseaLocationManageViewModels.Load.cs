/*
 * Starts background list and delete calls on the SKU pairing client after setting the waiting flag
 * and message. The results go to ListCallbackMethod and DeleteCallbackMethod.
 */
using JSON.GTA.API.Contract.Entity.SkuPairing;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    /// <summary>
    /// 海外仓 SKU 配对列表的读取（按页、搜索）与删除，交给程序服务器（SkuPairingClient）
    /// </summary>
    public partial class OverseaLocationManageViewModels
    {
        public void Load()
        {
            // Without a client Load returns at once and leaves the waiting state as it was.
            if (_client == null)
                return;
            IsWaiting = true;
            WaitMessage = "正在加载数据，请稍后...";
            // The warehouse code is the company enum's numeric value as text; a member with value
            // 3 would be sent as "3".
            var request = new ListRequest { OverseasWarehouseCode = ((int)Company).ToString(), Search = Search, PageIndex = PageIndex, PageSize = PageSize };
            ThreadProxy.Execute(() => _client.List(request), (ThreadProxyCallbackResult result) => ListCallbackMethod(result));
        }

        public void Delete(long[] ids)
        {
            // A null or empty id array skips the server call and leaves the waiting state
            // unchanged.
            if (ids == null || ids.Length == 0)
                return;
            IsWaiting = true;
            WaitMessage = "正在删除，请稍后...";
            ThreadProxy.Execute(() => _client.Delete(ids), (ThreadProxyCallbackResult result) => DeleteCallbackMethod(result));
        }
    }
}
