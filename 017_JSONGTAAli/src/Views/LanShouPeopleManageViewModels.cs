/*
 * Holds the pickup-person server calls. Each call sets the wait state, runs the API request
 * through ThreadProxy and hands the result to CallbackMethod or DeleteCallbackMethod.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 揽收人列表的读取与删除（程序服务器的揽收人，ApiClient LanShouPeopleOperationClient）
    /// </summary>
    internal partial class LanShouPeopleManageViewModels
    {
        public void GetData()
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据，请稍后...";
            ThreadProxy.Execute(() => ApiClient.GetLanShouPeopleOperationClient().GetLanShouPeoples(), (ThreadProxyCallbackResult result) => CallbackMethod(result));
        }

        public void Delete(LanShouPeople people)
        {
            // A null person returns before the wait state is set, so no callback runs for it.
            if (people == null)
                return;
            IsWaiting = true;
            WaitMessage = "正在删除，请稍后...";
            ThreadProxy.Execute(() => ApiClient.GetLanShouPeopleOperationClient().Delete(people.SeqId), (ThreadProxyCallbackResult result) => DeleteCallbackMethod(result), people);
        }
    }
}
