/*
 * This part of the ChinaPostNumbers view model starts server queries and deletions through
 * ThreadProxy. Each method sets IsWaiting first and hands its result to LoadDatasCallback or
 * DefaultCallback. Filter and paging values are copied into locals on the calling thread, so the
 * worker uses the values from the moment of the call even if the user changes them meanwhile.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public partial class ChinaPostNumbers
    {
        private partial class ViewModel
        {
            /// <summary>
            /// 按种类、是否已用和单号加载当前页的邮件号
            /// </summary>
            public void LoadDatas()
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingDatasMessage;
                var accountId = Account.AccountId;
                var numberType = NumberType;
                var isUsed = IsUsed;
                var trackNumber = TrackNumber;
                var pageIndex = PageIndex;
                ThreadProxy.Execute(() => ApiClient.GetChinaPostClient().QueryNumbers(accountId, numberType, isUsed, trackNumber, pageIndex, PageSize), LoadDatasCallback);
            }

            /// <summary>
            /// 删除选中的邮件号
            /// </summary>
            public void DeleteSelect(ChinaPostNumber[] numbers)
            {
                IsWaiting = true;
                var accountId = Account.AccountId;
                // Only the number strings are sent to the server; an empty selection sends an
                // empty array.
                var numberList = System.Array.ConvertAll(numbers, n => n.Number);
                ThreadProxy.Execute(() => ApiClient.GetChinaPostClient().DeleteNumbers(accountId, numberList), DefaultCallback);
            }

            /// <summary>
            /// 删除当前种类、当前使用状态的全部邮件号
            /// </summary>
            public void DeleteAll()
            {
                IsWaiting = true;
                var accountId = Account.AccountId;
                var numberType = NumberType;
                var isUsed = IsUsed;
                // This deletes by type and used state rather than by list, so numbers beyond the
                // current page are removed too, and the TrackNumber search doesn't narrow it.
                ThreadProxy.Execute(() => ApiClient.GetChinaPostClient().DeleteAllNumbers(accountId, numberType, isUsed), DefaultCallback);
            }
        }
    }
}
