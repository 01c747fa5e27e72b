/*
 * Sets up the client picking view model. A null order collection becomes an empty one, records and
 * products start empty, and a wait message shows. Logistics data is then refreshed on a worker
 * thread before the collectors are fetched through the API client, and the result goes to
 * CallbackMethod.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 客户端拣货：扫描的来源订单、物流渠道与揽收人（后台从程序服务器取）
    /// </summary>
    public partial class ScanningPickingViewModels
    {
        public ScanningPickingViewModels(ObservableCollection<AliOrder> datas)
        {
            Datas = datas ?? new ObservableCollection<AliOrder>();
            logisticsBLL = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance();
            RecordDatas = new List<Record>();
            Products = new ObservableCollection<PacketOrderProduct>();
            IsWaiting = true;
            WaitMessage = "正在加载揽收人，请稍后...";
            ThreadProxy.Execute(() =>
            {
                // The refresh runs first on the same worker, so a refresh failure ends the task
                // before the collector request is made.
                logisticsBLL.RefreshLogisticsDatas();
                return ApiClient.GetLanShouPeopleOperationClient().GetLanShouPeoples();
            }, (ThreadProxyCallbackResult result) => CallbackMethod(result));
        }
    }
}
